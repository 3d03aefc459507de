/*
 * Extension methods that convert a Double between degrees and radians, for example 180 to π and
 * back.
 */
using System;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
    public static class CoordinateMathExtensions
    {
        public static Double ToRadians(this Double deg)
        {
            return Math.PI * deg / 180;
        }

        public static Double ToDegrees(this Double rad)
        {
            return rad * 180 / Math.PI;
        }
    }
}
