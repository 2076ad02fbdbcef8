using BackEnd;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for IQS269ADemoButtons.xaml
    /// </summary>
    public partial class IQS269ADemoButtons : UserControl
    {
        /// <summary>
        /// Guards the Loaded handler, since WPF raises Loaded again each time the control re-enters
        /// the visual tree; without it the workers would be rebuilt on every load.
        /// </summary>
        bool UserControlLoaded = false;
        public IQS269ADemoButtons()
        {
            InitializeComponent();
        }

        private void IQS269A_2Button_Demo_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The tree buttons stay disabled until the worker's DoWork sets this back to true
            // after the demo finishes or fails.
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            // Throws if this worker is still busy, so a second click on the same button while its
            // demo runs raises InvalidOperationException.
            backgroundWorker_2ButtonDemo.RunWorkerAsync();
        }
       
        private void IQS269A_8Button_Demo_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            backgroundWorker_8ButtonDemo.RunWorkerAsync();
        }

        private void IQS269A_InductiveCoil_Demo_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            backgroundWorker_3CoilDemo.RunWorkerAsync();
        }

        BackgroundWorker backgroundWorker_2ButtonDemo { get; set; }

        BackgroundWorker backgroundWorker_8ButtonDemo { get; set; }

        BackgroundWorker backgroundWorker_3CoilDemo { get; set; }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!UserControlLoaded)
            {
                backgroundWorker_2ButtonDemo = new BackgroundWorker();
                backgroundWorker_2ButtonDemo.DoWork += BackgroundWorker_2ButtonDemo_DoWork;

                backgroundWorker_8ButtonDemo = new BackgroundWorker();
                backgroundWorker_8ButtonDemo.DoWork += BackgroundWorker_8ButtonDemo_DoWork;
                
                backgroundWorker_3CoilDemo = new BackgroundWorker();
                backgroundWorker_3CoilDemo.DoWork += BackgroundWorker_3CoilDemo_DoWork;

                UserControlLoaded = true;
            }
        }

        /// <summary>
        /// Because DoWork is async void, the worker counts as finished at the first await, so
        /// IsBusy and completion events don't track the demo; a failure is caught here and shown.
        /// </summary>
        private async void BackgroundWorker_3CoilDemo_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                await TreeSettingsModel.treeModel.ReadHFile(CommonModule.ICModel.CurrentIC.XMLDataPath + "IQS269A_Linearised_v2.h", false);
                // The chip is reset-acknowledged before autocalibration so the later read reflects
                // the freshly loaded settings.
                SetAckResetIQS269A();
                await SetATIAllandReadIQS269A();
            }
            catch (Exception ex)
            {
                CommonModule.MessageClass.PublishMessage("Demo settings not loaded: " + ex.Message, System.Windows.Media.Brushes.Red);
            }
            finally
            {
                TreeSettingsModel.treeModel.TreeButtonEnabled = true;
            }
        }

        private async void BackgroundWorker_8ButtonDemo_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                await TreeSettingsModel.treeModel.ReadHFile(CommonModule.ICModel.CurrentIC.XMLDataPath + "IQS269A_init_8button_AZP1017A1.h", false);
                SetAckResetIQS269A();
                await SetATIAllandReadIQS269A();
                DeviceWrapper device = DeviceDictionary.GetDevDict(1);
                // The read result carries four bytes ahead of the register data, so the value of
                // register 0xF5 is at index 4.
                byte[] tempArray = device.I2CRead("0XF5", 1);
                device.CommsWrite("0XF5", new byte[] { CommonModule.CommonFunctions.SetBit(tempArray[4], 7) }); //set force sync
            }
            catch (Exception ex)
            {
                CommonModule.MessageClass.PublishMessage("Demo settings not loaded: " + ex.Message, System.Windows.Media.Brushes.Red);
            }
            finally
            {
                TreeSettingsModel.treeModel.TreeButtonEnabled = true;
            }
        }

        private async void BackgroundWorker_2ButtonDemo_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                await TreeSettingsModel.treeModel.ReadHFile(CommonModule.ICModel.CurrentIC.XMLDataPath + "IQS269A_init_2button_AZP1018A1.h", false);
                SetAckResetIQS269A();
                await SetATIAllandReadIQS269A();
                DeviceWrapper device = DeviceDictionary.GetDevDict(1);
                byte[] tempArray = device.I2CRead("0XF5", 1);
                device.CommsWrite("0XF5", new byte[] { CommonModule.CommonFunctions.SetBit(tempArray[4], 7) }); //set force sync
            }
            catch (Exception ex)
            {
                CommonModule.MessageClass.PublishMessage("Demo settings not loaded: " + ex.Message, System.Windows.Media.Brushes.Red);
            }
            finally
            {
                TreeSettingsModel.treeModel.TreeButtonEnabled = true;
            }
        }

        #region support methods

        /// <summary>
        /// Selects every channel, starts autocalibration on all of them, waits, then reads all
        /// settings back into the tree. Always returns true.
        /// </summary>
        public async Task<bool> SetATIAllandReadIQS269A()
        {
            //write 0xFF to all channels
            DeviceWrapper CurrentWrapper = DeviceDictionary.GetDevDict(1);
            // The stop bit is enabled only around the channel-select write and disabled again
            // before the process-control write.
            CurrentWrapper.StopBitControl(CT210_constants.STOPBIT_CONTROL.ENABLED);

            //get process control bytes because we only need to write one byte and do not want to change the other byte, which may have other options enabled
            byte[] tempArray = CurrentWrapper.I2CRead("0X80", 2);
            CurrentWrapper.CommsWrite("0x8B", new byte[] { tempArray[4], 0XFF }); //write channel select. all channels selected
            CurrentWrapper.StopBitControl(CT210_constants.STOPBIT_CONTROL.DISABLED);

            CurrentWrapper.CommsWrite("0x80", new byte[] { tempArray[4], CommonModule.CommonFunctions.SetBit(tempArray[5], 2) }); //write autocomp all
            // Gives autocalibration 500 ms to complete before the settings are read back.
            await Task.Delay(500);

            await TreeSettingsModel.treeModel.Read();

            return true;
        }

        public void SetAckResetIQS269A()
        {
            DeviceWrapper device = DeviceDictionary.GetDevDict(1);

            byte[] tempArray = device.I2CRead("0X80", 2); //get process control bytes because we only need to write one byte and do not want to change the other byte, which may have other options enabled setack bit
            // Rewrites the first byte unchanged and sets only bit 0 of the second.
            device.CommsWrite("0X80", new byte[] { tempArray[4], CommonModule.CommonFunctions.SetBit(tempArray[5], 0) }); //set ACK Reset
        }


        #endregion
    }
}
