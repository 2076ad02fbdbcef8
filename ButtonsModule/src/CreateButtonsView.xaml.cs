using System.Windows.Controls;

namespace ButtonsModule
{
    /// <summary>
    /// The content of the Edit Buttons window: the custom tree form, with the window's
    /// CreateTreeModel as its DataContext.
    /// </summary>
    public partial class CreateButtonsView : UserControl
    {
        public CreateButtonsView()
        {
            InitializeComponent();
        }
    }
}
