using System.ComponentModel;

namespace TrackpadModule
{
    /// <summary>
    /// State of the trackpad module; the settings tree sets the resolutions after each read.
    /// </summary>
    public class TrackpadModel : INotifyPropertyChanged
    {
        public static TrackpadModel trackpadModel = new TrackpadModel();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _xresolution;
        /// <summary>
        /// Resolution along X.
        /// </summary>
        public int XResolution
        {
            get
            {
                return _xresolution;
            }
            set
            {
                _xresolution = value;
                OnPropertyChanged("XResolution");
            }
        }

        private int _yresolution;
        /// <summary>
        /// Resolution along Y.
        /// </summary>
        public int YResolution
        {
            get
            {
                return _yresolution;
            }
            set
            {
                _yresolution = value;
                OnPropertyChanged("YResolution");
            }
        }
    }
}
