/*
 * Radio button control whose Title and GroupNameRadio pass through to the inner RadioText text and
 * RadioButton group name; WPF radio buttons sharing a group name uncheck each other.
 */
using System.Windows.Controls;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeRadioButton.xaml
    /// </summary>
    public partial class TreeRadioButton : UserControl
    {
        public TreeRadioButton()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => RadioText.Text;
            set => RadioText.Text = value;
        }

        public string GroupNameRadio
        {
            get => RadioButton.GroupName;
            set => RadioButton.GroupName = value;
        }


    }
}
