/*
 * Keeps at most one named point graphic on a given overlay in step with an optional latitude and
 * longitude. UpdatePointLocation is the entry point: with both coordinates it moves the existing
 * graphic or adds a new one, and with either missing it removes it. A null PointGraphic is what
 * marks that no point is shown.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;

namespace Galrinor.BoreAssist.AerialView
{
    public class BoreLocationPoint
    {
        public Graphic PointGraphic;
        private GraphicsOverlay _graphicsOverlay;
        private Symbol _symbol;
        private string _name;
        public BoreLocationPoint(
            GraphicsOverlay graphicsOverlay, 
            Symbol symbol, 
            string name)
        {
            _graphicsOverlay = graphicsOverlay;
            _symbol = symbol;
            _name = name;
        }

        public void UpdatePointLocation(double? latitude, double? longitude) 
        {
            if (latitude.HasValue && longitude.HasValue)
            {
                if (PointGraphic != null)
                {
                    UpdatePoint(latitude.Value, longitude.Value);
                }
                else
                {
                    AddPoint(latitude.Value, longitude.Value);
                }
            }
            else
            {
                RemovePoint();
            }
        }

        public void AddPoint(double latitude, double longitude) 
        {
            // MapPoint takes x then y, so longitude goes first; the values are WGS84 degrees.
            PointGraphic = new Graphic(new MapPoint(longitude, latitude, SpatialReferences.Wgs84), _symbol);
            PointGraphic.Attributes.Add("Name", _name);
            _graphicsOverlay.Graphics.Add(PointGraphic);
        }

        public void UpdatePoint(double latitude, double longitude) 
        {
            if (PointGraphic != null) 
            {
                // Swapping the Geometry moves the graphic where it is, without touching the
                // overlay's collection.
                PointGraphic.Geometry = new MapPoint(longitude, latitude, SpatialReferences.Wgs84);
            }
        }
        public void RemovePoint() 
        {
            _graphicsOverlay.Graphics.Remove(PointGraphic);
            // Clearing the field after removal lets the next UpdatePointLocation with coordinates
            // take the AddPoint branch.
            PointGraphic = null;
        }

        public bool HasPoint() 
        {
            return PointGraphic != null;
        }
    }
}
