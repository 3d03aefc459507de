/*
 * Supplies the closed-form and series math for the compound arc's ellipse. The ellipse lies in the
 * plane where y equals z, with x = r cos t and y = z = r sin t. Position, tangent, bend radius and
 * arc length are all functions of the angle t and the projection radius r. AngsToPlane finds
 * rotations about Z that bring a tangent into the plane, and TFromTan reads t from a tangent
 * already there. LenFromT and TFromLen convert between t and length by series, which CompArc3 uses
 * to move along the arc by distance.
 */
using System;
using System.Collections.Generic;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Compass circle arc ellipse math
    /// </summary>

    static class CompArcMath
    {
        /// <summary>
        /// Tolerance for this class's plane and zero checks; it is separate from the tolerance the
        /// primitives use.
        /// </summary>
        private const double Tol = 1E-5;

        /// <summary>
        /// Gets unit normal of base plane
        /// </summary>

        public static Vec3 NormBase
        {
            // Fixed plane normal. CompArc3 scales it by its travel sign and turns it about Z to
            // get each arc's normal.
            get;
        } = new Vec3(0, -DORROVANMath.HalfSqrt2, DORROVANMath.HalfSqrt2);

        /// <summary>
        /// Gets circular arc in terms of parameter on base plane
        /// </summary>
        /// <param name="radius">Projected radius</param>
        /// <param name="t">Angle</param>
        /// <returns>Point at angle</returns>

        public static Vec3 PosFromT(double radius, double t)
        {
            double x = radius * Math.Cos(t);
            double y = radius * Math.Sin(t);
            // y and z are equal, so every point lies in the base plane through the origin.
            double z = radius * Math.Sin(t);
            return new Vec3(x, y, z);
        }

        /// <summary>
        /// Gets tangent of circle at angle
        /// </summary>
        /// <param name="t">Angle</param>
        /// <returns>Unit tangent at angle</returns>

        public static Vec3 TanFromT(double t)
        {
            // Derivative of PosFromT with respect to t, normalised; it points toward increasing t.
            Vec3 tan = new Vec3(-Math.Sin(t), Math.Cos(t), Math.Cos(t));
            return tan.ToUnit();
        }

        /// <summary>
        /// Converts unit tangent on base plane to angle
        /// </summary>
        /// <param name="tan">Unit tangent</param>
        /// <returns>Angle</returns>

        public static double TFromTan(Vec3 tan)
        {
            // check for valid tangent
            if (tan.IsZero(Tol))
            {
                throw new DORROVANException("CompArcMath.TFromTan: Tangent has zero length");
            }
            // The tangent must already lie in the base plane (y ≈ z); CompArc3 rotates it about Z
            // first to meet this.
            if (!DORROVANMath.Approx(tan.Y, tan.Z, Tol))
            {
                throw new DORROVANException("CompArcMath.TFromTan: Tangent outside base plane");
            }

            // get angle modulo 360 degrees
            double ang = Math.Atan2(-tan.X, tan.Y);
            // Atan2(-x, y) inverts TanFromT. Example: t = π/2 gives tangent (-1, 0, 0), and
            // Atan2(1, 0) returns π/2. Negative results are shifted by 2π so the angle lies in [0,
            // 2π).
            if (ang < 0)
            {
                ang += DORROVANMath.TwoPi;
            }
            return ang;
        }

        /// <summary>
        /// Finds radius of bend at point on circle
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <param name="t">Angle</param>
        /// <returns>Bend radius</returns>

        public static double BendFromT(double radius, double t)
        {
            // check for valid radius
            if (DORROVANMath.LessEqual(radius, 0, Tol))
            {
                throw new DORROVANException("CompArcMath.BendFromT: Invalid radius");
            }

            // find intermediate values of parameters
            double a = radius;
            double b = DORROVANMath.Sqrt2 * radius;
            double ct = Math.Cos(t);
            double st = Math.Sin(t);
            double pow = Math.Pow(b * b * ct * ct + a * a * st * st, 1.5);
            double k = a * b / pow;

            // give inverse of curvature for bend radius
            return 1 / k;
        }

        /// <summary>
        /// Finds length of full elliptical circle
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <returns>Circle length</returns>

        public static double Len(double radius)
        {
            // approximation based on perimeter of unit ellipse
            return radius * 7.640395578055424;
        }

        /// <summary>
        /// Gets length from T at base using series approximation
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <param name="t">Angle</param>
        /// <returns>Length</returns>

        private static double LenFromTBase(double radius, double t)
        {
            // sum by coefficients
            return (1.2160067234248322 * t +
                0.10317093452612135 * Math.Sin(2 * t) +
                -0.0022044490890254123 * Math.Sin(4 * t) +
                0.00012583913062649688 * Math.Sin(6 * t) +
                -1.0109210520098418E-05 * Math.Sin(8 * t) +
                9.705718646063732E-07 * Math.Sin(10 * t) +
                -1.0402153722697589E-07 * Math.Sin(12 * t)) * radius;
        }

        /// <summary>
        /// Gets length from T using emperical estimate
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <param name="t">Angle</param>
        /// <returns>Length</returns>

        public static double LenFromT(double radius, double t)
        {
            // subdivide by integer part
            double tRem = t % DORROVANMath.TwoPi;
            // C# % keeps the sign of t, so tRem has the sign of t and tInt counts whole turns.
            // Example: t = 7 gives tRem ≈ 0.717 and tInt = 1, so the length is one full-ellipse
            // length plus the series at 0.717. t = -1 gives tRem -1 and tInt 0.
            double tInt = (t - tRem) / DORROVANMath.TwoPi;

            // find length
            double len1 = LenFromTBase(radius, tRem);
            double len2 = Len(radius) * tInt;
            return len1 + len2;
        }

        /// <summary>
        /// Gets length from T using emperical estimate
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <param name="tStart">Starting angle</param>
        /// <param name="tEnd">Ending angle</param>
        /// <returns>Length</returns>

        public static double LenFromT(double radius, double tStart, double tEnd)
        {
            double lenStart = LenFromT(radius, tStart);
            double lenEnd = LenFromT(radius, tEnd);
            // Signed: negative when tEnd is below tStart.
            return lenEnd - lenStart;
        }

        /// <summary>
        /// Converts length at base to angle on ellipse
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <param name="len">Length</param>
        /// <returns>Angle</returns>

        public static double TFromLen(double radius, double len)
        {
            // Length is divided by the radius first, so the series works as for r = 1; a radius of
            // 0 gives an infinite or NaN angle. The series is applied to the whole scaled length
            // with no split into whole turns.
            len /= radius;
            double part1 = 0.8223638740940031 * len;
            double part2 = -0.08438550365964441 * Math.Sin(1.6447277481880063 * len);
            double part3 = 0.008873299297770107 * Math.Sin(3.2894554963760125 * len);
            double part4 = -0.001441611672051993 * Math.Sin(4.934183244564019 * len);
            double part5 = 0.0002813231721142673 * Math.Sin(6.578910992752025 * len);
            double part6 = -6.078275462399523E-05 * Math.Sin(8.223638740940032 * len);
            double part7 = 1.4014337417375837E-05 * Math.Sin(9.868366489128038 * len);
            double part8 = -3.3824232598235564E-06 * Math.Sin(11.513094237316043 * len);
            double part9 = 8.617142939787769E-07 * Math.Sin(13.15782198550405 * len);
            return part1 + part2 + part3 + part4 + part5 + part6 + part7 + part8 + part9;
        }

        /// <summary>
        /// Converts length at base to angle on ellipse
        /// </summary>
        /// <param name="radius">Projection radius</param>
        /// <param name="lenStart">Starting length</param>
        /// <param name="lenEnd">Ending length</param>
        /// <returns>Angle</returns>

        public static double TFromLen(double radius, double lenStart, double lenEnd)
        {
            double tStart = TFromLen(radius, lenStart);
            double tEnd = TFromLen(radius, lenEnd);
            // Signed angle difference between the two lengths.
            return tEnd - tStart;
        }

        /// <summary>
        /// Gets slope of z from x-y in x-y
        /// </summary>
        /// <param name="tan">Tangent</param>
        /// <returns>Slope of z in x-y</returns>

        private static double SlopeZOverXY(Vec3 tan)
        {
            // find squared x-y magnitude
            double x = tan.X;
            double y = tan.Y;
            double magXYSq = x * x + y * y;

            // find slope of z
            double mag = Math.Sqrt(magXYSq);
            // A tangent with no horizontal part points straight up or down and has no slope; NaN
            // reports this.
            if (mag == 0)
            {
                return Double.NaN;
            }
            // Example: tangent (3, 4, 5) has horizontal magnitude 5 and slope 1.
            return tan.Z / mag;
        }

        /// <summary>
        /// Checks whether tangent in base plane can be projected to base plane
        /// </summary>
        /// <param name="tan">Tangent</param>
        /// <returns>Projective rotation is possible</returns>

        public static bool CkTanToPlane(Vec3 tan)
        {
            // find z-slope
            double slope = SlopeZOverXY(tan);

            // check if valid tangent
            return (!Double.IsNaN(slope)) &&
                DORROVANMath.GreaterEqual(slope, -1, Tol) &&
                DORROVANMath.LessEqual(slope, 1, Tol);
        }

        /// <summary>
        /// Converts tangent in base plane to angles on ellipse to same tangent
        /// </summary>
        /// <param name="tan">Tangent on base plane</param>
        /// <returns>List of angles</returns>

        public static List<double> AngsToPlane(Vec3 tan)
        {
            // check for valid tangent
            if (DORROVANMath.Approx(tan.X, 0, Tol) &&
                DORROVANMath.Approx(tan.Y, 0, Tol) &&
                DORROVANMath.Approx(tan.Z, 0, Tol))
            {
                // A zero tangent has no direction to rotate.
                throw new DORROVANException("CompArcMath.AngsToPlane: Invalid tangent");
            }

            // see if angle is reachable
            List<double> angs = new List<double>();
            double slope = SlopeZOverXY(tan);
            if (Double.IsNaN(slope) ||
                DORROVANMath.Less(slope, -1, Tol) || DORROVANMath.Greater(slope, 1, Tol))
            {
                // Rotation about Z keeps z and the horizontal magnitude. It can make y equal z
                // only when |z| does not exceed the horizontal magnitude, and otherwise the list
                // stays empty.
                return angs;
            }

            // get angles as finite addition of primary and secondary angle
            double tanX = tan.X;
            // angPri is the tangent's horizontal heading. Both angles returned satisfy sin(angPri
            // + ang) = slope before wrapping, so a turn that adds ang to the heading makes y equal
            // z.
            double angPri = Math.Atan2(tan.Y, tanX);

            // add first alternative
            double angSec1 = DORROVANMath.ASinTol(slope, Tol);
            double ang1 = DORROVANMath.AngModNear(angSec1 - angPri);
            angs.Add(ang1);

            // add second alternative
            double angSec2 = DORROVANMath.Pi - DORROVANMath.ASinTol(slope, Tol);
            double ang2 = DORROVANMath.AngModNear(angSec2 - angPri);
            // At slope ±1 the two solutions coincide and only one is kept. Exact equality is used,
            // so values that differ only by rounding both stay. Example: tangent (1, 0, 0) has
            // slope 0 and heading 0, giving 0 and π.
            if (angs.IndexOf(ang2) < 0)
            {
                angs.Add(ang2);
            }

            // give resulting angles
            return angs;
        }
    }
}
