/*
 * Builds a row of device-control buttons from the Buttons section of the current IC's XML document
 * and turns each click into register reads and writes on device 1. CreateButtons must run first,
 * because it fills the row and the dictionary of toggle-bit models that CheckToggleButtonStates
 * and the click handler rely on; it runs on the first Loaded event and on each
 * ButtonsEventAggregator publish. Other aggregator events re-sync toggle labels, click the
 * ack-reset or ATI button from elsewhere, and recolor the ack-reset button. Each click disables
 * the buttons and the settings tree, reads the target bytes, changes them according to the node's
 * Action, writes them back, and then enables both again.
 */
using BackEnd;
using CommonModule;
using EventsModule;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using TreeSettingsModule;
using Xceed.Wpf.Toolkit;

namespace ButtonsModule
{
    /// <summary>
    /// Interaction logic for ButtonsView.xaml
    /// </summary>
    public partial class ButtonsView : UserControl
    {
        /// <summary>
        /// Created once per process and shared by every ButtonsView. Its DataContext is the static
        /// tree model.
        /// </summary>
        public static CreateButtonsView CreateButtonsUC = new CreateButtonsView
        {
            DataContext = CreateTreeModel.createTreeModel
        };
        /// <summary>
        /// Shared edit window. Window_Closing cancels the close and hides the window, so the same
        /// instance can be shown again.
        /// </summary>
        public static Window EditButtonsWindow = new Window
        {
            Title = "Edit Buttons",
            Content = CreateButtonsUC,
            Height = 300,
            Width = 500
        };
        bool UserControlLoaded;

