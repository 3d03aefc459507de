/*
 * A settings page that lets the user pick angle units (degrees or percent) and distance units
 * (imperial or metric), bound to a view model built from the resolved rig settings service. Each
 * pair of options works as a toggle: the chosen option is disabled and the other enabled, so
 * tapping the enabled one flips both and tells the view model to toggle. Save asks the view model
 * to save and then pops the page, while Cancel and the navigation bar button pop it without
 * saving.
 */
using System;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    using ViewModels;
    using Services;

    public partial class RigSetup : ContentPage
    {
        ///<summary>
        /// The view model associated with this view.
        ///</summary>
        RigSetupViewModel ViewModel { get; }

        ///<summary>
        /// Default constructor
        ///</summary>
        public RigSetup()
        {
            InitializeComponent();
            NavigationBar.PrimaryLabelText =  "Settings";
            NavigationBar.ButtonSource = "back_arrow";
            NavigationBar.ActionButton.Clicked += GoBack;

            ViewModel = new RigSetupViewModel(DependencyService.Resolve<IRigSettingsService>());
            BindingContext = ViewModel;

            // The current unit's radio and label are disabled and the other pair enabled, so only
            // the opposite option can be tapped; for example, IsDegrees true leaves only the
            // percent pair enabled.
            AngleDegreesOptionRadio.IsEnabled = !ViewModel.IsDegrees;
            AngleDegreeLabel.IsEnabled = !ViewModel.IsDegrees;
            AnglePercentOptionRadio.IsEnabled = ViewModel.IsDegrees;
            AnglePercentLabel.IsEnabled = ViewModel.IsDegrees;

            DistanceImperialOptionRadio.IsEnabled = !ViewModel.IsImperial;
            DistanceImperialLabel.IsEnabled = !ViewModel.IsImperial;
            DistanceMetricOptionRadio.IsEnabled = ViewModel.IsImperial;
            DistanceMetricLabel.IsEnabled = ViewModel.IsImperial;

            SaveButton.Clicked += Save;
            CancelButton.Clicked += NavigateBack;
        }

        void Save(object sender, EventArgs args)
        {
            // Cancel and the back button go straight to a pop, so only this path calls HandleSave
            // before leaving.
            ViewModel.HandleSave();
            NavigateBack(sender, args);
        }

        async void NavigateBack(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        void HandleAngleToggle(object sender, EventArgs args)
        {    
            // A tap on percent returns true, which enables the degrees pair and disables the
            // percent pair; the view model toggles without being told the direction, so its state
            // and these flags must stay in step.
            var isPercent = IsPercentToggled(sender);
            AngleDegreesOptionRadio.IsEnabled = isPercent;
            AngleDegreeLabel.IsEnabled =isPercent;
            AnglePercentOptionRadio.IsEnabled = !isPercent;
            AnglePercentLabel.IsEnabled = !isPercent;
            ViewModel.HandleAngleToggle();
        }

        bool IsPercentToggled(Object sender)
        {
            // A Button sender is disabled here; the result is true only for a Button that is the
            // percent radio or label, and false for any other sender.
            if (sender as Button != null)
            {
                ((Button)sender).IsEnabled = false;
                if (sender == AnglePercentOptionRadio || sender == AnglePercentLabel)
                {
                    return true;
                }
            }
            return false;
        }

        void HandleDistanceToggle(object sender, EventArgs args)
        {
            // A tap on imperial returns true, which enables the metric pair and disables the
            // imperial pair before the view model toggles.
            var isImperial = IsImperialToggled(sender);
            DistanceMetricOptionRadio.IsEnabled = isImperial;
            DistanceMetricLabel.IsEnabled = isImperial;
            DistanceImperialOptionRadio.IsEnabled = !isImperial;
            DistanceImperialLabel.IsEnabled = !isImperial;
            ViewModel.HandleDistanceToggle();
        }

        bool IsImperialToggled(Object sender)
        {
            if (sender as Button != null)
            {
                ((Button)sender).IsEnabled = false;
                if (sender == DistanceImperialOptionRadio || sender == DistanceImperialLabel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs for the navigation bar button and does the same pop as NavigateBack, leaving
        /// without saving.
        /// </summary>
        async void GoBack(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
