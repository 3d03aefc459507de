using System;
using Esri.ArcGISRuntime.Geometry;
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Models
{
    /// <summary>
    /// A WGS84 latitude/longitude pair; the datum is fixed, so two locations compare on coordinates
    /// alone.
    /// </summary>
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Derived from the fixed WGS84 reference rather than stored, so it is kept out of the
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public int DatumWkid => Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84.Wkid;

        /// <summary>
        /// used by  <see cref="JsonConvert"/> for serialization and deserialization
        /// </summary>
        public Location()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="location"></param>
        public Location(Location location)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
        }

        /// <summary>
        /// Constructor that converts <see cref="MapPoint"/> to <see cref="Location"/>.
        /// <see cref="MapPoint"/> must have a spatial reference of wgs84
        /// </summary>
        /// <param name="mapPoint"></param>
        public Location(MapPoint mapPoint)
        {
            // A point with no spatial reference is accepted and read as WGS84; only an explicit
            // different datum is rejected.
            if (mapPoint.SpatialReference != null && mapPoint.SpatialReference.Wkid != SpatialReferences.Wgs84.Wkid)
                throw new Exception("unable to create Location when spatial reference is not wgs84");
            // Map points store longitude as X and latitude as Y, so the axes swap here.
            Latitude = mapPoint.Y;
            Longitude = mapPoint.X;
        }

        /// <summary>
        /// Move this <see cref="Location"/> by the lat and lon deltas provided
        /// </summary>
        /// <param name="latitudeDelta">double for change in latitude</param>
        /// <param name="longitudeDelta">double for change in longitude</param>
        public void Move(double latitudeDelta, double longitudeDelta)
        {
            Latitude += latitudeDelta;
            Longitude += longitudeDelta;
        }

        /// <summary>
        /// Move this <see cref="Location"/> to the lat and lon of another <see cref="Location"/>.
        /// This will update this instance's lat and lon but not the reference.
        /// </summary>
        /// <param name="moveToLocation">The <see cref="Location"/> to move to</param>
        public void MoveTo(Location moveToLocation)
        {
            // Copies values instead of swapping the reference, so every holder of this instance
            // sees the move.
            Latitude = moveToLocation.Latitude;
            Longitude = moveToLocation.Longitude;
        }

        /// <summary>
        /// Generate an Esri <see cref="MapPoint"/> with the <see cref="SpatialReferences.Wgs84"/> reference
        /// </summary>
        /// <returns></returns>
        public MapPoint AsWGS84MapPoint()
        {
            // Longitude goes first because MapPoint takes X before Y.
            return new MapPoint(Longitude, Latitude, SpatialReferences.Wgs84);
        }

        public Location DeepCopy()
        {
            return new Location
            {
                Latitude = Latitude,
                Longitude = Longitude
            };
        }

        public override bool Equals(object obj)
        {
            if (obj is Location other == false) return false;
            if (ReferenceEquals(this, other))
                return true;

            if (this == null)
                return false;

            // Exact double comparison, so coordinates that differ by rounding noise are not equal.
            return other.Latitude
                        .Equals(Latitude)
                   && other.Longitude
                        .Equals(Longitude)
                   && DatumWkid == DatumWkid;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Mixes in the same fields Equals compares, so equal locations hash alike.
                var hash = ((Latitude.GetHashCode() * 397) ^ Longitude.GetHashCode()) * 397 ^
                           DatumWkid;

                return hash;
            }
        }
    }
}
