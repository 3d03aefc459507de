using BorePlannerLite.ViewModels;
using System;
using System.Linq;
using Galrinor.BoreAssist.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    /// <summary>
    /// Master detail implementation for menu and bore profile
    /// </summary>
    /// <remarks>This class extends the base <see href="https://docs.microsoft.com/en-us/dotnet/api/xamarin.forms.masterdetailpage?view=xamarin-forms">MasterDetailPage</see></remarks>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileMasterDetailPage : MasterDetailPage
    {
        /// <summary>
        /// The worksite in play
        /// </summary>
        private readonly Worksite _worksite;

        /// <summary>
        /// Whether the page has appeared before
        /// </summary>
        private bool _hasAppeared;

        /// <summary>
        /// Intializes a new instance of <see cref="ProfileMasterDetailPage"/>
        /// </summary>
        /// <param name="worksite">Worksite in play</param>
        public ProfileMasterDetailPage(Worksite worksite)
        {
            InitializeComponent();
            _worksite = worksite;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Swipe to open the menu is turned off on iOS; the action button is then the only
                // way to open it there.
                IsGestureEnabled = false;
            }

            var boreProfile = new BorePathProfileView(_worksite);
            Detail = new NavPageWithoutBar(boreProfile);
            // The profile's own action button stands in for the missing navigation bar, so without
            // this handler the menu could not be opened from the detail.
            boreProfile.NavigationBar.ActionButton.Clicked += ToggleFlyout;

            // Split mode keeps the menu beside the profile in portrait on a tablet, where
            // IsPresented cannot change.
            MasterBehavior = MasterBehavior.SplitOnPortrait;
            HamburgerMenu.MenuList.ItemSelected += MenuItemSelected;
        }

        /// <summary>
        /// Fires when the page is shown
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refresh bore profile and nav page to cause refresh
            if (_hasAppeared)
            {
                // The first appearance already has the detail built by the constructor, so it is
                // rebuilt only on later appearances, picking up changes made on pushed pages.
                var boreProfile = new BorePathProfileView(_worksite);
                Detail = new NavPageWithoutBar(boreProfile);
                // Each new profile view needs its own handler, as the old one goes with the
                // replaced detail.
                boreProfile.NavigationBar.ActionButton.Clicked += ToggleFlyout;
            }

            _hasAppeared = true;
        }

        /// <summary>
        /// Toggles the visibility of master (menu) view; user initiated action
        /// </summary>
        /// <param name="sender">Who fired event</param>
        /// <param name="e">Event args</param>
        private void ToggleFlyout(object sender, EventArgs e)
        {
            if (((IMasterDetailPageController)this).CanChangeIsPresented)
                IsPresented = !IsPresented;
        }

        /// <summary>
        /// Handler for menu item taps
        /// </summary>
        /// <param name="sender">Who fired/sent event</param>
        /// <param name="e">Event arguments</param>
        private void MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item; the type
            // check turns that into a no-op.
            if (!(e.SelectedItem is ProfileMasterDetailPageMenuItem item))
            {
                return;
            }

            // If tapped item has an associated target, perform
            if (item.TargetType == typeof(BoreSetup))
            {
                // Navigation goes through the application's main page rather than this page's
                // detail stack, so the pushed page covers the whole screen.
                Application.Current.MainPage.Navigation.PushAsync(new BoreSetup(_worksite));
            }
            else if (item.TargetType == typeof(TopographyTablePage))
            {
                // Grab rigsettings service from container
                var rigSettingsService = DependencyService.Resolve<BorePlannerLite.Services.IRigSettingsService>();

                // Push table page
                Application.Current.MainPage.Navigation.PushModalAsync(new TopographyTablePage(new TopographyTableViewModel(_worksite, rigSettingsService)));
            }
            else if (item.TargetType == typeof(MainPage))
            {
                // Pops to the root page
                Application.Current.MainPage.Navigation.PopToRootAsync();
            }

            // Reset selection and set presentation mode
            HamburgerMenu.MenuList.SelectedItem = null;
            // The menu is closed after any tap, including one on an item without a matching target
            // type, unless split mode keeps it shown.
            if (((IMasterDetailPageController)this).CanChangeIsPresented)
                IsPresented = false;
        }
    }
}
