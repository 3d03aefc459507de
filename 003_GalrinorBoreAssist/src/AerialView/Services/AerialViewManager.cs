/*
 * Draws and edits a worksite on the aerial map. DrawWorksite fills in any missing start and end
 * locations of the selected bore, then clears and refills each overlay from the worksite's data.
 * Methods that change worksite data end by calling it, so everything is redrawn after each edit.
 * Utility and target placement are handed to helper managers that share the same overlay service.
 * Start and end moves pass through the bore end-point manager before the redraw. Scale handles and
 * the temporary graphic are toggled directly on their overlays.
 */
using System.Collections.Generic;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using System.Linq;
using System.Drawing;
using Galrinor.BoreAssist.dorrovan;
using Esri.ArcGISRuntime.UI;

namespace Galrinor.BoreAssist.AerialView.Services
{
    public class AerialViewManager : IAerialViewManager
    {
        private Worksite _worksite;
        private IAerialViewOverlayService _aerialService;
        private ICoordinateService _coordinateService;

        private AddUtilityManager _addUtilityManager;
        private AddTargetManager _addTargetManager;
        private IUpdateBoreEndPointsManager _updateEndPointManager;
        public Geometry MapBoundingGeometry => _aerialService.GetMapBoundingGeometry();
        public List<MapPoint> InProgressUtilityPoints => _addUtilityManager.InProgressUtilityPoints;

        /// <summary>
        /// A fresh list of the eleven overlays, in this fixed order, is built on every read.
        /// </summary>
        public List<GraphicsOverlay> Overlays => new List<GraphicsOverlay> { _aerialService.CenterlineOverlay, _aerialService.ObstacleOverlay, _aerialService.BorePathOverlay,
            _aerialService.TargetOverlay,_aerialService.UtilityOverlay,_aerialService.StartEndOverlay, _aerialService.AnnotationOverlay,_aerialService.PinpointOverlay,_aerialService.TieDownOverlay,_aerialService.TemporaryGraphicOverlay, _aerialService.ScaleHandleOverlay};
        public bool IsAddingUtility => _addUtilityManager.IsAddingUtility;

        public AerialViewManager(Worksite worksite, IAerialViewOverlayService aerialService, ICoordinateService coordinateService)
        {
            _worksite = worksite;
            _aerialService = aerialService;
            _coordinateService = coordinateService;
            _addUtilityManager = new AddUtilityManager(_aerialService);
            _updateEndPointManager = new UpdateBoreEndPointsManager(_coordinateService);
            _addTargetManager = new AddTargetManager(_aerialService);
        }

        public void DrawWorksite()
        {
            var bore = _worksite.SelectedBore;
            // Missing locations are filled in and written back to the bore. The start comes from
            // the factory default. The end is computed due east of the start at the centerline
            // distance, so the start must be set first.
            bore.StartLocation = bore.StartLocation ?? BoreLocationDefaults.CalrivioFactory();
            bore.EndLocation = bore.EndLocation ?? _coordinateService.GetLocationStraightEastFromLocation(bore.StartLocation, bore.CenterLineDistance);

            _aerialService.UpdateStartLocation(bore.StartLocation.Latitude, bore.StartLocation.Longitude);
            _aerialService.UpdateEndLocation(bore.EndLocation.Latitude, bore.EndLocation.Longitude);

            // The rod-by-rod plan points are converted to map points relative to the bore. They
            // are drawn together with the bore's overbends and the worksite's hazard collisions.
            List<MapPoint> mapPoints = _coordinateService.GetMapPointsFromPoint3DList( bore, bore.GetRodByRodPlan());
            _aerialService.DrawRodPath( mapPoints, bore.GetOverbends(), DORROVANHelper.HazardCollisions(_worksite));

            // Each Draw step clears its overlay before adding items again, so repeated redraws do
            // not stack duplicate graphics.
            DrawTargetPoints(bore.TargetPoints);
            DrawUtilities(_worksite.Utilities);
            DrawObstacles(_worksite.Obstacles);
            DrawAnnotations(_worksite.Annotations);
            DrawPinpoints(_worksite.Pinpoints);
            DrawTieDowns(_worksite.TieDowns);
        }

        private void DrawTieDowns(List<TieDown> worksiteTieDowns)
        {
            _aerialService.TieDownOverlay?.Graphics.Clear();
            foreach(var tieDown in worksiteTieDowns)
            {
                _aerialService.AddTieDown(tieDown);
            }
        }

        /// <summary>
        /// Starting and continuing a utility use the same call; the first accepted point begins the
        /// line.
        /// </summary>
        public void StartAddUtility(MapPoint mapPoint)
        {
            _addUtilityManager.AddInProgressUtility(mapPoint);
        }

