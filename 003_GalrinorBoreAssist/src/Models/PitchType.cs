/*
 * Defines a fixed set of pitch codes, each a single shared instance whose ToString returns its
 * two-letter code; lookup by code falls back to the unspecified pitch.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Models
{
    public class PitchType
    {
        private readonly string _value;
        private PitchType(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }

        public static PitchType Specified = new PitchType("SP");
        public static PitchType Unspecified = new PitchType("US");
        public static PitchType LinkNext = new PitchType("LN");
        public static PitchType LinkPrevious = new PitchType("LP");

        /// <summary>
        /// This dictionary must follow the four instance fields, because static fields initialize
        /// in declaration order.
        /// </summary>
        private static IDictionary<string, PitchType> _types =
          new Dictionary<string, PitchType>()
          {
            {"SP", Specified},
            {"US", Unspecified},
            {"LN", LinkNext},
            {"LP", LinkPrevious},
          };

        public static PitchType ByCode(string code)
        {
            // The lookup is case-sensitive, so "sp" gives Unspecified; a null code makes
            // ContainsKey throw ArgumentNullException.
            if (!_types.ContainsKey(code))
            {
                return Unspecified;
            }
            return _types[code];
        }

    }
}
