/*
 * Touch state for rotating an obstacle graphic. Creating it starts the map's rotation sketch
 * editor on the graphic. Each geometry change the editor reports is projected to WGS84, copied
 * into the matching worksite obstacle and saved to file. Press and Move only feed the movement
 * tracker. On release, a gesture the tracker does not classify as an obstacle rotation stops the
 * editor and returns the factory's base map state; a rotation keeps this state active.
 */
using System;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class RotatingObstacleStateManager : IAerialMapStateManager
    {
        private IMapViewWrapper _mapView;
        private IAerialMapStateManagerFactory _stateManagerFactory;
        private IAerialViewManager _aerialViewManager;
        private IBoreFileService _boreFileService;
        private Graphic _editingGraphic;
        private Worksite _worksite;
        MovementTracker movementTracker;

        public RotatingObstacleStateManager(Worksite worksite, IMapViewWrapper mapView,
            Graphic editingGraphic,IAerialViewManager aerialViewManager, IBoreFileService boreFileService,Models.AerialTouchThresholds touchThresholds, IAerialMapStateManagerFactory stateManagerFactory)
        {
            _mapView = mapView;
            _stateManagerFactory = stateManagerFactory;
            _aerialViewManager = aerialViewManager;
            _editingGraphic = editingGraphic;
            _worksite = worksite;
            _boreFileService = boreFileService;
            movementTracker=new MovementTracker(touchThresholds);
            // The editor is started without awaiting, so the constructor returns at once and
            // changes arrive through HandleRotationComplete.
            WaitForRotation();
        }

        private async void WaitForRotation() { 
            await _mapView.StartRotationSketchEditor(_editingGraphic, HandleRotationComplete);
        }

        private async void HandleRotationComplete(object sender, GeometryChangedEventArgs e)
        {
            // The geometry is projected before UpdateObstacle copies its vertices, so the stored
            // vertices come from WGS84 coordinates.
            _editingGraphic.Geometry = GeometryEngine.Project(e.NewGeometry, SpatialReferences.Wgs84);
            _aerialViewManager.UpdateObstacle(_editingGraphic);
            // The worksite is written to file on every geometry change event, not only when the
            // gesture ends.
            await _boreFileService.WriteWorksiteToFile(_worksite);
        }

        public async Task<IAerialMapStateManager> Move(Models.Point2D point)
        {
            movementTracker.IncrementMouseMovement(point);
            return this;
        }

        public async Task<IAerialMapStateManager> Press(Models.Point2D point)
        {
            movementTracker.TrackMovement(point);
            return this;
        }

        public async Task<IAerialMapStateManager> Release(Models.Point2D point)
        {
            // A release that ends a tap or any other non-rotation gesture leaves rotation mode.
            if (!movementTracker.IsObstacleRotation())
            {
                _mapView.StopSketchEditor();
                return _stateManagerFactory.BaseMapAerialStateManager();
            }
            return this;
        }        

        /// <summary>
        /// Clearing stops only the sketch editor; the wheels are not touched here.
        /// </summary>
        public void ClearState()
        {
            _mapView.StopSketchEditor();
        }
    }
}