        public void RemoveInProgressUtility()
        {
            _addUtilityManager.RemoveInProgressUtility();
        }

        public void ContinueAddUtility(MapPoint nextUtilityPoint)
        {
            _addUtilityManager.AddInProgressUtility(nextUtilityPoint);
        }

        /// <summary>
        /// The end-point manager changes the worksite first. The full redraw then moves the path
        /// and targets to follow the new start.
        /// </summary>
        public void UpdateStartPoint(MapPoint newStartMapPoint)
        {
            _updateEndPointManager.UpdateStartPoint(_worksite, new Location(newStartMapPoint));
            DrawWorksite();
        }

        public void UpdateEndPoint(MapPoint newEndMapPoint)
        {
            _updateEndPointManager.UpdateEndPoint(_worksite, new Location(newEndMapPoint));
            DrawWorksite();
        }

        public void StartAddTarget(MapPoint mapPoint)
        {
            _addTargetManager.StartAddTarget(mapPoint);
        }

        public void RemoveInProgressTarget()
        {
            _addTargetManager.RemoveInProgressTarget();
        }

        /// <summary>
        /// Only handles whose "Id" attribute matches are made visible; the others keep their
        /// current visibility.
        /// </summary>
        public void ShowScaleHandles(string graphicId)
        {
            foreach (Graphic graphic in _aerialService.ScaleHandleOverlay.Graphics)
            {
                // Every graphic on the scale-handle overlay is expected to carry an "Id"
                // attribute.
                if (graphic.Attributes["Id"].ToString()==graphicId)
                {
                    graphic.IsVisible = true;
                }
            }
        }

        public void HideScaleHandles()
        {
            foreach (Graphic graphic in _aerialService.ScaleHandleOverlay.Graphics)
            {
                graphic.IsVisible = false;
            }
        }

        public void AddToTemp(MapPoint mapPoint,Color color)
        {
            _aerialService.AddToTemporaryGraphic(new Location(mapPoint),color);
        }
        
        public void ClearTempGraphic()
        {
            _aerialService.ClearTemporaryGraphic();
        }

        private void DrawUtilities(List<Utility> utilities)
        {
            _aerialService.UtilityOverlay?.Graphics.Clear();
            foreach (var utility in utilities)
            {
                _aerialService.AddUtility(utility);
            }
        }

        private void DrawTargetPoints(List<TargetPoint> targetPoints)
        {
            // Target points are held relative to the selected bore and are converted into map
            // locations through the coordinate service.
            var bore = _worksite.SelectedBore;
           
            _aerialService.TargetOverlay?.Graphics.Clear();

            foreach (var targetPoint in targetPoints)
            {
                var targetLocation = _coordinateService.GetLocationFromPoint3D(bore, targetPoint);
                _aerialService.AddTargetPoint(targetLocation, targetPoint);
            }
        }

        private void DrawObstacles(List<IObstacle> obstacles)
        {
            _aerialService.ObstacleOverlay?.Graphics.Clear();
            // The scale-handle overlay is cleared together with the obstacles on every redraw.
            _aerialService.ScaleHandleOverlay?.Graphics.Clear();

            foreach (var obstacle in obstacles) {
               _aerialService.AddObstacle(obstacle);
            }
        }

        private void DrawAnnotations(List<Annotation> annotations)
        {
            _aerialService.AnnotationOverlay?.Graphics.Clear();

            foreach (var annotation in annotations)
            {
                _aerialService.AddAnnotation(annotation);
            }
        }

        private void DrawPinpoints(List<Pinpoint> pinpoints)
        {
            _aerialService.PinpointOverlay?.Graphics.Clear();

            foreach (var pinpoint in pinpoints)
            {
                _aerialService.AddPinpoint(pinpoint);
            }
        }

        /// <summary>
        /// Finds the obstacle whose Id equals the graphic's "Id" attribute. Circles are left
        /// unchanged. For any other type, each point of the edited polygon's first part becomes one
        /// vertex Location, and then the worksite is redrawn.
        /// </summary>
        public void UpdateObstacle(Graphic editingGraphic)
        {
            var obstacle = _worksite.Obstacles.FirstOrDefault(a => a.Id == editingGraphic.Attributes["Id"].ToString());
            if (obstacle.Type == ObstacleType.Circle) { return; }
            var polygon = editingGraphic.Geometry as Polygon;
            obstacle.Vertices = polygon.Parts[0].Points.Select(a => new Location(a)).ToList();
            DrawWorksite();
        }
    }
}
