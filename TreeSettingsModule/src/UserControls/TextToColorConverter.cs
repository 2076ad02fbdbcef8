using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Media;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Turns a title's text into the brush behind it: a highlight where the ConverterParameter, a
    /// regular expression such as "(?i)coil|(?i)hall", matches the text; transparent otherwise.
    /// </summary>
    public class TextToColorConverter : IValueConverter
    {
        /// <summary>
        /// The highlight brush where the pattern matches the text, else a transparent one.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text && parameter is string pattern && Regex.IsMatch(text, pattern))
            {
                return Brushes.LightSkyBlue;
            }
            return Brushes.Transparent;
        }

        /// <summary>
        /// One-way only: nothing is written back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