        public ButtonsView()
        {
            InitializeComponent();
            DataContext = ButtonsModel.buttonsModel;
            EventAg.ButtonsEventAggregator.GetEvent<Prism.Events.PubSubEvent>().Subscribe(CreateButtons);
            EventAg.CheckButtonsEventAggregator.GetEvent<Prism.Events.PubSubEvent>().Subscribe(CheckToggleButtonStates);
            EventAg.ClickAckResetEventAggregator.GetEvent<Prism.Events.PubSubEvent>().Subscribe(ClickAckResetButton);
            EventAg.ClickATIAllEventAggregator.GetEvent<Prism.Events.PubSubEvent>().Subscribe(ClickATIAllButton);
            // These two handlers change control brushes, so they go through
            // Application.Current.Dispatcher.Invoke. The subscriptions above run on the publishing
            // thread, which is the default for a Prism PubSubEvent.
            EventAg.ClearResetAggregator.GetEvent<Prism.Events.PubSubEvent>().Subscribe(() =>
            {
                Application.Current.Dispatcher.Invoke(ClearResetButton);

            });
            EventAg.SetResetAggregator.GetEvent<Prism.Events.PubSubEvent>().Subscribe(() =>
            {
                Application.Current.Dispatcher.Invoke(HighlightResetButton);

            });

        }
        /// <summary>
        /// Rebuilds the row from every child of /IC/Modules/Buttons, in document order. Each
        /// child's element name becomes the control's Name, which the click handler later matches
        /// against the XML to find the node again. The child's Name attribute gives the label.
        /// </summary>
        public void CreateButtons()
        {
            // Both the row and the dictionary are cleared, so a rebuild for another IC leaves no
            // stale controls or toggle models behind.
            ButtonsPanel.Children.Clear();
            ButtonsModel.buttonsModel.ButtonsDictionary.Clear();

            foreach (XmlNode buttonNode in ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons").ChildNodes)
            {
                // A plain Button is built for every node, but it is added to the row only when the
                // node is not a dropdown.
                Button newButton = new Button
                {
                    Name = buttonNode.Name,

                    Content = buttonNode.Attributes["Name"].Value,
                    Margin = new Thickness(5, 0, 5, 0),
                    HorizontalAlignment = HorizontalAlignment.Center
                };


                // ButtonType is optional. A missing attribute gives null, which never equals
                // "dropdown", so the node becomes a plain button. Such a node must then carry an
                // Action attribute.
                if (buttonNode.Attributes["ButtonType"]?.Value.ToLower() == "dropdown")
                {
                    var NewDropButton = new DropDownButton()
                    {
                        Name = buttonNode.Name,
                        Margin = new Thickness(5, 0, 5, 0),
                        HorizontalAlignment = HorizontalAlignment.Center
                    };

                    // Labels and LastSelected are parallel comma lists. With Labels "a,b" and
                    // LastSelected "true,false", checkbox A starts checked and checkbox B starts
                    // unchecked. LastSelected must have at least as many entries as Labels.
                    int index = 0;
                    foreach (string label in buttonNode.Attributes["Labels"].Value.Split(','))
                    {
                        CheckBox cb = new CheckBox
                        {
                            Content = label.ToUpper()
                        };

                        if (buttonNode.Attributes["LastSelected"].Value.Split(',').ToList()[index].ToLower() == "true")
                        {
                            cb.IsChecked = true;
                        }
                        NewDropButton.DropDownCombo.Items.Add(cb);
                        index++;
                    }
                    // The click handler is wired to the inner MainButton, and that button gets the
                    // node's element name, because NewButton_Click finds the XML node by the
                    // sender's Name.
                    NewDropButton.ButtonNameText.Text = buttonNode.Attributes["Name"].Value.ToUpper();
                    NewDropButton.MainButton.Click += NewButton_Click;
                    NewDropButton.MainButton.Name = buttonNode.Name;
                    ButtonsPanel.Children.Add(NewDropButton);
                }
                else
                {
                    // Only togglebit buttons get a model. Their Content is bound to
                    // ButtonDisplayName, so CheckToggleButtonStates can relabel them through
                    // ButtonsDictionary. The Name attribute holds two labels separated by '/': the
                    // first for a cleared bit and the second for a set bit. With "A/B" the button
                    // starts as A.
                    if (buttonNode.Attributes["Action"].Value.ToLower() == "togglebit")
                    {
                        SingleButtonModel togglebuttonmodel = new SingleButtonModel();
                        BindData(togglebuttonmodel, newButton, "ButtonDisplayName", ContentControl.ContentProperty);
                        togglebuttonmodel.ButtonDisplayName = buttonNode.Attributes["Name"].Value.Split('/')[0];
                        // Dictionary.Add throws on a duplicate key, so togglebit element names
                        // must be unique.
                        ButtonsModel.buttonsModel.ButtonsDictionary.Add(buttonNode.Name, togglebuttonmodel);
                    }
                    newButton.Click += NewButton_Click;
                    ButtonsPanel.Children.Add(newButton);
                }


            }

            // The EngineeringSettings node must exist. Only its delay attribute is optional, and
            // it defaults to 500 ms.
            XmlNode EngineeringModeSettings = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/EngineeringSettings");
            ButtonsModel.buttonsModel.ATIDelay = int.Parse(EngineeringModeSettings.Attributes["DelayBetweenATIandReadAll_ms"]?.Value ?? "500");

        }

        /// <summary>
        /// Binds propToBindTo on the control to the propToBind property of Source, so the control
        /// follows the model's PropertyChanged notifications.
        /// </summary>
        public void BindData(Object Source, Control control, String propToBind, DependencyProperty propToBindTo)
        {
            Binding binding = new Binding(propToBind);
            binding.Source = Source;
            binding.Path = new PropertyPath(propToBind);
            control.SetBinding(propToBindTo, binding);
        }
        /// <summary>
        /// Finds the XML node whose element name equals the clicked control's Name and runs its
        /// action on device 1. If the node has children, the action runs once for each child, as a
        /// sequence of steps. The buttons and the settings tree stay disabled until the handler
        /// ends, including the awaited delay and read for aticommand. Each early return enables
        /// them again.
        /// </summary>
        private async void NewButton_Click(object sender, RoutedEventArgs e)
        {
            Button ButtonClicked = sender as Button;

            DeviceWrapper dev = DeviceDictionary.GetDevDict(1);

            XmlNode Buttons = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons");
            //disable buttons
            ButtonsModel.buttonsModel.ButtonsEnabled = false;
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            for (int j = 0; j < Buttons.ChildNodes.Count; j++)
            {
                var button = Buttons.ChildNodes[j];
                if (ButtonClicked.Name == button.Name)
                {
                    // A node with children is a sequence of steps. With 3 children, the stop bit
                    // is turned OFF before step 0 and ON at the start of step 2, before that
                    // step's write. A single-step node leaves the stop bit unchanged.
                    int numStops = 1;
                    if (button.HasChildNodes) { numStops = button.ChildNodes.Count; }

                    if (numStops > 1)
                    {
                        dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.OFF);
                    }
                    for (int i = 0; i < numStops; i++)
                    {
                        //write

                        if (numStops > 1 & numStops - 1 == i)
                        {
                            dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.ON);
                        }

                        // Buttons.ChildNodes[j] is indexed again on each step because button is
                        // reassigned to the step node below. For a leaf node, the step is the node
                        // itself.
                        if (!Buttons.ChildNodes[j].HasChildNodes)
                        {
                            button = Buttons.ChildNodes[j];
                        }
                        else
                        {
                            button = Buttons.ChildNodes[j].ChildNodes[i];
                        }

                        //set bit  
                        if (button.Attributes["Action"].Value.ToLower() == "setbit" | button.Attributes["Action"].Value.ToLower() == "clearbit")
                        {
                            int bitindex = int.Parse(button.Attributes["BitIndex"].Value);
                            // Address is "0x<hex>" or "0x<hex>_<n>". The text after 'x' is the
                            // address passed to the device, and n is the offset of the target
                            // byte. For example, "0x1A_2" gives address "1A" and n 2, so 3 bytes
                            // are read and data[6] is the byte that changes.
                            int n = int.Parse(button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[1] : "0");
                            string address = button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[0].Split('x')[1] : button.Attributes["Address"].Value.Split('x')[1];

                            // Device bytes in the returned buffer start at data[4], so byte k of
                            // the read is data[4 + k].
                            byte[] data = dev.I2CRead(address, n + 1);

                            // 0x0E in data[1] aborts the click; the stop bit is turned back on and
                            // the buttons and tree are enabled again first.
                            if (data[1] == 0x0e)
                            {
                                dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.ON);
                                ButtonsModel.buttonsModel.ButtonsEnabled = true;
                                TreeSettingsModel.treeModel.TreeButtonEnabled = true;
                                return;
                            }

                            List<byte> listData = new List<byte>();
                            if (button.Attributes["Action"].Value.ToLower() == "setbit")
                            {
                                data[4 + n] = CommonFunctions.SetBit(data[4 + n], bitindex);
                            }
                            else if (button.Attributes["Action"].Value.ToLower() == "clearbit")
                            {
                                data[4 + n] = CommonFunctions.ClearBit(data[4 + n], bitindex);
                            }

                            // All n+1 bytes from the start address are written back, not only the
                            // changed one, so the write begins at the same address the read did.
                            for (int i2 = 4; i2 <= 4 + n; i2++)
                            {
                                listData.Add(data[i2]);
                            }

                            dev.CommsWrite(address, listData.ToArray());
                            // Matches the ackreset button by its element name here, whereas the
                            // highlight and click methods look it up through the AckResetButtonID
                            // attribute.
                            if (ButtonClicked.Name.ToLower() == "ackreset" && ButtonsModel.buttonsModel.WaitForAckReset)
                            {
                                //reset button clicked
                                if (!ICModel.CurrentIC.IsStreaming)
                                {
                                    StartStreamingClass.StartStreaming();

                                    //change ack reset color
                                    ClearResetButton();
                                }
                            }
                        }

                        // Addresses and Values are parallel comma lists of hex values. With
                        // Addresses "0x10,0x11_1" and Values "0x05,0xFF", one byte is read from 10
                        // and written back as 0x05. Then two bytes are read from 11, the second
                        // becomes 0xFF, and both are written back.
                        if (button.Attributes["Action"].Value.ToLower() == "writebytes")
                        {
                            List<string> addresses = new List<string>();
                            List<string> values = new List<string>();
                            if (button.Attributes["Addresses"].Value.Contains(","))
                            {
                                addresses = button.Attributes["Addresses"].Value.Split(',').ToList();
                                values = button.Attributes["Values"].Value.Split(',').ToList();
                            }
                            else
                            {
                                addresses.Add(button.Attributes["Addresses"].Value);
                                values.Add(button.Attributes["Values"].Value);
                            }

                            // The stop bit goes OFF before the first address and ON just before
                            // the last write. This happens inside each writebytes step, separately
                            // from the sequence handling above.
                            dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.OFF);

                            for (int x = 0; x < addresses.Count; x++)
                            {
                                string address = addresses[x].Contains("_") ? addresses[x].Split('_')[0].Split('x')[1] : addresses[x].Split('x')[1];
                                int n = int.Parse(addresses[x].Contains("_") ? addresses[x].Split('_')[1] : "0");

                                byte value = (byte)Convert.ToInt32(values[x].Split('x')[1], 16);

                                byte[] data = dev.I2CRead(address, 1 + n);

                                if (data[1] == 0x0e)
                                {
                                    dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.ON);
                                    ButtonsModel.buttonsModel.ButtonsEnabled = true;
                                    TreeSettingsModel.treeModel.TreeButtonEnabled = true;
                                    return;
                                }

                                data[4 + n] = value;

                                List<byte> listData = new List<byte>();
                                for (int i2 = 4; i2 <= 4 + n; i2++)
                                {
                                    listData.Add(data[i2]);
                                }
                                if (x == addresses.Count - 1)
                                {
                                    dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.ON);
                                }
                                dev.CommsWrite(address, listData.ToArray());

                            }
                        }

