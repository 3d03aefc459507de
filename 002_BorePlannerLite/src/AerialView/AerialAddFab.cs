/*
 * Places a single add-utility button at a map point and reports that point when the button is
 * pressed. CenterWheelOnPoint remembers the point and hands the button to FabButtonManager with
 * the parent layout; a click then raises OnAddUtility carrying the remembered point, so
 * CenterWheelOnPoint must run before a click reports a meaningful location.
 */
using Galrinor.BoreAssist.AerialView;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using System;
using Xamarin.Forms;

namespace BorePlannerLite.AerialView
{
    public class AerialAddFab : IFabWheel
    {
        private readonly AbsoluteLayout parent;
        private readonly ImageButton utilityAdd;
        private bool _isVisible = false;
        Point2D centerPoint;
        public event EventHandler<Point2D> OnAddUtility;

        public AerialAddFab(AbsoluteLayout mapLayout)
        {
            this.parent = mapLayout;
            utilityAdd = FabButtonManager.CreateButton("AerialAddUtility", "utility");
            utilityAdd.Clicked += OnAddUtilityClicked;
        }


        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
            }
        }


        public bool EventsPopulated => OnAddUtility != null;


        public void CenterWheelOnPoint(Point2D point)
        {
            this.centerPoint = point;
            FabButtonManager.AddAsLeftButton(point, utilityAdd, parent);
            IsVisible = true;
        }

        public void HideWheel()
        {
            // Keeps child 0, which this class never adds, and removes index 1 repeatedly until
            // only that child remains; an empty or single-child layout is left as it is.
            while (parent.Children.Count > 1)
            {
                parent.Children.RemoveAt(1);
            }
            IsVisible = false;
        }


        public void ShowWheel()
        {
            
        }

        private void OnAddUtilityClicked(object sender, EventArgs e)
        {
            OnAddUtility?.Invoke(this, this.centerPoint);
        }
    }
}
