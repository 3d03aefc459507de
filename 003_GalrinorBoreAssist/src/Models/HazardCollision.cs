using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Models
{
    public class HazardCollision : IPoint3DLine
    {
        /// <summary>
        /// Gets or sets the the start points towards the end of the prior rod point to this one
        /// </summary>
        public Point3D RodPointStart { get; set; }

        /// <summary>
        /// gets or sets the end points where the hazard changes direction
        /// </summary>
        public Point3D RodPointEnd { get; set; }

        public int RodIndex { get; set; }


        /// <summary>
        /// Exposes the rod segment as a line so it can be handled like other IPoint3DLine segments.
        /// </summary>
        public Point3D Start()
        {
            return RodPointStart;
        }

        public Point3D End()
        {
            return RodPointEnd;
        }

    }
}
