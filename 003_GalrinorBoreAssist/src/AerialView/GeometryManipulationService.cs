/*
 * Gives zero-width or zero-height envelopes a tiny extent so they are not degenerate; other
 * geometries are returned unchanged.
 */
using Esri.ArcGISRuntime.Geometry;

namespace Galrinor.BoreAssist.AerialView
{
    class GeometryManipulationService
    {
        public static Geometry AdjustGeometryTo3D(Geometry geometry) {
            if (geometry is Envelope box)
            {
                MapPoint pointOne = new MapPoint(box.XMin, box.YMin, SpatialReferences.Wgs84);
                MapPoint pointTwo = new MapPoint(box.XMax, box.YMax, SpatialReferences.Wgs84);
                // Example: XMin = XMax = 10 puts the corners at x 10 and 10.00001. The corners are
                // always rebuilt with the WGS84 spatial reference.
                if (pointOne.X == pointTwo.X)
                {
                    pointTwo = new MapPoint((pointTwo.X + .00001), pointTwo.Y, SpatialReferences.Wgs84);
                }
                if (pointOne.Y == pointTwo.Y)
                {
                    pointTwo = new MapPoint(pointTwo.X, (pointTwo.Y + .00001), SpatialReferences.Wgs84);
                }

                return new Envelope(pointOne, pointTwo);
            }
            else
            {
                return geometry;
            }
        }
    }
}
