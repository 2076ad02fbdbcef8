// Stand-in for the Extended WPF Toolkit's message box: hands on to WPF's own.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows a modal message.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// Shows the text with its caption, buttons and image, and returns the button clicked.
        /// </summary>
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }
    }
}
