/*
 * Maps a Highlight value of a rod-table row to a background colour for binding. Overbend and
 * collision each get their own colour, and any other value, null included, gives transparent.
 */
using System;
using System.Globalization;
using Galrinor.BoreAssist.Dtos;
using Xamarin.Forms;

namespace BorePlannerLite.Converter
{
    /// <summary>
    /// A rod-table row's highlight to its background, in the legend's colours.
    /// </summary>
    public class RodValuesHighlightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case Highlight.Overbend:
                    return Color.FromHex("#FCEE62");
                case Highlight.Collision:
                    return Color.FromHex("#DEA568");
                default:
                    return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a colour is never turned back into a highlight.
            throw new NotSupportedException();
        }
    }
}
