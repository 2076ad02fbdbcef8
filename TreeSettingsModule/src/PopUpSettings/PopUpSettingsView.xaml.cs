/*
 * Builds the pop-up settings tabs when the tab control loads, reading the XML under
 * /IC/Modules/PopUpSettings of the current IC document. Each tab element gives grid Rows, Columns
 * and Blocks. Each block becomes a BlockView in the tab grid, and each block child points by Path
 * to a node under /IC/Modules/Tree whose UIControl attribute picks the control to create. Each
 * control is bound through BindData to the PropertyModel of the same name, found in the byte that
 * ByteDictionary returns for the tree node's parent Address. Tabs marked CopyPrevious reuse
 * another tab's layout with text substitution, and one device family gets extra views.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

using CommonModule;
using System.Xml;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Media.Animation;
using LogicProtocol;

namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for PopUpSettingsView.xaml
    /// </summary>
    public partial class PopUpSettingsView : UserControl
    {
        /// <summary>
        /// Every instance uses the model reached through TreeSettingsModel.treeModel as its
        /// DataContext, so bindings in the XAML resolve against that shared model.
        /// </summary>
        public PopUpSettingsView()
        {
            this.InitializeComponent();
            DataContext = TreeSettingsModel.treeModel;
        }

        /// <summary>
        /// Needs ICModel.CurrentIC and its ICDocument to be set before load. Each child of
        /// PopUpSettings yields one TabItem, appended in document order. Every tab, or the tab it
        /// copies, must hold Rows, Columns and Blocks children.
        /// </summary>
        private void PopUpTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (XmlNode tab in ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/PopUpSettings").ChildNodes)
            {
                // These three values describe only the current tab and are reset on every
                // iteration, so substitution never carries over from one copied tab to the next.
                bool copiedTab = false;
                XmlNode tabNode;
                string findString = "";
                string replaceString = "";
                // A CopyPrevious tab takes its layout from another node, and then Find and Replace
                // are required. Headers, block headers and setting paths go through string
                // replacement, while grid sizes, alignments, block Text and tooltips are used as
                // written.
                if ((tab.Attributes["CopyPrevious"] == null) == false)
                {
                    copiedTab = true;
                    findString = tab.Attributes["Find"].Value;
                    replaceString = tab.Attributes["Replace"].Value;
                    // For example, with CopyPrevious="Tab1", Find="A" and Replace="B", the tab is
                    // built from Tab1, a header "Set A" shows as "Set B" and a setting path "X/A"
                    // resolves as "X/B".
                    tabNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/PopUpSettings/" + tab.Attributes["CopyPrevious"].Value);
                }
                else
                {
                    tabNode = tab;
                }

                TabItem tabItem = new TabItem();
                if (copiedTab == false)
                {
                    tabItem.Header = tabNode.Attributes["Header"].Value;
                }
                else
                {
                    // String.Replace swaps every occurrence and matches case, so Find must match
                    // the copied header text exactly.
                    tabItem.Header = tabNode.Attributes["Header"].Value.Replace(findString, replaceString);
                }

                // Every tab header gets the same fixed width of 150.
                tabItem.Width = 150;

                PopUpTabControl.Items.Add(tabItem);

                Grid grid = new Grid();

                tabItem.Content = grid;

                // Each Rows child adds one row, in order, so a block's Row attribute is a
                // zero-based index into this list.
                foreach (XmlNode itemRow in tabNode.SelectSingleNode("Rows").ChildNodes)
                {
                    if (itemRow.Attributes["Height"].Value.Contains("*") == true)
                    {
                        // A star height keeps the number before '*': "3*" gives 3 star units. The
                        // invariant culture makes "1.5*" read as 1.5 on any locale.
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(double.Parse(itemRow.Attributes["Height"].Value.Split('*')[0], CultureInfo.InvariantCulture), GridUnitType.Star) });
                    }
                    else
                    {
                        // A plain number is a pixel height: "40" gives 40 pixels.
                        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(double.Parse(itemRow.Attributes["Height"].Value, CultureInfo.InvariantCulture), GridUnitType.Pixel) });
                    }
                }

                // Columns follow the same rule as rows: a Width of "2*" is 2 star units and "120"
                // is 120 pixels.
                foreach (XmlNode itemColumn in tabNode.SelectSingleNode("Columns").ChildNodes)
                {
                    if (itemColumn.Attributes["Width"].Value.Contains("*") == true)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(double.Parse(itemColumn.Attributes["Width"].Value.Split('*')[0], CultureInfo.InvariantCulture), GridUnitType.Star) });
                    }
                    else
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(double.Parse(itemColumn.Attributes["Width"].Value, CultureInfo.InvariantCulture), GridUnitType.Pixel) });
                    }
                }

                foreach (XmlNode block in tabNode.SelectSingleNode("Blocks").ChildNodes)
                {
                    // The code expects BlockGrid to hold the header row at index 0 and the content
                    // row last, since it removes those rows by position.
                    BlockView blockView = new BlockView();

                    if (block.Attributes["Header"] != null)
                    {
                        if (copiedTab == false)
                        {
                            blockView.Header.Text = block.Attributes["Header"].Value;
                        }
                        else
                        {
                            blockView.Header.Text = block.Attributes["Header"].Value.Replace(findString, replaceString);
                        }
                        // When HeaderTooltip is absent the null-conditional yields null, and the
                        // block gets no tooltip.
                        blockView.ToolTip = block.Attributes["HeaderTooltip"]?.Value;
                        // Only "center" moves the header here, and other values leave its default.
                        // The same attribute is read again below for the settings grid.
                        if (block.Attributes["HorizontalAlignment"]?.Value.ToLower() == "center")
                        {
                            blockView.Header.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        }
                    }
                    else
                    {
                        // With no header, the header row and its border go, so the settings
                        // take the block's only row.
                        blockView.BlockGrid.RowDefinitions.RemoveAt(0);
                        blockView.HeaderBorder.Visibility = Visibility.Collapsed;
                    }

                    // A Text block shows wrapped static text as its content. That text is not
                    // passed through Find/Replace on copied tabs.
                    if (block.Attributes["Text"] != null)
                    {
                        TextBlock textblock = new TextBlock()
                        {
                            Text = block.Attributes["Text"].Value,
                            TextWrapping = TextWrapping.Wrap,
                        };
                        blockView.Content = textblock;
                    }
                    else
                    {
                        // A block with neither text nor settings also drops its content row, the
                        // last one, leaving no empty space.
                        if (block.ChildNodes.Count == 0)
                        {
                            blockView.BlockGrid.RowDefinitions.RemoveAt(blockView.BlockGrid.RowDefinitions.Count - 1);
                        }
                    }

                    // All four placement attributes are required integers indexing the tab grid
                    // built above. Rowspan and Columnspan say how many rows or columns the block
                    // covers.
                    blockView.SetValue(Grid.RowProperty, int.Parse(block.Attributes["Row"].Value));
                    blockView.SetValue(Grid.ColumnProperty, int.Parse(block.Attributes["Column"].Value));
                    blockView.SetValue(Grid.RowSpanProperty, int.Parse(block.Attributes["Rowspan"].Value));
                    blockView.SetValue(Grid.ColumnSpanProperty, int.Parse(block.Attributes["Columnspan"].Value));

                    // The match is case-insensitive through ToLower, and only left, right and
                    // stretch are applied. "center" or any other value leaves the settings grid's
                    // default alignment.
                    if (block.Attributes["HorizontalAlignment"] != null)
                    {
                        if (block.Attributes["HorizontalAlignment"].Value.ToLower() == "left")
                        {
                            blockView.SettingsGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        }
                        else if (block.Attributes["HorizontalAlignment"].Value.ToLower() == "right")
                        {
                            blockView.SettingsGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        }
                        else if (block.Attributes["HorizontalAlignment"].Value.ToLower() == "stretch")
                        {
                            blockView.SettingsGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        }
                    }

                    // The same applies vertically: top, bottom and stretch are applied, and other
                    // values leave the default.
                    if (block.Attributes["VerticalAlignment"] != null)
                    {
                        if (block.Attributes["VerticalAlignment"].Value.ToLower() == "top")
                        {
                            blockView.SettingsGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        }
                        else if (block.Attributes["VerticalAlignment"].Value.ToLower() == "bottom")
                        {
                            blockView.SettingsGrid.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        }
                        else if (block.Attributes["VerticalAlignment"].Value.ToLower() == "stretch")
                        {
                            blockView.SettingsGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        }
                    }

                    // The default is vertical: with no SettingOrientation, each setting gets its
                    // own row, as with "vertical".
                    bool isVertical = true;

                    if (block.Attributes["SettingOrientation"] != null | isVertical)
                    {
                        // Horizontal gives one column per setting. The last column takes the
                        // remaining width: 3 settings give Auto, Auto, 1*. isVertical then routes
                        // each control to Grid.Column.
                        if (block.Attributes["SettingOrientation"]?.Value.ToLower() == "horizontal")
                        {
                            for (int i = 0; i < block.ChildNodes.Count; i++)
                            {
                                if (i < block.ChildNodes.Count - 1)
                                {
                                    blockView.SettingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                                }
                                else
                                {
                                    blockView.SettingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                }
                            }
                            isVertical = false;
                        }
                        else if (block.Attributes["SettingOrientation"]?.Value.ToLower() == "vertical" | isVertical)
                        {
                            for (int i = 0; i < block.ChildNodes.Count; i++)
                            {
                                if (i < block.ChildNodes.Count - 1)
                                {
                                    blockView.SettingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                }
                                else
                                {
                                    blockView.SettingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                }
                            }
                            isVertical = true;
                        }
                    }

                    // The block is added to the tab grid before its settings are filled, and the
                    // controls created below go into its SettingsGrid.
                    grid.Children.Add(blockView);

                    // settingIndex is the row or column of the next control in SettingsGrid. It
                    // advances only when a case below creates a control.
                    int settingIndex = 0;
                    foreach (XmlNode setting in block.ChildNodes)
                    {
                        // Path is relative to /IC/Modules/Tree. On copied tabs the lookup is
                        // redone with Find replaced by Replace, so the control binds to the
                        // matching setting of the copied target.
                        XmlNode treeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + setting.Attributes["Path"].Value);
                        if (copiedTab == true)
                        {
                            treeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + setting.Attributes["Path"].Value.Replace(findString, replaceString));
                        }

                        // The UIControl value picks the control. A value matching no case creates
                        // nothing and leaves settingIndex unchanged.
                        switch (treeNode.Attributes["UIControl"].Value)
                        {
                            case "Check":
                                CheckBox checkBox = new CheckBox();
                                checkBox.Margin = new Thickness(10, 5, 0, 5);
                                // The label is a TextBlock inside the check box so long names can
                                // wrap, and the tooltip sits on that text.
                                TextBlock checkBoxTextBlock = new TextBlock();
                                checkBox.Content = checkBoxTextBlock;
                                checkBoxTextBlock.Text = treeNode.Attributes["Name"].Value;
                                checkBoxTextBlock.ToolTip = treeNode.Attributes["Tooltip"]?.Value;
                                checkBoxTextBlock.TextWrapping = TextWrapping.Wrap;
                                blockView.SettingsGrid.Children.Add(checkBox);
                                if (isVertical == true)
                                {
                                    checkBox.SetValue(Grid.RowProperty, settingIndex);
                                }
                                else
                                {
                                    checkBox.SetValue(Grid.ColumnProperty, settingIndex);
                                }
                                settingIndex++;

                                // The tree node's parent carries the byte Address. The first
                                // property whose Name equals the tree node's element name is
                                // bound, and if none matches the control stays unbound.
                                foreach (PropertyModel property in ByteDictionary.GetByte(treeNode.ParentNode.Attributes["Address"].Value).Properties)// go through all properties of the byte
                                {
                                    if (property.Name == treeNode.Name)// if its the right bit
                                    {
                                        // IsChecked binds two-way by default, so ticking the box
                                        // writes TreeCheck back to the property.
                                        BindData(property, checkBox, "TreeCheck", CheckBox.IsCheckedProperty);
                                        break;
                                    }
                                }
                                break;

                            // A radio setting is a bold heading followed by one RadioButton per
                            // option, stacked vertically in a single grid cell.
                            case "Radio":
                                StackPanel radioStackPanel = new StackPanel();
                                radioStackPanel.Margin = new Thickness(10, 5, 0, 0);
                                radioStackPanel.Orientation = Orientation.Vertical;
                                radioStackPanel.ToolTip = treeNode.Attributes["Tooltip"]?.Value;
                                TextBlock radioTextBlock = new TextBlock();
                                radioTextBlock.Text = treeNode.Attributes["Name"].Value;
                                radioTextBlock.FontWeight = System.Windows.FontWeights.Bold;
                                radioTextBlock.TextWrapping = TextWrapping.Wrap;
                                radioStackPanel.Children.Add(radioTextBlock);
                                blockView.SettingsGrid.Children.Add(radioStackPanel);
                                if (isVertical == true)
                                {
                                    radioStackPanel.SetValue(Grid.RowProperty, settingIndex);
                                }
                                else
                                {
                                    radioStackPanel.SetValue(Grid.ColumnProperty, settingIndex);
                                }
                                settingIndex++;

                                // Options are read from attributes Value0 to Value{n-1}:
                                // AmountOfOptions="3" reads Value0, Value1 and Value2.
                                for (int i = 0; i < int.Parse(treeNode.Attributes["AmountOfOptions"].Value); i++)
                                {
                                    RadioButton radioButton = new RadioButton();
                                    // The group name combines the setting's element name with its
                                    // byte address, so each setting's buttons form their own
                                    // exclusive group.
                                    radioButton.GroupName = treeNode.Name + treeNode.ParentNode.Attributes["Address"].Value + "2";
                                    radioButton.Content = treeNode.Attributes["Value" + i.ToString()].Value;
                                    radioStackPanel.Children.Add(radioButton);

                                    foreach (PropertyModel property in ByteDictionary.GetByte(treeNode.ParentNode.Attributes["Address"].Value).Properties)// go through all properties of the byte
                                    {
                                        if (property.Name == treeNode.Name)// if its the right bit
                                        {
                                            // CheckBox.IsCheckedProperty is the IsChecked property
                                            // that RadioButton inherits, so it applies here.
                                            // Button i binds to TreeRadioOptions[i].
                                            BindData(property, radioButton, "TreeRadioOptions[" + i.ToString() + "]", CheckBox.IsCheckedProperty);
                                            break;
                                        }
                                    }
                                }
                                break;

                            case "ComboBox":
                                StackPanel comboBoxStackPanel = new StackPanel();
                                comboBoxStackPanel.Orientation = Orientation.Vertical;
                                comboBoxStackPanel.Margin = new Thickness(10, 5, 10, 10);
                                comboBoxStackPanel.ToolTip = treeNode.Attributes["Tooltip"]?.Value;
                                ComboBox comboBox = new ComboBox()
                                {
                                    Margin = new Thickness(0, 0, 0, 0),
                                    MinWidth = 50
                                };
                                TextBlock comboBoxTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                                comboBoxTextBlock.FontWeight = System.Windows.FontWeights.Bold;
                                // The name is shown bold with a trailing colon above the
                                // drop-down.
                                comboBoxTextBlock.Text = treeNode.Attributes["Name"].Value + ":";
                                comboBoxStackPanel.Children.Add(comboBoxTextBlock);
                                comboBoxStackPanel.Children.Add(comboBox);
                                blockView.SettingsGrid.Children.Add(comboBoxStackPanel);
                                if (isVertical == true)
                                {
                                    comboBoxStackPanel.SetValue(Grid.RowProperty, settingIndex);
                                }
                                else
                                {
                                    comboBoxStackPanel.SetValue(Grid.ColumnProperty, settingIndex);
                                }
                                settingIndex++;

                                for (int i = 0; i < int.Parse(treeNode.Attributes["AmountOfOptions"].Value); i++)
                                {
                                    var item = new ComboBoxItem();
                                    item.Content = treeNode.Attributes["Value" + i.ToString()].Value;
                                    // An empty option text keeps the item out of the list, but it
                                    // is still bound below. With Value1 empty, the list shows
                                    // Value0 and Value2, bound to TreeRadioOptions[0] and [2].
                                    if (treeNode.Attributes["Value" + i.ToString()].Value != "")
                                    {
                                        comboBox.Items.Add(item);
                                    }

                                    foreach (PropertyModel property in ByteDictionary.GetByte(treeNode.ParentNode.Attributes["Address"].Value).Properties)// go through all properties of the byte
                                    {
                                        if (property.Name == treeNode.Name)// if its the right bit
                                        {
                                            // Each item's IsSelected is bound to the option flag
                                            // with the same index, so the property decides which
                                            // item shows as selected.
                                            BindData(property, item, "TreeRadioOptions[" + i.ToString() + "]", ListBoxItem.IsSelectedProperty);
                                            break;
                                        }
                                    }
                                }
                                break;

                            case "Slider":
                                // SliderMax is required and SliderMin defaults to 0 when absent.
                                // Both setters push the limit to the slider and its up-down box.
                                PopUpSlider slider = new PopUpSlider()
                                {
                                    Header = { Text = treeNode.Attributes["Name"].Value },
                                    SliderMax = int.Parse(treeNode.Attributes["SliderMax"].Value),
                                    SliderMin = int.Parse(treeNode.Attributes["SliderMin"]?.Value ?? "0"),
                                    ToolTip = treeNode.Attributes["Tooltip"]?.Value
                                };
                                blockView.SettingsGrid.Children.Add(slider);
                                if (isVertical == true)
                                {
                                    slider.SetValue(Grid.RowProperty, settingIndex);
                                }
                                else
                                {
                                    slider.SetValue(Grid.ColumnProperty, settingIndex);
                                }
                                settingIndex++;

                                foreach (PropertyModel property in ByteDictionary.GetByte(treeNode.ParentNode.Attributes["Address"].Value).Properties)// go through all properties of the byte
                                {
                                    if (property.Name == treeNode.Name)// if its the right bit
                                    {
                                        // The binding targets the inner TreeSlider's Value, not
                                        // the PopUpSlider wrapper.
                                        BindData(property, slider.TreeSlider, "TreeSlider", Slider.ValueProperty);
                                        break;
                                    }
                                }
                                break;

                            case "MultiByteProperty_0":
                                PopUpSlider multiByteSlider = new PopUpSlider()
                                {
                                    Header = { Text = treeNode.Attributes["Name"].Value },
                                    SliderMax = int.Parse(treeNode.Attributes["Max"].Value),
                                    SliderMin = int.Parse(treeNode.Attributes["SliderMin"]?.Value ?? "0"),
                                    ToolTip = treeNode.Attributes["Tooltip"]?.Value
                                };
                                blockView.SettingsGrid.Children.Add(multiByteSlider);
                                if (isVertical == true)
                                {
                                    multiByteSlider.SetValue(Grid.RowProperty, settingIndex);
                                }
                                else
                                {
                                    multiByteSlider.SetValue(Grid.ColumnProperty, settingIndex);
                                }
                                settingIndex++;

                                foreach (PropertyModel property in ByteDictionary.GetByte(treeNode.ParentNode.Attributes["Address"].Value).Properties)// go through all properties of the byte
                                {
                                    if (property.Name == treeNode.Name)// if its the right bit
                                    {
                                        BindData(property, multiByteSlider.TreeSlider, "TreeSlider", Slider.ValueProperty);
                                        break;
                                    }
                                }
                                break;

                            case "SliderWithConversion":
                                PopUpSliderWithConversion sliderWithConversion = new PopUpSliderWithConversion()
                                {
                                    DescriptionSlider = treeNode.Attributes["Description"].Value,
                                    Unit = treeNode.Attributes["Unit"].Value,
                                    SliderMax = int.Parse(treeNode.Attributes["SliderMax"].Value),
                                    SliderMin = int.Parse(treeNode.Attributes["SliderMin"]?.Value ?? "0"),
                                    SettingNodePath = treeNode.ParentNode.ParentNode.Name + "/" + treeNode.ParentNode.Name + "/" + treeNode.Name
                                };

                                sliderWithConversion.Header.Text = treeNode.Attributes["Name"].Value;
                                sliderWithConversion.ToolTip = treeNode.Attributes["Tooltip"]?.Value;
                                blockView.SettingsGrid.Children.Add(sliderWithConversion);
                                if (isVertical == true)
                                {
                                    sliderWithConversion.SetValue(Grid.RowProperty, settingIndex);
                                }
                                else
                                {
                                    sliderWithConversion.SetValue(Grid.ColumnProperty, settingIndex);
                                }
                                settingIndex++;

                                // Multiply requires MultiplyWith and may name a MultiplyWithNode.
                                // Percentage requires DivideWith. Any other TypeOfConversion value
                                // sets neither.
                                if (treeNode.Attributes["TypeOfConversion"].Value == "Multiply")
                                {
                                    sliderWithConversion.MultiplicationValue = double.Parse(treeNode.Attributes["MultiplyWith"].Value, CultureInfo.InvariantCulture);
                                    if (treeNode.Attributes["MultiplyWithNode"] != null)
                                    {
                                        sliderWithConversion.MultiplicationValueNode = treeNode.Attributes["MultiplyWithNode"].Value;
                                    }
                                }
                                else if (treeNode.Attributes["TypeOfConversion"].Value == "Percentage")
                                {
                                    sliderWithConversion.PercentageDivideValue = double.Parse(treeNode.Attributes["DivideWith"].Value, CultureInfo.InvariantCulture);
                                }

                                // Add defaults to 0, parsed with the invariant culture like the
                                // other conversion numbers.
                                sliderWithConversion.AddValue = double.Parse(treeNode.Attributes["Add"]?.Value ?? "0", CultureInfo.InvariantCulture);


                                foreach (PropertyModel property in ByteDictionary.GetByte(treeNode.ParentNode.Attributes["Address"].Value).Properties)// go through all properties of the byte
                                {
                                    if (property.Name == treeNode.Name)// if its the right bit
                                    {
                                        BindData(property, sliderWithConversion.TreeSlider, "TreeSlider", Slider.ValueProperty);
                                        break; // everything is found break out
                                    }
                                }
                                break;
                        }
                    }
                }

                // This check runs per tab and uses the source element's name, so a copied tab
                // named Tab5 also qualifies. WPF puts a Row beyond the defined rows into the last
                // row.
                if (ICModel.CurrentIC.DeviceName.Contains("IQS269A") == true & tab.Name == "Tab5")
                {
                    IQS269ACapCalculationView iQS269ACapCalculationView = new IQS269ACapCalculationView();
                    iQS269ACapCalculationView.SetValue(Grid.RowProperty, 3);
                    iQS269ACapCalculationView.SetValue(Grid.ColumnSpanProperty, 2);
                    grid.Children.Add(iQS269ACapCalculationView);
                }
            }

            // The demo tab is appended after all tabs from the XML, so it always appears last.
            if (ICModel.CurrentIC.DeviceName.Contains("IQS269A"))
            {
                IQS269ADemoButtons demoButtonsView = new IQS269ADemoButtons();
                TabItem tabItem = new TabItem();
                tabItem.Header = "Demo Settings";

                PopUpTabControl.Items.Add(tabItem);

                Grid grid = new Grid();

                tabItem.Content = grid;
                grid.Children.Add(demoButtonsView);

                // The demo buttons' IsEnabled follows TreeButtonEnabled on the shared tree model.
                BindData(TreeSettingsModel.treeModel, demoButtonsView, "TreeButtonEnabled", IsEnabledProperty);
            }
        }

        /// <summary>
        /// Source is set explicitly, so the binding ignores DataContext. Path holds the same string
        /// passed to the constructor, and the mode is the target property's default.
        /// </summary>
        public void BindData(object Source, Control control, string propToBind, DependencyProperty propToBindTo)
        {
            Binding binding = new Binding(propToBind)
            {
                Source = Source,
                Path = new PropertyPath(propToBind),
            };
            control.SetBinding(propToBindTo, binding);
        }

        /// <summary>
        /// Reading and writing are handed off to ReadButtonPress and WriteButtonPress, with no
        /// state kept in this view.
        /// </summary>
        private void ReadFromChipButton_Click(object sender, RoutedEventArgs e)
        {
            ReadButtonPress.ExecuteRead();
        }

        private void WriteChangesToChipButton_Click(object sender, RoutedEventArgs e)
        {
            WriteButtonPress.ExecuteWrite();
        }
    }
}
