using System.ComponentModel;
using System.Windows.Media;

namespace CommonModule
{
    /// <summary>
    /// The status message that the IC window shows; the window binds to the single static instance.
    /// </summary>
    public class MessageClass : INotifyPropertyChanged
    {
        public static MessageClass messageClass = new MessageClass();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _message;
        /// <summary>
        /// The last message published.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        private Brush _messagecolour = Brushes.Black;
        /// <summary>
        /// The colour of the last message.
        /// </summary>
        public Brush MessageColour
        {
            get
            {
                return _messagecolour;
            }
            set
            {
                _messagecolour = value;
                OnPropertyChanged("MessageColour");
            }
        }

        /// <summary>
        /// Shows the message in that colour. Safe from any thread: WPF hands a bound property's
        /// change to the window's thread, and the brush must be frozen, as Brushes' are.
        /// </summary>
        public static void PublishMessage(string message, Brush colour)
        {
            messageClass.MessageColour = colour;
            messageClass.Message = message;
        }
    }
}
