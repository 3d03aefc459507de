/*
 * Shows confirm and delete buttons beside a map point while a utility line is being added, and
 * turns their clicks into OnUtilityCompleted and OnUtilityCanceled. CenterWheelOnPoint always adds
 * the delete button and adds the confirm button only when ShowCompleteIcon is true, so that flag
 * has to be set before the call. HideWheel removes the buttons again.
 */
using System;
using Galrinor.BoreAssist.AerialView;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Xamarin.Forms;

namespace BorePlannerLite.AerialView
{
    public class AerialAddUtilityFab : IUtilityFabWheel
    {
        private readonly AbsoluteLayout parent;
        private readonly ImageButton addVertex;
        private readonly ImageButton trash;
        private readonly int buttonSize = 80;


        public AerialAddUtilityFab(AbsoluteLayout mapLayout)
        {
            this.parent = mapLayout;
            this.addVertex = FabButtonManager.CreateButton("AerialConfirmAdd", "checkmark_fab");
            this.addVertex.Clicked += OnConfirmAdd;
            this.trash = FabButtonManager.CreateButton("AerialCancelAdd", "delete");
            this.trash.Clicked += OnCancelAdd;

        }

        /// <summary>
        /// Read only by CenterWheelOnPoint, so changing it affects the next placement, not buttons
        /// already shown.
        /// </summary>
        public bool ShowCompleteIcon { get; set; }


        public bool IsVisible
        {
            // Any child past index 0 counts as shown, whatever added it; HideWheel restores the
            // single-child layout that reads false.
            get => parent.Children.Count > 1;
            set { }
        }

        public event EventHandler<EventArgs> OnUtilityCanceled;
        public event EventHandler<EventArgs> OnUtilityCompleted;

        /// <summary>
        /// True only when both events have a handler, for example after OnCanceled and OnCompleted
        /// have each been called once.
        /// </summary>
        public bool EventsPopulated => OnUtilityCanceled != null && OnUtilityCompleted != null;

        public void CenterWheelOnPoint(Point2D point)
        {
            if (this.ShowCompleteIcon)
            {
                FabButtonManager.AddAsLeftButton(point, this.addVertex, parent);
            }
            FabButtonManager.AddAsRightButton(point, this.trash, parent);
        }

        public void HideWheel()
        {
            while (parent.Children.Count > 1)
            {
                parent.Children.RemoveAt(1);
            }
            // The next utility again offers completion only after its second point.
            ShowCompleteIcon = false;
        }


        public void OnCanceled(EventHandler<EventArgs> eventHandler)
        {
            this.OnUtilityCanceled += eventHandler;
        }

        public void OnCompleted(EventHandler<EventArgs> eventHandler)
        {
            this.OnUtilityCompleted += eventHandler;
        }


        private void OnCancelAdd(object sender, EventArgs e)
        {
            // Both events pass null as their EventArgs, so handlers should rely on the sender
            // alone.
            OnUtilityCanceled?.Invoke(this, null);
        }

        private void OnConfirmAdd(object sender, EventArgs e)
        {
            OnUtilityCompleted?.Invoke(this, null);
        }

        public void ShowWheel()
        {

        }
    }
}
