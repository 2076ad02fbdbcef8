using System.Windows.Controls;

namespace TreeSettingsModule
{
    /// <summary>
    /// The page where a user sets up a custom tree: its addressing and the memory block title,
    /// bound to CreateTreeModel.
    /// </summary>
    public partial class CreateTreeView : UserControl
    {
        public CreateTreeView()
        {
            InitializeComponent();
        }
    }
}
