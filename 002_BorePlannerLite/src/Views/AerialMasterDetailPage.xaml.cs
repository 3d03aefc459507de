/*
 * Hosts a worksite's aerial bore-path view as the detail pane beside a hamburger-menu flyout. The
 * constructor and the first OnAppearing each build that view and wire its action button to
 * ToggleFlyout. Choosing a menu item navigates on the app's main page, then clears the selection
 * and closes the flyout where allowed.
 */
using System;
using System.CodeDom.Compiler;
using Galrinor.BoreAssist.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AerialMasterDetailPage : MasterDetailPage
    {
        private readonly Worksite _worksite;
        private bool _firstLoad = true;

        public AerialMasterDetailPage(Worksite worksite)
        {
            InitializeComponent();

            _worksite = worksite;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
                IsGestureEnabled = false;

            AerialBorePathView aerialView = new AerialBorePathView(_worksite);

            Detail = new NavPageWithoutBar(aerialView);
            aerialView.NavigationBar.ActionButton.Clicked += ToggleFlyout;

            MasterBehavior = MasterBehavior.SplitOnPortrait;
            HamburgerMenu.MenuList.ItemSelected += MenuItemSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The first appearance replaces the constructor's detail with a fresh view and rewires
            // the button; after that, returning to this page keeps the current view.
            if (_firstLoad)
            {
                AerialBorePathView aerialView = new AerialBorePathView(_worksite);

                Detail = new NavPageWithoutBar(aerialView);
                aerialView.NavigationBar.ActionButton.Clicked += ToggleFlyout;

            }
            _firstLoad = false;

        }

        void ToggleFlyout(object sender, EventArgs e)
        {
            // One handler both opens and closes the flyout; split mode keeps it shown.
            if (((IMasterDetailPageController)this).CanChangeIsPresented)
                IsPresented = !IsPresented;
        }

        private void MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as ProfileMasterDetailPageMenuItem;
            // Setting SelectedItem to null below raises ItemSelected again with no item; this
            // check ends that second call.
            if (item == null)
                return;

            if (item.TargetType == typeof(BoreSetup))
                Application.Current.MainPage.Navigation.PushAsync(new BoreSetup(_worksite));
            else if(item.TargetType == typeof(MainPage))
                Application.Current.MainPage.Navigation.PopToRootAsync();
            else if (item.TargetType == typeof(TopographyTablePage))
            {
                // The rig settings service comes from DependencyService, so it must be registered
                // before this entry is chosen.
                var tableViewModel = new TopographyTableViewModel(_worksite, DependencyService.Resolve<IRigSettingsService>());
                Application.Current.MainPage.Navigation.PushModalAsync(new TopographyTablePage(tableViewModel));

            }

            // Clearing the selection lets the same entry fire ItemSelected again next time.
            HamburgerMenu.MenuList.SelectedItem = null;
            if (((IMasterDetailPageController)this).CanChangeIsPresented)
                IsPresented = false;
        }
    }
}
