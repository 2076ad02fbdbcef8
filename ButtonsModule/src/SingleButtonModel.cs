/*
 * Holds the label of one togglebit button. CreateButtons binds the button's Content to
 * ButtonDisplayName, and each set raises PropertyChanged so the label updates on screen.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ButtonsModule
{
    public class SingleButtonModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _buttondisplayname;
        public string ButtonDisplayName
        {
            get
            {
                return _buttondisplayname;
            }
            set
            {
                _buttondisplayname = value;
                OnPropertyChanged("ButtonDisplayName");
            }
        }
    }
}
