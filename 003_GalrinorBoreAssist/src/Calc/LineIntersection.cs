/*
 * Intersects two segments in the top-down X–Z plane and tests whether they are collinear or
 * overlap. The constructor stores the four endpoints and turns each segment into a line a·x + b·z
 * = c, plus the determinant of the pair. Every public method reads these fields, so one object
 * answers for one fixed pair of segments. GetIntersection solves the two line equations, then uses
 * IsOnLineTopDown to reject points outside either segment. AreSharingASegment combines the
 * collinearity test with bounding-box checks on the endpoints.
 */
using System;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
    /// <summary>
    /// 
    /// Line Intersection algorithm as recommended by https://math.stackexchange.com/questions/462861/line-segment-line-segment-intersection-in-3d-no-cross-product
    /// 
    /// Restrictions:
    ///         May only calculate intersections from a top-down view 
    ///             Do not provide fake Y coordinates to the the requester. (IsOnLineTopDown compares just the X & Z coordinates)
    /// 
    ///         May only calculate intersections over 2D lines
    ///             Meaning that any MOT segment will be flat, and is acceptable in this algorithm
    ///         
    /// </summary>
    public class LineIntersection
    {
        /// <summary>
        /// Endpoints are kept for the bounds checks; only their X and Z are read anywhere in this
        /// class.
        /// </summary>
        private readonly Point3D _line1Point1;
        private readonly Point3D _line1Point2;
        private readonly Point3D _line2Point1;
        private readonly Point3D _line2Point2;

        private readonly Double _a1;
        private readonly Double _b1;
        private readonly Double _c1;

        private readonly Double _a2;
        private readonly Double _b2;
        private readonly Double _c2;

        /// <summary>
        /// Zero exactly when the two directions are parallel, which also covers collinear segments
        /// and any zero-length segment.
        /// </summary>
        private readonly Double _determinant;

        // 1E-4 is 0.0001 (4 digits after decimal)
        private readonly Double precision = .0001;

        public LineIntersection(Point3D line1Point1, Point3D line1Point2, Point3D line2Point1, Point3D line2Point2)
        {
            
            _line1Point1 = line1Point1;
            _line1Point2 = line1Point2;
            _line2Point1 = line2Point1;
            _line2Point2 = line2Point2;

            _a1 = _line1Point2.Z - _line1Point1.Z;
            _b1 = _line1Point1.X - _line1Point2.X;
            _c1 = _a1 * _line1Point1.X + _b1 * _line1Point1.Z;

            _a2 = _line2Point2.Z - _line2Point1.Z;
            _b2 = _line2Point1.X - _line2Point2.X;
            _c2 = _a2 * _line2Point1.X + _b2 * _line2Point1.Z;

            // Example: (0,0)–(2,2) against (0,2)–(2,0), as (X,Z), gives a1 = 2, b1 = −2, c1 = 0,
            // a2 = −2, b2 = −2, c2 = −4 and a determinant of −8.
            _determinant = _a1 * _b2 - _a2 * _b1;
            
        }

        public Boolean IsParallel()
        {
            // The comparison is exact, so nearly parallel segments are solved normally and left to
            // the segment bounds checks.
            return (_determinant == 0);
        }

        public Point3D GetIntersection()
        {
            if (IsParallel())
                return null; // parallel lines

            // Cramer's rule on the two line equations; for the example above x = (0 − 8)/−8 = 1
            // and z = (−8 − 0)/−8 = 1.
            var x = (_b2 * _c1 - _b1 * _c2) / _determinant;
            var z = (_a1 * _c2 - _a2 * _c1) / _determinant;

            // Y is set to 0 because the solve uses X and Z only; LineMath.IntersectionsForSegment
            // fills in a height with FindOnVectorSegment.
            var intersection = new Point3D()
            {
                X = x,
                Y = 0,
                Z = z
            };

            // The solved point lies on both infinite lines, so being inside each segment's
            // bounding box, widened by precision, is enough to place it on that segment.
            var isOnLine1 = IsOnLineTopDown(_line1Point1, _line1Point2, intersection);
            var isOnLine2 = IsOnLineTopDown(_line2Point1, _line2Point2, intersection);

            // Null here means the lines cross outside at least one segment, which the return value
            // alone does not tell apart from parallel lines; IsParallel separates the two cases.
            if (!(isOnLine1 && isOnLine2))
                intersection = null;
            
            return intersection;
            
        }

        /// <summary>
        /// Determines if Signed Area of the triangle of the points created is zero, for both points of the second line
        /// </summary>
        public Boolean AreOnSameLine()
        {
            var xDiff = _line1Point2.X - _line1Point1.X;
            // Formula for seeing if point is on line segment
            // See more at https://math.stackexchange.com/questions/3268370/what-is-the-z-component-of-the-cross-product
            return (_line1Point2.Z - _line1Point1.Z) * (_line2Point1.X - _line1Point1.X) - xDiff * (_line2Point1.Z - _line1Point1.Z) == 0
                && (_line1Point2.Z - _line1Point1.Z) * (_line2Point2.X - _line1Point1.X) - xDiff * (_line2Point2.Z - _line1Point1.Z) == 0;
        }

        public Boolean AreSharingASegment()
        {
            // Collinearity is required first, because the bounding-box checks below would
            // otherwise accept segments that merely cross.
            if (!AreOnSameLine()) return false;

            // Checking both directions catches a segment lying wholly inside the other, since the
            // outer box contains its endpoints; touching at a single shared endpoint also counts.
            return SegmentTwoHasCommonPointsWithSegmentOne() || SegmentOneHasCommonPointsWithSegmentTwo();
        }

        private Boolean SegmentOneHasCommonPointsWithSegmentTwo()
        {
            var maxX = Math.Max(_line2Point1.X, _line2Point2.X);
            var minX = Math.Min(_line2Point1.X, _line2Point2.X);
            var maxZ = Math.Max(_line2Point1.Z, _line2Point2.Z);
            var minZ = Math.Min(_line2Point1.Z, _line2Point2.Z);

            var common1 = minX <= _line1Point1.X 
                && _line1Point1.X <= maxX;

            var common2 = minX <= _line1Point2.X 
                && _line1Point2.X <= maxX;

            var common3 = minZ <= _line1Point1.Z 
                          && _line1Point1.Z <= maxZ;

            var common4 = minZ <= _line1Point2.Z 
                && _line1Point2.Z <= maxZ;

            return (common1 && common3) || (common2 && common4);
           

        }

        private Boolean SegmentTwoHasCommonPointsWithSegmentOne()
        {
            var maxX = Math.Max(_line1Point1.X, _line1Point2.X);
            var minX = Math.Min(_line1Point1.X, _line1Point2.X);
            var maxZ = Math.Max(_line1Point1.Z, _line1Point2.Z);
            var minZ = Math.Min(_line1Point1.Z, _line1Point2.Z);

            var common1 = minX <= _line2Point1.X
                && _line2Point1.X <= maxX;

            var common2 = minX <= _line2Point2.X
                && _line2Point2.X <= maxX;

            var common3 = minZ <= _line2Point1.Z
                          && _line2Point1.Z <= maxZ;

            var common4 = minZ <= _line2Point2.Z
                && _line2Point2.Z <= maxZ;

            if ((common1 && common3) || (common2 && common4))
            {
                return true;
            }

            return false;
           

        }

        private Boolean IsOnLineTopDown(Point3D linePoint1, Point3D linePoint2, Point3D point)
        {
            // Widening by precision (0.0001) on each side keeps rounding in the Cramer solve from
            // rejecting a point on a vertical or horizontal segment, whose box has zero width.
            var minXOfLine = Math.Min(linePoint1.X, linePoint2.X) - precision;
            var maxXOfLine = Math.Max(linePoint1.X, linePoint2.X) + precision;
            var minZOfLine = Math.Min(linePoint1.Z, linePoint2.Z) - precision;
            var maxZOfLine = Math.Max(linePoint1.Z, linePoint2.Z) + precision;

            var isOnLineAtX = (minXOfLine <= point.X && point.X <= maxXOfLine);
            var isOnLineAtZ = (minZOfLine <= point.Z && point.Z <= maxZOfLine);
            return isOnLineAtX && isOnLineAtZ;
        }
    }
}
