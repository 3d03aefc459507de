using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BorePlannerLite.AerialView.Views;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.AerialView.Models;

namespace BorePlannerLite.AerialView
{
    public class InputDialogFactory : IInputDialogFactory
    {
        private readonly Worksite _worksite;

        public InputDialogFactory(Worksite worksite)
        {
            _worksite = worksite;
        }

        /// <summary>
        /// Only utilities and utility points open a form; other selections are ignored and
        /// SaveEvent never fires.
        /// </summary>
        public async void ShowEditDialog(IAerialSelectable selectedGraphic,
            System.EventHandler<SavedEventArgs> SaveEvent)
        {
            INavigation nav = Application.Current.MainPage.Navigation;
            if (selectedGraphic is AerialUtility)
            {
                var utility = selectedGraphic as AerialUtility;
                UtilityInput modal = new UtilityInput(utility.Utility);
                modal.OnSaveComplete += SaveEvent;
                await nav.PushModalAsync(modal);
            }
            else if (selectedGraphic is AerialUtilityPoint)
            {
                var utilityPoint = selectedGraphic as AerialUtilityPoint;
                // Throws if no worksite utility holds this point, so the point must already belong
                // to a saved utility.
                var utility = _worksite.Utilities.First(u => u.Points.Contains(utilityPoint.UtilityPoint));
                UtilityInput modal = new UtilityInput(utility);
                modal.OnSaveComplete += SaveEvent;
                await nav.PushModalAsync(modal);
            }
        }

        /// <summary>
        /// The form is given the worksite so the new utility can be added from these points when
        /// saved.
        /// </summary>
        public async void ShowUtilityInputDialog(List<MapPoint> InProgressUtilityPoints,
            System.EventHandler<SavedEventArgs> SaveEvent)
        {
            UtilityInput input = new UtilityInput(_worksite, InProgressUtilityPoints);
            input.OnSaveComplete += SaveEvent;
            await Application.Current.MainPage.Navigation.PushModalAsync(input);
        }
    }
}
