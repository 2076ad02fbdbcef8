/*
 * One-way value converter that subtracts 80 from a width, so 300 becomes 220; the input must be a
 * boxed double, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace TreeSettingsModule
{
    public class WidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - 80;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
