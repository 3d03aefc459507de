/*
 * Converts between the metres and radians used internally and the display units chosen by the rig
 * configuration: metres and centimetres or feet and inches for distance, degrees or percent for
 * angle. Each method reads the configuration when called, so changing its unit types takes effect
 * on the next call. Distances are split into a whole part and a sub-unit part for display and
 * recombined on input. Imperial arithmetic is delegated to UnitConversionMath. The service also
 * projects map points to WGS84 for storage and chooses a display projection WKID.
 */
using System;
using DORROVAN;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class UnitsService
    {
        private readonly RigConfiguration _config;

        public UnitsService(RigConfiguration config)
        {
            this._config = config;
        }

        public string GetWholeUnitsLabel()
        {
            return IsDistanceInMetricUnits()
                 ? "m"
                 : "ft";
        }

        public string GetPartUnitsLabel()
        {
            return IsDistanceInMetricUnits()
                 ? "cm"
                 : "in";
        }

        public string GetAngleUnitsLabel()
        {
            return IsAngleInDegrees()
                 ? "°"
                 : "%";
        }

        public string ConvertToDisplayAngle(double angleInRadians)
        {
            return IsAngleInDegrees()
                 ? DORROVANMath.DegFromRad(angleInRadians).ToString("0.0")
                 : DORROVANMath.PerFromRad(angleInRadians).ToString("0.0");
        }

        /// <summary>
        /// Reads the input as degrees or percent according to the same setting that
        /// ConvertToDisplayAngle uses for output.
        /// </summary>
        public double ConvertToRadians(double angle)
        {
            return IsAngleInDegrees()
                ? DORROVANMath.RadFromDeg(angle)
                : DORROVANMath.RadFromPer(angle);
        }

        /// <summary>
        /// Total distance in the sub-unit. Metric rounds metres times 100, so 1.234 m gives 123.
        /// Imperial gives whole feet times 12 plus the inches.
        /// </summary>
        public int ConvertEntirelyToDisplayPart(double meters)
        {
            return IsDistanceInMetricUnits()
                 ? (int)Math.Round(meters * 100)
                 : ConvertToDisplayWhole(meters) * 12 + ConvertToDisplayPart(meters);
        }

        public double ConvertToDisplayDecimal(double meters)
        {
            return IsDistanceInMetricUnits()
                 ? meters
                 : UnitConversionMath.ConvertToImperialDecimal(meters);
        }

        /// <summary>
        /// The sign comes from either argument, because a value under one whole unit has no sign in
        /// its whole part. Magnitudes are added before the sign is applied: metric (0, -50) gives
        /// -0.5 and (-1, 50) gives -1.5.
        /// </summary>
        public double ConvertToMetricDoubleValue(int whole, int part)
        {
            var isNegative = whole < 0 || part < 0;
            var absoluteWhole = Math.Abs(whole);
            var absolutePart = Math.Abs(part);

            var decimals = IsDistanceInMetricUnits()
                ? absoluteWhole + .01 * absolutePart
                : UnitConversionMath.ConvertToMetricDecimal(absoluteWhole, absolutePart);

            return isNegative
                 ? decimals * -1
                 : decimals;
        }

        /// <summary>
        /// Metric divides centimetres by 100, so 25 gives 0.25.
        /// </summary>
        public double ConvertPartToMetricDoubleValue(double part)
        {
            return IsDistanceInMetricUnits()
                 ? part / 100
                 : UnitConversionMath.ConvertImperialPartToMetricDecimal(part);
        }

        public double ConvertToMetricDoubleValue(double distanceValue)
        {
            return IsDistanceInMetricUnits()
                ? distanceValue
                : UnitConversionMath.ConvertToMetricDecimal(distanceValue);
        }

        public bool IsDistanceInMetricUnits()
        {
            return RigConfigurationEnums.DistanceUnitType.Metric == _config.DistanceUnitType;
        }

        public DisplayUnitValue ConvertToDisplayValue(double meters)
        {
            return new DisplayUnitValue(ConvertToDisplayWhole(meters), ConvertToDisplayPart(meters), IsDistanceInMetricUnits());
        }

        private bool IsAngleInDegrees()
        {
            return RigConfigurationEnums.AngleUnitType.Degrees == _config.AngleUnitType;
        }

        /// <summary>
        /// The (int) cast truncates toward zero, so negative metres keep their sign in the whole
        /// part.
        /// </summary>
        private int ConvertToDisplayWhole(double meters)
        {
            return IsDistanceInMetricUnits()
                 ? (int)meters
                 : UnitConversionMath.ConvertToImperialWhole(meters);
        }

        /// <summary>
        /// Metric centimetres are the fractional metres rounded half away from zero. For -1.75 m,
        /// the whole part is -1 and the fraction is -0.75, so the part is -75.
        /// </summary>
        private int ConvertToDisplayPart(double meters)
        {
            return IsDistanceInMetricUnits()
                 ? (int)Math.Round((meters - (int)meters) * 100, MidpointRounding.AwayFromZero)
                 : UnitConversionMath.ConvertToImperialPart(meters);
        }

        /// <summary>
        /// Rounds by formatting with the N specifier to decimalPlaces and parsing back. Both steps
        /// use the current culture, and double.Parse's default style accepts the group separators
        /// that N inserts.
        /// </summary>
        public double ConvertEntirelyToDisplayPartWithDecimals(double meters, int decimalPlaces)
        {
            return IsDistanceInMetricUnits()
                 ? double.Parse((meters * 100).ToString("N" + decimalPlaces))
                 : double.Parse(UnitConversionMath.ConvertToEntirelyImperialPart(meters).ToString("N" + decimalPlaces));
        }

        /// <summary>
        /// Tests, ignoring sign, whether a sub-unit value is under one whole unit: 100 cm per metre
        /// or 12 inches per foot.
        /// </summary>
        public bool IsPartLessThanWholeUnit(double part)
        {
            return IsDistanceInMetricUnits()
                ? Math.Abs(part) < 100
                : Math.Abs(part) < 12;
        }

        /// <summary>
        /// Storage locations are projected to WGS84 whatever the configured GPS unit type is.
        /// </summary>
        public Location CreateStorageGps(MapPoint mapPoint)
        {
            return new Location(GeometryEngine.Project(mapPoint, SpatialReferences.Wgs84) as MapPoint);
        }

        private bool IsCoordinateInWGSUnits()
        {
            return RigConfigurationEnums.GpsUnitType.WGS84 == _config.GpsUnitType;
        }

        /// <summary>
        /// A WGS84 setting returns the WGS84 WKID; any other GPS unit type returns the fixed WKID
        /// 4269.
        /// </summary>
        public int GetDisplayProjectionWkid()
        {
            return this.IsCoordinateInWGSUnits() ? SpatialReferences.Wgs84.Wkid : 4269;
        }
    }
}
