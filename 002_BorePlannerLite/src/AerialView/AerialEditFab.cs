/*
 * Shows edit and delete buttons beside a selected map item and turns their clicks into events that
 * carry that item. ShowEditWheel records the item and hides the edit button for targets.
 * CenterWheelOnPoint then adds both buttons to the map layout around a screen point, and HideWheel
 * takes them off again. Callers register handlers with the AddOn methods before the buttons are
 * clicked.
 */
using System;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.AerialView
{
    public class AerialEditFab : IEditFab, IFabWheel
    {
        private readonly int buttonSize = 80;

        private AbsoluteLayout parent;
        private IAerialSelectable selected;
        private ImageButton deleteButton;
        private ImageButton editButton;
        public event EventHandler<SelectableEventArgs> OnSelectedDelete;
        public event EventHandler<SelectableEventArgs> OnSelectedEdit;
        public event EventHandler<SelectableEventArgs> OnSelectedRotate;
        public event EventHandler<SelectableEventArgs> OnSelectedScale;

        /// <summary>
        /// True once both the delete and edit handlers are assigned; the rotate and scale events
        /// are not checked.
        /// </summary>
        public bool EventsPopulated => OnSelectedDelete != null && OnSelectedEdit != null;

        /// <summary>
        /// Treats the layout's first child as permanent, so any further child, such as these
        /// buttons, makes the wheel count as shown.
        /// </summary>
        public bool IsVisible { get { return parent.Children.Count > 1; } set { } }

        public AerialEditFab(AbsoluteLayout mapLayout)
        {
            parent = mapLayout;

            deleteButton = FabButtonManager.CreateButton("AerialDelete", "delete");
            deleteButton.Clicked += DoDelete;
            editButton = FabButtonManager.CreateButton("AerialEdit", "edit");
            editButton.Clicked += DoEdit;
        }

        private void DoDelete(object sender, EventArgs e)
        {
            // Sends the item ShowEditWheel last stored, which is null if ShowEditWheel has not
            // been called yet.
            OnSelectedDelete?.Invoke(this, new SelectableEventArgs() { AerialSelectable = selected });
        }

        private void DoEdit(object sender, EventArgs e)
        {
            OnSelectedEdit?.Invoke(this, new SelectableEventArgs() { AerialSelectable = selected });
        }

        public void AddOnSelectedDelete(EventHandler<SelectableEventArgs> eventHandler)
        {
            // Assigns rather than adds, so a second call replaces the earlier handler instead of
            // joining it.
            OnSelectedDelete = eventHandler;
        }

        public void AddOnSelectedEdit(EventHandler<SelectableEventArgs> eventHandler)
        {
            OnSelectedEdit = eventHandler;
        }

        public void AddOnSelectedRotate(EventHandler<SelectableEventArgs> eventHandler)
        {
        }

        public void AddOnSelectedScale(EventHandler<SelectableEventArgs> eventHandler)
        {
        }

        public void CenterWheelOnPoint(Point2D point)
        {
            // The layout position comes from the shared button manager, which puts edit to the
            // left of the point and delete to the right.
            FabButtonManager.AddAsLeftButton(point, editButton, parent);
            FabButtonManager.AddAsRightButton(point, deleteButton, parent);
        }

        public void HideWheel()
        {
            // Removes every child after the first, not only the two buttons, so any other view
            // added to the layout is removed too.
            while (parent.Children.Count > 1)
            {
                parent.Children.RemoveAt(1);
            }
        }

        public void ShowEditWheel(Graphic graphic, IAerialSelectable selectable)
        {
            selected = selectable;
            // The graphic argument is not read; only the selectable's type decides whether the
            // edit button shows.
            editButton.IsVisible = !(selectable is AerialTarget);
        }

        public void ShowWheel()
        {
        }
    }
}