                        //toggle bit
                        if (button.Attributes["Action"].Value.ToLower() == "togglebit")
                        {
                            // The label records which state the user expects, and the bit changes
                            // only when the label agrees with the state read from the device. On a
                            // mismatch, a warning is shown, the label is corrected and nothing is
                            // written, so the next click performs the toggle.
                            int bitindex = int.Parse(button.Attributes["BitIndex"].Value);
                            string address = button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[0].Split('x')[1] : button.Attributes["Address"].Value.Split('x')[1];

                            int n = int.Parse(button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[1] : "0");
                            byte[] data = dev.I2CRead(address, n + 1);

                            if (data[1] == 0x0e)
                            {
                                dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.ON);
                                ButtonsModel.buttonsModel.ButtonsEnabled = true;
                                TreeSettingsModel.treeModel.TreeButtonEnabled = true;
                                return;
                            }

                            List<byte> listData = new List<byte>();
                            bool IsButtonEnabled = true;

                            if (CommonFunctions.IsBitSet(data[4 + n], bitindex))
                            {
                                if (ButtonClicked.Content.ToString() != button.Attributes["Name"].Value.Split('/')[1])
                                {
                                    Xceed.Wpf.Toolkit.MessageBox.Show("Bit is already set. Click again if you want to clear bit.", "Toggle Bit Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    ButtonClicked.SetCurrentValue(ContentControl.ContentProperty, button.Attributes["Name"].Value.Split('/')[1]);
                                    IsButtonEnabled = false;
                                }
                                else
                                {
                                    data[4 + n] = CommonFunctions.ClearBit(data[4 + n], bitindex);
                                    ButtonClicked.SetCurrentValue(ContentControl.ContentProperty, button.Attributes["Name"].Value.Split('/')[0]);

                                    // For the eventmode node, clearing the bit also turns
                                    // EventMode off, and devices whose name contains IQS7 get an
                                    // event-mode disable command. Setting the bit only turns the
                                    // flag on.
                                    if (button.Name.ToLower() == "eventmode")
                                    {
                                        EventsModel.eventsModel.EventMode = false;
                                        if (ICModel.CurrentIC.DeviceName.Contains("IQS7"))
                                        {
                                            dev.EventMode(CT210_constants.EVENTMODE.DISABLED);
                                        }
                                    }
                                }

                            }
                            else
                            {

                                if (ButtonClicked.Content.ToString() != button.Attributes["Name"].Value.Split('/')[0])
                                {
                                    Xceed.Wpf.Toolkit.MessageBox.Show("Bit is already cleared. Click again if you want to set bit.", "Toggle Bit Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    ButtonClicked.SetCurrentValue(ContentControl.ContentProperty, button.Attributes["Name"].Value.Split('/')[0]);
                                    IsButtonEnabled = false;
                                }
                                else
                                {
                                    data[4 + n] = CommonFunctions.SetBit(data[4 + n], bitindex);
                                    ButtonClicked.SetCurrentValue(ContentControl.ContentProperty, button.Attributes["Name"].Value.Split('/')[1]);

                                    if (button.Name.ToLower() == "eventmode")
                                    {
                                        EventsModel.eventsModel.EventMode = true;
                                    }

                                }

                            }

                            if (IsButtonEnabled)
                            {
                                for (int i2 = 4; i2 <= 4 + n; i2++)
                                {
                                    listData.Add(data[i2]);
                                }

                                dev.CommsWrite(address, listData.ToArray());
                            }

                        }

                        //drop down
                        if (button.Attributes["Action"].Value.ToLower() == "dropdown")
                        {
                            //get bits
                            List<int> bitIndices = button.Attributes["BitIndices"].Value.Split(',').ToList().Select(s => Convert.ToInt32(s)).ToList();
                            // A dropdown step is a child of the ButtonType dropdown node. Its
                            // BitIndices line up by position with that parent's checkboxes, and
                            // the parent's LastSelected is rewritten from the current checks.
                            string address = button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[0].Split('x')[1] : button.Attributes["Address"].Value.Split('x')[1];
                            int n = int.Parse(button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[1] : "0");

                            byte[] data = dev.I2CRead(address, n + 1);

                            if (data[1] == 0x0e)
                            {
                                dev.StopBitControl(CT210_constants.STOPBIT_CONTROL.ON);
                                ButtonsModel.buttonsModel.ButtonsEnabled = true;
                                TreeSettingsModel.treeModel.TreeButtonEnabled = true;
                                return;
                            }

                            ComboBox comboBox = new ComboBox();

                            //Get Stack Panel from Button Click
                            StackPanel StackPanelButton = ButtonClicked.Content as StackPanel;
                            // The sender is the DropDownButton's MainButton. Its Content must be a
                            // StackPanel whose second child is the ComboBox of checkboxes;
                            // otherwise comboBox stays an empty new ComboBox.
                            int indexOfDropDown = 0;
                            foreach (UIElement child in StackPanelButton.Children)
                            {

                                if (indexOfDropDown == 1)
                                {
                                    comboBox = child as ComboBox;
                                }
                                indexOfDropDown++;
                            }

                            //Go throuh combo box items
                            StringBuilder lastSelected = new StringBuilder();
                            // Index pairs each checkbox with its bit. With BitIndices "0,3", where
                            // the first box is checked and the second is not, bit 0 is set, bit 3
                            // is cleared, and LastSelected becomes "true,false".
                            int index = 0;
                            // Checked items set their bits and unchecked items clear theirs.
                            foreach (CheckBox cb in comboBox.Items)
                            {
                                if (cb.IsChecked.Value)
                                {
                                    data[4 + n] = CommonFunctions.SetBit(data[4 + n], bitIndices[index]);
                                    lastSelected.Append("true,");
                                }
                                else
                                {
                                    data[4 + n] = CommonFunctions.ClearBit(data[4 + n], bitIndices[index]);
                                    lastSelected.Append("false,");
                                }
                                index++;
                            }

                            button.ParentNode.Attributes["LastSelected"].Value = lastSelected.ToString().TrimEnd(',');
                            // Saves the whole document to XMLDataPath + DeviceName + "_GUI.xml",
                            // so the next CreateButtons restores these checks.
                            ICModel.CurrentIC.ICDocument.Save(ICModel.CurrentIC.XMLDataPath + ICModel.CurrentIC.DeviceName + "_GUI.xml");

                            List<byte> listData = new List<byte>();
                            for (int i2 = 4; i2 <= 4 + n; i2++)
                            {
                                listData.Add(data[i2]);
                            }

                            dev.CommsWrite(address, listData.ToArray());
                        }
                    }
                    // After all steps, an aticommand node waits ATIDelay ms and then reads all
                    // settings through the tree model, publishing a green or red message. The
                    // buttons stay disabled throughout.
                    if (Buttons.ChildNodes[j].Name.ToLower() == "aticommand")
                    {
                        await Task.Delay(ButtonsModel.buttonsModel.ATIDelay);

                        //read all here
                        if (await TreeSettingsModel.treeModel.Read())
                        {
                            MessageClass.PublishMessage("Settings read from device", Brushes.Green);
                        }
                        else
                        {
                            MessageClass.PublishMessage("Error reading from device", Brushes.Red);
                        }
                    }
                    // Stops at the first node whose name matches, so a later node with the same
                    // element name never runs.
                    break;
                }
            }
            //re enable buttons
            ButtonsModel.buttonsModel.ButtonsEnabled = true;

            TreeSettingsModel.treeModel.TreeButtonEnabled = true;
        }

        /// <summary>
        /// Reads each togglebit node's byte from device 1 and sets that node's model label to the
        /// set or cleared half of its Name, so the labels match the device. It also syncs EventMode
        /// for the eventmode node. The models come from ButtonsDictionary, which CreateButtons
        /// fills.
        /// </summary>
        public void CheckToggleButtonStates()
        {

            DeviceWrapper dev = DeviceDictionary.GetDevDict(1);

            XmlNode Buttons = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons");
            foreach (XmlNode button in Buttons.ChildNodes)
            {
                // Action is read with a null check here, so nodes without an Action attribute,
                // such as dropdown parents, are skipped.
                if (button.Attributes["Action"]?.Value.ToLower() == "togglebit")
                {
                    int bitIndex = int.Parse(button.Attributes["BitIndex"].Value);
                    string address = button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[0].Split('x')[1] : button.Attributes["Address"].Value.Split('x')[1];

                    int n = int.Parse(button.Attributes["Address"].Value.Contains("_") ? button.Attributes["Address"].Value.Split('_')[1] : "0");
                    byte[] data = dev.I2CRead(address, n + 1);
                    SingleButtonModel singlebuttonmodel;

                    ButtonsModel.buttonsModel.ButtonsDictionary.TryGetValue(button.Name, out singlebuttonmodel);
                    if (CommonFunctions.IsBitSet(data[4 + n], bitIndex))
                    {
                        singlebuttonmodel.ButtonDisplayName = button.Attributes["Name"].Value.Split('/')[1];
                        if (button.Name.ToLower() == "eventmode")
                        {
                            EventsModel.eventsModel.EventMode = true;
                        }
                    }
                    else
                    {
                        singlebuttonmodel.ButtonDisplayName = button.Attributes["Name"].Value.Split('/')[0];
                        if (button.Name.ToLower() == "eventmode")
                        {
                            EventsModel.eventsModel.EventMode = false;
                        }
                    }
                }

            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the view is re-shown; the row is built on the first load
            // only.
            if (!UserControlLoaded)
            {
                CreateButtons();
                UserControlLoaded = true;
            }
        }

        /// <summary>
        /// Turns the first matching Button red, comparing names case-insensitively with the
        /// AckResetButtonID attribute. It searches the visual tree, so buttons inside
        /// DropDownButton controls count too. If the attribute is missing, null never matches and
        /// nothing changes.
        /// </summary>
        public void HighlightResetButton()
        {
            var Buttons = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons");
            foreach (Button button in CommonFunctions.FindVisualChildren<Button>(ButtonsPanel))
            {
                //Configure ack reset button color
                if (button.Name.ToLower() == Buttons.Attributes["AckResetButtonID"]?.Value.ToLower())
                {
                    button.Foreground = Brushes.Red;
                    return;
                }
            }
        }

        /// <summary>
        /// Turns the matching ack-reset button back to black. Any exception thrown inside the loop
        /// is swallowed, which leaves the color unchanged.
        /// </summary>
        public void ClearResetButton()
        {
            var Buttons = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons");
            try
            {
                // Only the Button children are searched; DropDownButton controls are skipped.
                foreach (Button button in ButtonsPanel.Children.OfType<Button>())
                {
                    //Configure ack reset button color
                    if (button.Name.ToLower() == Buttons.Attributes["AckResetButtonID"]?.Value.ToLower())
                    {
                        button.Foreground = Brushes.Black;
                        break;
                    }
                }
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Raises Click on the direct Button child named by AckResetButtonID, which runs
        /// NewButton_Click. This method reads the attribute without a null check, so the attribute
        /// must be present.
        /// </summary>
        public void ClickAckResetButton()
        {
            var Buttons = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons");

            foreach (Button button in ButtonsPanel.Children.OfType<Button>())
            {
                if (button.Name.ToLower() == Buttons.Attributes["AckResetButtonID"].Value.ToLower())
                {
                    button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    return;
                }
            }
        }


        /// <summary>
        /// Raises Click on the direct Button child named aticommand, so its writes, delay and full
        /// settings read run as if the user had clicked it.
        /// </summary>
        public void ClickATIAllButton()
        {
            var Buttons = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Buttons");
            foreach (Button button in ButtonsPanel.Children.OfType<Button>())
            {
                if (button.Name.ToLower() == "aticommand")
                {
                    button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    return;
                }
            }
        }


        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // The Closing handler is removed before it is added, so the shared window keeps one.
            EditButtonsWindow.Closing -= Window_Closing;
            EditButtonsWindow.Closing += Window_Closing;
            // ShowDialog returns once Window_Closing hides the window, because hiding ends the
            // modal loop.
            EditButtonsWindow.ShowDialog();
        }

        /// <summary>
        /// Cancelling the close and hiding the window keeps the static window usable, because a WPF
        /// window that has been closed cannot be shown again.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            EditButtonsWindow.Hide();
        }
    }
}
