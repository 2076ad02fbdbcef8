using System.Windows.Controls;

namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for BlockView.xaml
    /// </summary>
    public partial class BlockView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the header and settings grid are filled in by their callers.
        /// </summary>
        public BlockView()
        {
            InitializeComponent();
        }
    }
}
