/*
 * Defines strategies that say what to optimise along a CompArc3: the value at a given along, the
 * worst value to seed a search, and how to rank two values or two along positions. CompArc3's
 * sampled scan ranks samples with Val and ValBest. Its bisection asks AlongBest which end of the
 * shrinking interval is better and stops at Tol. There are three strategies: nearest point to a
 * position, lowest Y and highest Y. Every evaluation calls PosTanAt on the arc.
 */
using System;

namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Optimizer for a value along a compass arc
    /// </summary>

    internal abstract class CompArc3Opt
    {
        /// <summary>
        /// Gets value at a length along arc
        /// </summary>
        /// <param name="along">Length along arc</param>
        /// <returns>Value</returns>

        public abstract double Val(double along);

        /// <summary>
        /// Gets worst possible value
        /// </summary>

        public abstract double ValWorst
        {
            get;
        }

        /// <summary>
        /// Compares two values
        /// </summary>
        /// <param name="valL">Left value</param>
        /// <param name="valR">Right value</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public abstract int ValBest(double valL, double valR);

        /// <summary>
        /// Compares two lengths along arc
        /// </summary>
        /// <param name="alongL">Left length along</param>
        /// <param name="alongR">Right length along</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public abstract int AlongBest(double alongL, double alongR);

        /// <summary>
        /// Sets optimizer
        /// </summary>
        /// <param name="arc">Arc to optimize over</param>
        /// <param name="tol">Tolerance</param>

        public CompArc3Opt(CompArc3 arc, double tol)
        {
            // The arc is kept for PosTanAt calls. Tol is both the bisection's stopping width and,
            // in the nearest-point strategy, the margin for treating two distances as equal.
            if (arc == null)
            {
                throw new DORROVANException("CompArc3Opt.CompArc3Opt: Arc not set");
            }

            Arc = arc;
            Tol = tol;
        }

        /// <summary>
        /// Gets arc
        /// </summary>

        protected CompArc3 Arc
        {
            get;
        }

        /// <summary>
        /// Gets tolerance
        /// </summary>

        public double Tol
        {
            get;
        }
    }

    // ===================================
    /// <summary>
    /// Optimizer for the nearest point on a compass arc
    /// </summary>

    internal class CompArc3OptPosTanNear : CompArc3Opt
    {
        /// <summary>
        /// Sets optimizer
        /// </summary>
        /// <param name="arc">Arc to optimize over</param>
        /// <param name="tol">Tolerance</param>
        /// <param name="pos">Position to find nearest point to</param>

        public CompArc3OptPosTanNear(CompArc3 arc, double tol, Vec3 pos)
            : base(arc, tol)
        {
            Pos = pos;
        }

        /// <summary>
        /// Gets position to find nearest point to
        /// </summary>

        private Vec3 Pos
        {
            get;
        }

        /// <summary>
        /// Gets distance from position at a length along arc
        /// </summary>
        /// <param name="along">Length along arc</param>
        /// <returns>Distance</returns>

        public override double Val(double along)
        {
            PosTan3 posTan = Arc.PosTanAt(along);
            // Plain Euclidean distance; any position is accepted, even one far from the arc.
            return (Pos - posTan.Pos).Mag();
        }

        /// <summary>
        /// Gets worst possible distance
        /// </summary>

        public override double ValWorst
        {
            get
            {
                // Infinity loses to every finite distance, so the first sample always replaces it.
                return Double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Compares two distances, smaller is better
        /// </summary>
        /// <param name="valL">Left distance</param>
        /// <param name="valR">Right distance</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public override int ValBest(double valL, double valR)
        {
            // NaN is neither less nor greater, so it ranks equal (0).
            if (valL < valR)
            {
                return -1;
            }
            if (valL > valR)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Compares two lengths along arc by distance and then by tangent
        /// </summary>
        /// <param name="alongL">Left length along</param>
        /// <param name="alongR">Right length along</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public override int AlongBest(double alongL, double alongR)
        {
            // Identical alongs tie. Every other pair gets a strict winner; when both the distance
            // and the tangent measure match, the right side wins.
            if (alongL == alongR)
            {
                return 0;
            }

            // find offsets from position
            PosTan3 posTanL = Arc.PosTanAt(alongL);
            PosTan3 posTanR = Arc.PosTanAt(alongR);
            Vec3 offL = Pos - posTanL.Pos;
            Vec3 offR = Pos - posTanR.Pos;
            double distL = offL.Mag();
            double distR = offR.Mag();

            // compare by tangent if distances match
            if (DORROVANMath.Approx(distL, distR, Tol))
            {
                // When distances agree within Tol, the side whose offset has the smaller component
                // along its own tangent wins, as the offset is square to the tangent at the nearest
                // point. Example: offsets (0,1,0) and (1,1,0) with tangent (1,0,0) on both give 0
                // and 1, so the left side wins.
                double dotL = Math.Abs(offL.Dot(posTanL.Tan));
                double dotR = Math.Abs(offR.Dot(posTanR.Tan));
                if (dotL < dotR)
                {
                    return -1;
                }
                return 1;
            }

            // compare by distance
            if (distL < distR)
            {
                return -1;
            }
            return 1;
        }
    }

    // ===================================
    /// <summary>
    /// Optimizer for the minimum Y on a compass arc
    /// </summary>

    internal class CompArc3OptYMin : CompArc3Opt
    {
        /// <summary>
        /// Sets optimizer
        /// </summary>
        /// <param name="arc">Arc to optimize over</param>
        /// <param name="tol">Tolerance</param>

        public CompArc3OptYMin(CompArc3 arc, double tol)
            : base(arc, tol)
        {
        }

        /// <summary>
        /// Gets Y at a length along arc
        /// </summary>
        /// <param name="along">Length along arc</param>
        /// <returns>Y</returns>

        public override double Val(double along)
        {
            // Only the Y coordinate is scored; X and Z do not affect the search.
            return Arc.PosTanAt(along).Pos.Y;
        }

        /// <summary>
        /// Gets worst possible Y
        /// </summary>

        public override double ValWorst
        {
            get
            {
                // Any finite Y beats positive infinity, so the first sample is taken.
                return Double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Compares two Y values, smaller is better
        /// </summary>
        /// <param name="valL">Left value</param>
        /// <param name="valR">Right value</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public override int ValBest(double valL, double valR)
        {
            if (valL < valR)
            {
                return -1;
            }
            if (valL > valR)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Compares two lengths along arc by Y
        /// </summary>
        /// <param name="alongL">Left length along</param>
        /// <param name="alongR">Right length along</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public override int AlongBest(double alongL, double alongR)
        {
            // Both positions are computed again on each call, so every bisection step costs two
            // PosTanAt calls.
            double valL = Val(alongL);
            double valR = Val(alongR);
            return ValBest(valL, valR);
        }
    }

    // ===================================
    /// <summary>
    /// Optimizer for the maximum Y on a compass arc
    /// </summary>

    internal class CompArc3OptYMax : CompArc3Opt
    {
        /// <summary>
        /// Sets optimizer
        /// </summary>
        /// <param name="arc">Arc to optimize over</param>
        /// <param name="tol">Tolerance</param>

        public CompArc3OptYMax(CompArc3 arc, double tol)
            : base(arc, tol)
        {
        }

        /// <summary>
        /// Gets Y at a length along arc
        /// </summary>
        /// <param name="along">Length along arc</param>
        /// <returns>Y</returns>

        public override double Val(double along)
        {
            return Arc.PosTanAt(along).Pos.Y;
        }

        /// <summary>
        /// Gets worst possible Y
        /// </summary>

        public override double ValWorst
        {
            get
            {
                // Mirrors the minimum strategy: negative infinity is the worst value and larger Y
                // wins.
                return Double.NegativeInfinity;
            }
        }

        /// <summary>
        /// Compares two Y values, larger is better
        /// </summary>
        /// <param name="valL">Left value</param>
        /// <param name="valR">Right value</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public override int ValBest(double valL, double valR)
        {
            if (valL > valR)
            {
                return -1;
            }
            if (valL < valR)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Compares two lengths along arc by Y
        /// </summary>
        /// <param name="alongL">Left length along</param>
        /// <param name="alongR">Right length along</param>
        /// <returns>Negative if left is better, positive if right is better, else zero</returns>

        public override int AlongBest(double alongL, double alongR)
        {
            double valL = Val(alongL);
            double valR = Val(alongR);
            return ValBest(valL, valR);
        }
    }
}
