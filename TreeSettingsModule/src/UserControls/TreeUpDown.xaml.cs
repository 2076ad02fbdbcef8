/*
 * User control pairing a description text with an integer up-down; DescriptionUpDown and Max pass
 * straight through to the inner Description text and the TreeUpDownInt maximum.
 */
using System.Windows;
using System.Windows.Controls;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeUpDown.xaml
    /// </summary>
    public partial class TreeUpDown : UserControl
    {
        public TreeUpDown()
        {
            InitializeComponent();
        }

        public string DescriptionUpDown
        {
            get => Description.Text;
            set => Description.Text = value;
        }
        public int Max
        {
            get => (int)TreeUpDownInt.Maximum;
            set => TreeUpDownInt.Maximum = value;
        }
    }
}
