using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    /// <summary>
    /// A target point in the design file, using short keys for pitch and azimuth.
    /// </summary>
    class TargetPoint
    {
        string _pitch;
        string _pitchNotes;
        string _azimuth;
        string _azimuthNotes;

        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }
        /// <summary>
        /// Key PT carries the pitch.
        /// </summary>
        public string PT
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
        /// The note keys are left out of the output when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PN
        {
            get
            {
                return _pitchNotes;
            }
            set
            {
                _pitchNotes = value;
            }
        }

        /// <summary>
        /// Key AT carries the azimuth.
        /// </summary>
        public string AT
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
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AN
        {
            get
            {
                return _azimuthNotes;
            }
            set
            {
                _azimuthNotes = value;
            }
        }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string GpsAccuracy { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ElevationAccuracy { get; set; }
    }
}
