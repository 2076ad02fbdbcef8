using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace TreeSettingsModule
{
    /// <summary>
    /// One configurable setting in the settings tree. Only TreeCheck, TreeSlider,
    /// UpdateOtherProperties and TreeRadioOptions, and changes inside it, notify views; the other
    /// properties change silently.
    /// </summary>
    public class PropertyModel : INotifyPropertyChanged
    {
        private bool _treecheck;
        private int _treeslider;
        private ObservableCollection<bool> _treeradiooptions;
        private bool _updateotherproperties;

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public List<int> Indices { get; set; } = new List<int>();      
        public List<string> RadioButtonNames = new List<string>();
        public List<int> RadioDiscreteValues = new List<int>();
        public List<string> RadioDiscreteValuesDependant = new List<string>();
        public List<UIElement> PropertiesToUpdate = new List<UIElement>();

        public PropertyModel()
        {
            _treeradiooptions = new ObservableCollection<bool>();
            // Every add, remove or replace in the radio-option list is reported as a
            // TreeRadioOptions change; the setter below moves the subscription to a new list.
            _treeradiooptions.CollectionChanged += _treeradiooptions_CollectionChanged;
        }

        private void _treeradiooptions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("TreeRadioOptions");
        }

        public string Name { get; set; }
        public string TypeOfControl { get; set; }

        public bool NotWholeByte { get; set; } // For all .cprj properties that take up less than one byte we have to do some fiddling with masks

        public bool MultiByteProperty { get; set; } // For .cprojs that are larger than one byte, we have to do even more fiddling
        public string FinalValue { get; set; } // The final value which will be sent to the keyboard
        public string OtherAddress { get; set; }
        public string PropertyName { get; set; }
        public int MultiBytePartialValue { get; set; } // To truncate between lo and hi bytes we need an intermediate value       
        public int MultiByteStartIndex { get; set; } // Where to start masking
        public int MultiByteEndIndex { get; set; } // Where to stop masking
        public int StartIndex { get; set; }  // Start mask
        public int EndIndex { get; set; } // End mask
        public int StartIndex_2 { get; set; } // Start mask for VS2013 Trackpad settings
        public int EndIndex_2 { get; set; } // End mask for VS2013 Trackpad settings
        public int Index { get; set; } // Index for element in TreeMap

        public bool TreeCheck
        {
            get
            {
                return _treecheck;
            }
            set
            {
                _treecheck = value;
                // The notification is raised even when the new value equals the old one, so bound
                // views refresh on every assignment.
                OnPropertyChanged("TreeCheck");
            }
        }
        public bool TreeRadio { get; set; }
        public int TreeSlider
        {
            get
            {
                return _treeslider;
            }
            set
            {
                _treeslider = value;
                OnPropertyChanged("TreeSlider");
            }
        }
        public int AmountOfRadioButtons { get; set; }

        public ObservableCollection<bool> TreeRadioOptions
        {
            get
            {
                return _treeradiooptions;
            }
            set
            {
                _treeradiooptions.CollectionChanged -= _treeradiooptions_CollectionChanged;
                _treeradiooptions = value;
                _treeradiooptions.CollectionChanged += _treeradiooptions_CollectionChanged;
                OnPropertyChanged("TreeRadioOptions");
            }
        }

        public bool UpdateOtherProperties
        {
            get
            {
                return _updateotherproperties;
            }
            set
            {
                _updateotherproperties = value;
                OnPropertyChanged("UpdateOtherProperties");
            }
        }
    }
}
