/*
 * Pairs a slider with an up-down box. SliderMax and SliderMin set each limit on both controls
 * together, and the getters read it back from the up-down box.
 */
using System.Windows.Controls;

namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for PopUpSlider.xaml
    /// </summary>
    public partial class PopUpSlider : UserControl
    {
        public PopUpSlider()
        {
            InitializeComponent();
        }

        public int SliderMax
        {
            get { return (int)TreeUpDown.Maximum; }
            set
            {
                TreeSlider.Maximum = value;
                TreeUpDown.Maximum = value;
            }
        }

        public int SliderMin
        {
            get { return (int)TreeUpDown.Minimum; }
            set
            {
                TreeSlider.Minimum = value;
                TreeUpDown.Minimum = value;
            }
        }
    }
}
