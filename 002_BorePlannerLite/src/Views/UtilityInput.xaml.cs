/*
 * A modal page for entering a utility's distance, depth, clearance and diameter, either from a
 * given distance and depth or from an existing utility and a bore tap location. Both constructors
 * build a view model, bind it as the page's context, and attach text filters to the first Entry
 * inside each input group. Save hands validation to the view model, and only on success raises the
 * save callback and closes the modal.
 */
using System;
using BorePlannerLite.ViewModels;
using Galrinor.BoreAssist.Services;
using Galrinor.BoreAssist.Models;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    public partial class UtilityInput : ContentPage
    {
        Worksite _worksite;
        UnitsService unitsService;
        Utility utility;
        Action<object, EventArgs> persistChanges;

        /// <summary>
        /// Assigned from the constructor's onSave argument and raised with null event args after a
        /// successful save.
        /// </summary>
        public event EventHandler OnSaveComplete;
        public UtilityInputViewModel ViewModel
        {
            get;
        }

        public UtilityInput(Worksite worksite, UnitsService unitsService, double distance, double depth, EventHandler onSave)
        {
            InitializeComponent();

            ViewModel = new UtilityInputViewModel(worksite, unitsService, distance, depth);
            OnSaveComplete = onSave;

            BindingContext = ViewModel;

            (UtilityDistanceWhole.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityDistancePart.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityDepthWhole.Children[0] as Entry).TextChanged += OnDepthEntryChanged;
            (UtilityDepthPart.Children[0] as Entry).TextChanged += OnDepthEntryChanged;
            (UtilityClearanceWhole.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityClearancePart.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityDiameter.Children[0] as Entry).TextChanged += OnEntryForPositiveDecimalValueChanged;
        }

        /// <summary>
        /// Stores the worksite, units service and utility before InitializeComponent, then builds
        /// the view model from the bore tap location and that utility.
        /// </summary>
        public UtilityInput(Worksite worksite, UnitsService unitsService, Point3D boreTapLocation, Utility utility, EventHandler onSave)
        {
            _worksite = worksite;
            this.unitsService = unitsService;
            this.utility = utility;
            OnSaveComplete = onSave;

            InitializeComponent();

            ViewModel = new UtilityInputViewModel(worksite, unitsService, boreTapLocation, utility);

            BindingContext = ViewModel;

            (UtilityDistanceWhole.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityDistancePart.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityDepthWhole.Children[0] as Entry).TextChanged += OnDepthEntryChanged;
            (UtilityDepthPart.Children[0] as Entry).TextChanged += OnDepthEntryChanged;
            (UtilityClearanceWhole.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityClearancePart.Children[0] as Entry).TextChanged += OnEntryForPositiveValueChanged;
            (UtilityDiameter.Children[0] as Entry).TextChanged += OnEntryForPositiveDecimalValueChanged;
        }

        async void OnCancel(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        async void OnSave(object sender, EventArgs e)
        {
            // A false result leaves the page open so the user can correct the input.
            if (ViewModel.Save())
            {
                // The callback runs before the pop, while this page is still on the modal stack.
                OnSaveComplete?.Invoke(this, null);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        private void OnEntryForPositiveValueChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            // Because && binds tighter than ||, the new text is kept when it is empty or a
            // non-negative integer. For example, "12" is kept, while "-3" and "1.5" restore the
            // previous text.
            entry.Text = Int32.TryParse(e.NewTextValue, out var value) && value >= 0 || String.IsNullOrEmpty(e.NewTextValue)
                ? e.NewTextValue
                : e.OldTextValue;
        }

        private void OnEntryForPositiveDecimalValueChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            // The same rule as the integer filter, but decimals are allowed, so "2.5" is kept and
            // "-1" is reverted.
            entry.Text = Double.TryParse(e.NewTextValue, out var value) && value >= 0 || String.IsNullOrEmpty(e.NewTextValue)
                ? e.NewTextValue
                : e.OldTextValue;
        }

        private void OnDepthEntryChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            // Depth may be negative. A lone "-" is kept so that typing "-4" can pass through "-"
            // first.
            entry.Text = Int32.TryParse(e.NewTextValue, out var value) || String.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == "-"
                ? e.NewTextValue
                : e.OldTextValue;
        }

        void MarkNameAsDirty(object sender, TextChangedEventArgs e)
        {
            var nameBox = sender as Entry;
            
            // The |= keeps the flag set once it is true. Text changes made while the entry is
            // unfocused, such as values pushed through the binding, leave it as it is.
            ViewModel.NameIsDirty |= nameBox.IsFocused;
        }
    }
}
