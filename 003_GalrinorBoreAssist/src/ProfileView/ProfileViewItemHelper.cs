/*
 * Builds the drawable profile items for a bore by converting bore-space points to canvas points
 * through the injected IPointConverter. Each method reads a BorePath or Worksite and returns new
 * view objects. These are the start and end symbols, indexed target and topography points, grid
 * lines, the rod-by-rod bore line, utility and obstacle markers where they meet the rod plan, and
 * overbend and collision segments. Apart from the converter and two intersection calculators it
 * keeps no state, so results follow the converter's current scale and pan.
 */
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using Galrinor.BoreAssist.dorrovan;

namespace Galrinor.BoreAssist.ProfileView
{
    public class ProfileViewItemHelper
    {
        public IPointConverter PointConverter { get; set; }

        private UtilityIntersections _utilityIntersections = new UtilityIntersections();
        private ObstacleIntersection _obstacleIntersections = new ObstacleIntersection();

        public ProfileViewItemHelper(IPointConverter pointConverter)
        {
            PointConverter = pointConverter;
        }

        public StartPoint StartSymbol(BorePath borePath)
        {
            // The start symbol takes the converter's zero point for X but the bore start's canvas
            // Y, and it is rotated by the angle of the first rod.
            SKPoint point = PointConverter.ZeroPoint();
            double entryAngle = GetBoreLineEntryAngle(borePath);
            SKPoint borePathPoint = PointConverter.ToSkPoint(borePath.Start);
            return new StartPoint(point.X, borePathPoint.Y, entryAngle);
        }

        public EndPoint StopSymbol(BorePath borePath)
        {
            SKPoint point = PointConverter.ToSkPoint(borePath.End);
            return new EndPoint(point.X, point.Y);
        }

        public IEnumerable<TargetPoint> TargetPoints(BorePath borePath)
        {
            List<Models.TargetPoint> targetPoints = borePath.TargetPoints;
            // A null or empty list yields nothing. Each index is the point's position in the
            // bore's list, so view items line up with model items. As an iterator, this runs only
            // when the result is enumerated.
            if (borePath.TargetPoints != null && targetPoints.Any())
            {
                for (int index=0; index<targetPoints.Count(); index++)
                {
                    Models.TargetPoint boreTargetPoint = targetPoints.ElementAt(index);
                    SKPoint point = PointConverter.ToSkPoint(boreTargetPoint);
                    yield return new TargetPoint(point, index, boreTargetPoint);
                }
            }
        }

        public ProfileView.Topography Topography(IEnumerable<Models.TopographyPoint> boreTopographyPoints)
        {
            List<ProfileView.TopographyPoint> points = new List<ProfileView.TopographyPoint>();
            int index = 0;
            // Null input gives a Topography with no points. Otherwise the indexes count from 0 in
            // input order.
            if (boreTopographyPoints != null)
            {
                foreach (Models.TopographyPoint boreTopographyPoint in boreTopographyPoints)
                {
                    points.Add(new ProfileView.TopographyPoint(
                        PointConverter.ToSkPoint(boreTopographyPoint.RelativeBorePoint), index, boreTopographyPoint));
                    index++;
                }
            }
            return new ProfileView.Topography(points);
        }

        public IEnumerable<HorizontalGridLine> ElevationLines(Models.BorePath borePath)
        {
            return PointConverter.ElevationLines(borePath);
        }

        public IEnumerable<VerticalGridLine> XScaleMarks(BorePath borePath)
        {
            return  PointConverter.XScaleMarks(borePath);
        }

        public ProfileView.BoreLine BoreLine(BorePath borePath)
        {
            // Each rod-plan point becomes one canvas point, kept in plan order.
            IEnumerable<RodPoint> borePoints = RodByRod.RodPlan(borePath);
            List<ProfileViewRodPoint> rodPoints = new List<ProfileViewRodPoint>();
            borePoints.ForEach(point => {
                SKPoint borePathPoint = PointConverter.ToSkPoint(point);
                rodPoints.Add(new ProfileViewRodPoint(borePathPoint));
            });
            
            return new BoreLine(rodPoints);
        }

