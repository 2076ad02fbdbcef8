using System.Windows;

namespace BaseModule
{
    /// <summary>
    /// The IC's window: the button row on top, the settings tree below it, and the status line at
    /// the bottom.
    /// </summary>
    public partial class ICWindow : Window
    {
        public ICWindow()
        {
            InitializeComponent();
        }
    }
}
