namespace Galrinor.BoreAssist.Dtos
{
    /// <summary>
    /// A geographic position in decimal degrees.
    /// </summary>
    class Coordinate
    {
        /// <summary>
        /// Latitude in decimal degrees.
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Longitude in decimal degrees.
        /// </summary>
        public double Longitude { get; set; }
    }
}
