using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Shows a tree row while its Visible flag is true and collapses it otherwise.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visible for true, Collapsed for anything else.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool visible && visible ? Visibility.Visible : Visibility.Collapsed;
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
