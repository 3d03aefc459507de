using System;
using System.Globalization;
using Xamarin.Forms;

namespace BorePlannerLite.Converter
{
    /// <summary>
    /// A field's validity flag to its label colour: black while valid, red once it is not.
    /// </summary>
    public class InputValidationLabelColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool valid && !valid ? Color.Red : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
