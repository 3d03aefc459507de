using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using BorePlannerLite.ViewModels;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TargetInput : ContentPage
    {

        /// <summary>
        /// This holds the caller's callback, set once during construction.
        /// </summary>
        private EventHandler _onSaveComplete;

        public TargetInputViewModel ViewModel { get; }

        /// <summary>
        /// Constructor for AddTarget (so we can create a target from scratch based on given distance/depth)
        /// </summary>
        /// <param name="path">Borepath of interest.</param>
        /// <param name="unitsService">Units convenience methods</param>
        /// <param name="distance">Target distance</param>
        /// <param name="depth">Target depth</param>
        /// <param name="onSaveComplete">What to do after save is clicked (e.g., close out the modal)</param>
        public TargetInput(BorePath path, UnitsService unitsService, double distance, double depth, EventHandler onSaveComplete)
        {
            InitializeComponent();
            ViewModel = new TargetInputViewModel(path, unitsService, distance, depth);
            BindingContext = ViewModel;
            SetInputEventBindings(onSaveComplete);
        }

        /// <summary>
        /// Constructor for EditTarget (so the view can be used to created a new target & edit an existing target)
        /// </summary>
        /// <param name="path">Borepath of interest.</param>
        /// <param name="unitsService">Units convenience methods</param>
        /// <param name="targetPoint">Selected target</param>
        /// <param name="onSaveComplete">What to do after save is clicked (e.g., close out the modal)</param>
        public TargetInput(BorePath path, UnitsService unitsService, TargetPoint targetPoint, EventHandler onSaveComplete)
        {
            InitializeComponent();
            ViewModel = new TargetInputViewModel(path, unitsService, targetPoint);
            BindingContext = ViewModel;
            SetInputEventBindings(onSaveComplete);
        }

        /// <summary>
        /// Performs actions when the Cancel button is clicked (closes the model)
        /// </summary>
        /// <param name="sender">The Cancel button</param>
        /// <param name="e">The arguments for the Clicked event</param>
        async void OnCancel(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Performs actions when the Save button is clicked (persists the data if it's valid; then closes the modal)
        /// </summary>
        /// <param name="sender">The Save button</param>
        /// <param name="e">The arguments for the Clicked event</param>
        async void OnSave(object sender, EventArgs e)
        {
            // Save returns false on missing or duplicate targets. The page then stays open and the
            // bound error labels show.
            if (ViewModel.Save())
            {
                // The callback runs before the modal is popped, and the sender is this page with
                // null args.
                _onSaveComplete?.Invoke(this, null);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        void OnEntryForPositiveValueChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            // Text that is not a non-negative integer is replaced by the previous text, so typing
            // "-" or "." is rejected. Empty is allowed so that the field can be cleared.
            entry.Text = int.TryParse(e.NewTextValue, out var val) && val >= 0 || string.IsNullOrEmpty(e.NewTextValue) ? e.NewTextValue : e.OldTextValue;
        }

        void OnEntryForNegativeValueChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            // A lone "-" is let through because int.TryParse fails on it. Without this, a negative
            // value could never be started by typing.
            entry.Text = int.TryParse(e.NewTextValue, out var val) || string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == "-" ? e.NewTextValue : e.OldTextValue;
        }

        void OnEntryForNegativeDecimalValueChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            // This is the decimal form of the negative rule, so "-" and values like "12.5" are
            // accepted. The parse uses the current culture, so the decimal separator depends on
            // the device.
            entry.Text = decimal.TryParse(e.NewTextValue, out var val) || string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == "-" ? e.NewTextValue : e.OldTextValue;
        }

        /// <summary>
        /// Each handler wraps its first child as the input box, so the XAML controls must keep the
        /// Entry at Children[0]. A different layout makes the cast give null and the += throw.
        /// </summary>
        void SetInputEventBindings(EventHandler onSaveCompleteEvent)
        {
            _onSaveComplete = onSaveCompleteEvent;

            // Distance and left/right are whole-plus-part pairs, each typed as integers. Pitch and
            // azimuth alone take decimals.
            (TargetDistanceWhole.Children[0] as Entry).TextChanged += OnEntryForNegativeValueChanged;
            (TargetDistancePart.Children[0] as Entry).TextChanged += OnEntryForNegativeValueChanged;
            (TargetDepthWhole.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (TargetDepthPart.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (TargetPitch.Children[0] as Entry).TextChanged += OnEntryForNegativeDecimalValueChanged;
            (TargetAzimuth.Children[0] as Entry).TextChanged += OnEntryForNegativeDecimalValueChanged;
            (TargetLeftRightWhole.Children[0] as Entry).TextChanged += OnEntryForNegativeValueChanged;
            (TargetLeftRightPart.Children[0] as Entry).TextChanged += OnEntryForNegativeValueChanged;
        }
    }
}