        public IEnumerable<UtilityPoint> UtilityPoints(Worksite worksite)
        {
            List<UtilityPoint> result = new List<UtilityPoint>();
            IEnumerable<RodPoint> rodPlan = RodByRod.RodPlan(worksite.SelectedBore);
            worksite.Utilities.ForEach(utility =>
            {
                // A utility yields one marker for each intersection with the rod plan, so a
                // utility crossed twice is drawn twice. Radius and clearance go through separate X
                // and Y conversions because each axis has its own scale.
                _utilityIntersections.Intersections(utility, rodPlan, worksite.SelectedBore).ForEach
                    (intersection =>
                {
                    SKPoint point = PointConverter.ToSkPoint(intersection);
                    float xRadius = PointConverter.ConvertLengthX(utility.Diameter / 2);
                    float yRadius = PointConverter.ConvertLengthY(utility.Diameter / 2);
                    float xRadiusClearance = PointConverter.ConvertLengthX(utility.Clearance);
                    float yRadiusClearance = PointConverter.ConvertLengthY(utility.Clearance);
                    result.Add(new UtilityPoint(point, utility.Type, xRadius, yRadius, xRadiusClearance, yRadiusClearance, utility));
                });
            });
            return result;
        }

        public IEnumerable<ProfileView.ObstaclePoint> ObstaclePoints(Models.Worksite worksite)
        {
            BorePath bore = worksite.SelectedBore;
            List<ProfileView.ObstaclePoint> result = new List<ProfileView.ObstaclePoint>();
            IEnumerable<RodPoint> rodPlan = RodByRod.RodPlan(bore);
            List<IObstacle> obstacles = worksite.Obstacles.ToList();
            // The loop index is each obstacle's position in the worksite list, so names keep that
            // numbering even when earlier obstacles are skipped. For example, if only the third
            // obstacle intersects, it is named Obstacle3.
            for(int index = 0; index < obstacles.Count; index++)
            {
                if(_obstacleIntersections.IsIntersecting(obstacles[index], rodPlan, bore))
                {
                    SKPoint point = PointConverter.ToSkPoint(obstacles[index].CenterPointOn(bore));
                    List<Point3D> obstacleSegments = ObstacleIntersection.GetObstacleSegments(obstacles[index], bore);
                    // The length is the X span between the first two segment points; for example,
                    // X 12 and 15 give 3 units before conversion to pixels. The height comes
                    // straight from the obstacle.
                    double length = obstacleSegments[1].X - obstacleSegments[0].X;
                    float lengthPx = PointConverter.ConvertLengthX((float)length);
                    float heightPx = PointConverter.ConvertLengthY((float)obstacles[index].Height);
                    result.Add(new ProfileView.ObstaclePoint(index, point.X, point.Y, lengthPx, heightPx, obstacles[index]));
                }
            }
            return result;
        }

        private List<Line> ToLineItems(List<IPoint3DLine> lineSegments)
        {
            // Each 3D line maps to one canvas Line through its Start and End points.
            return lineSegments.ConvertAll(lineSegment => new Line
            {
                Start = PointConverter.ToSkPoint(lineSegment.Start()),
                End = PointConverter.ToSkPoint(lineSegment.End())
            });
        }

        public LineItems Overbends(BorePath borePath)
        {
            // The cast to IPoint3DLine lets overbends and collisions share ToLineItems.
            List<IPoint3DLine> overbendLines = borePath.GetOverbends()
                .Select(overbend => (IPoint3DLine)overbend).ToList();
            return LineItems.OverbendSegments(ToLineItems(overbendLines));
        }

        public LineItems Collisions(Worksite worksite)
        {
            List<IPoint3DLine> collisionLines = DORROVANHelper.HazardCollisions(worksite)
                .Select(hazard => (IPoint3DLine)hazard).ToList();
            return LineItems.HazardCollisionSegments(ToLineItems(collisionLines));
        }

        private double GetBoreLineEntryAngle(BorePath borePath)
        {
            // Needs at least two rod points. The angle, in radians, is atan2 of the canvas dy and
            // dx between the first two. For example, (100,50) to (110,60) gives atan2(10,10) ≈
            // 0.785.
            List<RodPoint> rodPoints = borePath.GetRodByRodPlan().ToList();
            RodPoint topPoint = rodPoints[0];
            RodPoint bottomPoint = rodPoints[1];
            SKPoint point1 = PointConverter.ToSkPoint(topPoint);
            SKPoint point2 = PointConverter.ToSkPoint(bottomPoint);
            var entryAngle = Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            return entryAngle;
        }
    }
}
