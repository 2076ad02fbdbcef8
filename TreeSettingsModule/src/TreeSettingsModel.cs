/*
 * Keeps the register settings tree of the current IC in step with the device, exposes its state to
 * bound views, and moves those settings to and from header and CSV files. Read fetches each
 * register group named under /IC/Modules/Tree from device 1. It hands the replies to a background
 * worker that fills the shared ByteDictionary, and a second worker then restarts streaming and
 * refreshes the trackpad, bar and hall flag models before a snapshot is cloned for change
 * detection. A 250 ms DispatcherTimer compares the dictionary with that snapshot and sets the
 * status text and brush, and Write checks that brush to decide whether changes are pending. Write
 * packs the groups back into bytes, sends them and saves a recent-settings header, while ReadHFile
 * parses #define lines back into the dictionary and can then write to and read from the device.
 * Most methods act through the static treeModel instance, so that instance holds the shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using System.Xml;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Text;
using static CommonModule.ICModel;
using System.Linq;
using CommonModule;
using System.Text.RegularExpressions;
using Prism.Events;
using BarModule;
using Prism.Regions;
using System.Windows;
using BackEnd;
using System.Windows.Controls;
using TrackpadModule;
using HallFlagsModule;
using Xceed.Wpf.Toolkit;


namespace TreeSettingsModule
{

    public class TreeSettingsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared instance that the methods below read and write through treeModel, whichever
        /// instance they are called on; other modules reach this model's properties through it.
        /// </summary>
        public static TreeSettingsModel treeModel = new TreeSettingsModel();
        //PROPERTIES-----------------------------------------------------------
        private bool _dostopstreamingduringcomms;
        /// <summary>
        /// When true and the current IC is streaming, Read and Write stop streaming before the
        /// register transfers and restart it afterwards.
        /// </summary>
        public bool DoStopStreamingDuringComms
        {
            get { return _dostopstreamingduringcomms; }
            set
            {
                _dostopstreamingduringcomms = value;
                OnPropertyChanged("DoStopStreamingDuringComms");
            }
        }

        /// <summary>
        /// Starts true; after a header import, a true value makes ReadHFile send every group to the
        /// device and read it back.
        /// </summary>
        private bool _dowritehfile = true;
        public bool DoWriteHFile
        {
            get { return _dowritehfile; }
            set
            {
                _dowritehfile = value;
                OnPropertyChanged("DoWriteHFile");
            }
        }

        /// <summary>
        /// Text placed in front of each upper-cased byte name in #define lines when a header is
        /// written or matched with the prefix option on.
        /// </summary>
        private string _hfileprefix;
        public string HFilePrefix
        {
            get { return _hfileprefix; }
            set
            {
                _hfileprefix = value;
                OnPropertyChanged("HFilePrefix");
            }
        }

        private bool _isbasic;
        public bool IsBasic
        {
            get { return _isbasic; }
            set
            {
                _isbasic = value;
                OnPropertyChanged("IsBasic");
            }
        }
        private bool _isadvanced;
        public bool IsAdvanced
        {
            get { return _isadvanced; }
            set
            {
                _isadvanced = value;
                OnPropertyChanged("IsAdvanced");
            }
        }
        private bool _isengineering;
        public bool IsEngineering
        {
            get { return _isengineering; }
            set
            {
                _isengineering = value;
                OnPropertyChanged("IsEngineering");
            }
        }

        /// <summary>
        /// Set true once Read has finished its transfers and the bindings update, even if that
        /// update failed; StopListeningForTreeChange sets it false.
        /// </summary>
        private bool _treebuttonenabled;
        public bool TreeButtonEnabled
        {
            get { return _treebuttonenabled; }
            set
            {
                _treebuttonenabled = value;
                OnPropertyChanged("TreeButtonEnabled");
            }
        }

        /// <summary>
        /// Starts collapsed; Write sets it hidden after each device write it performs.
        /// </summary>
        private Visibility _loadlastsettingsvisibility = Visibility.Collapsed;
        public Visibility LoadLastSettingsVisibility
        {
            get { return _loadlastsettingsvisibility; }
            set
            {
                _loadlastsettingsvisibility = value;
                OnPropertyChanged("LoadLastSettingsVisibility");
            }
        }

        private Visibility _editbuttonvisibility = Visibility.Collapsed;
        public Visibility EditButtonVisibility
        {
            get { return _editbuttonvisibility; }
            set
            {
                _editbuttonvisibility = value;
                OnPropertyChanged("EditButtonVisibility");
            }
        }

        private Visibility _expandbuttonvisibility = Visibility.Collapsed;
        public Visibility ExpandButtonVisibility
        {
            get { return _expandbuttonvisibility; }
            set
            {
                _expandbuttonvisibility = value;
                OnPropertyChanged("ExpandButtonVisibility");
            }
        }

        private string _settingsstatustext;
        public string SettingsStatusText
        {
            get { return _settingsstatustext; }
            set
            {
                _settingsstatustext = value;
                OnPropertyChanged("SettingsStatusText");
            }
        }

        /// <summary>
        /// Set by the change-polling timer. Write compares this brush by reference with Brushes.Red
        /// to tell whether changes are pending, so it has to hold one of the stock Brushes
        /// instances.
        /// </summary>
        private Brush _settingsstatuscolor;
        public Brush SettingsStatusColor
        {
            get { return _settingsstatuscolor; }
            set
            {
                _settingsstatuscolor = value;
                OnPropertyChanged("SettingsStatusColor");
            }
        }


        //Notification -------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter above calls this after storing its value, whether or not the value differs
        /// from the old one.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        //END NOTIFICATION-----------------------------------------------------


        public Dictionary<string, ByteModel> MemoryMap = new Dictionary<string, ByteModel >();
        /// <summary>
        /// Scratch values for the group being processed: the hex start address with its 0x prefix
        /// removed, and the number of byte children. Read, Write and UpdateSettingsBindings each
        /// overwrite them per group, the last of these on a worker thread.
        /// </summary>
        string StartAddress;
        int AmountOfBytes;
        bool firstread = true;

        public bool restartworkerdone = false;

        /// <summary>
        /// Static completion source that Read awaits; each Read replaces it, and the bindings
        /// worker completes it with true when UpdateSettingsBindings threw nothing.
        /// </summary>
        private static TaskCompletionSource<bool> tcs;

        public Task BarThread;



        private CancellationTokenSource ts = new CancellationTokenSource();
        /// <summary>
        /// Change-polling timer: StartListeningForTreeChange sets its interval and handler, Read
        /// starts it after taking a snapshot, and StopListeningForTreeChange stops it.
        /// </summary>
        public DispatcherTimer dt = new DispatcherTimer();



        private bool FirstUpdate = true;

        /// <summary>
        /// Calibration values written as the CH2_3 array in headers; element 0 is not written.
        /// </summary>
        public List<byte> LeftATISettings
        {
            get;
            set;
        } = new List<byte>();

        /// <summary>
        /// Calibration values written as the CH4_5 array in headers; element 0 is not written.
        /// </summary>
        public List<byte> RightATISettings
        {
            get;
            set;
        } = new List<byte>();


        /// <summary>
        /// Creates two workers: one copies the read replies into the dictionary and signals Read
        /// through tcs, the other restarts streaming and refreshes the dependent models.
        /// FirstUpdate starts true for each new instance, so every construction wires both workers.
        /// </summary>
        public TreeSettingsModel()
        {
            if (FirstUpdate)
            {
                bgW_UpdateSettingsBindings = new BackgroundWorker();
                bgW_UpdateSettingsBindings.DoWork += BgW_UpdateSettingsBindings_DoWork;
                bgW_UpdateSettingsBindings.RunWorkerCompleted += BgW_UpdateSettingsBindings_RunWorkerCompleted;

                bgW_RestartStreaming = new BackgroundWorker();
                bgW_RestartStreaming.DoWork += BgW_RestartStreaming_DoWork;
                FirstUpdate = false;

            }

        }

        /// <summary>
        /// Started by Read once the bindings update has finished. Streaming restarts only when the
        /// settings say Read stopped it; then the trackpad, bar and hall flag models and the toggle
        /// buttons are refreshed from the dictionary just filled.
        /// </summary>
        private void BgW_RestartStreaming_DoWork(object sender, DoWorkEventArgs e)
        {
            if (treeModel.DoStopStreamingDuringComms && ICModel.CurrentIC.IsStreaming)
            {
                ReStartStreamingClass.ReStartStreaming();
            }

            CheckTrackpadValues();
            CheckBarEnableBits();

            ButtonsClass.CheckToggleButtonStatus();
        }

        /// <summary>
        /// CheckTrackpadValues
        /// </summary>
        public void CheckTrackpadValues()
        {
            // The Trackpad module node names, in its XResolution and YResolution attributes, paths
            // below /IC/Modules/Tree; when the Trackpad node is absent, nothing is updated.
            XmlNode trackNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Trackpad");
            if (trackNode != null)
            {
                XmlNode xResolutionNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + trackNode.Attributes["XResolution"].Value);
                XmlNode yResolutionNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + trackNode.Attributes["YResolution"].Value);

                // The found tree node's parent carries the Address used as the ByteDictionary key,
                // and the byte's property whose Name equals the node name supplies the slider
                // value.
                var xResolutionByte = ByteDictionary.GetByte(xResolutionNode.ParentNode.Attributes["Address"].Value);

                foreach (var item in xResolutionByte.Properties)
                {
                    if (item.Name == xResolutionNode.Name)
                    {
                        TrackpadModel.trackpadModel.XResolution = item.TreeSlider;
                        break;

                    }

                }

                var yResolutionByte = ByteDictionary.GetByte(yResolutionNode.ParentNode.Attributes["Address"].Value);

                foreach (var item in yResolutionByte.Properties)
                {
                    if (item.Name == yResolutionNode.Name)
                    {
                        TrackpadModel.trackpadModel.YResolution = item.TreeSlider;
                        break;

                    }

                }
                
            }

        }


            /// <summary>
            /// CheckBarEnableBits
            /// </summary>
        public void CheckBarEnableBits()
        {

            // Running index into BarItemsActive across all series, so bars are numbered flat: with
            // two series of three bars each, Series1/Bar0 is entry 3.
            int BarCounter = 0;

            XmlNode barEnableNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Bar");

            if (barEnableNode != null)
            {
                //1. Loop through all bars in Bar Module
                for (int i = 0; i < BarModel.barModel.AmountOfSeries; i++)
                {
                    // Each child of a Series node counts as one bar, and bars are looked up by the
                    // name Bar followed by their position.
                    for (int j = 0; j < barEnableNode.SelectSingleNode("Series" + i).ChildNodes.Count; j++)
                    {
                        // A bar whose node lacks an EnableBit attribute, or that is not found
                        // under the name BarN, takes the else branch and is marked active.
                        if (barEnableNode.SelectSingleNode("Series" + i + "/Bar" + j)?.Attributes["EnableBit"] != null)

                        {
                            //1. EnableBit - Get the address of the  node
                            XmlNode barEnableBitNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/" + barEnableNode.SelectSingleNode("Series" + i + "/Bar" + j).Attributes["EnableBit"].Value);

                            //2. loop through the properties of this node and find the correct property
                            var ByteModel = ByteDictionary.GetByte(barEnableBitNode.ParentNode.Attributes["Address"].Value);

                            // The property whose Name equals the enable-bit node name decides the
                            // entry; its TreeCheck value is copied into the bar's slot and the
                            // search stops.
                            foreach (var item in ByteModel.Properties.ToList())
                            {
                                if (item.Name == barEnableBitNode.Name)
                                {
                                    //3. Check the EnableBit values and update the values in BarModel accordingly
                                    if (item.TreeCheck)
                                    {
                                        //enable the bar
                                        BarModel.barModel.BarItemsActive[BarCounter] = true;                        
                                        break;
                                    }
                                    else if (item.TreeCheck == false)
                                    {
                                        BarModel.barModel.BarItemsActive[BarCounter] = false;
                                        break;
                                    }
                                    
                                }
                            }
                        }
                        else
                        {
                            //Indicate the bar does not have an EnableBit so it should always be considered as enabled
                            BarModel.barModel.BarItemsActive[BarCounter] = true;
                        }

                        // Advances for every bar, with or without an enable bit, so later indices
                        // stay aligned with the series layout.
                        BarCounter++;
                    }
                }
            }
            

            // With a HallFlags module present, the RelativeEnable and SwapDirections nodes are
            // read from these fixed tree paths, and their check values set the relative mode and
            // swap direction flags.
            if (ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/HallFlags") != null)
            {
                XmlNode RelativeEnableNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/HallSwitchUISettings/HALL_SWITCH_UI_SETTINGS/RelativeEnable");
                var ByteModel = ByteDictionary.GetByte(RelativeEnableNode.ParentNode.Attributes["Address"].Value);

                foreach (var item in ByteModel.Properties.ToList())
                {
                    if (item.Name == RelativeEnableNode.Name)
                    {
                        //3. Check the RelativeEnable values and update the values in HallFlagsModel accordingly
                        if (item.TreeCheck)
                        {
                            //enable the flags
                            HallFlagsModel.hallFlagsModel.IsRelativeModeOn = true;
                            break;
                        }
                        else
                        {
                            HallFlagsModel.hallFlagsModel.IsRelativeModeOn = false;
                            break;
                        }

                    }
                }

                XmlNode SwapDirectionsNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree/HallSwitchUISettings/HALL_SWITCH_UI_SETTINGS/SwapDirections");
                ByteModel = ByteDictionary.GetByte(SwapDirectionsNode.ParentNode.Attributes["Address"].Value);

                foreach (var item in ByteModel.Properties.ToList())
                {
                    if (item.Name == SwapDirectionsNode.Name)
                    {
                        //3. Check the SwapDirections values and update the values in HallFlagsModel accordingly
                        if (item.TreeCheck)
                        {
                            //enable the flags
                            HallFlagsModel.hallFlagsModel.IsSwapDirOn = true;
                            break;
                        }
                        else
                        {
                            HallFlagsModel.hallFlagsModel.IsSwapDirOn = false;
                            break;
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Reads every register group under the tree node from device 1. On success it updates the
        /// dictionary, restarts streaming, refreshes the dependent models and snapshots the
        /// dictionary for change detection. Returns true only when no reply is rejected below and
        /// the bindings update throws nothing.
        /// </summary>
        public async Task<bool> Read()
        {


            DeviceWrapper dev1 = DeviceDictionary.GetDevDict(1);


            List<byte[]> readData = new List<byte[]>();
            XmlNode TreeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree");



            if (treeModel.DoStopStreamingDuringComms && ICModel.CurrentIC.IsStreaming)
            {
                dev1.StopStreaming();
            }
            int j = 0;
            // The stop bit is held set across the group transfers and cleared just before the last
            // one, so only the final transfer ends the sequence. With a single group, the bit is
            // set and then cleared before its only read.
            if (TreeNode.ChildNodes.Count != 0)
            {


                dev1.StopBitControl(CT210_constants.STOPBIT_CONTROL._SET);
            }



            foreach (XmlNode item in TreeNode.ChildNodes)
            {
                // StartAddress attributes are hex text with a 0x prefix; splitting on x keeps the
                // digits, so 0x10 gives 10. Each byte child of the group is one byte to read.
                StartAddress = item.Attributes["StartAddress"].Value.Split('x')[1];
                AmountOfBytes = item.ChildNodes.Count;


                // j counts the reads already done, so this holds just before the last group's
                // read.
                if (j == TreeNode.ChildNodes.Count-1)
                {
                    dev1.StopBitControl(CT210_constants.STOPBIT_CONTROL._UNSET);
                }

                byte[] temp = dev1.I2CRead(StartAddress, AmountOfBytes);

 

                j++;

                // A reply whose second byte is 14 ends the read at once and returns false. The stop
                // bit is cleared and paused streaming restarts; bytes already read are dropped and
                // the bindings, snapshot and timer are left untouched.
                if (temp[1] == 14)
                {
                    dev1.StopBitControl(CT210_constants.STOPBIT_CONTROL._UNSET);
                    if (treeModel.DoStopStreamingDuringComms && ICModel.CurrentIC.IsStreaming)
                    {
                        ReStartStreamingClass.ReStartStreaming();
                    }
                    return false;
                }

                // Replies are kept in group order so UpdateSettingsBindings can pair reply i with
                // child group i.
                readData.Add(temp);

            }






            // The worker takes a single argument, so the tree node and the replies travel in one
            // list that DoWork unpacks by position.
            List<object> parameters = new List<object>();
            parameters.Add(TreeNode);
            parameters.Add(readData);
            tcs = new TaskCompletionSource<bool>();
            bgW_UpdateSettingsBindings.RunWorkerAsync(parameters);


            // Waits until the background worker has copied the read bytes into the dictionary,
            // before streaming restarts and the panels and snapshot are taken; false when the
            // copy failed.
            bool updated = await tcs.Task;

            // Runs whether or not the update succeeded, restarting streaming when needed and
            // refreshing the dependent models.
            bgW_RestartStreaming.RunWorkerAsync();


            treeModel.TreeButtonEnabled = true;

            if (!updated)
            {
                return false;
            }

            // The snapshot is replaced while the timer is stopped; starting it again also begins
            // change polling after the first read.
            dt.Stop();

            //Copy BYTEDICTIONARY to PREVBYTEDICTIONARY
            ByteDictionary.prevbyteDict = ByteDictionary.CloneDictionaryCloningValues(ByteDictionary.byteDict);

            dt.Start();

            return true;
        }

        private BackgroundWorker bgW_UpdateSettingsBindings { get; set; }


        private BackgroundWorker bgW_RestartStreaming { get; set; }

        public Task UpdateSettingsBindingsAsync(XmlNode TreeNode, List<byte[]> ReadData)
        {
            return Task.Run(() => UpdateSettingsBindings(TreeNode, ReadData));
        }
        /// <summary>
        /// Copies reply bytes into the dictionary and recomputes each byte's properties, with each
        /// reply's data starting at offset 4. Example: group 0x10 with three children takes
        /// ReadData[i][4], [5] and [6] into keys 0x10_0, 0x10_1 and 0x10_2. Groups and replies are
        /// expected in the same order and count, as Read builds them.
        /// </summary>
        public void UpdateSettingsBindings(XmlNode TreeNode, List<byte[]> ReadData)
        {
            int i = 0;

            foreach (XmlNode item in TreeNode.ChildNodes)
            {
                StartAddress = item.Attributes["StartAddress"].Value.Split('x')[1];
                AmountOfBytes = item.ChildNodes.Count;

                for (int j = 0; j < AmountOfBytes; j++)
                {
                    ByteDictionary.GetByte("0x" + StartAddress + "_" + j).HexValue = ReadData[i][4 + j];

                    ByteDictionary.GetByte("0x" + StartAddress + "_" + j).CalculatePropertiesFromHexValue();


                }

                i++;

            }
        }

        /// <summary>
        /// Completes the task Read awaits; an exception thrown in DoWork arrives here as e.Error
        /// and gives false.
        /// </summary>
        private void BgW_UpdateSettingsBindings_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            tcs.SetResult(e.Error == null);
        }

        private void BgW_UpdateSettingsBindings_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> parameters = e.Argument as List<object>;
            UpdateSettingsBindings((XmlNode)parameters[0], (List<byte[]>)parameters[1]);


        }



        //end asynch read

        private bool AllowUIToUpdate(Dispatcher dispatcher)
        {
            // Runs a nested dispatcher loop until the Render-priority callback queued here
            // executes, so queued operations at that priority or higher run first; always returns
            // true.
            DispatcherFrame frame = new DispatcherFrame();
            dispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
            {
                frame.Continue = false;
                return null;
            }), null);

            Dispatcher.PushFrame(frame);

            return true;
        }




        /// <summary>
        /// Transition flags for Dt_Tick: the status is rewritten only when the comparison result
        /// differs from the previous tick, not on every tick.
        /// </summary>
        bool ChangesMade;
        bool NoChanges = true;



        /// <summary>
        /// Resets the status to no changes and attaches Dt_Tick at a 250 ms interval. It does not
        /// start the timer; Read starts it after taking its snapshot.
        /// </summary>
        public void StartListeningForTreeChange()
        {
            //Sets Up Async Event or function that fires off if any possible tree changes are noticed

            var token = ts.Token;

            //Reset Tree Indicator
            treeModel.SettingsStatusText = "No Changes To Write";
            treeModel.SettingsStatusColor = Brushes.Green;
            ChangesMade = false;
            NoChanges = true;

            dt.Interval = TimeSpan.FromMilliseconds(250);

            dt.Tick += Dt_Tick;

        }

        /// <summary>
        /// Example: after a read, ticks see Compare true and leave the text alone. The first tick
        /// after an edit sees false with ChangesMade still false and sets red. Later ticks with the
        /// edit still present change nothing until the values match the snapshot again.
        /// </summary>
        private void Dt_Tick(object sender, EventArgs e)
        {
            if (ByteDictionary.Compare()) //no changes
            {
                if (!NoChanges)
                {
                    treeModel.SettingsStatusText = "No Changes To Write";
                    treeModel.SettingsStatusColor = Brushes.Green;
                }

                ChangesMade = false;
                NoChanges = true;
            }
            else ////////changes
            {
                if (!ChangesMade)
                {
                    treeModel.SettingsStatusText = "Changes Made";
                    treeModel.SettingsStatusColor = Brushes.Red;
                }

                ChangesMade = true;
                NoChanges = false;
            }
        }

        /// <summary>
        /// Stops the polling and disables the tree button; a later Read turns both back on.
        /// </summary>
        public void StopListeningForTreeChange()
        {
            dt.Stop();

            treeModel.TreeButtonEnabled = false;

        }



        private bool firstcompare = true;

        /// <summary>
        /// Polls every 300 ms without end and rewrites the status text and brush on each pass,
        /// whatever they held before.
        /// </summary>
        private async void ListenForTreeChange()
        {
            //Delay TreeChecks to try combat lockups
            while (true)
            {
                if (ByteDictionary.Compare() == false) //changes
                {
                    treeModel.SettingsStatusText = "Changes Made";
                    treeModel.SettingsStatusColor = Brushes.Red;
                }
                else ////////no changes
                {
                    treeModel.SettingsStatusText = "No Changes To Write";
                    treeModel.SettingsStatusColor = Brushes.Green;
                }
                await Task.Delay(300);

            }
        }

        /// <summary>
        /// Sends settings groups to device 1. With WriteOnlyChanges true it returns false without
        /// sending unless the status brush is red, and then sends only groups holding a changed
        /// byte; with false it sends every group. Afterwards it saves a recent-settings header
        /// without the prefix and hides the load-last-settings control.
        /// </summary>
        public bool Write(bool WriteOnlyChanges)
        {

            if (WriteOnlyChanges && treeModel.SettingsStatusColor == Brushes.Red || !WriteOnlyChanges)
            {

                DeviceWrapper dev1 = DeviceDictionary.GetDevDict(1);

                List<List<byte>> divisions = new List<List<byte>>();
                List<string> Addresses = new List<string>();

                XmlNode TreeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree");

                if (treeModel.DoStopStreamingDuringComms && ICModel.CurrentIC.IsStreaming)
                {
                    dev1.StopStreaming();
                }

                //Check if only changes need to be done or if the whole TREE should be done
                bool change;

                int i = 0;

                foreach (XmlNode item in TreeNode.ChildNodes)
                {
                    change = false;

                    List<byte> data = new List<byte>();

                    StartAddress = item.Attributes["StartAddress"].Value.Split('x')[1];
                    AmountOfBytes = item.ChildNodes.Count;

                    // Each byte's HexValue is rebuilt from its properties before it is packed, so
                    // property edits reach the device; the Changed flag of any one byte marks its
                    // whole group.
                    for (int j = 0; j < AmountOfBytes; j++)
                    {
                        ByteDictionary.GetByte("0x" + StartAddress + "_" + j).CalculateHexValueFromProperties();
                        data.Add(ByteDictionary.GetByte("0x" + StartAddress + "_" + j).HexValue);

                        if (ByteDictionary.GetByte("0x" + StartAddress + "_" + j).Changed)
                        {
                            change = true;
                        }

                    }

                    // Addresses and divisions grow together, so index i of one matches index i of
                    // the other. Example: with only the 0x20 group changed, one address 20 and
                    // that group's bytes are queued.
                    if ((change & WriteOnlyChanges) || !WriteOnlyChanges)
                    {
                        Addresses.Add(StartAddress);
                        divisions.Add(data);
                    }

                }


                //New Communication Format Changes
                dev1.StopBitControl(CT210_constants.STOPBIT_CONTROL._SET);




                foreach (List<byte> item in divisions)
                {

                    // As in Read, the stop bit is cleared just before the final transfer so that
                    // transfer alone ends the sequence.
                    if (i == divisions.Count - 1)
                    {
                       dev1.StopBitControl(CT210_constants.STOPBIT_CONTROL._UNSET);
                    }

                    dev1.CommsWrite(Addresses[i], item.ToArray());

                    i++;
                }



                if (treeModel.DoStopStreamingDuringComms && ICModel.CurrentIC.IsStreaming)
                {
                    ReStartStreamingClass.ReStartStreaming();
                }

                // The file is written to the IC's XML data path as the device name followed by
                // _RecentSettings.h.
                WriteHFile(ICModel.CurrentIC.XMLDataPath + ICModel.CurrentIC.DeviceName + "_RecentSettings.h", false);


                treeModel.LoadLastSettingsVisibility = Visibility.Hidden;

                return true;
            }
            else
            {
                return false;
            }

        }



        /// <summary>
        /// One-based index into the calibration arrays read by ReadHFile; zero leaves the
        /// calibration bytes unchanged.
        /// </summary>
        public int TrimValue
        {
            get;

            set;

        }







        /// <summary>
        /// Asks for a file name and writes every dictionary byte's properties as
        /// semicolon-separated rows of address key, byte name, property name and display value; a
        /// cancelled dialog writes nothing.
        /// </summary>
        public void WriteSettingParameterValuesToFile()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = ICModel.CurrentIC.DeviceName + "_settings";
            saveFileDialog.DefaultExt = ".h";
            saveFileDialog.Filter = "CSV files (.csv)|*.csv";

            string mydocs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.InitialDirectory = mydocs + "\\Obvevo\\Resources";

            string fileName;

            if (saveFileDialog.ShowDialog() == true)
            {
                fileName = saveFileDialog.FileName;


            }
            else
            {
                return;
            }

            //MAKE TEXT FILE
            File.WriteAllText(fileName, string.Empty);

            // The sep=; line tells spreadsheet readers that recognise it to split columns on
            // semicolons.
            File.AppendAllText(fileName, "sep=;");
            File.AppendAllText(fileName, Environment.NewLine);

            File.AppendAllText(fileName, "Address;Byte Name;Setting Name;Setting Value");
            File.AppendAllText(fileName, Environment.NewLine);

            //GET TREENODE which stores the dictionary value keys
            XmlNode TreeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree");


            //Calc
            List<string> data = new List<string>();



            foreach (KeyValuePair<string, ByteModel> ByteModels in ByteDictionary.byteDict)
            {
                foreach (var propModel in ByteModels.Value.Properties)
                {

                    StringBuilder sb = new StringBuilder();

                    // Tabs and line breaks are stripped from property names so that each row stays
                    // on one line.
                    String PropName = Regex.Replace(propModel.PropertyName, @"\t|\n|\r", "");
                    String s = ByteModels.Key + ";" + ByteModels.Value.Name + ";" + PropName + ";" + CalculatePropValue(propModel);
                    data.Add(s);
                }
            }


            // Rows are collected first and appended after the header lines in dictionary order.
            using (StreamWriter sw = new StreamWriter(fileName, true))
            {
                foreach (string item in data)
                {
                    sw.WriteLine(item);
                }
            }

        }


        /// <summary>
        /// Turns a property into its CSV text: check boxes give True or False, the radio types give
        /// the name at the first selected option, sliders and multi-byte parts give FinalValue, and
        /// any other control type gives ERROR.
        /// </summary>
        public string CalculatePropValue(PropertyModel propModel)
        {
            switch (propModel.TypeOfControl)
            {

                case "TreeCheck":
                    if (propModel.TreeCheck == true)
                    {
                        return "True";
                    }
                    else return "False";



                case "TreeRadio":

                    // RadioButtonNames is indexed by the same positions as TreeRadioOptions, so
                    // the first true option picks its name.
                    return propModel.RadioButtonNames[propModel.TreeRadioOptions.IndexOf(true)];

                case "TreeSlider":
                    return propModel.FinalValue;

                case "MultiByteProperty_1":
                    return propModel.FinalValue;

                case "MultiByteProperty_0":
                    return propModel.FinalValue;

                case "TreeRadioDiscrete":
                    return propModel.RadioButtonNames[propModel.TreeRadioOptions.IndexOf(true)];

                case "TreeRadioDiscreteDependant":

                    return propModel.RadioButtonNames[propModel.TreeRadioOptions.IndexOf(true)];

                default:
                    return "ERROR";
            }
        }



        /// <summary>
        /// Lets the user pick a header path, writes it with HFilePrefix before each define and
        /// posts a success message; a cancelled dialog does nothing.
        /// </summary>
        public void GenerateHFile()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = ICModel.CurrentIC.DeviceName + "_init";
            saveFileDialog.DefaultExt = ".h";
            saveFileDialog.Filter = "Header files (.h)|*.h";


            //GET CUSTOMDOCUMENTSPATH
            string mydocs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.InitialDirectory = mydocs + "\\Obvevo\\Resources";



            if (saveFileDialog.ShowDialog() == true)
            {
                WriteHFile(saveFileDialog.FileName, true);

                MessageClass.PublishMessage("Exported H File", Brushes.Green);

            }

        }



        /// <summary>
        /// WriteHFile
        /// </summary>
        /// <param name="FileName"></param>
        public void WriteHFile(string FileName, bool IsPrefixUsed)
        {
            // Rewrites FileName as a C header: a banner, an include guard named after the device,
            // one commented block of #define lines per tree group holding the dictionary's current
            // byte values, calibration arrays for one device family, and the closing #endif.
            DeviceWrapper dev1 = DeviceDictionary.GetDevDict(1);




            //MAKE TEXT FILE
            File.WriteAllText(FileName, string.Empty);

            File.AppendAllText(FileName, "/*\n* This file contains all the necessary settings for the " + ICModel.CurrentIC.DeviceName + " and this file can\n* be changed from the GUI or edited here\n* File:   " + ICModel.CurrentIC.DeviceName + "_init.h\n* Author: Obvevo\n*/ ");

            //NEW LINE
            File.AppendAllText(FileName, Environment.NewLine);

            //ADD INIT_H DEFINE
            File.AppendAllText(FileName, "\n#ifndef " + ICModel.CurrentIC.DeviceName + "_INIT_H\n#define " + ICModel.CurrentIC.DeviceName + "_INIT_H");

            File.AppendAllText(FileName, Environment.NewLine);


            //GET TREENODE which stores the dictionary value keys
            XmlNode TreeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree");


            //CHECK TREENODE
            foreach (object item in TreeNode.ChildNodes)
            {



                // The block comment shows the group's address range. Without an EndAddress
                // attribute the end is StartAddress plus AmountOfBytes minus one, so 0x10 with 4
                // bytes gives 0x13, and the byte cast keeps only the low 8 bits.
                byte EndAddress = 0x00;

                if (((XmlNode)item).Attributes["EndAddress"] != null)
                {
                    EndAddress = (byte)Convert.ToInt32(((XmlNode)item).Attributes["EndAddress"].Value, 16);
                }
                else
                {
                    EndAddress = (byte)(Convert.ToInt32(((XmlNode)item).Attributes["StartAddress"].Value, 16) + int.Parse(((XmlNode)item).Attributes["AmountOfBytes"].Value) - 1);
                }


                //ADD COMMENT TO DEFINES 

                File.AppendAllText(FileName, "\n/* Change the " + ((XmlNode)item).Attributes["Name"].Value + " */\n/* Memory Map Position " + ((XmlNode)item).Attributes["StartAddress"].Value + " - 0x" +  EndAddress.ToString("X2") + " */");

                //Go through each byte child in the treenode
                foreach (XmlNode byteNode in ((XmlNode)item).ChildNodes)
                {
                    if (IsPrefixUsed)
                    {
                        // Each define is the prefix and the upper-cased byte node name, padded to
                        // 50 characters counting the leading newline, followed by the byte's value
                        // as two hex digits, so a value of 10 gives 0x0A.
                        File.AppendAllText(FileName, ("\n#define " + HFilePrefix + byteNode.Name.ToUpper()).PadRight(50) + "0x" + ByteDictionary.GetByte(byteNode.Attributes["Address"].Value).HexValue.ToString("X2"));

                    }
                    else
                    {
                        File.AppendAllText(FileName, ("\n#define " + byteNode.Name.ToUpper()).PadRight(50) + "0x" + ByteDictionary.GetByte(byteNode.Attributes["Address"].Value).HexValue.ToString("X2"));
                    }
                }


                //NEW LINE
                File.AppendAllText(FileName, Environment.NewLine);


            }




            //SPECIFIC TO IQS
            if (ICModel.CurrentIC.DeviceName.Contains("IQS625"))
            {
                // For device names containing this part string, the left and right calibration
                // lists are written as C arrays of hex bytes starting from element 1; ReadHFile
                // finds them again by these array names.
                File.AppendAllText(FileName, "\n/* Hall Wheel Calibration Table Values */");


                string ATIVals = null;

                //CH2_3_HALL_ATI_SETTINGS
                for (int i = 1; i < LeftATISettings.Count; i++)
                {
                    ATIVals += ("0x" + LeftATISettings[i].ToString("X2") + ",");
                }

                // Drops the trailing comma left by the loop, so elements 1 and 2 holding 1 and 2
                // give 0x01,0x02.
                ATIVals = ATIVals.Remove(ATIVals.Length - 1, 1);


                File.AppendAllText(FileName, "\n" + "const static uint8_t " + "CH2_3_HALL_ATI_SETTINGS" + "[] = {" + ATIVals + "};");
                File.AppendAllText(FileName, Environment.NewLine);


                //CH4_5_HALL_ATI_SETTINGS

                ATIVals = null;

                for (int i = 1; i < RightATISettings.Count; i++)
                {
                    ATIVals += ("0x" + RightATISettings[i].ToString("X2") + ",");
                }

                ATIVals = ATIVals.Remove(ATIVals.Length - 1, 1);

                File.AppendAllText(FileName, "\n" + "const static uint8_t " + "CH4_5_HALL_ATI_SETTINGS" + "[] = {" + ATIVals + "};");
                File.AppendAllText(FileName, Environment.NewLine);

            }




            //CLOSE OFF INIT_H DEFINE
            File.AppendAllText(FileName, "\n#endif\t/* " + ICModel.CurrentIC.DeviceName + "_INIT_H */");

        }

        /// <summary>
        /// Asks for any file and parses it with ReadHFile. A cancelled dialog leaves fileName null
        /// and nothing happens, and any exception from parsing, writing or reading is shown as a
        /// red message instead of escaping this async void method.
        /// </summary>
        public async void ImportHFile(bool IsPrefixUsed)
        {

            string fileName = null;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All Files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;

            //GET CUSTOMDOCUMENTSPATH
            var mydocs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.InitialDirectory = mydocs + @"\Azoteq\Resources";



            if (openFileDialog.ShowDialog() == true)
            {
                fileName = openFileDialog.FileName;
            }

            if (fileName != null)
            {
                try
                {
                    await ReadHFile(fileName, IsPrefixUsed);
                }
                catch (Exception ex)
                {
                    MessageClass.PublishMessage("H File not imported: " + ex.Message, Brushes.Red);
                }
            }


        }



        /// <summary>
        /// Applies #define values from a header to the dictionary by matching define names against
        /// the tree's byte node names and counts defines that match none. It can also load
        /// calibration bytes and, when DoWriteHFile is set, send every group and read them back.
        /// Always returns true when it finishes; failures leave as exceptions.
        /// </summary>
        public async Task<bool> ReadHFile(string sFileName, bool IsPrefixUsed)
        {
            string[] fileLines = File.ReadAllLines(sFileName);
            bool declarefound = false;
            bool notallfound = false;
            int notfoundcounter = 0;
            

            foreach (string line in fileLines)
            {
                // The include guard define is skipped; any other line starting with #define is
                // treated as a setting and is counted as not found when no byte matches it.
                if (line.StartsWith("#define") && !line.StartsWith("#define " + ICModel.CurrentIC.DeviceName + "_INIT_H"))
                {

                    string compareline = line;

                    // Everything from the first slash on is cut off, which drops trailing //
                    // comments.
                    if (line.Contains("//") )
                    {
                        compareline = line.Split('/')[0];
                    }

                    
                    declarefound = false;
                    //break line into words


                    var temp = compareline.Split().ToList();
                    // Split() breaks on whitespace, and removing the empty entries leaves the
                    // tokens #define, NAME and 0x1A for a line like #define NAME    0x1A.
                    Predicate<string> match = (string x) =>
                    {
                        return x == "";
                    };

                    //Remove empty matches - in case there is multiple spaces
                    temp.RemoveAll(match);




                    //2nd item is the define text format

                    foreach (object childitem in ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree").ChildNodes)
                    {

                        foreach (XmlNode byteitem in ((XmlNode)childitem).ChildNodes)
                        {
                            string cmpstring = "";

                            
                            if(IsPrefixUsed)
                            {
                                cmpstring = HFilePrefix + byteitem.Name.ToUpper();
                            }
                            else
                            {
                                cmpstring = byteitem.Name.ToUpper();
                            }

                            

                            // The second token is compared with each byte's define name, built
                            // with or without the prefix just as WriteHFile builds it. The last
                            // token is parsed as hex after its x, so 0x1A stores 26, and the first
                            // matching byte across all groups wins.
                            if (temp[1] == "" + cmpstring + "")
                            {

                                ByteDictionary.GetByte(byteitem.Attributes["Address"].Value).HexValue = (byte)Convert.ToInt32(temp[temp.Count-1].Split('x')[1], 16);
                                ByteDictionary.GetByte(byteitem.Attributes["Address"].Value).CalculatePropertiesFromHexValue();

                                declarefound = true;
                                break;
                            }
                        }


                        if (declarefound)
                        {
                            break;
                        }
                    }

                    if(!declarefound)
                    {
                        notfoundcounter++;
                        notallfound = true;
                    }
                }

            }

            //Special Workaround for ATI


            if (ICModel.CurrentIC.DeviceName.Contains("IQS625"))
            {
                // Picks one value from each calibration array by TrimValue. Example:
                // {0x01,0x02,0x03}; splits into 0x01, 0x02 and 0x03 once the trailing }; is
                // trimmed, and TrimValue 2 stores 0x02 into key 0x70_2; the CH4_5 array feeds
                // 0x70_3 the same way.
                foreach (string line in fileLines)
                {
                    if (line.StartsWith("const static uint8_t CH2_3_HALL_ATI_SETTINGS[]"))
                    {

                        string[] s1 = line.Split('{')[1].Split(',');
                        s1[s1.Length-1] = s1[s1.Length-1].TrimEnd(';').TrimEnd('}');

                        //Check trim
                        if(TrimValue != 0)
                        {
                            // TrimValue is one-based, so subtracting one gives the array position.
                            ByteDictionary.GetByte("0x70_2").HexValue = (byte)Convert.ToInt32(s1[TrimValue-1].Split('x')[1], 16);
                            ByteDictionary.GetByte("0x70_2").CalculatePropertiesFromHexValue();

                        }
                        

                    }

                    if (line.StartsWith("const static uint8_t CH4_5_HALL_ATI_SETTINGS[]"))
                    {
                        string[] s1 = line.Split('{')[1].Split(',');
                        s1[s1.Length - 1] = s1[s1.Length - 1].TrimEnd(';').TrimEnd('}');

                        //Check trim
                        if (TrimValue != 0)
                        {
                            ByteDictionary.GetByte("0x70_3").HexValue = (byte)Convert.ToInt32(s1[TrimValue-1].Split('x')[1], 16);
                            ByteDictionary.GetByte("0x70_3").CalculatePropertiesFromHexValue();

                        }
                    }
                }
            }


            // With DoWriteHFile true, the imported values go out as a full write and are then read
            // back, which refreshes the dictionary, the snapshot and the dependent models.
            if(DoWriteHFile == true)
            {
                treeModel.Write(false);
                await treeModel.Read();
            }

            MessageClass.PublishMessage("Imported H File", Brushes.Green);

            // Reports how many #define lines matched no byte in the tree.
            if(notallfound)
            {
                MessageClass.PublishMessage(notfoundcounter.ToString() + " settings defined in H-file not found.", Brushes.Red);
            }
            else
            {

                MessageClass.PublishMessage("All settings defined in H-file found.", Brushes.Green);
            }

            return true;
        }
    }
}
