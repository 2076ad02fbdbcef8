using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeByteTitle.xaml
    /// </summary>
    public partial class TreeByteTitle : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only for IsBasic; Title and Visible do not go through this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public TreeByteTitle()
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
            DependencyProperty.Register("Visible", typeof(bool), typeof(TreeByteTitle), new PropertyMetadata(false));
    }
}
