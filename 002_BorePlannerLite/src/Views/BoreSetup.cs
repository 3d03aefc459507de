/*
 * Code-behind for a page that edits a worksite's bore setup. The constructor wires the navigation
 * bar, builds a BoreSetupViewModel from resolved and newly created services, and binds it to the
 * page. Appearance, focus-loss and text-change events are passed to the view model or filtered
 * locally. Saving either returns to the previous page or opens a new AerialMasterDetailPage for
 * the saved worksite.
 */
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using BorePlannerLite.ViewModels.Validation;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Services;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    public partial class BoreSetup : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and used as the BindingContext; every handler below calls
        /// into it.
        /// </summary>
        private BoreSetupViewModel ViewModel { get; }
        public BoreSetup(Worksite worksite)
        {
            InitializeComponent();
            NavigationBar.PrimaryLabelText = "Bore Setup";
            NavigationBar.ButtonSource = "back_arrow";
            NavigationBar.ActionButton.Clicked += GoBack;

            // A null worksite becomes a new one holding a single empty BorePath, so the page can
            // start a bore from scratch.
            worksite ??= new Worksite(new List<BorePath>()
            {
                new BorePath()
            });

            var rigSettingsService = DependencyService.Resolve<IRigSettingsService>();
            var worksiteRepository = DependencyService.Resolve<IWorksiteRepository>();
            var boreFileService = new BoreFileService(worksite, worksiteRepository);
            var drillingEquipmentService = new DrillingEquipmentService(null);
            var boreSetupViewModelValidator = new BoreSetupViewModelValidator(rigSettingsService);
            var locationService = new LocationService();

            ViewModel = new BoreSetupViewModel(worksite, boreFileService, drillingEquipmentService, rigSettingsService, boreSetupViewModelValidator, locationService);
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs every time the page appears, not only the first time.
            ViewModel.InitializeStartWithGPS();
        }

        private async void OnSaveBoreSetupClicked(object sender, System.EventArgs args)
        {
            var worksite = await ViewModel.SaveBoreFile();
            // A null result takes the else branch, which scrolls the form back to the top.
            if (worksite is not null)
            {
                var pages = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                // The second-to-last stack entry is the page beneath this one; a NavigationPage is
                // unwrapped to its current page. This index assumes at least two pages on the
                // stack.
                var previous = (pages[pages.Count - 2] as NavigationPage)?.CurrentPage ?? pages[pages.Count - 2];
                // Profile and aerial pages are simply returned to; any other previous page gets a
                // new aerial page pushed for the saved worksite.
                if (previous.GetType() == typeof(ProfileMasterDetailPage))
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                else if (previous.GetType() == typeof(AerialMasterDetailPage))
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new AerialMasterDetailPage(worksite));
                }
            }
            else
            {
                await Scroll.ScrollToAsync(0, 0, false);
            }
        }

        private void OnAngleChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps text that parses as a double, plus empty, ".", "-." and "-" so partial numbers
            // can be typed; anything else restores the old text, e.g. "12a" after "12" reverts to
            // "12".
            double value;
            (sender as Entry).Text = double.TryParse(e.NewTextValue, out value) || string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == "." || e.NewTextValue == "-." || e.NewTextValue == "-" ? e.NewTextValue : e.OldTextValue;
        }

        private void OnInputLostFocus(object sender, FocusEventArgs e)
        {
            ViewModel.RecalculateCoordinates(CenterLineDistance.EntryValue);
        }

        private void OnStartCoordinateInputLostFocus(object sender, FocusEventArgs e)
        {
            // The center line distance is computed first so the recalculation below uses it.
            ViewModel.CalculateCenterLineDistance();
            // Coordinates are recomputed only when the start point is the only one set.
            if (ViewModel.HasOnlyStart())
            {
                ViewModel.RecalculateCoordinates(CenterLineDistance.EntryValue);
            }
            ViewModel.TriggerStartCoordinateProperties();
        }

        private void OnEndCoordinateInputLostFocus(object sender, FocusEventArgs e)
        {
            ViewModel.CalculateCenterLineDistance();
            if (ViewModel.HasOnlyEnd())
            {
                ViewModel.RecalculateCoordinates(CenterLineDistance.EntryValue);
            }
            ViewModel.TriggerEndCoordinateProperties();
        }

        private void OnIntInputChanged(object sender, TextChangedEventArgs e)
        {
            // Only empty text or a non-negative integer is kept; "-" or "-5" reverts to the old
            // text.
            int value;
            (sender as Entry).Text = int.TryParse(e.NewTextValue, out value) && value >= 0 || string.IsNullOrEmpty(e.NewTextValue) ? e.NewTextValue : e.OldTextValue;
        }

        private async void GoBack(object sender, System.EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
