/*
 * Opens the modal forms and prompts that create or edit worksite items from the aerial view, and
 * reports results through the SaveEvent and CancelEvent handlers it is given. Each method is async
 * void, so it returns to its caller as soon as the form is pushed or the prompt is shown. Outcomes
 * reach the caller only through those handlers. The worksite given at construction is read to find
 * bores and utilities, and it is changed directly when metadata is added.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BorePlannerLite.AerialView.Views;
using BorePlannerLite.Services;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Services;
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

        public async void ShowEditDialog(IAerialSelectable selectedGraphic,
            System.EventHandler<SavedEventArgs> SaveEvent)
        {
            // Forms are pushed modally onto the main page's navigation stack.
            INavigation nav = Application.Current.MainPage.Navigation;
            // Any selectable other than a utility or a utility point opens nothing and raises no
            // event.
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
                // First throws if no utility in the worksite contains the point.
                var utility = _worksite.Utilities.First(u => u.Points.Contains(utilityPoint.UtilityPoint));
                UtilityInput modal = new UtilityInput(utility);
                modal.OnSaveComplete += SaveEvent;
                await nav.PushModalAsync(modal);
            }
        }

        public async void ShowUtilityInputDialog(List<MapPoint> InProgressUtilityPoints,
            System.EventHandler<SavedEventArgs> SaveEvent)
        {
            UtilityInput input = new UtilityInput(_worksite, InProgressUtilityPoints);
            input.OnSaveComplete += SaveEvent;
            await Application.Current.MainPage.Navigation.PushModalAsync(input);
        }

        /// <summary>
        /// Opens the target form at the map point's distance along the bore, at the depth the bore
        /// now has there. A saved target is written to the plan's file; leaving the form without
        /// saving counts as cancelling.
        /// </summary>
        public async void ShowTargetInputDialog(MapPoint mapPoint,
            System.EventHandler<SavedEventArgs> SaveEvent, System.EventHandler<System.EventArgs> CancelEvent)
        {
            var bore = _worksite.SelectedBore;
            // Only the X of the bore-relative 3D point is kept. It is then used as the position
            // for both the rod plan and the topography lookups.
            var distance = new CoordinateService().GetPoint3DFromLocation(bore, new Location(mapPoint)).X;
            var boreHeight = LineMath.GetHeightOfLineAtX(bore.GetRodByRodPlan().Cast<Point3D>().ToList(), distance);
            var units = new UnitsService(DependencyService.Resolve<IRigSettingsService>().GetRigConfiguration());
            var saved = false;
            // Passes the bore's height minus the ground height at that distance; a bore at 95
            // under ground at 98 gives -3.
            var input = new BorePlannerLite.Views.TargetInput(bore, units, distance, boreHeight - bore.GetTopographyHeight(distance), (sender, e) =>
            {
                // The flag is set before the form closes, so the Disappearing handler sees it and
                // does not report a cancel.
                saved = true;
                // Each save writes through a fresh file service built over the same worksite.
                new BoreFileService(_worksite, new WorksiteRepository(null)).SaveBoreFile();
                SaveEvent?.Invoke(sender, new SavedEventArgs());
            });
            input.Disappearing += (sender, e) =>
            {
                // Any disappearance without a save counts as cancelling.
                if (!saved)
                    CancelEvent?.Invoke(sender, e);
            };
            await Application.Current.MainPage.Navigation.PushModalAsync(input);
        }

        /// <summary>
        /// No form of its own: a prompt takes the annotation's text or the title of the pinpoint,
        /// tie down (from the first to the last location) or obstacle, which is added to the
        /// worksite at the locations. An obstacle starts as a 2 m square to be scaled on the map.
        /// </summary>
        public async void ShowMetadataInputDialog(List<MapPoint> locations, WorksiteMetadataType metadataType,
            System.EventHandler<SavedEventArgs> SaveEvent, System.EventHandler<System.EventArgs> CancelEvent)
        {
            // places[0] below means an empty list throws. For a tie down, a single location gives
            // equal start and end points.
            var places = locations.Select(p => new Location(p)).ToList();
            var text = await Application.Current.MainPage.DisplayPromptAsync("Details", "Text or title for the new item", "SAVE", "CANCEL");
            // DisplayPromptAsync gives null when CANCEL is pressed; only null cancels.
            if (text == null)
            {
                CancelEvent?.Invoke(this, System.EventArgs.Empty);
                return;
            }

            object item;
            if (metadataType == WorksiteMetadataType.Annotation)
            {
                var annotation = new Annotation { Location = places[0], Text = text };
                _worksite.Annotations.Add(annotation);
                item = annotation;
            }
            else if (metadataType == WorksiteMetadataType.Pinpoint)
            {
                var pinpoint = new Pinpoint { Location = places[0], Title = text };
                _worksite.Pinpoints.Add(pinpoint);
                item = pinpoint;
            }
            else if (metadataType == WorksiteMetadataType.TieDown)
            {
                var tieDown = new TieDown { Title = text, StartLocation = new TieDownPoint(places[0]), EndLocation = new TieDownPoint(places.Last()) };
                _worksite.TieDowns.Add(tieDown);
                item = tieDown;
            }
            else
            {
                // Any metadata type other than the three above becomes an obstacle.
                var obstacle = new RectangleObstacle(places[0]) { Label = text, Length = 2, Width = 2 };
                _worksite.Obstacles.Add(obstacle);
                item = obstacle;
            }
            // Unlike the target form, nothing is written to file here. The item is already in the
            // worksite when SaveEvent carries it.
            SaveEvent?.Invoke(this, new SavedEventArgs { SavedObject = item });
        }
    }
}
