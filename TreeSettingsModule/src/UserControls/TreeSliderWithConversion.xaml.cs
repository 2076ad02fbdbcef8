/*
 * Slider with a linked up-down that shows a converted value with a unit and stores that text in
 * its PropertyModel. The Loaded and ValueChanged handlers both compute the text in one of three
 * ways: scaled by another setting's slider value, linearly scaled and offset, or as a percentage.
 * A slider whose multiplier comes from another setting registers itself on that setting during its
 * first load, and the other slider re-raises Loaded on it whenever its value changes, so the
 * dependent text follows. GetPropertyModelByNode finds a tree node's PropertyModel through the IC
 * XML document and the byte dictionary.
 */
using CommonModule;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BackEnd;
using System;
using System.Xml;

namespace TreeSettingsModule.UserControls
{
    /// <summary>
    /// Interaction logic for TreeSliderWithConversion.xaml
    /// </summary>
    public partial class TreeSliderWithConversion : UserControl
    {
        public TreeSliderWithConversion()
        {
            InitializeComponent();
        }

        public string DescriptionSlider
        {
            get => Description.Text;
            set => Description.Text = value;
        }

        /// <summary>
        /// The setter keeps the slider and up-down ranges equal; the getter reads the up-down.
        /// </summary>
        public int SliderMax
        {
            get => (int)TreeUpDown.Maximum;
            set
            {
                TreeSlider.Maximum = value;
                TreeUpDown.Maximum = value;
            }
        }
        public int SliderMin
        {
            get => (int)TreeUpDown.Minimum;
            set
            {
                TreeSlider.Minimum = value;
                TreeUpDown.Minimum = value;

            }
        }

        public string Unit { get; set; }

        public double MultiplicationValue { get; set; }
        public string SettingNodePath { get; set; }

        public string MultiplicationValueNode { get; set; }

        public string Conversion { get; set; }

        public double PercentageDivideValue { get; set; }

        public double AddValue { get; set; }

        public bool UpdateOtherProperties { get; set; }

        /// <summary>
        /// Must be set before the slider loads or changes value, as both handlers write FinalValue
        /// into it.
        /// </summary>
        public PropertyModel property { get; set; }
        /// <summary>
        /// Guards the one-time registration with the multiplier setting, since Loaded fires again
        /// each time it is re-raised.
        /// </summary>
        bool done = false;
        private void TreeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double multiplier = 0;
            if (MultiplicationValueNode != null)
            {
                multiplier = GetPropertyModelByNode(MultiplicationValueNode).TreeSlider;

                // Rounded to a whole number: slider 10, MultiplicationValue 2, multiplier 3 and
                // AddValue 5 give 65.
                FinalVal.Text = Math.Round(TreeSlider.Value * MultiplicationValue * multiplier + AddValue).ToString() + " " + Unit;
            }
            else
            {

                if (PercentageDivideValue == 0)
                {
                    // Not rounded: slider 4, MultiplicationValue 0.5 and AddValue 1 give 3.
                    FinalVal.Text = (TreeSlider.Value * MultiplicationValue + AddValue).ToString() + " " + Unit;
                }
                else
                {
                    // Shown as a percent with two decimals: slider 50 with PercentageDivideValue
                    // 200 and AddValue 0 gives 25.
                    FinalVal.Text = Math.Round((TreeSlider.Value / PercentageDivideValue + AddValue) * 100, 2).ToString() + " " + Unit;
                }
            }
            // Raising Loaded on dependent sliders makes them recompute their text from this new
            // value. The setting's own flag is read, as a dependent slider may register after this
            // one has loaded.
            if (property.UpdateOtherProperties == true)
            {
                foreach (UIElement uiElement in GetPropertyModelByNode(SettingNodePath).PropertiesToUpdate)
                {
                    uiElement.RaiseEvent(new RoutedEventArgs(LoadedEvent));
                }
            }

            // FinalValue holds the displayed text including the unit; the raw slider value is used
            // only if that text is empty.
            property.FinalValue = FinalVal.Text;
            if (property.FinalValue == "")
            {
                property.FinalValue = TreeSlider.Value.ToString();
            }



        }

        private void TreeSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Get the slider value or the multiplier value depending on the settings in the XML doc.

            double multiplier = 0;

            if (MultiplicationValueNode != null)
            {
                PropertyModel multiplierProperty = GetPropertyModelByNode(MultiplicationValueNode);
                multiplier = multiplierProperty.TreeSlider;

                if (!done)
                {
                    multiplierProperty.UpdateOtherProperties = true;
                    // The sender is cast to Slider, so this handler must be attached to a Slider;
                    // this is the element the multiplier's ValueChanged later re-raises Loaded on.
                    multiplierProperty.PropertiesToUpdate.Add((Slider)sender);
                }

                FinalVal.Text = Math.Round(TreeSlider.Value * MultiplicationValue * multiplier + AddValue).ToString() + " " + Unit;
            }
            else
            {
                if (PercentageDivideValue == 0)
                {
                    FinalVal.Text = (TreeSlider.Value * MultiplicationValue + AddValue).ToString() + " " + Unit;
                }
                else
                {
                    FinalVal.Text = Math.Round((TreeSlider.Value / PercentageDivideValue + AddValue) * 100, 2).ToString() + " " + Unit;
                }
            }

            // If the current node that is being loaded has a multiplier node set, the value of the current node will change based on the value of the multiplier.
            // So if the multiplier changes. This node should also change. This can be done with the UpdateOtherProperties variable.

            if (GetPropertyModelByNode(SettingNodePath).UpdateOtherProperties == true)
            {
                // Copies the setting's flag onto this control's own property.
                UpdateOtherProperties = true;
            }
            done = true;

            property.FinalValue = FinalVal.Text;
            if (property.FinalValue == "")
            {
                property.FinalValue = TreeSlider.Value.ToString();
            }

        }
        public PropertyModel GetPropertyModelByNode(string node)
        {
            // The node's parent element carries the Address attribute that keys the byte in
            // ByteDictionary; that byte's properties are matched by element name, and null is
            // returned when none matches.
            XmlNode Tnode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + node);

            foreach (PropertyModel pm in ByteDictionary.GetByte(Tnode.ParentNode.Attributes["Address"].Value).Properties)
            {
                if (pm.Name == Tnode.Name)
                {
                    return pm;
                }
            }

            return null;
        }

        /// <summary>
        /// Binds propToBindTo on control to the propToBind path of Source.
        /// </summary>
        public void BindData(object Source, Control control, string propToBind, DependencyProperty propToBindTo)
        {
            Binding binding = new Binding(propToBind)
            {
                Source = Source,
                Path = new PropertyPath(propToBind)
            };
            control.SetBinding(propToBindTo, binding);
        }
    }
}
