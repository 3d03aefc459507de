/*
 * Records that a clearance measurement broke a hazard's requirement and reports by how much. It
 * takes ClearMin from the hazard and Clear from the stored ClearData.
 */
namespace DORROVAN
{
    // ===================================
    /// <summary>
    /// Detected collision between requirement and grid
    /// </summary>

    public class Collision
    {
        /// <summary>
        /// Sets collision
        /// </summary>
        /// <param name="haz">Clearance requirement</param>
        /// <param name="dataClear">Clearance data along path</param>

        public Collision(Hazard haz, ClearData dataClear)
        {
            if (haz == null)
            {
                throw new DORROVANException("Collision.Collision: Hazard not set");
            }

            Hazard = haz;
            DataClear = dataClear;
        }

        /// <summary>
        /// Gets hazard
        /// </summary>

        public Hazard Hazard
        {
            get;
        }

        /// <summary>
        /// Gets clearance data
        /// </summary>

        public ClearData DataClear
        {
            get;
        }

        /// <summary>
        /// Gets amount clearance is less than required
        /// </summary>
        
        public double Over
        {
            get
            {
                // Positive when the clearance falls short: a ClearMin of 2.0 with a Clear of 1.5
                // gives 0.5. A negative result means the requirement is met.
                return Hazard.ClearMin - DataClear.Clear;
            }
        }
    }
}
