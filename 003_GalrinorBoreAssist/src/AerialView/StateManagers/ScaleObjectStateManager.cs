/*
 * A base map touch state that keeps one obstacle's scale handles visible while it is being
 * resized. It reuses the base press, move and release handling, then shows that obstacle's handles
 * again after moves and releases on a scale handle. Releasing anywhere else hides all scale
 * handles and returns a new base map state from the factory.
 */
using System;
using System.Threading.Tasks;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class ScaleObjectStateManager : BaseMapAerialStateManager
    {
        AerialObstacle _obstacle;
        public ScaleObjectStateManager(AerialObstacle aerialObstacle, IMapViewWrapper mapView, IAerialViewManager aerialViewManager,
            Worksite worksite, IEditFab editWheel, IFabWheel addWheel, IBoreFileService boreFileService, AerialTouchThresholds touchThresholds, IAerialMapStateManagerFactory stateManagerFactory) :
            base(mapView, aerialViewManager, worksite, editWheel, addWheel, boreFileService, touchThresholds, stateManagerFactory)
        {
            _obstacle = aerialObstacle;
            // The handles are shown as soon as the state is created.
            RestoreHandles();
        }

        public override async Task<IAerialMapStateManager> Move(Point2D currentPosition)
        {
            var state= await BaseMove(currentPosition);
            // DrawWorksite, run during drags, clears the scale-handle overlay, so the handles must
            // be shown again after each move.
            if (IsScaleHandle)
            {
                RestoreHandles();
            }
            return state;
        }

        public override async Task<IAerialMapStateManager> Release(Point2D currentPosition)
        {   
            // Read before BaseRelease, because that call resets _editGraphic to null.
            var isScale = IsScaleHandle;
            await BaseRelease(currentPosition);

            if (isScale)
            {
                RestoreHandles();
                return this;
            }

            ClearState();
            return _stateManagerFactory.BaseMapAerialStateManager();
        }

        /// <summary>
        /// This replaces the base behaviour instead of extending it: it hides the scale handles,
        /// and the add and edit wheels stay as they are.
        /// </summary>
        public override void ClearState()
        {
             _aerialViewManager.HideScaleHandles();
        }

        private bool IsScaleHandle => _editGraphic != null && _editGraphic.Attributes["Name"].ToString()== AerialViewConstants.ScaleHandle;

        private void RestoreHandles()
        {
            _aerialViewManager.ShowScaleHandles(_obstacle.Obstacle.Id);
        }
    }
}
