/*
 * Static wrappers over UnitsNet Length conversions between meters and feet or inches. Whole feet
 * and rounded inches come back as ints.
 */
using System;
using UnitsNet;

namespace Galrinor.BoreAssist.Calc
{
    public class UnitConversionMath
    {
        /// <summary>
        /// The cast truncates the feet component toward zero.
        /// </summary>
        public static int ConvertToImperialWhole(double meters) => (int) Length.FromMeters(meters).FeetInches.Feet;

        /// <summary>
        /// Math.Round rounds midpoints to even by default. For example, 1 m is 3 ft 3.37 in, which
        /// gives 3 here.
        /// </summary>
        public static int ConvertToImperialPart(double meters) => (int) Math.Round(Length.FromMeters(meters).FeetInches.Inches);

        public static double ConvertToImperialDecimal(double meters) => Length.FromMeters(meters).Feet;

        public static double ConvertToMetricDecimal(int feet, int inches) => Length.FromFeetInches(feet, inches).Meters;

        public static double ConvertToMetricDecimal(double feet) => Length.FromFeet(feet).Meters;

        public static double ConvertImperialPartToMetricDecimal(double inches) => Length.FromInches(inches).Meters;

        /// <summary>
        /// Returns the whole length in inches, not the remainder after feet; for example, 1 m gives
        /// about 39.37.
        /// </summary>
        public static double ConvertToEntirelyImperialPart(double meters) => Length.FromMeters(meters).Inches;
    }
}
