/*
 * Gives a curve as a position function of one parameter, for use by CurveMath's length
 * subdivision. ParamEllipse3 traces the same base-plane ellipse as CompArcMath.PosFromT, with x =
 * r cos t and y = z = r sin t.
 */
using System;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Parametric curve in 3D
    /// </summary>

    internal abstract class ParamCurve3
    {
        /// <summary>
        /// Gets position at parameter
        /// </summary>
        /// <param name="t">Parameter</param>
        /// <returns>Position</returns>

        public abstract Vec3 Pos(double t);

        /// <summary>
        /// Creates curve
        /// </summary>

        protected ParamCurve3()
        {
        }
    }

    // ===================================
    /// <summary>
    /// Parametric ellipse of compass arc base plane
    /// </summary>

    internal class ParamEllipse3 : ParamCurve3
    {
        /// <summary>
        /// Creates ellipse
        /// </summary>
        /// <param name="radius">Projection radius</param>

        public ParamEllipse3(double radius)
        {
            Radius = radius;
        }

        /// <summary>
        /// Gets projection radius
        /// </summary>

        private double Radius
        {
            get;
        }

        /// <summary>
        /// Gets position at parameter
        /// </summary>
        /// <param name="t">Angle</param>
        /// <returns>Position</returns>

        public override Vec3 Pos(double t)
        {
            // Matches CompArcMath.PosFromT, so lengths measured on this curve follow the compound
            // arc's ellipse. The radius is not checked, and zero collapses the curve to the
            // origin.
            double x = Radius * Math.Cos(t);
            double y = Radius * Math.Sin(t);
            double z = Radius * Math.Sin(t);
            return new Vec3(x, y, z);
        }
    }
}
