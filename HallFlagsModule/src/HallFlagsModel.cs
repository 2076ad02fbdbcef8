using System.ComponentModel;

namespace HallFlagsModule
{
    /// <summary>
    /// State of the hall flags module; the settings tree sets the flags after each read.
    /// </summary>
    public class HallFlagsModel : INotifyPropertyChanged
    {
        public static HallFlagsModel hallFlagsModel = new HallFlagsModel();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isrelativemodeon;
        /// <summary>
        /// True while the hall switch works in relative mode.
        /// </summary>
        public bool IsRelativeModeOn
        {
            get
            {
                return _isrelativemodeon;
            }
            set
            {
                _isrelativemodeon = value;
                OnPropertyChanged("IsRelativeModeOn");
            }
        }

        private bool _isswapdiron;
        /// <summary>
        /// True while the hall switch's directions are swapped.
        /// </summary>
        public bool IsSwapDirOn
        {
            get
            {
                return _isswapdiron;
            }
            set
            {
                _isswapdiron = value;
                OnPropertyChanged("IsSwapDirOn");
            }
        }
    }
}
