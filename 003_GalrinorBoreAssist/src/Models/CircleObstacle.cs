/*
 * Circular obstacle whose Length and Width share one diameter, so setting either sets both. It can
 * be placed by map location or by a bore-relative point.
 */
using System;

namespace Galrinor.BoreAssist.Models
{
    public class CircleObstacle : AbstractObstacle
    {
        public override ObstacleType Type { get { return ObstacleType.Circle; } }
        private double _diameter { get; set; }
        public override double Length { get { return _diameter; } set { _diameter = value; } }
        public override double Width { get { return _diameter; } set { _diameter = value; } }

        public CircleObstacle(Location location)
        {
            Location = location;
        }

        public CircleObstacle(BorePath referenceBore, Point3D centerPoint)
        {
            UpdateCenterPoint(referenceBore, centerPoint);
        }

        public override void Scale(double distance, double bearing)
        {
            // Ignores bearing and grows the diameter by distance, with a floor of 0.01; a diameter
            // of 0.5 scaled by -1 gives 0.01.
            _diameter = Math.Max(0.01, _diameter + distance);
        }
    }
}
