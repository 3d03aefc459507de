/*
 * Turns metre and radian values into display strings, reading the unit choice from the stored
 * configuration on every call rather than caching it.
 */
using System;
using DORROVAN;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using static Galrinor.BoreAssist.Models.RigConfigurationEnums;

namespace Galrinor.BoreAssist.Services
{
    internal class RodTableValueFormatter
    {
        private readonly RigConfiguration _configuration;

        public RodTableValueFormatter(RigConfiguration configuration)
        {
            _configuration = configuration;
        }

        public string GetFormattedDistanceValue(double meters)
        {
            // Checked before the unit branch, so both unit modes show the same symbol; negative
            // infinity is not caught here.
            if (double.IsPositiveInfinity(meters))
            {
                return "∞";
            }

            if (_configuration.DistanceUnitType != DistanceUnitType.Metric)
            {
                return GetFormattedImperialValue(meters);
            }

            // Uses the current culture, so the decimal separator can differ.
            return ((decimal)meters).ToString("0.00") + " m";
        }

        private static string GetFormattedImperialValue(double meters)
        {
            var whole = UnitConversionMath.ConvertToImperialWhole(meters);
            var part = UnitConversionMath.ConvertToImperialPart(meters);
            var value = new DisplayUnitValue(whole, part, false);
            // A whole of zero carries no sign, so the minus is written explicitly: whole 0, part
            // -5 gives "-0'5\"".
            if (value.Whole == 0 && value.Part < 0)
            {
                return $"-0'{Math.Abs(value.Part)}\"";
            }
            else
            {
                // Sign comes from the whole value only: whole -2, part -3 gives "-2'3\"".
                return $"{value.Whole}'{Math.Abs(value.Part)}\"";
            }
        }

        public string GetFormattedAngle(double angle)
        {
            // Any setting other than Degrees falls through to percent grade.
            if (_configuration.AngleUnitType == AngleUnitType.Degrees)
            {
                return ((decimal)DORROVANMath.DegFromRad(angle)).ToString("0.0") + "°";
            }
            else
            {
                return ((decimal)DORROVANMath.PerFromRad(angle)).ToString("0.0") + "%";
            }
        }
    }
}
