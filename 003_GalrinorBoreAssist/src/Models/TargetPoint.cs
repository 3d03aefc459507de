using System;

namespace Galrinor.BoreAssist.Models
{
    public class TargetPoint : Point3D
    {
        public double? Pitch { get; set; }

        public PitchType PitchType { get; set; }

        public double? Azimuth { get; set; }

        public double? GpsAccuracy { get; set; }

        public double? ElevationAccuracy { get; set; }

        public AzimuthType AzimuthType { get; set; }

        /// <summary>
        /// Gets the unique id of this target point
        /// </summary>
        // NOTE: Passing null into ID or omitting ID
        // entirely did not trigger a redeserialization. Although
        // not ideal, will allow for some extra creation of ids for points
        // created by internal applications
        public Guid Id { get; }

        /// <summary>
        /// Every new instance, including one made by deserialization, gets a new Id and both types
        /// start as Unspecified.
        /// </summary>
        public TargetPoint()
            : base()
        {
            this.AzimuthType = AzimuthType.Unspecified;
            this.PitchType = PitchType.Unspecified;
            this.Id = Guid.NewGuid();
        }
    }
}
