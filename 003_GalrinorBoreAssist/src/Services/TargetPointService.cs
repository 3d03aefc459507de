/*
 * Sorts a bore's target points by X between start and end, keeping points at or before the start
 * first and points at or past the end last, each group in its original order.
 */
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public static class TargetPointService
    {
        public static void SortTargetPoints(BorePath bore)
        {
            var targetPoints = bore.TargetPoints;

            bore.TargetPoints = targetPoints
                .Where(point => point.X <= bore.Start.X)
                .Concat(targetPoints.Where(point => point.X > bore.Start.X && point.X < bore.End.X).OrderBy(target => target.X))
                .Concat(targetPoints.Where(point => point.X >= bore.End.X))
                .ToList();
        }
    }
}
