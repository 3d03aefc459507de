/*
 * Mode for laying out a utility line one point at a time with a floating wheel. The constructor
 * starts the utility at the pressed location and shows the wheel. Each later tap appends a point
 * and moves the wheel there, and while the pointer is held down the wheel follows the last point's
 * screen position. The wheel's complete action opens the utility dialog. Both save and cancel hide
 * the wheel, discard the in-progress line and call the reset callback; save also writes the file
 * and redraws.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using System;
using System.Threading.Tasks;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class AddUtilityStateManager : IAerialMapStateManager
    {
        private IAerialViewManager _aerialViewManager;
        private IUtilityFabWheel _addUtilityWheel;
        private Point2D _currentPoint;
        private MovementTracker movementTracker;
        private Action resetStateManager;
        private AerialStateManagerInteractionState interactionState;
        private IInputDialogFactory _inputDialogFactory;
        private IMapViewWrapper _mapView;
        private IBoreFileService _boreFileService;
        private Worksite _worksite;

        public AddUtilityStateManager(
            IMapViewWrapper mapView,
            Worksite worksite, 
            IAerialViewManager aerialViewManager, 
            Point2D startPoint, 
            IUtilityFabWheel addUtilityWheel, 
            IBoreFileService boreFileService,
            IInputDialogFactory inputDialogFactory,
            AerialTouchThresholds touchThresholds,
            Action resetStateManager)
        {
            _aerialViewManager = aerialViewManager;
            _worksite = worksite;
            _addUtilityWheel = addUtilityWheel;
            _currentPoint = startPoint;
            _boreFileService = boreFileService;
            _inputDialogFactory = inputDialogFactory;
            _mapView = mapView;
            movementTracker = new MovementTracker(touchThresholds);
            
            // Handlers are attached only while the wheel's EventsPopulated is false.
            if (!addUtilityWheel.EventsPopulated)
            {
                _addUtilityWheel.OnCanceled(OnCancelAddUtility);
                _addUtilityWheel.OnCompleted(OnCompleteAddUtility);
            }

            _addUtilityWheel.CenterWheelOnPoint(startPoint);
            this.resetStateManager = resetStateManager;
            var mapPoint = _mapView.ToMapPoint(startPoint);
            _aerialViewManager.StartAddUtility(mapPoint);
            _addUtilityWheel.ShowWheel();
            // No edit or add wheel is supplied, so the interaction state only tracks whether the
            // pointer is down.
            interactionState = new AerialStateManagerInteractionState(null, null);
        }

        public async Task<IAerialMapStateManager> Move(Point2D point)
        {
            movementTracker.IncrementMouseMovement(point);
            if(interactionState.IsPointerPressed())
            {
                // Reads the last point, so InProgressUtilityPoints must hold at least one point
                // here.
                MapPoint inProgPoint = _aerialViewManager.InProgressUtilityPoints[_aerialViewManager.InProgressUtilityPoints.Count - 1];
                Point2D inProgScreenPoint = _mapView.ToScreenPoint(inProgPoint);
                // Re-projecting on every move keeps the wheel over that point while the pointer is
                // held down.
                _addUtilityWheel.CenterWheelOnPoint(inProgScreenPoint);
            }
            return this;
        }

        public async Task<IAerialMapStateManager> Press(Point2D point)
        {

            movementTracker.TrackMovement(point);
            _currentPoint = point;
            interactionState.PointerPressed();
            return this;
        }

        public async Task<IAerialMapStateManager> Release(Point2D point)
        {
            if (movementTracker.IsTap())
            {
                // Uses the position saved at Press rather than the release point, so the new
                // vertex is where the pointer went down.
                MapPoint mapPoint = _mapView.ToMapPoint(_currentPoint);
                _aerialViewManager.ContinueAddUtility(mapPoint);

                // After any tap the wheel offers its complete icon.
                _addUtilityWheel.ShowCompleteIcon = true;
                _addUtilityWheel.CenterWheelOnPoint(_currentPoint);
            }
            // Runs even after a drag, so Move stops re-centering the wheel.
            interactionState.PointerReleased();
            return this;

        }

        /// <summary>
        /// Called when the mode is left from outside. Unlike the wheel and dialog callbacks, it
        /// does not call resetStateManager.
        /// </summary>
        public void ClearState()
        {
            _addUtilityWheel.HideWheel();
            _aerialViewManager.RemoveInProgressUtility();
        }

        private void OnCompleteAddUtility(object sender, EventArgs e)
        {
            // Passes the live in-progress point collection to the dialog. Only a save has a
            // callback here.
            _inputDialogFactory.ShowUtilityInputDialog(
                _aerialViewManager.InProgressUtilityPoints,
                OnUtilitySaved);
        }

        /// <summary>
        /// Async void handler: the redraw and the reset run only after the file write completes.
        /// </summary>
        private async void OnUtilitySaved(object sender, EventArgs e)
        {
            _addUtilityWheel.HideWheel();
            _aerialViewManager.RemoveInProgressUtility();
            await _boreFileService.WriteWorksiteToFile(_worksite);
            _aerialViewManager.DrawWorksite();
            resetStateManager();
        }

        private void OnCancelAddUtility(object sender, EventArgs e)
        {
            _addUtilityWheel.HideWheel();
            _aerialViewManager.RemoveInProgressUtility();
            resetStateManager();
        }
    }
}
