using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BarModule
{
    /// <summary>
    /// State of the bar module; the settings tree marks which bars are enabled after each read.
    /// </summary>
    public class BarModel : INotifyPropertyChanged
    {
        public static BarModel barModel = new BarModel();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _amountofseries;
        /// <summary>
        /// How many series of bars there are.
        /// </summary>
        public int AmountOfSeries
        {
            get
            {
                return _amountofseries;
            }
            set
            {
                _amountofseries = value;
                OnPropertyChanged("AmountOfSeries");
            }
        }

        /// <summary>
        /// One flag per bar over all series in order, true while that bar is enabled.
        /// </summary>
        public ObservableCollection<bool> BarItemsActive { get; } = new ObservableCollection<bool>();
    }
}
