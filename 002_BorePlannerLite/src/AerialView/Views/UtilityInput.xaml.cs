/*
 * Shows an input page for a utility, either for an existing utility or for one built from map
 * points still in progress. Each constructor builds a units service from the rig configuration and
 * binds the page to a view model. Saving asks the view model for a utility, and only a non-null
 * result raises OnSaveComplete and closes the modal; cancel just closes it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BorePlannerLite.AerialView.Views;
using BorePlannerLite.Controls;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.AerialView.Views 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UtilityInput : ContentPage
    {
        /// <summary>
        /// Raised only after a successful save and before the page is popped, with the saved
        /// utility as SavedObject.
        /// </summary>
        public event EventHandler<SavedEventArgs> OnSaveComplete;

        private AerialUtilityInputViewModel _vm;

        public UtilityInput(Utility utility)
        {
            InitializeComponent();

            var units = new UnitsService(DependencyService.Resolve<IRigSettingsService>().GetRigConfiguration());
            // When editing an existing utility, the view model gets a new, empty Worksite.
            _vm = new AerialUtilityInputViewModel(new Worksite(), utility, units);
            BindingContext = _vm;
        }

        public UtilityInput(Worksite worksite, List<MapPoint> InProgressUtilityPoints)
        {
            InitializeComponent();
            
            var units = new UnitsService(DependencyService.Resolve<IRigSettingsService>().GetRigConfiguration());
            _vm = new AerialUtilityInputViewModel(worksite, InProgressUtilityPoints, units);
            BindingContext = _vm;
        }

        private async void OnCancel(object sender, EventArgs e)
        {
            await CloseModal();
        }

        private async void OnSave(object sender, EventArgs e)
        {
            var utility = _vm.Save();
            if (utility != null)
            {
                OnSaveComplete?.Invoke(this, new SavedEventArgs { SavedObject = utility });
                await CloseModal();
            }
        }

        private void MarkNameAsDirty(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            // The OR-assignment keeps the flag set once a focused edit has set it. Text changes
            // made while the entry is unfocused, such as from binding, leave it as it was.
            _vm.NameIsDirty |= entry.IsFocused;
        }

        private async Task CloseModal()
        {
            // Pops only when the main page's modal stack is not empty; otherwise closing does
            // nothing.
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
    }
}
