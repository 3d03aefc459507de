using System.Collections.Generic;
using System.Linq;
using BorePlannerLite.Services;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.ProfileView;
using SkiaSharp;
using Xamarin.Forms;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// Side profile of the selected bore and its rod-by-rod table. Drawing, taps, drags, pan and
    /// zoom go to a profile-view manager, which is built at the first draw for the canvas size and
    /// dropped when the page's size changes.
    /// </summary>
    public class BorePathProfileViewModel : BaseViewModel
    {
        private readonly Worksite _worksite;
        private readonly float _scale;
        private readonly RigConfiguration _rigConfiguration;
        private IProfileViewManager _manager;
        private SKSize _fittedSize;
        private bool _rodValuesAreCurrent;

        public BorePathProfileViewModel(Worksite worksite, float scale, RigConfiguration rigConfiguration)
        {
            _worksite = worksite;
            _scale = scale;
            _rigConfiguration = rigConfiguration;
        }

        private List<RodTableValues> rodValues = new List<RodTableValues>();
        public List<RodTableValues> RodValues { get => rodValues; private set => SetProperty(ref rodValues, value); }

        private bool hasOverbend;
        public bool HasOverbend { get => hasOverbend; private set => SetProperty(ref hasOverbend, value); }

        private bool hasCollision;
        public bool HasCollision { get => hasCollision; private set => SetProperty(ref hasCollision, value); }

        /// <summary>
        /// Draws the profile. A new manager or a new canvas size fits the drawing to the size and
        /// sets the drag threshold from its width; later draws of one size keep the fit, so pan and
        /// zoom last. The rod table is rebuilt after a draw only when it was invalidated, not on
        /// every repaint of a pan or drag.
        /// </summary>
        public void Draw(SKSize size, SKCanvas canvas)
        {
            if (_manager == null)
            {
                var converter = new ProfileViewPointConverter(size, _scale, _worksite, _rigConfiguration);
                _manager = DependencyService.Resolve<IProfileViewManagerFactory>().CreateManager(_scale, converter, _worksite, _rigConfiguration);
                _fittedSize = SKSize.Empty;
            }
            if (size != _fittedSize)
            {
                _fittedSize = size;
                _manager.DrawBore(size, canvas);
            }
            else
            {
                _manager.DrawBore(canvas);
            }

            if (!_rodValuesAreCurrent)
            {
                RodValues = _manager.GetRodTableValues().ToList();
                HasOverbend = RodValues.Any(r => r.Highlight == Highlight.Overbend);
                HasCollision = RodValues.Any(r => r.Highlight == Highlight.Collision);
                _rodValuesAreCurrent = true;
            }
        }

        /// <summary>
        /// The item under the point, or null for empty space or before the first draw.
        /// </summary>
        public IProfileViewItem Tap(float x, float y)
        {
            return _manager?.Tap(x, y);
        }

        public void Zoom(float zoomDelta, double xPosition)
        {
            _manager?.Zoom(zoomDelta, xPosition);
        }

        public void Pan(double xDelta)
        {
            _manager?.Pan(xDelta);
        }

        public void DragItem(SKPoint point)
        {
            _manager?.OnDrag(point);
        }

        public void StopDragging()
        {
            _manager?.OnDragRelease();
        }

        /// <summary>
        /// Removes the model item the view item draws from the bore or the worksite.
        /// </summary>
        public void DeleteItem(IProfileViewItem item)
        {
            var bore = _worksite.SelectedBore;
            switch (item.GetBoreItemParent())
            {
                case Galrinor.BoreAssist.Models.TargetPoint target:
                    bore.RemoveTargetPoint(target);
                    break;
                case Galrinor.BoreAssist.Models.TopographyPoint topographyPoint:
                    bore.RemoveTopographyPoint(topographyPoint);
                    break;
                case Utility utility:
                    _worksite.Utilities.Remove(utility);
                    break;
                case IObstacle obstacle:
                    _worksite.Obstacles.Remove(obstacle);
                    break;
            }
            _manager?.DeselectItem();
            _rodValuesAreCurrent = false;
        }

        public Point3D ConvertToBorePathPoint(SKPoint point)
        {
            return _manager.ToBorePathPoint(point);
        }

        /// <summary>
        /// Height of the point relative to the ground at its distance: negative below ground.
        /// </summary>
        public double GetDepthAtLocation(SKPoint point)
        {
            return _manager.GetBoreDepthAtSKPoint(point);
        }

        /// <summary>
        /// Lets the next draw rebuild the rod table, after the plan changed. The view calls this
        /// when its wheel closes, so the item the tap selected is no longer drawn selected.
        /// </summary>
        public void InvalidateRodByRod()
        {
            _manager?.DeselectItem();
            _rodValuesAreCurrent = false;
        }

        /// <summary>
        /// Drops the manager so the next draw builds one for the new canvas size.
        /// </summary>
        public void InvalidateManager()
        {
            _manager = null;
            _rodValuesAreCurrent = false;
        }
    }
}
