using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.Models
{
    /// <summary>
    /// One row of the topography table: distance along the bore line and elevation in the rig's
    /// display units, and the map position when the bore has one.
    /// </summary>
    public class TopographyPointForDisplay
    {
        public string DistanceAlongBoreLine { get; }
        public string Elevation { get; }
        public string WholeUnitsLabel { get; }
        public string Latitude { get; }
        public string Longitude { get; }

        public TopographyPointForDisplay(TopographyPoint topographyPoint, IBoreLineDistance boreLineDistance, UnitsService unitsService)
        {
            var distance = boreLineDistance.GetBoreLineDistanceAtTopographyPoint(topographyPoint.RelativeBorePoint);
            DistanceAlongBoreLine = unitsService.ConvertToDisplayDecimal(distance).ToString("0.00");
            Elevation = unitsService.ConvertToDisplayDecimal(topographyPoint.Elevation).ToString("0.00");
            WholeUnitsLabel = unitsService.GetWholeUnitsLabel();
            // Without both bore ends on the map the point has no GPS location; the cells stay empty.
            Latitude = topographyPoint.GpsLocation?.Latitude.ToString("0.000000") ?? "";
            Longitude = topographyPoint.GpsLocation?.Longitude.ToString("0.000000") ?? "";
        }
    }
}
