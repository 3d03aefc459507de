/*
 * Pointer-driven mode that gathers map points for a worksite metadata entry and then opens an
 * input dialog. Press starts a gesture, Move accumulates distance, and Release acts only on taps:
 * a tie-down needs two taps, any other type needs one. After the final tap the toast is hidden,
 * the dialog is shown, and the factory's base-map manager is returned so the caller switches
 * modes. Saving the dialog clears temporary graphics, writes the worksite file and redraws;
 * cancelling only clears the temporary graphics.
 */
using Esri.ArcGISRuntime.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class AddMetaDataStateManager : IAerialMapStateManager
    {
        private readonly IToastDisplay _toastDisplay;
        private readonly Worksite _worksite;
        private readonly IMapViewWrapper _mapView;
        private readonly WorksiteMetadataType _metadataType;
        private readonly IBoreFileService _boreFileService;
        private readonly IAerialMapStateManagerFactory _stateManagerFactory;
        private readonly IAerialViewManager _aerialViewManager;
        private readonly IInputDialogFactory _inputDialogFactory;

        private readonly MovementTracker movementTracker;

        /// <summary>
        /// Taps collected so far. This same list instance is handed to the metadata dialog.
        /// </summary>
        private List<MapPoint> locations = new List<MapPoint>();

        public AddMetaDataStateManager(
            Worksite worksite, 
            IMapViewWrapper mapView, 
            IToastDisplay toastDisplay, 
            WorksiteMetadataType metadataType,
            IAerialViewManager aerialViewManager,
            IBoreFileService boreFileService,
            IInputDialogFactory inputDialogFactory,
            AerialTouchThresholds touchThresholds,
            IAerialMapStateManagerFactory stateManagerFactory)
        {
            _worksite = worksite;
            _mapView = mapView;
            _toastDisplay = toastDisplay;
            // Uses _toastDisplay, so that field must be assigned before this call. The type's
            // prompt shows as soon as the mode is created.
            ShowMessage(metadataType.ToastMessage);
            _metadataType = metadataType;
            _stateManagerFactory = stateManagerFactory;
            _aerialViewManager = aerialViewManager;
            _boreFileService = boreFileService;
            _inputDialogFactory = inputDialogFactory;
            movementTracker = new MovementTracker(touchThresholds);
        }

        public async Task<IAerialMapStateManager> Move(Point2D point)
        {
            movementTracker.IncrementMouseMovement(point);
            // Move changes no mode; it returns this so the caller stays here.
            return this;
        }

        public async Task<IAerialMapStateManager> Press(Point2D point)
        {
            movementTracker.TrackMovement(point);
            return this;
        }

        public async Task<IAerialMapStateManager> Release(Point2D point)
        {
            // A gesture whose total travel reaches the Tap threshold counts as a pan and is
            // ignored.
            if (movementTracker.IsTap()) 
            {
                MapPoint mapPoint = _mapView.ToMapPoint(point);
                // Tie-down example: the first tap draws a temporary marker, stores its point and
                // stays in this mode. The second tap draws another marker and falls through with
                // two locations to open the dialog.
                if (_metadataType == WorksiteMetadataType.TieDown)
                {
                    _aerialViewManager.AddToTemp(mapPoint, AerialViewStyles.TieDown);
                    if (!locations.Any())
                    {
                        locations.Add(mapPoint);
                        return this;
                    }
                }
                _toastDisplay.HideToast();
                locations.Add(mapPoint);
                ShowInputDialog();
                // The dialog stays open on its own after this, and its callbacks still use this
                // instance's fields.
                return _stateManagerFactory.BaseMapAerialStateManager();
            }
            return this;
        }



        /// <summary>
        /// Hides the toast and the temporary markers; locations is not cleared.
        /// </summary>
        public void ClearState()
        {
            _toastDisplay.HideToast();
            _aerialViewManager.ClearTempGraphic();
        }

        private void ShowMessage(string message)
        {
            _toastDisplay.ShowToast(message);
        }

        private void OnMetadataCancel(object sender, EventArgs e)
        {
            _aerialViewManager.ClearTempGraphic();
        }

        /// <summary>
        /// Async void event handler: DrawWorksite runs only after the file write has finished.
        /// </summary>
        private async void OnMetadataSave(object sender, SavedEventArgs e)
        {
            _aerialViewManager.ClearTempGraphic();
            await _boreFileService.WriteWorksiteToFile(_worksite);
            _aerialViewManager.DrawWorksite();
        }

        private void ShowInputDialog()
        {
            _inputDialogFactory.ShowMetadataInputDialog(
                locations, 
                _metadataType, 
                OnMetadataSave, 
                OnMetadataCancel);
        }
    }
}
