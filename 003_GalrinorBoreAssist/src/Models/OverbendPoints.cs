/*
 * Pairs two rod points with their rod indexes and exposes them as a line through IPoint3DLine;
 * Start and End return the stored points as Point3D, null if unset.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Models
{
    public class OverbendPoints : IPoint3DLine
    {
        public RodPoint StartPoint { get; set; }

        public RodPoint EndPoint { get; set; }

        public int StartRodIndex { get; set; }

        public int EndRodIndex { get; set; }

        public Point3D Start()
        {
            return StartPoint;
        }

        public Point3D End()
        {
            return EndPoint;
        }
    }
}
