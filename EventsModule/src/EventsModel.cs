using System.ComponentModel;

namespace EventsModule
{
    /// <summary>
    /// State of the events module; the button row sets EventMode when its eventmode button toggles.
    /// </summary>
    public class EventsModel : INotifyPropertyChanged
    {
        public static EventsModel eventsModel = new EventsModel();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _eventmode;
        /// <summary>
        /// True while the IC reports in event mode rather than streaming.
        /// </summary>
        public bool EventMode
        {
            get
            {
                return _eventmode;
            }
            set
            {
                _eventmode = value;
                OnPropertyChanged("EventMode");
            }
        }
    }
}
