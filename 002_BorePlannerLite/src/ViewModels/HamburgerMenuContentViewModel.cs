/*
 * Builds the fixed list of side-menu entries once, in the constructor. Each entry gets the current
 * platform, an Id, a title and the page type it opens.
 */
using System.Collections.ObjectModel;
using BorePlannerLite.Views;
using Xamarin.Essentials;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// Entries of the profile screen's side menu; TargetType is the page each entry leads to.
    /// </summary>
    public class HamburgerMenuContentViewModel : BaseViewModel
    {
        public ObservableCollection<ProfileMasterDetailPageMenuItem> Items { get; }

        public HamburgerMenuContentViewModel()
        {
            // Entries are added in this order, and the last one leads back to MainPage instead of
            // another setup page.
            Items = new ObservableCollection<ProfileMasterDetailPageMenuItem>
            {
                new ProfileMasterDetailPageMenuItem(DeviceInfo.Platform) { Id = "BoreSetupButton", Title = "Bore setup", TargetType = typeof(BoreSetup) },
                new ProfileMasterDetailPageMenuItem(DeviceInfo.Platform) { Id = "TopographyTableButton", Title = "Topography table", TargetType = typeof(TopographyTablePage) },
                new ProfileMasterDetailPageMenuItem(DeviceInfo.Platform) { Id = "ExitToMainButton", Title = "Save & exit", TargetType = typeof(MainPage) },
            };
        }
    }
}
