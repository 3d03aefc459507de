/*
 * Draws the selected bore's profile on a SkiaSharp canvas and turns taps and drags into selection
 * and edits of the worksite. DrawBore rebuilds every view item through ProfileViewItemHelper in a
 * fixed back-to-front order and refills the hit list. Tap and OnDrag therefore see only items from
 * the latest draw, and they need a prior DrawBore. The selected item's Id survives redraws and is
 * reapplied to the new items. A drag locks onto one draggable item and ends with OnDragRelease,
 * while zoom, pan and point conversions go to the converter.
 */
using SkiaSharp;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Galrinor.BoreAssist.Dtos;
using System.Collections.Generic;
using System.Linq;
using System;
using MoreLinq;

namespace Galrinor.BoreAssist.ProfileView
{
    public class ProfileViewManager : IProfileViewManager
    {
        readonly float _scale;
        readonly Worksite _worksite;
        readonly DrawHelper _drawHelper;
        
        private readonly IPointConverter _pointConverter;
        private List<IProfileViewItem> _hitList;
        private readonly RigConfiguration _rigConfig;

        private string _selectedItem;

        public ICanvasDelegatorProvider CanvasDelegatorProvider { get; set; }

        /// <summary>
        /// When no rig configuration is given, metric distance units are used.
        /// </summary>
        public ProfileViewManager(float scale, SKSize scaledSize, Worksite worksite) :
            this(scale, scaledSize, worksite, new RigConfiguration { DistanceUnitType = RigConfigurationEnums.DistanceUnitType.Metric })
        {

        }
        /// <summary>
        /// Starts at 50. The size-based constructor and DrawBore(size, canvas) replace it with 5%
        /// of the width, but the converter-based constructor keeps 50 until such a draw.
        /// </summary>
        private float _dragThreshold = 50;

        public ProfileViewManager(float scale, SKSize scaledSize, Worksite worksite,
            RigConfiguration config)
        {
            _worksite = worksite;
            _dragThreshold = CalculateDragThreshold(scaledSize.Width);
            _scale = scale;
            _drawHelper = new DrawHelper();
            _rigConfig = config;
            _pointConverter = new ProfileViewPointConverter(scaledSize, _scale, _worksite, config);
            CanvasDelegatorProvider = new CanvasDelegatorProvider();
        }

        /// <summary>
        /// Uses the given converter as is and leaves the drag threshold at its initial value.
        /// </summary>
        public ProfileViewManager(float scale, IPointConverter converter, Worksite worksite, RigConfiguration config)
        {
            _scale = scale;
            _worksite = worksite;
            _drawHelper = new DrawHelper();
            _rigConfig = config;
            _pointConverter = converter;
            CanvasDelegatorProvider = new CanvasDelegatorProvider();
        }

        public void DrawBore(SKSize size, SKCanvas canvas)
        {
            // The threshold follows the canvas width; for example, a 1000 px wide canvas gives 50
            // px.
            _dragThreshold = CalculateDragThreshold(size.Width);

            _pointConverter.SetCanvasScale(size);
            DrawBore(canvas);
        }

        public void DrawBore(SKCanvas canvas)
        {
            // Y scaling is reset from the worksite on every draw, before any point is converted.
            _pointConverter.ResetYScaling(_worksite);
            ICanvasDelegator theCanvas = CanvasDelegatorProvider.Delegator(canvas);
            theCanvas.Scale(_scale);
            theCanvas.Clear(SKColors.White);
            // A new hit list each draw means items from the previous draw can no longer be tapped
            // or dragged.
            _hitList = new List<IProfileViewItem>();
            ProfileViewItemHelper viewHelper = new ProfileViewItemHelper(_pointConverter);
            viewHelper.ElevationLines(_worksite.SelectedBore).ForEach(line =>
            {
                _drawHelper.Draw(theCanvas, line);
            });
            StartPoint startPoint = viewHelper.StartSymbol(_worksite.SelectedBore);
            _drawHelper.Draw(theCanvas, startPoint);
            EndPoint endPoint = viewHelper.StopSymbol(_worksite.SelectedBore);
            _drawHelper.Draw(theCanvas, endPoint);
            List<TargetPoint> targetPoints = viewHelper.TargetPoints(_worksite.SelectedBore).ToList();
            targetPoints.ForEach(point => {
                // Selection is matched by Id because every draw builds fresh item objects.
                if(point.Id() == _selectedItem)
                {
                    point.IsSelected = true;
                }
                _drawHelper.Draw(theCanvas, point);
            });
            Topography topography =
                viewHelper.Topography(_worksite.SelectedBore.TopographyPoints);
            topography.TopographyPoints().ForEach(point => {
                if(point.Id() == _selectedItem)
                {
                    point.IsSelected = true;
                }
                _drawHelper.Draw(theCanvas, point);
            });
            if (topography.Path() != null)
            {
                _drawHelper.Draw(theCanvas, topography);
            }
            
            BoreLine boreLine = viewHelper.BoreLine(_worksite.SelectedBore);
            _drawHelper.Draw(theCanvas, boreLine);

            LineItems overbends = viewHelper.Overbends(_worksite.SelectedBore);
            _drawHelper.Draw(theCanvas, overbends);
            
            LineItems collisions = viewHelper.Collisions(_worksite);

            // The collision layer is skipped when its segments produce no path points.
            if (collisions.Path().PointCount > 0)
            {
                _drawHelper.Draw(theCanvas, collisions);
            }

            // UtilityPoints and ObstaclePoints return lists, so the instances marked selected and
            // drawn here are the same ones added to the hit list.
            IEnumerable<UtilityPoint> utilityViews = viewHelper.UtilityPoints(_worksite);
            utilityViews.ForEach(utility => {
                if(utility.Id() == _selectedItem)
                {
                    utility.IsSelected = true;
                }
                _drawHelper.Draw(theCanvas, utility);
            });
            IEnumerable<ProfileView.ObstaclePoint> obstacleViews = viewHelper.ObstaclePoints(_worksite);
            obstacleViews.ForEach(obstacle => {
                if (obstacle.Id() == _selectedItem)
                {
                    obstacle.IsSelected = true;
                }
                _drawHelper.Draw(theCanvas, obstacle);
            });
            viewHelper.XScaleMarks(_worksite.SelectedBore).ForEach(mark => {
                _drawHelper.Draw(theCanvas, mark);
            });
            // Only target, utility, topography and obstacle items go into the hit list. Grid
            // lines, start and end symbols and the bore line cannot be tapped or dragged.
            _hitList.AddRange(targetPoints);
            _hitList.AddRange(utilityViews);
            _hitList.AddRange(topography.TopographyPoints());
            _hitList.AddRange(obstacleViews);
        }

