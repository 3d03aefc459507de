/*
 * Mode that exists only while a target input dialog is open. Construction starts an in-progress
 * target at the given point and shows the dialog. Pointer events are ignored, and both saving and
 * cancelling the dialog tear the mode down through ClearState.
 */
using Esri.ArcGISRuntime.Geometry;
using System;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class AddTargetStateManager : IAerialMapStateManager
    {
        private readonly IFabWheel _addWheel;
        private readonly IAerialViewManager _aerialViewManager;
        private readonly Action _resetStateManager;

        public AddTargetStateManager(
            IAerialViewManager aerialViewManager,
            MapPoint targetPoint, 
            IFabWheel addWheel, 
            Action resetStateManager,
            IInputDialogFactory inputDialogFactory) 
        {
            _addWheel = addWheel;
            _aerialViewManager = aerialViewManager;
            _resetStateManager = resetStateManager;

            aerialViewManager.StartAddTarget(targetPoint);
            inputDialogFactory.ShowTargetInputDialog(targetPoint, OnAddTargetComplete, OnAddTargetCancelled);
        }

        /// <summary>
        /// Pointer input is swallowed while the dialog is up; every handler returns this.
        /// </summary>
        public async System.Threading.Tasks.Task<IAerialMapStateManager> Move(Point2D point)
        {
            return this;
        }

        public async System.Threading.Tasks.Task<IAerialMapStateManager> Press(Point2D point)
        {
            return this;
        }

        public async System.Threading.Tasks.Task<IAerialMapStateManager> Release(Point2D point)
        {
            return this;
        }

        /// <summary>
        /// Hides the add wheel, drops the in-progress target and redraws the worksite. It then
        /// calls the reset callback last so the owner leaves this mode.
        /// </summary>
        public void ClearState()
        {
            _addWheel.HideWheel();
            _aerialViewManager.RemoveInProgressTarget();
            _aerialViewManager.DrawWorksite();
            _resetStateManager();
        }

        private void OnAddTargetComplete(object sender, SavedEventArgs e)
        {
            ClearState();
        }

        private void OnAddTargetCancelled(object sender, EventArgs e)
        {
            ClearState();
        }
    }
}
