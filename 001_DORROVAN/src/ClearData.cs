/*
 * Holds one immutable clearance measurement: the path primitive and test point, the nearest grid
 * point, whether the test point lies inside the grid, and the clearance between the two points.
 * Collision pairs one of these with a hazard to report how far the clearance falls short.
 */
namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Data about the clearance at a particular point
    /// </summary>

    public struct ClearData
    {
        /// <summary>
        /// Creates a data instance
        /// </summary>
        /// <param name="primStart">Nominal primitive for point</param>
        /// <param name="posStart">Position of current point</param>
        /// <param name="posEnd">Position of nearest grid point</param>
        /// <param name="isInside">Current point falls inside grid</param>
        /// <param name="clear">Clear from point to grid</param>
        public ClearData
                (GeomPrim3 primStart,
                Vec3 posStart,
                Vec3 posEnd,
                bool isInside,
                double clear
            )
        {
            // Only the primitive is checked; the positions and the clearance are taken as given. A
            // default ClearData value does not run this constructor, so its PrimStart is null.
            if (primStart == null)
            {
                throw new DORROVANException ("ClearData.ClearData: Primitive not set");
            }
            PrimStart = primStart;
            PosStart = posStart;
            PosEnd = posEnd;
            IsInside = isInside;
            Clear = clear;
        }

        /// <summary>
        /// Primitive of starting point
        /// </summary>

        public GeomPrim3 PrimStart
        {
            get;
        }

        /// <summary>
        /// Position of test point
        /// </summary>

        public Vec3 PosStart
        {
            get;
        }

        /// <summary>
        /// Position of nearest grid point
        /// </summary>

        public Vec3 PosEnd
        {
            get;
        }

        /// <summary>
        /// Test point falls inside grid
        /// </summary>

        public bool IsInside
        {
            get;
        }

        /// <summary>
        /// Clearance from test point to grid
        /// </summary>

        public double Clear
        {
            // No sign rule is applied here; Collision.Over subtracts this value from the hazard's
            // minimum.
            get;
        }
    }
}
