/*
 * Holds the closing record of a bore-assist session as strings, and every property is written to
 * JSON even when null.
 */
using System;
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    class BoreAssistFinalizeData
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Status { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Operator { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Link { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string RodFoot{ get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Notes { get; set; }
        /// <summary>
        /// Inside this class the name DateTime means this string property, so any use of the
        /// System.DateTime type here needs its full name.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string DateTime { get; set; }
    }
}
