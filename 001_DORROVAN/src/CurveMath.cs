/*
 * Finds the parameter of a ParamCurve3 at which a given length along it is reached, by halving the
 * parameter range again and again. Each piece is measured by two chords through its midpoint.
 * Pieces are split until a minimum depth is reached and both the chord sag and the chord length
 * are small. The pieces are then used in order, summing their lengths, until the target falls
 * inside one.
 */
using System;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Curve math
    /// </summary>

    static class CurveMath
    {
        // ===================================
        /// <summary>
        /// Structure for result of subdivision
        /// </summary>

        private struct SubdivResult
        {
            /// <summary>
            /// Create subdivision result
            /// </summary>
            /// <param name="t">Parameter found</param>
            /// <param name="min">Minimum length</param>
            /// <param name="err">Error in length</param>

            public SubdivResult(double t, double min, double err)
            {
                T = t;
                Min = min;
                Err = err;
            }

            /// <summary>
            /// Gets parameter found
            /// </summary>

            public double T
            {
                get;
            }

            /// <summary>
            /// Gets minimum length
            /// </summary>

            public double Min
            {
                get;
            }

            /// <summary>
            /// Gets length or error
            /// </summary>

            public double Err
            {
                get;
            }
        }

        /// <summary>
        /// Finds curve parameter corresponding to length along curve using subdivisions
        /// </summary>
        /// <param name="along">Length along curve</param>
        /// <param name="curve">Curve</param>
        /// <param name="tMax">Absolute maximum parameter</param>
        /// <param name="errMax">Maximum error in length calculation</param>
        /// <returns>Curve parameter</returns>

        public static double TCurveFromLenSubdiv
                (double along,
                ParamCurve3 curve,
                double tMax,
                double errMax)
        {
            // Searches from parameter 0 to tMax, using errMax both as the largest allowed piece
            // length and as the starting sag limit.
            return Subdiv(along, curve, 0, tMax, errMax, errMax).T;
        }

        /// <summary>
        /// Distance between points
        /// </summary>
        /// <param name="a">First point</param>
        /// <param name="b">Second point</param>
        /// <returns>Distance</returns>

        private static double Dist(Vec3 a, Vec3 b)
        {
            Vec3 ab = b - a;
            return Math.Sqrt(ab.Dot(ab));
        }

        /// <summary>
        /// Finds closest point on line segment to a position
        /// </summary>
        /// <param name="a">First line point</param>
        /// <param name="b">Second line point</param>
        /// <param name="p">Point to find closest point to</param>
        /// <returns>Closest point</returns>

        private static Vec3 ClosestPoint(Vec3 a, Vec3 b, Vec3 p)
        {
            // find direction vector of line
            Vec3 ab = a - b;
            // Projects p onto the infinite line through a and b; ab points from b to a, and t is
            // the fraction along it. A zero-length segment makes scale 0 and t infinite or NaN.
            double d = ab.Dot(p - b);
            double scale = ab.Dot(ab);
            double t = d / scale;

            // find closest point by moving along vector corresponding to relative distance
            return b + ab * t;
        }

        /// <summary>
        /// Finds curve parameter corresponding to target length by recursive subdivision
        /// </summary>
        /// <param name="along">Target length along curve</param>
        /// <param name="curve">Parameteric curve</param>
        /// <param name="t0">Start parameter</param>
        /// <param name="t1">End range parameter</param>
        /// <param name="abs_err">Absolute error allowed</param>
        /// <param name="sub_err">Subdivision error allowed</param>
        /// <param name="countMinSubdiv">Minimum number of subdivisions</param>
        /// <returns>Subdivision result</returns>
        
        private static SubdivResult Subdiv
                (
                double along,
                ParamCurve3 curve,
                double t0,
                double t1,
                double abs_err,
                double sub_err,
                int countMinSubdiv = 8
                )
        {
            // find mid-point
            double tm = (t0 + t1) / 2;

            // check subdivision requirements
            Vec3 pos0 = curve.Pos(t0);
            Vec3 posm = curve.Pos(tm);
            Vec3 pos1 = curve.Pos(t1);
            // Two chords through the midpoint give the piece length. Twice the midpoint's distance
            // from the outer chord measures the sag.
            double len = Dist(pos0, posm) + Dist(posm, pos1);
            double subErrAct = 2 * Dist(posm, ClosestPoint(pos0, pos1, posm));
            // Eight forced levels give at least 256 pieces. Each level halves the sag limit while
            // the length limit stays fixed. A leaf reports its end parameter t1, so the answer
            // resolves to the end of the piece that holds the target.
            if ((countMinSubdiv > 0) || (subErrAct > sub_err) || (len > abs_err))
            {
                // need to subdivide
                sub_err /= 2;
                countMinSubdiv--;
                SubdivResult res = Subdiv(along, curve, t0, tm, abs_err, sub_err, countMinSubdiv);
                // If the target lies within the first half's length plus its error, the search
                // ends there and the second half is never measured.
                if (along < (res.Min + res.Err))
                {
                    // finished in first sub-division
                    return res;
                }

                // continue into second sub-division and finish
                SubdivResult res2 = Subdiv(along - res.Min, curve, tm, t1, abs_err, sub_err, countMinSubdiv);
                // The second half searches for the length left after the first, and lengths and
                // errors add. If the target exceeds the whole curve, the end of the last piece is
                // returned, which is tMax at the top level.
                return new SubdivResult(res2.T, res.Min + res2.Min, res.Err + res2.Err);
            }

            // found condition
            return new SubdivResult(t1, len, subErrAct);
        }
    }
}
