/*
 * Default touch state for the aerial map, and the base class for other states. Press picks the
 * named graphic under the pointer, if there is one, disables panning and builds a
 * GraphicStateManager for the gesture. Move drags that graphic once the movement tracker passes
 * its threshold. Release re-enables panning, then either handles a tap by opening the edit wheel
 * for a graphic or the add wheel on empty map, or saves and redraws the worksite. Every method
 * here returns this same state manager; subclasses may return others.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class BaseMapAerialStateManager : IAerialMapStateManager
    {
        private IMapViewWrapper _mapView;
        internal IAerialViewManager _aerialViewManager;
        private Worksite _worksite;
        internal IAerialMapStateManagerFactory _stateManagerFactory;
        private MovementTracker movementTracker;
        private IEditFab _editWheel;
        private IFabWheel _addWheel;
        private GraphicStateManager _graphicStateManager;
        private IBoreFileService _boreFileService;
        private AerialEditWheelState aerialEditWheelState;
        private AerialStateManagerInteractionState interactionState;

        private Point2D _previousMousePosition;
        /// <summary>
        /// Graphic picked on press; when non-null, moves drag it. It is reset to null at the end of
        /// every release.
        /// </summary>
        internal Graphic _editGraphic;

        public BaseMapAerialStateManager(IMapViewWrapper mapView, IAerialViewManager aerialViewManager, Worksite worksite,
            IEditFab editWheel, IFabWheel addWheel, IBoreFileService boreFileService, AerialTouchThresholds touchThresholds, IAerialMapStateManagerFactory stateManagerFactory)
        {
            _mapView = mapView;
            _aerialViewManager = aerialViewManager;
            _worksite = worksite;
            _stateManagerFactory = stateManagerFactory;
            _editWheel = editWheel;
            _addWheel = addWheel;
            _boreFileService = boreFileService;
            movementTracker = new MovementTracker(touchThresholds);
            interactionState = new AerialStateManagerInteractionState(_editWheel, _addWheel);
        }

        /// <summary>
        /// Virtual so subclasses can add behaviour while still reusing BaseMove.
        /// </summary>
        public virtual async Task<IAerialMapStateManager> Move(Point2D currentPosition)
        {
           return await BaseMove(currentPosition);
        }

        internal async Task<IAerialMapStateManager> BaseMove(Point2D currentPosition)
        {
            movementTracker.IncrementMouseMovement(currentPosition);

            // The graphic is dragged only after movement passes the tracker's threshold, so small
            // jitter during a tap leaves it in place.
            if (_editGraphic != null && movementTracker.BeyondThreshold())
            {
                DragGraphic(_editGraphic, currentPosition);
            }
            _previousMousePosition = currentPosition;
            return this;
        }

        public async Task<IAerialMapStateManager> Press(Point2D currentPosition)
        {
            // The interaction state records whether each wheel was open before both are hidden
            // below. Tapped relies on this to decide whether a tap should open the add wheel.
            interactionState.PointerPressed();
            movementTracker.TrackMovement(currentPosition);
            Graphic graphic = await _mapView.NamedGraphic(currentPosition);
            // When nothing named is hit, _editGraphic keeps the null left by the previous release.
            if (graphic is not null)
            {
                _editGraphic = graphic;
                _mapView.DisablePan();
            }
            _previousMousePosition = currentPosition;
            var currentPoint = _mapView.ToMapPoint(_previousMousePosition);
            // A new GraphicStateManager is created on every press, even when no graphic was hit,
            // and starts from the pressed map point.
            _graphicStateManager = new GraphicStateManager(_worksite, _editGraphic, currentPoint);
            _editWheel.HideWheel();
            _addWheel.HideWheel();
            return this;
        }

        public virtual void ClearState()
        {
            BaseClearState();
        }

        internal void BaseClearState()
        {
            _addWheel.HideWheel();
            _editWheel.HideWheel();
        }

        public virtual async Task<IAerialMapStateManager> Release(Point2D currentPosition)
        {
            return await BaseRelease(currentPosition);
        }

        internal async Task<IAerialMapStateManager> BaseRelease(Point2D currentPosition)
        {
            interactionState.PointerReleased();
            _mapView.EnablePan();
            _worksite.SelectedBore.AdjustTopographyToCoverAllBorePoints();
            IAerialMapStateManager newState = this;

            if (movementTracker.IsTap())
            {
                // A tracker start point equal to the default Point2D is treated as unset, and the
                // release position is used instead.
                var startPoint = movementTracker.StartPoint == new Point2D() ? currentPosition : movementTracker.StartPoint;
                newState = Tapped(_editGraphic, startPoint);
            }
            else
            {
                // A drag is saved to file and the worksite is redrawn.
                await SaveAerialChanges();

                List<string> centerOnEditPoints = new List<string>() { AerialViewConstants.EndPointName, AerialViewConstants.StartPointName };
                // With no graphic, the ?. yields null, which is not in the list, so only start and
                // end point drags recenter the view.
                if (centerOnEditPoints.Contains(_editGraphic?.Attributes["Name"].ToString()))
                {
                    CenterMapView();
                }
            }

            _editGraphic = null;
            return newState;
        }

        private async Task SaveAerialChanges()
        {
            _worksite.SelectedBore.AdjustTopographyToCoverAllBorePoints();
            await _boreFileService.WriteWorksiteToFile(_worksite);
            _aerialViewManager.DrawWorksite();
        }

        private void CenterMapView()
        {
            var geometry = _aerialViewManager.MapBoundingGeometry;
            if (geometry != null)
            {
                // This call is not awaited, so the viewpoint change finishes on its own.
                _mapView.SetViewpointGeometryAsync(geometry);
            }
        }
        
        /// <summary>
        /// Start and end handles go through the view manager. Target points move only when the 3D
        /// bores feature flag is on. Any other named graphic is moved through the
        /// GraphicStateManager. The worksite is redrawn afterwards in every case.
        /// </summary>
        private void DragGraphic(Graphic editGraphic, Point2D currentPosition)
        {
            var point = _mapView.ToMapPoint(currentPosition);
            var graphicName = (string)editGraphic.Attributes["Name"];
            if (graphicName == AerialViewConstants.EndPointName)
            {
                _aerialViewManager.UpdateEndPoint(point);
            }
            else if (graphicName == AerialViewConstants.StartPointName)
            {
                _aerialViewManager.UpdateStartPoint(point);
            } else if (graphicName == AerialViewConstants.TargetPoint)
            {
                if (FeatureFlagService.Instance.CanI(FeatureFlag.Have3DBores))
                {
                    _graphicStateManager?.MoveGraphic(point);
                }
            }
            else
            {
                _graphicStateManager?.MoveGraphic(point);
            }
            _aerialViewManager.DrawWorksite();
        }

        /// <summary>
        /// Tapping a graphic asks the factory for the edit wheel state at the tap point. Tapping
        /// empty map opens the add wheel there, but only if neither wheel was open at press time,
        /// so a tap that dismissed a wheel does not open another.
        /// </summary>
        private IAerialMapStateManager Tapped(Graphic graphic, Point2D currentPoint)
        {
            if (graphic is not null)
            {
                aerialEditWheelState = _stateManagerFactory.OpenEditFabState(graphic, currentPoint);
            }
            else if (!interactionState.WasAddWheelOpenOnPress && !interactionState.WasEditWheelOpenOnPress)
            {
                _addWheel.CenterWheelOnPoint(currentPoint);
                _addWheel.ShowWheel();
            }

            return this;
        }

    }
}
