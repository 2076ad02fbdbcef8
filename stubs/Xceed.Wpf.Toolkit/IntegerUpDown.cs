// Stand-in for the Extended WPF Toolkit's IntegerUpDown: a text box that edits a whole number
// kept within Minimum and Maximum.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows and edits Value in a text box, within Minimum and Maximum when they are set.
    /// </summary>
    public class IntegerUpDown : ContentControl
    {
        private readonly TextBox _textbox = new TextBox();

        /// <summary>
        /// The number shown; binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceToRange));

        /// <summary>
        /// The lowest Value allowed; none when null.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// The highest Value allowed; none when null.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// The style of the text box that shows Value.
        /// </summary>
        public static readonly DependencyProperty TextBoxStyleProperty =
            DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(IntegerUpDown), new PropertyMetadata(null, OnTextBoxStyleChanged));

        public IntegerUpDown()
        {
            _textbox.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            Content = _textbox;
        }

        /// <summary>
        /// The number shown.
        /// </summary>
        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The lowest Value allowed.
        /// </summary>
        public int? Minimum
        {
            get { return (int?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// The highest Value allowed.
        /// </summary>
        public int? Maximum
        {
            get { return (int?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// The style of the text box that shows Value.
        /// </summary>
        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        private static object CoerceToRange(DependencyObject element, object value)
        {
            IntegerUpDown upDown = (IntegerUpDown)element;
            int? number = (int?)value;
            if (number < upDown.Minimum)
            {
                return upDown.Minimum;
            }
            if (number > upDown.Maximum)
            {
                return upDown.Maximum;
            }
            return number;
        }

        private static void OnRangeChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            element.CoerceValue(ValueProperty);
        }

        private static void OnTextBoxStyleChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((IntegerUpDown)element)._textbox.Style = (Style)e.NewValue;
        }
    }
}
