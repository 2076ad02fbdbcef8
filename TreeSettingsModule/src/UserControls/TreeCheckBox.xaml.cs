/*
 * Check box control for the settings tree whose Title writes through to the CheckTitle text block
 * and whose Visible dependency property defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeCheckBox.xaml
    /// </summary>
    public partial class TreeCheckBox : UserControl
    {
        public TreeCheckBox()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => CheckTitle.Text;
            set => CheckTitle.Text = value;
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        /// <summary>
        /// Registered as a dependency property so XAML bindings and styles can set it; the metadata
        /// gives false until set.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(TreeCheckBox), new PropertyMetadata(false));
    }
}
