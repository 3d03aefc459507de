/*
 * Shows the edit wheel for a tapped worksite graphic and routes its four actions. Edit opens a
 * dialog and delete removes the object at once; both end in CompleteEdit, which hides the wheel,
 * refits the selected bore's topography, writes the worksite file and redraws. Rotate and scale
 * instead pass a new state manager from the factory to the reset callback. It is not itself an
 * IAerialMapStateManager and only wires wheel events.
 */
using System;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class AerialEditWheelState 
    {
        private Worksite _worksite;
        private IEditFab _editWheel;
        private IAerialViewManager _aerialViewManager;
        private Action<IAerialMapStateManager> _resetStateManager;
        private IAerialMapStateManagerFactory _stateManagerFactory;
        private IInputDialogFactory _inputDialogFactory;
        private IBoreFileService _boreFileService;
        public AerialEditWheelState(
            Graphic graphic,
            Point2D currentPoint,
            Worksite worksite,
            IAerialViewManager aerialViewManager,
            IEditFab editWheel, 
            Action<IAerialMapStateManager> resetStateManager,
            IInputDialogFactory inputDialogFactory,
            IBoreFileService boreFileService,
            IAerialMapStateManagerFactory stateManagerFactory) 
        {
            _worksite = worksite;
            _editWheel = editWheel;
            _aerialViewManager = aerialViewManager;
            _resetStateManager = resetStateManager;
            _stateManagerFactory = stateManagerFactory;
            _inputDialogFactory = inputDialogFactory;
            _boreFileService = boreFileService;

            // Handlers are attached only while the wheel's EventsPopulated is false.
            if (!editWheel.EventsPopulated)
            {
                _editWheel.AddOnSelectedDelete(OnDeleteSelectedObject);
                _editWheel.AddOnSelectedEdit(OnEditSelectedObject);
                _editWheel.AddOnSelectedRotate(AerialEditWheel_OnSelectedRotate);
                _editWheel.AddOnSelectedScale(OnScaleSelectedObject);
            }

            IAerialSelectable aerialSelectable = AerialViewGraphicConverter.ConvertToAerialSelectable(_worksite, graphic);
            // A graphic that does not convert to a selectable gets no wheel, though the handlers
            // above may already be attached.
            if (aerialSelectable != null) 
            {
                _editWheel.ShowEditWheel(graphic, aerialSelectable);
                _editWheel.CenterWheelOnPoint(currentPoint);
            }
        }

        private void OnEditSelectedObject(object sender, SelectableEventArgs e) 
        {
            _inputDialogFactory.ShowEditDialog(e.AerialSelectable, EditCompleted);
        }

        private void EditCompleted(object sender, SavedEventArgs e) 
        {
            CompleteEdit();
        }

        private void OnDeleteSelectedObject(object sender, SelectableEventArgs e) 
        {
            // Removal comes before CompleteEdit so the refit, the saved file and the redraw all
            // reflect the deletion.
            e.AerialSelectable.Remove();
            CompleteEdit();
        }

        private async void CompleteEdit() 
        {
            _editWheel.HideWheel();
            // Needs a non-null SelectedBore. It runs before the write so the saved worksite
            // includes the adjusted topography.
            _worksite.SelectedBore.AdjustTopographyToCoverAllBorePoints();
            await _boreFileService.WriteWorksiteToFile(_worksite);
            _aerialViewManager.DrawWorksite();
        }
        private async void AerialEditWheel_OnSelectedRotate(object sender, SelectableEventArgs e)
        {
            // Builds the rotation state from the selected graphic, not from e.AerialSelectable.
            _resetStateManager(_stateManagerFactory.RotatingObstacleStateManager(e.SelectedGraphic));
        }
        private void OnScaleSelectedObject(object sender, SelectableEventArgs e)
        {
            // The as cast yields null when the selectable is not an AerialObstacle, and that null
            // goes to the factory unchanged.
            _resetStateManager(_stateManagerFactory.ScaleObjectStateManager(e.AerialSelectable as AerialObstacle));
        }
    }
}
