/*
 * Creates each aerial map state from one shared set of collaborators given at construction: the
 * map wrapper, view manager, worksite, file service, fab wheels and dialog factory. Callers move
 * between states by asking here for the next one. Several states receive the factory itself, so
 * they can in turn ask it for the states that follow. Each call builds a fresh state object; none
 * is cached.
 */
using System;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.AerialView.StateManagers;
using Galrinor.BoreAssist.Models;

namespace BorePlannerLite.AerialView
{
    public class AerialViewStateManagerFactory : IAerialMapStateManagerFactory
    {
        private IMapViewWrapper _mapView;
        private IAerialViewManager _aerialViewManager;
        private Worksite _worksite;
        private IBoreFileService _boreFileService;
        private IEditFab _editFab;
        private IFabWheel _addFab;
        private IUtilityFabWheel _addUtilityFab;
        /// <summary>
        /// Used only by the edit-wheel state; the add-utility and add-target states take their
        /// reset action per call instead.
        /// </summary>
        private Action<IAerialMapStateManager> _resetStateManager;
        private IInputDialogFactory _inputDialogFactory;
        /// <summary>
        /// This one thresholds object is passed to every state that takes thresholds, so they all
        /// share the same values.
        /// </summary>
        private readonly AerialTouchThresholds touchThresholds;

        public AerialViewStateManagerFactory(IMapViewWrapper mapView, IAerialViewManager aerialViewManager, Worksite worksite,
            IBoreFileService boreFileService, IFabWheel addFab,
            IEditFab editFab, IUtilityFabWheel addUtilityFab, Action<IAerialMapStateManager> resetStateManager, IInputDialogFactory inputDialogFactory)
        {
            _mapView = mapView;
            _aerialViewManager = aerialViewManager;
            _worksite = worksite;
            _boreFileService = boreFileService;
            _addFab = addFab;
            _editFab = editFab;
            _addUtilityFab = addUtilityFab;
            _resetStateManager = resetStateManager;
            _inputDialogFactory = inputDialogFactory;
            touchThresholds = new AerialTouchThresholds() { Drag = 200, ObstacleRotate = 150, Tap = 1 };
        }

        public IAerialMapStateManager AddUtilityStateManager(Point2D startPoint, Action resetStateManager)
        {
            // The add wheel is hidden before the utility-drawing state starts, so its buttons are
            // gone once that state takes over.
            _addFab.HideWheel();
            return new AddUtilityStateManager(_mapView, _worksite, _aerialViewManager, startPoint, _addUtilityFab, _boreFileService, _inputDialogFactory, touchThresholds, resetStateManager);
        }

        public IAerialMapStateManager BaseMapAerialStateManager()
        {
            return new BaseMapAerialStateManager(_mapView, _aerialViewManager, _worksite, _editFab, _addFab, _boreFileService, touchThresholds, this);
        }

        public AerialEditWheelState OpenEditFabState(Graphic graphic, Point2D currentPoint)
        {
            // Unlike the other methods, this one returns the concrete state type, and it is the
            // only one that gets the stored reset action.
            return new AerialEditWheelState(graphic, currentPoint, _worksite, _aerialViewManager, _editFab, _resetStateManager, _inputDialogFactory, _boreFileService, this);
        }

        public IAerialMapStateManager RotatingObstacleStateManager(Graphic graphic)
        {
            return new RotatingObstacleStateManager(_worksite, _mapView, graphic, _aerialViewManager, _boreFileService, touchThresholds, this);
        }

        public IAerialMapStateManager ScaleObjectStateManager(AerialObstacle obstacle)
        {
            return new ScaleObjectStateManager(obstacle, _mapView, _aerialViewManager, _worksite, _editFab, _addFab, _boreFileService, touchThresholds, this);
        }

        /// <summary>
        /// The target goes where the screen point lies on the map; the new state opens the target
        /// dialog at once.
        /// </summary>
        public IAerialMapStateManager AddTargetStateManager(Point2D targetPoint, Action resetStateManager)
        {
            // The screen point is turned into a WGS84 map point here, so the new state only ever
            // sees map coordinates.
            return new AddTargetStateManager(_aerialViewManager, _mapView.ToMapPoint(targetPoint), _addFab, resetStateManager, _inputDialogFactory);
        }

        public IAerialMapStateManager AddMetaDataStateManager(IToastDisplay toastDisplay, WorksiteMetadataType metaDataType)
        {
            // The toast display and metadata type come from the caller; the rest are the shared
            // collaborators and the factory itself.
            return new AddMetaDataStateManager(_worksite, _mapView, toastDisplay, metaDataType, _aerialViewManager, _boreFileService, _inputDialogFactory, touchThresholds, this);
        }
    }
}
