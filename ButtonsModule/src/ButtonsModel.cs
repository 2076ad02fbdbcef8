/*
 * Holds the button row's shared state in one static instance, which ButtonsView uses as its
 * DataContext and reads and writes while handling clicks. Each property setter stores the value
 * and raises PropertyChanged with the property's name, so bound controls refresh. Setters raise
 * the event even when the value is unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ButtonsModule
{
    public class ButtonsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance. Every ButtonsView sets it as DataContext, and the click handler
        /// reads it directly, so all views see the same state.
        /// </summary>
        public static ButtonsModel buttonsModel = new ButtonsModel();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Keyed by XML element name of each togglebit button; CreateButtons clears it with the
        /// button row before rebuilding.
        /// </summary>
        public Dictionary<string, SingleButtonModel> ButtonsDictionary = new Dictionary<string, SingleButtonModel>();

        /// <summary>
        /// Starts false. The click handler sets it to false while device reads and writes run, and
        /// back to true when they finish or abort.
        /// </summary>
        private bool _buttonsenabled;
        public bool ButtonsEnabled
        {
            get
            {
                return _buttonsenabled;
            }
            set
            {
                _buttonsenabled = value;
                OnPropertyChanged("ButtonsEnabled");
            }
        }

        private Visibility _editbuttonvisibility = Visibility.Collapsed;
        public Visibility EditButtonVisibility
        {
            get
            {
                return _editbuttonvisibility;
            }
            set
            {
                _editbuttonvisibility = value;
                OnPropertyChanged("EditButtonVisibility");
            }
        }

        /// <summary>
        /// When true, a setbit or clearbit step on the button named ackreset restarts streaming if
        /// it is stopped and turns the ack-reset label back to black.
        /// </summary>
        private bool _waitforackreset = true;
        public bool WaitForAckReset
        {
            get
            {
                return _waitforackreset;
            }
            set
            {
                _waitforackreset = value;
                OnPropertyChanged("WaitForAckReset");
            }
        }

        /// <summary>
        /// Milliseconds to wait after an aticommand button's writes before reading all settings.
        /// CreateButtons overwrites it from the engineering settings and falls back to 500.
        /// </summary>
        private int _atidelay = 500;
        public int ATIDelay
        {
            get
            {
                return _atidelay;
            }
            set
            {
                _atidelay = value;
                OnPropertyChanged("ATIDelay");
            }
        }
    }
}
