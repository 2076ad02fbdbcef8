using System.ComponentModel;

namespace TreeSettingsModule
{
    /// <summary>
    /// Model bound to the CM: Create Tree window, which lets users create a custom tree for CMs that aren't in the database.
    /// </summary>
    public class CreateTreeModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with 8-bit addressing selected; the two flags are set separately, so nothing here
        /// keeps them exclusive.
        /// </summary>
        private bool _addressing_8bit = true;
        private bool _addressing_16bit;
        /// <summary>
        /// Null until the user enters a title.
        /// </summary>
        private string _MemoryBlockTitle;

        /// <summary>
        /// PropertyChanged Event that can be registered and unregistered at runtime.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Function that is used to invoke the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">String propertyName</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Addressing (bytes per memory address) is for 8 bit (one byte per address)
        /// </summary>
        public bool Addressing_8bit
        {
            get
            {
                return _addressing_8bit;
            }
            set
            {
                _addressing_8bit = value;
                OnPropertyChanged("Addressing_8bit");
            }
        }

        /// <summary>
        /// Addressing (bytes per memory address) for 16 bit (two bytes per address)
        /// </summary>
        public bool Addressing_16bit
        {
            get
            {
                return _addressing_16bit;
            }
            set
            {
                _addressing_16bit = value;
                OnPropertyChanged("Addressing_16bit");
            }
        }

        /// <summary>
        /// Title of the memory block to send to the device.
        /// </summary>
        public string MemoryBlockTitle
        {
            get
            {
                return _MemoryBlockTitle;
            }
            set
            {
                _MemoryBlockTitle = value;
                OnPropertyChanged("MemoryBlockTitle");
            }
        }

        /// <summary>
        /// Static variable to hold this model, and set when the user clicks the "Custom Tree" modules tab. Bound to ViewCreateTree.
        /// </summary>
        public static CreateTreeModel createTreeModel = new CreateTreeModel();
    }
}
