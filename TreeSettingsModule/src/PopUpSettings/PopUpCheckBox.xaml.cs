/*
 * A small pop-up control whose settable title shows as text in the XAML element CheckTitle.
 */
using System.Windows.Controls;

namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for PopUpCheckBox.xaml
    /// </summary>
    public partial class PopUpCheckBox : UserControl
    {
        public PopUpCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title has no backing field; reads and writes go straight to CheckTitle.Text.
        /// </summary>
        public string Title
        {
            get { return CheckTitle.Text; }
            set { CheckTitle.Text = value; }
        }
    }
}
