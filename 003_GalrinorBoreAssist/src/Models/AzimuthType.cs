/*
 * The azimuth twin of PitchType: a fixed set of azimuth codes, each a single shared instance whose
 * ToString returns its two-letter code; lookup by code falls back to the unspecified azimuth.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Models
{
    public class AzimuthType
    {
        private readonly string _value;
        private AzimuthType(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }

        public static AzimuthType Specified = new AzimuthType("SP");
        public static AzimuthType Unspecified = new AzimuthType("US");
        public static AzimuthType LinkNext = new AzimuthType("LN");
        public static AzimuthType LinkPrevious = new AzimuthType("LP");

        private static IDictionary<string, AzimuthType> _types =
          new Dictionary<string, AzimuthType>()
          {
            {"SP", Specified},
            {"US", Unspecified},
            {"LN", LinkNext},
            {"LP", LinkPrevious},
          };

        public static AzimuthType ByCode(string code)
        {
            // A missing (null) or unknown code gives Unspecified.
            if (code == null || !_types.ContainsKey(code))
            {
                return Unspecified;
            }
            return _types[code];
        }

    }
}
