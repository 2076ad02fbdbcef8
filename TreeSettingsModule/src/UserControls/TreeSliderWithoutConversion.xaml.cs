/*
 * Slider with a linked up-down whose raw value, as a string, is written to its PropertyModel's
 * FinalValue on first load and on every change, with no unit or conversion. SliderMax and
 * SliderMin set the ranges of both controls. property must be set before either event fires.
 */
using BackEnd;
using CommonModule;
using System.Windows;
using System.Windows.Controls;


namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeSliderWithoutConversion.xaml
    /// </summary>
    public partial class TreeSliderWithoutConversion : UserControl
    {
        public TreeSliderWithoutConversion()
        {
            InitializeComponent();
        }
        public PropertyModel property { get; set; }
        public int SliderMax
        {
            get => (int)TreeUpDown.Maximum;
            set
            {
                TreeSlider.Maximum = value;
                TreeUpDown.Maximum = value;
            }
        }
        public int SliderMin
        {
            get => (int)TreeUpDown.Minimum;
            set
            {
                TreeSlider.Minimum = value;
                TreeUpDown.Minimum = value;

            }
        }

        /// <summary>
        /// Limits the Loaded write to the first load; later changes go through ValueChanged.
        /// </summary>
        bool done = false;

        private void TreeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            property.FinalValue = TreeSlider.Value.ToString();

        }

        private void TreeSlider_Loaded(object sender, RoutedEventArgs e)
        {
            if (!done)
            {
                property.FinalValue = TreeSlider.Value.ToString();
                done = true;
            }
        }
    }
}