        public Point3D ToBorePathPoint(SKPoint point)
        {
            return _pointConverter.ToBorePathPoint(point);
        }

        public void Zoom(float zoomDelta, double xPosition)
        {
            _pointConverter.Zoom(zoomDelta, xPosition);
        }

        public void Pan(double xDelta)
        {
            _pointConverter.Pan(xDelta);
        }

        public IEnumerable<RodTableValues> GetRodTableValues()
        {
            return RodTableValuesService.RodTableValues(_worksite, _rigConfig);
        }

        public IProfileViewItem Tap(double x, double y)
        {
            // Type takes priority over distance: target, then utility, then topography, then
            // obstacle. Distance only picks among hits of the chosen type. For example, a tap
            // hitting a utility and a closer obstacle selects the utility.
            List<IProfileViewItem> itemsHit = _hitList.Where(it => it.InHitArea(new SKPoint(Convert.ToSingle(x), Convert.ToSingle(y)))).ToList();
            if (itemsHit.Any())
            {
                if (itemsHit.Any(IsOfType<TargetPoint>))
                {
                    var target = GetClosest<TargetPoint>(x, y, itemsHit);
                    _selectedItem = target.Id();
                    return target;
                }
                else if (itemsHit.Any(IsOfType<UtilityPoint>))
                {
                    var util = GetClosest<UtilityPoint>(x, y, itemsHit);
                    _selectedItem = util.Id();
                    return util;
                }
                else if (itemsHit.Any(IsOfType<TopographyPoint>))
                {
                    var top = GetClosest<TopographyPoint>(x, y, itemsHit);
                    _selectedItem = top.Id();
                    return top;
                }
                // This is reached when no target, utility or topography point was hit.
                var obstacle = GetClosest<ObstaclePoint>(x, y, itemsHit);
                _selectedItem = obstacle.Id();
                return obstacle;
            }
            return null;
            
        }

        /// <summary>
        /// MoreLinq's MinBy returns every item tied at the minimum distance, and First takes the
        /// earliest of them in hit-list order.
        /// </summary>
        private static IProfileViewItem GetClosest<T>(double x, double y, List<IProfileViewItem> itemsHit)
        {
            return itemsHit.Where(IsOfType<T>)
                        .MinBy(item => item.GetCartesianDistance(x, y)).First();
        }

        public double GetBoreDepthAtSKPoint(SKPoint skPoint)
        {
            return _pointConverter.GetBoreDepthAtSKPoint(_worksite.SelectedBore, skPoint);
        }

        public double GetDepthFromCenterLine(BorePath bore, double boreX, 
            double depthRelativeToTopography)
        {
            return _pointConverter.GetDepthFromCenterLine(bore, boreX, depthRelativeToTopography);
        }
        private static bool IsOfType<T>(IProfileViewItem item)
        {
            // Requires an exact type match, so subclasses of T are not counted.
            return item.GetType() == typeof(T);
        }
        public DragDetails DragDetails;

        public bool OnDrag(SKPoint point)
        {
            // The item is picked once, on the first call that hits a draggable. It is the first
            // match in hit-list order, not the closest. Later calls keep moving it even after the
            // pointer leaves its hit area.
            if (DragDetails == null)
            {
                IDraggable draggable = _hitList.FirstOrDefault(it => it.InHitArea(point) && it is IDraggable) as IDraggable;
                if (draggable != null)
                {
                    DragDetails = new DragDetails(draggable, point, _dragThreshold);
                }
            }
            if (DragDetails != null)
            {
                _selectedItem = DragDetails.DragItem.Id();
                DragDetails.Track(point);
                // While DragDetails reports locked, the point is only tracked and the item does
                // not move. The return value is true whenever a drag is in progress.
                if (!DragDetails.IsLocked())
                {
                    DragDetails.DragItem.OnDrag(point, _pointConverter.ToBorePathPoint(point), _worksite);
                }
            }
            return DragDetails != null;
        }

        public void OnDragRelease()
        {
            // Releasing clears the selection and drag state. It then calls
            // AdjustTopographyToCoverAllBorePoints on the selected bore.
            if (DragDetails != null)
            {
                DragDetails.DragItem.OnDragRelease();
                _selectedItem = null;
                DragDetails = null;
                _worksite.SelectedBore.AdjustTopographyToCoverAllBorePoints();
            }
        }

        private float CalculateDragThreshold(float screenWidth)
        {
            return screenWidth * 0.05f;
        }

        public void DeselectItem()
        {
            _selectedItem = null;
        }
    }
}
