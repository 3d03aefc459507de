/*
 * Holds the result of a closest-point search: the nearest point itself, and the start and end of
 * the line segment it lies on. The constructor throws ArgumentNullException for any null argument.
 * The setters are private and nothing else in the class assigns them, so all three stay non-null
 * and fixed after construction.
 */
using System;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc.LineMathCalc
{
    public class ClosestPointOnLineSegmentResult
    {
        public ClosestPointOnLineSegmentResult(Point3D closestPointOnLineSegment, Point3D startOfLineSegmentContainingClosestPoint, Point3D endOfLineSegmentContainingClosestPoint)
        {
            this.ClosestPointOnLineSegment = closestPointOnLineSegment ?? throw new ArgumentNullException(nameof(closestPointOnLineSegment));
            this.StartOfLineSegementContainingClosestPoint = startOfLineSegmentContainingClosestPoint ?? throw new ArgumentNullException(nameof(startOfLineSegmentContainingClosestPoint));
            this.EndOfLineSegementContainingClosestPoint = endOfLineSegmentContainingClosestPoint ?? throw new ArgumentNullException(nameof(endOfLineSegmentContainingClosestPoint));
        }

        public Point3D ClosestPointOnLineSegment { get; private set; }
        public Point3D StartOfLineSegementContainingClosestPoint { get; private set; }
        public Point3D EndOfLineSegementContainingClosestPoint { get; private set; }
    }
}
