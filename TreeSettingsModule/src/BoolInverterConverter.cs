using System;
using System.Globalization;
using System.Windows.Data;

namespace TreeSettingsModule
{
    /// <summary>
    /// A converter that takes in a value and returns the inverted value.
    /// Used with the radio button selection on the CM setup page.
    /// </summary>
    class BoolInverterConverter : IValueConverter
    {
        /// <summary>
        /// Non-bool values pass through unchanged, so a null or unset binding source does not
        /// throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(bool)value;
            }
            return value;
        }

        /// <summary>
        /// ConvertBack is the same inversion, so a two-way binding to the opposite radio button
        /// writes the negated value back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(bool)value;
            }
            return value;
        }
    }
}
