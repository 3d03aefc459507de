using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    /// <summary>
    /// A target point in the design file, using short keys for pitch and azimuth.
    /// </summary>
    class TargetPoint
    {
        string _pitchType;
        string _pitch;
        string _azimuthType;
        string _azimuth;

        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }
        /// <summary>
        /// Key PT carries the pitch type code.
        /// </summary>
        public string PT
        {
            get
            {
                return _pitchType;
            }
            set
            {
                _pitchType = value;
            }
        }
        /// <summary>
        /// The pitch and azimuth value keys are left out of the output when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PN
        {
            get
            {
                return _pitch;
            }
            set
            {
                _pitch = value;
            }
        }

        /// <summary>
        /// Key AT carries the azimuth type code.
        /// </summary>
        public string AT
        {
            get
            {
                return _azimuthType;
            }
            set
            {
                _azimuthType = value;
            }
        }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AN
        {
            get
            {
                return _azimuth;
            }
            set
            {
                _azimuth = value;
            }
        }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string GpsAccuracy { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ElevationAccuracy { get; set; }
    }
}
