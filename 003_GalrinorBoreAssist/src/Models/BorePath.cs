/*
 * Models one planned bore along a centerline. Start, End and TargetPoints are Point3Ds whose X is
 * the distance along the centerline, Y the height and Z the sideways offset; TopographyPoints
 * describe the ground as relative points plus absolute elevations. Target edits go through the
 * linking services, and then each topography point's Z is reset from the rod-by-rod plan so the
 * ground follows the bore sideways. AdjustTopographyToCoverAllBorePoints then stretches or trims
 * the ground to span the bore points, and ResetOrigin shifts the Y values so the ground height at
 * X 0 becomes 0. Topography edits shift targets by the change in ground height beneath them, so
 * their depth stays the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Repository;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.Models
{
    public class BorePath
    {
        private readonly CoordinateService _coordinateService;

        public string Name { get; set; }
        public TargetPoint Start { get; set; }
        public TargetPoint End { get; set; }
        public double StartElevation
        {
            // When no topography point sits exactly at Start.X (the start was moved on the map),
            // it is the elevation of height 0: any point's elevation less its height. 0 without
            // topography.
            get
            {
                return TopographyPoints.FirstOrDefault(t => t.RelativeBorePoint.X == Start.X)?.Elevation
                    ?? TopographyPoints.Select(t => t.Elevation - t.RelativeBorePoint.Y).FirstOrDefault();
            }
            // Shifts every topography elevation by the same amount so the point at Start.X takes
            // the new value; going from 100 to 105 adds 5 to each. A topography point must sit
            // exactly at Start.X, because otherwise FirstOrDefault yields null before .Elevation
            // is read.
            set
            {
                var currentElevation = TopographyPoints.FirstOrDefault(t => t.RelativeBorePoint.X == Start.X).Elevation;
                var delta = value - currentElevation;

                TopographyPoints.ForEach(t =>
                {
                    t.Elevation += delta;
                });
            }
        }
        public string Id { get; set; }
        public string ProjectId { get; set; }
        public string ProjectTitle { get; set; }
        public string ProjectCustomer { get; set; }
        public string ProjectLocation { get; set; }
        public string BoreLineId { get; set; }
        public Location StartLocation { get; set; }
        public Location EndLocation { get; set; }
        public DrillEquipment Equipment { get; set; }
        public FinalizeData FinalizeData { get; set; }
        public string Filename { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Stored as End.X, so setting it moves the end point along the centerline.
        /// </summary>
        public double CenterLineDistance
        {
            get { return End.X; }
            set { End.X = value; }
        }
        public List<TargetPoint> TargetPoints { get; set; }
        public List<TopographyPoint> TopographyPoints { get; set; }
        /// <summary>
        /// Entry and exit angles are stored as the pitches of Start and End.
        /// </summary>
        public double? EntryAngle
        {
            get { return Start.Pitch; }
            set { Start.Pitch = value; }
        }
        public double? ExitAngle
        {
            get { return End.Pitch; }
            set { End.Pitch = value; }
        }

        public BorePath()
        {
            _coordinateService = new CoordinateService();
            TopographyPoints = new List<TopographyPoint>();
            TargetPoints = new List<TargetPoint>();
        }

        /// <summary>
        /// Checks only that Start and End exist; members such as CenterLineDistance and the
        /// topography methods read them directly.
        /// </summary>
        public bool IsValid()
        {
            return Start != null && End != null;
        }

        /// <summary>
        /// Adds the target, re-sorts, and clears any earlier link. It then links the target to the
        /// next or previous target, or else marks pitch and azimuth as Specified only when a value
        /// is present. Afterwards the topography Z values follow the new plan and the ground is
        /// re-fitted to the bore points. The result is always true.
        /// </summary>
        public bool AddTarget(TargetPoint target, PitchType newLinkType)
        {
            TargetPoints.Add(target);
            TargetPointService.SortTargetPoints(this);

            TargetPointLinkingService.Unlink(target, this);
            if (newLinkType == PitchType.LinkNext)
            {
                TargetPointLinkingService.LinkNext(target, this);
            }
            else if (newLinkType == PitchType.LinkPrevious)
            {
                TargetPointLinkingService.LinkPrevious(target, this);
            }
            else
            {
                target.PitchType = target.Pitch == null ? PitchType.Unspecified : PitchType.Specified;
                target.AzimuthType = target.Azimuth == null ? AzimuthType.Unspecified : AzimuthType.Specified;
            }

            // Each topography point's Z is read from the rod plan at that point's distance, so the
            // ground profile lies over the bore's sideways path.
            TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = GetRodByRodZAtDistance(p.RelativeBorePoint.X));

            AdjustTopographyToCoverAllBorePoints();
            return true;
        }

        /// <summary>
        /// Moves the target in place without sorting, unlinking or re-fitting topography coverage,
        /// unlike MoveTargetAndSort and AddTarget; only the topography Z values are refreshed.
        /// </summary>
        public void MoveTarget(TargetPoint target, Point3D pointToMoveTo)
        {
            target.X = pointToMoveTo.X;
            target.Y = pointToMoveTo.Y;
            target.Z = pointToMoveTo.Z;
            TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = GetRodByRodZAtDistance(p.RelativeBorePoint.X));
        }

        public void MoveTargetAndSort(TargetPoint target, Point3D pointToMoveTo)
        {
            target.X = pointToMoveTo.X;
            target.Y = pointToMoveTo.Y;
            target.Z = pointToMoveTo.Z;

            SortTargetPoints();

            // Unlinking comes after sorting, once the target sits among its new neighbours.
            TargetPointLinkingService.Unlink(target, this);

            TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = GetRodByRodZAtDistance(p.RelativeBorePoint.X));
        }

        /// <summary>
        /// Unlinks while the target is still in TargetPoints. It then refreshes the topography Z
        /// values and re-fits the ground to the remaining points.
        /// </summary>
        public void RemoveTargetPoint(TargetPoint target)
        {
            TargetPointLinkingService.Unlink(target, this);
            TargetPoints.Remove(target);
            TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = GetRodByRodZAtDistance(p.RelativeBorePoint.X));

            AdjustTopographyToCoverAllBorePoints();
        }

        public void LinkTargetToNext(TargetPoint target)
        {
            TargetPointLinkingService.LinkNext(target, this);
            TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = GetRodByRodZAtDistance(p.RelativeBorePoint.X));
        }

        public void LinkTargetToPrevious(TargetPoint target)
        {
            TargetPointLinkingService.LinkPrevious(target, this);
            TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = GetRodByRodZAtDistance(p.RelativeBorePoint.X));
        }

        public void SortTargetPoints()
        {
            TargetPointService.SortTargetPoints(this);
        }

        /// <summary>
        /// Snapshots the ground before adding so that targets and End can each be shifted by the
        /// change in ground height under them. Start is not shifted. A point exactly at Start.X is
        /// rejected with ArgumentException.
        /// </summary>
        public void AddTopography(double centerlineDistance, double elevation)
        {
            if (centerlineDistance == Start.X)
            {
                throw new ArgumentException("AddTopography at start is not allowed.");
            }
            var org = DeepCopy(TopographyPoints);
            TopographyPoints.Add(new TopographyPoint(this, centerlineDistance, elevation));
            SortTopography();

            AdjustPointsOnLineToMaintainDepth(org, TopographyPoints, TargetPointsAsPoint3Ds());
            AdjustPointsOnLineToMaintainDepth(org, TopographyPoints, new List<Point3D> { End });
        }

        /// <summary>
        /// Returns false without changes when another topography point already sits at distance or
        /// the point is not in this bore. The elevation becomes a height relative to
        /// StartElevation. Targets, Start and End keep their depth, and ResetOrigin brings the
        /// ground height at X 0 back to 0.
        /// </summary>
        public bool UpdateTopographyPoint(TopographyPoint topographyPoint, double distance, double elevation)
        {
            if (!IsUpdateValid(topographyPoint, distance))
            {
                return false;
            }

            var org = DeepCopy(TopographyPoints);
            topographyPoint.UpdateRelativePosition(this, new Point3D { X = distance, Y = elevation - StartElevation });
            SortTopography();

            AdjustPointsOnLineToMaintainDepth(org, TopographyPoints, TargetPointsAsPoint3Ds());
            AdjustPointsOnLineToMaintainDepth(org, TopographyPoints, new List<Point3D> { Start, End });

            ResetOrigin();

            return true;
        }

        /// <summary>
        /// A null point is ignored. Removal keeps the list sorted, and targets and End are shifted
        /// to keep their depth over the new ground.
        /// </summary>
        public void RemoveTopographyPoint(TopographyPoint topographyPoint)
        {
            if (topographyPoint != null)
            {
                var org = DeepCopy(TopographyPoints);
                TopographyPoints.Remove(topographyPoint);

                AdjustPointsOnLineToMaintainDepth(org, TopographyPoints, TargetPointsAsPoint3Ds());
                AdjustPointsOnLineToMaintainDepth(org, TopographyPoints, new List<Point3D> { End });
            }
        }

        private void SortTopography()
        {
            TopographyPoints.Sort((point1, point2) => point1.RelativeBorePoint.X.CompareTo(point2.RelativeBorePoint.X));
        }

        public IEnumerable<RodPoint> GetRodByRodPlan()
        {
            return RodByRod.RodPlan(this);
        }

        /// <summary>
        /// Returns a height, not an elevation: it is read from the topography's relative points,
        /// whose Y is 0 at X 0 after ResetOrigin.
        /// </summary>
        public double GetTopographyHeight(double distance)
        {
            return LineMath.GetHeightOfLineAtX((from topographyPoint in TopographyPoints
                                                select topographyPoint.RelativeBorePoint).ToList(), distance);
        }

        /// <summary>
        /// Interpolates the elevation linearly between the nearest points to the left and right of
        /// the distance. Beyond either end, or exactly on a point, both neighbours are the same
        /// point and its elevation is returned. For example, elevation 100 at X 0 and 90 at X 10
        /// give 96 at X 4, with percent 0.4. At least one topography point is needed.
        /// </summary>
        public double GetElevationAtCenterLineDistance(double centerLineDistance)
        {
            var leftOfPoint = TopographyPoints.LastOrDefault(t => t.RelativeBorePoint.X <= centerLineDistance) ??
                TopographyPoints.First();
            var rightOfPoint = TopographyPoints.FirstOrDefault(t => t.RelativeBorePoint.X >= centerLineDistance) ??
                TopographyPoints.Last();

            if (leftOfPoint == rightOfPoint)
            {
                return leftOfPoint.Elevation;
            }

            var percent = (centerLineDistance - leftOfPoint.RelativeBorePoint.X) /
                    (rightOfPoint.RelativeBorePoint.X - leftOfPoint.RelativeBorePoint.X);

            return leftOfPoint.Elevation - ((leftOfPoint.Elevation - rightOfPoint.Elevation) * percent);
        }

        /// <summary>
        /// Rebuilds the full rod plan on each call, so refreshing every topography point computes
        /// the plan once per point.
        /// </summary>
        public double GetRodByRodZAtDistance(double distance)
        {
            return LineMath.GetZofLineAtX((from rodPoint in GetRodByRodPlan()
                                           select rodPoint as Point3D).ToList(), distance);
        }

        private static List<TopographyPoint> DeepCopy(List<TopographyPoint> list)
        {
            return list.ConvertAll(point => point.DeepCopy());
        }

        /// <summary>
        /// The expression reduces to the original height minus the updated height, so the point
        /// moves with the ground. If the ground at its X rises from 2 to 3, the delta is -1 and Y
        /// rises by 1.
        /// </summary>
        private void AdjustYByDepthDelta(Point3D point, List<TopographyPoint> org, List<TopographyPoint> updated)
        {
            var updatedLine = (from topographyPoint in updated
                               select topographyPoint.RelativeBorePoint).ToList();

            var originalLine = (from topographyPoint in org
                                select topographyPoint.RelativeBorePoint).ToList();

            var deltaFromOriginal = point.Y - LineMath.GetHeightOfLineAtX(updatedLine, point.X) -
                    (point.Y - LineMath.GetHeightOfLineAtX(originalLine, point.X));
            point.Y -= deltaFromOriginal;
        }

        /// <summary>
        /// Valid only if the point belongs to this bore and no other point already sits at x.
        /// </summary>
        private bool IsUpdateValid(TopographyPoint topographyPoint, double x)
        {
            var other = TopographyPoints.FirstOrDefault(p => p.RelativeBorePoint.X == x);
            return (other == topographyPoint || other == null) && TopographyPoints.Contains(topographyPoint);
        }

        private void AdjustPointsOnLineToMaintainDepth(List<TopographyPoint> orgTopography,
                                                        List<TopographyPoint> newTopography,
                                                        List<Point3D> line)
        {
            line.ForEach(point => AdjustYByDepthDelta(point, orgTopography, newTopography));
        }

        private List<Point3D> TargetPointsAsPoint3Ds()
        {
            return TargetPoints.Select(target => target as Point3D).ToList();
        }

        public void UpdateBorePlan(double startPitch, double endPitch,
                                          string name, double centerLineDistance)
        {
            EntryAngle = startPitch;
            ExitAngle = endPitch;
            Name = name;
            CenterLineDistance = centerLineDistance;
        }

        /// <summary>
        /// Flags each pair of consecutive rods where the later rod's RadiusOver is below the rod or
        /// pipe bend limit. Without Equipment, the list is empty.
        /// </summary>
        public IEnumerable<OverbendPoints> GetOverbends()
        {
            if (this.Equipment == null)
            {
                return new List<OverbendPoints>();
            }

            var overbentRanges = new List<OverbendPoints>();

            var rodPlan = GetRodByRodPlan().ToList();
            for (var i = 1; i < rodPlan.Count; i++)
            {
                if (IsOverbend(rodPlan[i].RadiusOver))
                {
                    overbentRanges.Add(new OverbendPoints
                    {
                        StartRodIndex = i - 1,
                        StartPoint = rodPlan[i - 1],
                        EndRodIndex = i,
                        EndPoint = rodPlan[i]
                    });
                }
            }
            return overbentRanges;
        }

        private bool IsOverbend(double bendRadius)
        {
            // These are lifted comparisons: a null limit makes its side false, so a missing limit
            // never flags a bend.
            return bendRadius < Equipment.RodBendLimit || bendRadius < Equipment.PipeBendLimit;
        }

        /// <summary>
        /// Order matters. Start gets a point first, so the before-start step sees ground reaching
        /// Start.X and never calls AddTopography at Start.X, which would throw. ResetOrigin runs
        /// last to re-zero the heights after any points were added.
        /// </summary>
        public void AdjustTopographyToCoverAllBorePoints()
        {
            SortTopography();
            EnsureTopographyOverStart();
            EnsureTopographyOverEnd();
            EnsureTopographyOverTargetsBeforeStart();
            EnsureTopographyOverTargetsAfterEnd();
            ResetOrigin();
        }

        /// <summary>
        /// Shifts Start, End, the targets and the topography heights by the negated ground height
        /// at X 0. For example, a height of 1.5 there moves every Y down by 1.5, which leaves the
        /// height at X 0 as 0.
        /// </summary>
        public void ResetOrigin()
        {
            var deltaY = -1 * GetTopographyHeight(0);
            Start.Y += deltaY;
            End.Y += deltaY;
            TargetPoints.ForEach(tp => tp.Y += deltaY);
            TopographyPoints.ForEach(t => t.UpdateRelativePosition(this, 
                new Point3D { X = t.RelativeBorePoint.X, Y = t.RelativeBorePoint.Y + deltaY }));
        }

        /// <summary>
        /// If the ground starts more than 0.001 after the furthest-back bore point, AddTopography
        /// extends it flat at the first point's elevation and shifts the targets to match. If the
        /// ground starts earlier, the earlier points are dropped and a point is inserted there at
        /// the interpolated height, unless one already sits there.
        /// </summary>
        private void EnsureTopographyOverTargetsBeforeStart()
        {
            var furthestBack = GetMinDistanceAlongCenterline();
            var firstTopographyPoint = TopographyPoints.First().RelativeBorePoint;
            var originalDelta = Math.Abs(firstTopographyPoint.X - furthestBack);

            if (firstTopographyPoint.X > furthestBack && originalDelta > 0.001)
            {
                AddTopography(furthestBack, TopographyPoints.First().Elevation);
            }
            else if (firstTopographyPoint.X < furthestBack && originalDelta > 0.001)
            {
                var elevation = GetTopographyHeight(furthestBack);
                TopographyPoints = TopographyPoints.Where(topography => topography.RelativeBorePoint.X >= furthestBack).ToList();
                if (TopographyPoints.First().RelativeBorePoint.X != furthestBack)
                {
                    TopographyPoints.Insert(0, new TopographyPoint(this, furthestBack, StartElevation + elevation));
                }
            }
        }

        /// <summary>
        /// Runs first in AdjustTopographyToCoverAllBorePoints, which gives the StartElevation
        /// getter a point exactly at Start.X.
        /// </summary>
        private void EnsureTopographyOverStart()
        {
            if (!TopographyPoints.Any(t => t.RelativeBorePoint.X == Start.X))
            {
                // The new start point keeps the others' heights: its height is the ground's there.
                var height = GetTopographyHeight(0);
                TopographyPoints.Add(new TopographyPoint(this, Start.X, height) { Elevation = StartElevation + height });
                SortTopography();
            }
        }

        /// <summary>
        /// Mirrors the before-start step. When the ground stops short, it is extended flat at the
        /// last point's height. Otherwise it is trimmed past the furthest-forward point, keeping
        /// any point at End.X, and a point is added at that distance unless it is End.X. Each Add
        /// needs no sort because its X exceeds every remaining point's X.
        /// </summary>
        private void EnsureTopographyOverTargetsAfterEnd()
        {
            var furthestForward = GetMaxDistanceAlongCenterline();
            var lastTopographyPoint = TopographyPoints.Last().RelativeBorePoint;
            var originalDelta = Math.Abs(furthestForward - lastTopographyPoint.X);

            if (lastTopographyPoint.X < furthestForward && originalDelta > 0.001)
            {
                TopographyPoints.Add(new TopographyPoint(this, furthestForward, StartElevation + TopographyPoints.Last().RelativeBorePoint.Y));
            }
            else if (lastTopographyPoint.X > furthestForward && originalDelta > 0.001)
            {
                var elevation = GetTopographyHeight(furthestForward);
                TopographyPoints = TopographyPoints.Where(topography => topography.RelativeBorePoint.X < furthestForward || topography.RelativeBorePoint.X == End.X).ToList();
                if (furthestForward != End.X)
                {
                    TopographyPoints.Add(new TopographyPoint(this, furthestForward, StartElevation + elevation));
                }
            }
        }

        /// <summary>
        /// Adds a point at End.X at the interpolated height, with elevation StartElevation plus
        /// that height, then re-sorts.
        /// </summary>
        private void EnsureTopographyOverEnd()
        {
            if (!TopographyPoints.Any(t => t.RelativeBorePoint.X == End.X))
            {
                TopographyPoints.Add(new TopographyPoint(this, End.X, StartElevation + GetTopographyHeight(End.X)));
                SortTopography();
            }
        }

        private double GetMaxDistanceAlongCenterline()
        {
            var furthestTarget = 0.0;
            if (TargetPoints.Any())
            {
                furthestTarget = TargetPoints.Max(p => p.X);
            }
            // With no targets, this is the larger of End.X and 0, so an End.X of -3 gives 0.
            return Math.Max(End.X, furthestTarget);
        }

        private double GetMinDistanceAlongCenterline()
        {
            var closestTarget = 0.0;
            if (TargetPoints.Any())
            {
                closestTarget = TargetPoints.Min(p => p.X);
            }
            // With no targets, 0 takes part, so a Start.X of 5 gives 0 and the ground reaches back
            // to X 0.
            return Math.Min(Start.X, closestTarget);
        }
    }
}
