using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Models
{
    /// <summary>
    /// A point on the drilled path plus the rod's heading, pitch and bend radius there.
    /// </summary>
    public class RodPoint : Point3D
    {
        /// <summary>
        /// Azimuth in degrees
        /// </summary>
        public double Azimuth { get; set; }

        /// <summary>
        /// Pitch in degrees
        /// </summary>
        public double Pitch { get; set; }

        /// <summary>
        /// Radius Over in feet
        /// </summary>
        public double RadiusOver { get; set; }
    }
}
