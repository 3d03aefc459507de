/*
 * Fills the hamburger menu with two entries, "Bore setup" targeting BoreSetup and "Save & exit"
 * targeting MainPage, each built with the current device platform. The collection is bound to
 * MenuList, whose row separators are hidden.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AerialHamburgerMenuContent : ContentPage
    {
        public ObservableCollection<ProfileMasterDetailPageMenuItem> Items { get; set; }

        public AerialHamburgerMenuContent()
        {
            InitializeComponent();

            Items = new ObservableCollection<ProfileMasterDetailPageMenuItem>
            {
                new ProfileMasterDetailPageMenuItem(Xamarin.Essentials.DeviceInfo.Platform) { Id = "BoreSetupButton", Title="Bore setup", TargetType = typeof(BoreSetup) },
                new ProfileMasterDetailPageMenuItem(Xamarin.Essentials.DeviceInfo.Platform) { Id = "ExitToMainButton", Title="Save & exit", TargetType = typeof(MainPage) },
            };

            MenuList.ItemsSource = Items;
            MenuList.SeparatorVisibility = SeparatorVisibility.None;
        }
    }
}
