using System.Windows.Controls;

namespace GUI.UserControls.TreeUserControls
{
    /// <summary>
    /// The context menu of TreeUpDown's number box; it holds no items.
    /// </summary>
    public class ResetContextMenu : ContextMenu
    {
    }
}
