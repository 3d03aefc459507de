/*
 * Writing flattens a CenterLine into one LINESTRING text token, while reading lowercases the
 * token, rejects text without the prefix and hands the rest to ParseLineString. That method strips
 * the prefix and parentheses, splits points on commas and values on spaces, then turns each value
 * into a double through TryParsePoint.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Galrinor.BoreAssist.Dtos;

namespace Galrinor.BoreAssist.Serializers
{
    internal class CenterLineConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) return;

            var start = ((CenterLine)value).Start;
            var end = ((CenterLine)value).End;
            // For a start at longitude -97.1, latitude 32.7 and an end at -97.2, 32.8, this gives
            // "-97.1 32.7,-97.2 32.8".
            var lineString = FormattableString.Invariant($"{start?.Longitude} {start?.Latitude},{end?.Longitude} {end?.Latitude}");

            serializer.Serialize(writer, "LINESTRING(" + lineString + ")");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Lowercasing lets the prefix check and the later Replace match any casing of
            // LINESTRING.
            var value = JToken.Load(reader).Value<string>()
                .ToLowerInvariant();

            if (!value.StartsWith("linestring")) return null;

            return ParseLineString(value);
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(CenterLine);
        }

        private CenterLine ParseLineString(string value)
        {
            var coordinates = value
                .Replace("linestring", string.Empty)
                .Trim()
                .Trim('(', ')')
                .Split(',')
                .Select(point => point.TrimStart())
                .ToArray();

            // Index 0 of each pair is longitude and index 1 is latitude, matching the order
            // WriteJson writes.
            var startPair = coordinates[0].Split(' ').Select(TryParsePoint).ToArray();

            // Any point count other than two leaves the end coordinate null.
            var endPair = coordinates.Length == 2
                ? coordinates[1].Split(' ').Select(TryParsePoint).ToArray()
                : new double[0];

            // A pair that does not split into exactly two values becomes a null coordinate rather
            // than an error.
            var start = startPair.Length == 2
                ? new Coordinate { Latitude = startPair[1], Longitude = startPair[0] }
                : null;

            var end = endPair.Length == 2
                ? new Coordinate { Latitude = endPair[1], Longitude = endPair[0] }
                : null;

            return new CenterLine { Start = start, End = end };
        }

        // Some LineStrings have empty "" points
        private double TryParsePoint(string value) =>
            double.Parse(!string.IsNullOrEmpty(value) ? value : "0.0", CultureInfo.InvariantCulture);
    }
}
