using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeGroupTitle.xaml
    /// </summary>
    public partial class TreeGroupTitle : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public TreeGroupTitle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the header TextBlock directly, so setting it replaces whatever the XAML
        /// binding put there.
        /// </summary>
        public string Title
        {
            get => GroupHeader.Text;
            set => GroupHeader.Text = value;
        }
        public bool _isbasic = true;

        /// <summary>
        /// A plain auto-property: changes raise no notification, unlike IsBasic.
        /// </summary>
        public bool IsAdvanced { get; set; } = true;

        /// <summary>
        /// Raises PropertyChanged so bindings on IsBasic refresh when it is set.
        /// </summary>
        public bool IsBasic
        {
            get => _isbasic;
            set { _isbasic = value; OnPropertyChanged("IsBasic"); }
        }



        /// <summary>
        /// Defaults to false through the metadata below; the XAML TreeViewItem style turns this into
        /// Visibility.
        /// </summary>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        public bool _visible;
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(TreeGroupTitle), new PropertyMetadata(false));

    }
}
