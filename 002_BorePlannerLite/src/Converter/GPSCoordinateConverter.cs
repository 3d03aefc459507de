using System;
using System.Globalization;
using Xamarin.Forms;

namespace BorePlannerLite.Converter
{
    /// <summary>
    /// A coordinate in degrees to the entry's text and back. Empty text clears the coordinate;
    /// text that is not a number yet ("-", ".", "-.") leaves it as it is, so typing can go on.
    /// </summary>
    public class GPSCoordinateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double coordinate ? coordinate.ToString(culture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
                return null;
            return double.TryParse(text, NumberStyles.Float, culture, out var coordinate) ? coordinate : Binding.DoNothing;
        }
    }
}
