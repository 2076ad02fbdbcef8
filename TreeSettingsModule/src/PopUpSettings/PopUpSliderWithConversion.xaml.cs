/*
 * Shows a slider setting next to a converted reading in FinalVal, built from the slider value and
 * the conversion properties set on the control. Loading and value changes compute the reading with
 * the same three formulas. On load, this slider is registered with the setting named by
 * MultiplicationValueNode. When that setting's slider changes, it re-raises Loaded here, so the
 * reading is recomputed with the new multiplier.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for PopUpSliderWithConversion.xaml
    /// </summary>
    public partial class PopUpSliderWithConversion : UserControl
    {
        /// <summary>
        /// Set after the first Loaded run, so that Loaded events raised again do not add this
        /// slider to the linked setting's update list a second time.
        /// </summary>
        private bool done = false;

        public PopUpSliderWithConversion()
        {
            InitializeComponent();
        }

        public String DescriptionSlider
        {
            get => Description.Text;
            set => Description.Text = value;
        }

        /// <summary>
        /// Maximum and minimum are written to both the slider and the up-down so the two keep the
        /// same range; reads come from the up-down.
        /// </summary>
        public int SliderMax
        {
            get => TreeUpDown.Maximum.Value;
            set
            {
                TreeSlider.Maximum = value;
                TreeUpDown.Maximum = value;
            }
        }

        public int SliderMin
        {
            get => TreeUpDown.Minimum.Value;
            set
            {
                TreeSlider.Minimum = value;
                TreeUpDown.Minimum = value;
            }
        }

        public String Unit { get; set; }
        public double MultiplicationValue { get; set; }
        public String MultiplicationValueNode { get; set; }
        public String SettingNodePath { get; set; }
        public double PercentageDivideValue { get; set; }
        public double AddValue { get; set; }
        public bool UpdateOtherProperties { get; set; }

        private void TreeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var multiplier = 0.0;
            if (MultiplicationValueNode != null)
            {
                multiplier = GetPropertyModelByNode(MultiplicationValueNode).TreeSlider;
                // Rounds to a whole number; e.g. value 10, MultiplicationValue 2, linked multiplier
                // 3, add 1 gives 61.
                FinalVal.Text = Math.Round((TreeSlider.Value * MultiplicationValue) * multiplier + AddValue) + " " + Unit;
            }
            else
            {
                // Zero means no percentage conversion, and the sum is shown unrounded; e.g. value
                // 10, MultiplicationValue 2, add 1 gives 21.
                if (PercentageDivideValue == 0)
                {
                    FinalVal.Text = ((TreeSlider.Value * MultiplicationValue) + AddValue) + " " + Unit;
                }
                else
                {
                    // Percentage form, where MultiplicationValue is not used; e.g. value 50,
                    // divide value 200, add 0 gives 0.25 times 100, shown as 25.
                    FinalVal.Text = Math.Round((TreeSlider.Value / PercentageDivideValue + AddValue) * 100, 2) + " " + Unit;
                }
            }
            
            // The setting's own flag is read, as a dependent slider may register after this one
            // has loaded; before its path is set there is nothing to update.
            // The setting is looked up once, for the test and for its dependent sliders.
            var model = SettingNodePath != null ? GetPropertyModelByNode(SettingNodePath) : null;
            if(UpdateOtherProperties || SettingNodePath != null && model.UpdateOtherProperties)
            {
                foreach (var item in model.PropertiesToUpdate)
                {
                    // Raising Loaded on each dependent slider runs its Loaded handler again, so it
                    // recomputes its reading with this setting's new value as multiplier.
                    item.RaiseEvent(new RoutedEventArgs(LoadedEvent));
                }
            }
        }

        private void TreeSlider_Loaded(object sender, RoutedEventArgs e)
        {
            var multiplier = 0.0;
            var model = GetPropertyModelByNode(SettingNodePath);

            // Copies the setting's flag, so that value changes on this slider also notify the
            // dependents registered on its model.
            if (model.UpdateOtherProperties)
            {
                UpdateOtherProperties = true;
            }

            if (MultiplicationValueNode != null)
            {
                var multiplierProperty = GetPropertyModelByNode(MultiplicationValueNode);
                multiplier = multiplierProperty.TreeSlider;
                // Marks the linked setting as having dependents and adds this slider to its list,
                // which the linked control walks when its value changes.
                if (!done)
                { 
                    multiplierProperty.UpdateOtherProperties = true;
                    multiplierProperty.PropertiesToUpdate.Add((Slider)sender); 
                }
                FinalVal.Text = Math.Round((TreeSlider.Value * MultiplicationValue) * multiplier + AddValue) + " " + Unit;
            }
            else
            {
                if (PercentageDivideValue == 0)
                {
                    FinalVal.Text = ((TreeSlider.Value * MultiplicationValue) + AddValue) + " " + Unit;
                }
                else
                {
                    FinalVal.Text = Math.Round((TreeSlider.Value / PercentageDivideValue + AddValue) * 100, 2) + " " + Unit;
                }
            }
            done = true;
        }

        /// <summary>
        /// Selects the setting element under /IC/Modules/Tree by path and uses its parent's Address
        /// attribute to fetch that byte's property models. Returns the model whose Name equals the
        /// element name, or null if none matches.
        /// </summary>
        public PropertyModel GetPropertyModelByNode(String node)
        {
            var xmlnodetocompare = CommonModule.ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + node);
            var models = ByteDictionary.GetByte(xmlnodetocompare.ParentNode.Attributes["Address"].Value).Properties;
            foreach (var item in models)
            {
                if (item.Name == xmlnodetocompare.Name)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
