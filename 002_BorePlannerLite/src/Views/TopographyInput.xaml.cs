/*
 * Modal page for entering a topography point (distance and elevation) on a bore path. Its two
 * constructors build the view model from either a new distance and height or an existing point,
 * bind it, and then wire events. Saving delegates to the view model, and the page closes only on
 * success. The numeric entries keep only integer text.
 */
using System;
using BorePlannerLite.ViewModels;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopographyInput : ContentPage
    {
        public TopographyInputViewModel ViewModel { get; }

        /// <summary>
        /// Caller's callback, run after a successful save; may be null.
        /// </summary>
        private EventHandler _onSaveComplete;

        public TopographyInput(BorePath path, UnitsService unitsService, double distance, double height, EventHandler onSaveCompleteEvent)
        {
            InitializeComponent();
            
            ViewModel = new TopographyInputViewModel(path, unitsService, distance, height);
            BindingContext = ViewModel;

            SetupEvents(onSaveCompleteEvent);
        }

        public TopographyInput(BorePath path, UnitsService unitsService, TopographyPoint topography, EventHandler onSaveCompleteEvent)
        {
            InitializeComponent();
            
            ViewModel = new TopographyInputViewModel(path, unitsService, topography);
            BindingContext = ViewModel;

            SetupEvents(onSaveCompleteEvent);
        }

        private void SetupEvents(EventHandler onSaveCompleteEvent)
        {
            // Each of the four input controls must hold an Entry as its first child, or the cast
            // throws.
            _onSaveComplete = onSaveCompleteEvent;
            
            ((Entry) TopographyDistanceWhole.Children[0]).TextChanged += OnEntryForNegativeValueChanged;
            ((Entry) TopographyDistancePart.Children[0]).TextChanged += OnEntryForNegativeValueChanged;
            ((Entry) TopographyElevationWhole.Children[0]).TextChanged += OnEntryForNegativeValueChanged;
            ((Entry) TopographyElevationPart.Children[0]).TextChanged += OnEntryForNegativeValueChanged;
        }

        private async void OnCancel(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async void OnSave(object sender, EventArgs e)
        {
            // When Save returns false, the page stays open and the callback is not run.
            if (ViewModel.Save())
            {
                _onSaveComplete?.Invoke(this, null);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
        
        private void OnEntryForNegativeValueChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            // Empty text and a lone "-" are kept so a negative number can be typed. For example,
            // typing "12a" after "12" fails the parse and restores "12".
            entry.Text = int.TryParse(e.NewTextValue, out _) || string.IsNullOrEmpty(e.NewTextValue)|| e.NewTextValue == "-" ? e.NewTextValue : e.OldTextValue;
        }
    }
}
