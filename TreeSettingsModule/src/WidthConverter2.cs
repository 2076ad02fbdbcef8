/*
 * One-way value converter that subtracts 100 from a width, so 300 becomes 200; the input must be a
 * boxed double, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace TreeSettingsModule
{
    public class WidthConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
