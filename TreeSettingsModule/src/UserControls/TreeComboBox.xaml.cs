/*
 * Combo box control for the settings tree; Title reads and writes the ComboText text block, and
 * Visible is a dependency property that is false until set.
 */
using System.Windows;
using System.Windows.Controls;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeComboBox.xaml
    /// </summary>
    public partial class TreeComboBox : UserControl
    {
        public TreeComboBox()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => ComboText.Text;
            set => ComboText.Text = value;
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        /// <summary>
        /// Being a dependency property lets XAML bindings and styles set Visible.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(TreeComboBox), new PropertyMetadata(false));
    }
}
