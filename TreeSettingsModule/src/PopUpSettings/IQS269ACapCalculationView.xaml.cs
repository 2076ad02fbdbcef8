/*
 * Reads capacitance-calculation results from the chip over I2C when the user clicks, and shows two
 * capacitances in picofarads. The click handler checks the streaming state and the setup
 * register's enable bit, unpacks four 11-bit counts into the public decimal fields, decodes two
 * reference capacitances from bit pairs of the same setup byte, then applies the formula.
 * BitsToInt and BoolsToInt turn a bit range into an integer, least significant bit first. The
 * fields keep the last computed values after each click.
 */
using BackEnd;
using CommonModule;
using System.Collections;
using System;
using System.Windows;
using System.Windows.Controls;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;


namespace TreeSettingsModule.PopUpSettings
{
    /// <summary>
    /// Interaction logic for IQS269ACapCalculationView.xaml
    /// </summary>
    public partial class IQS269ACapCalculationView : UserControl
    {
        public IQS269ACapCalculationView()
        {
            InitializeComponent();
        }

        public decimal Cap_Measure_Base;

        public decimal Cap_Measure_Counts;

        public decimal Cap_Measure_Counts_Plus_Cap0;

        public decimal Cap_Measure_Counts_Plus_Cap1;

        public decimal Capacitance1;

        public decimal Capacitance2;

        public decimal CapRef1;

        public decimal CapRef2;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The chip is read only while streaming; otherwise a message is shown and nothing is
            // read.
            if (ICModel.CurrentIC.IsStreaming == true)
            {
                DeviceWrapper device = DeviceDictionary.GetDevDict(1);
                // The setup byte is taken from index 4 of the returned array, both for the enable
                // check here and for the reference bits below.
                byte[] tempsettings = device.I2CRead("0x87", 1); //CapCalcSetup

                bool CapCalcControl = CommonFunctions.IsBitSet(tempsettings[4], 3);


                if (CapCalcControl == true) // Only show if the capacitance calculation option is enabled
                {

                    byte[] values = device.I2CRead("0x31", 8);

                    // Addition binds tighter than &, so the high byte is shifted in, the low byte
                    // added, then the 11-bit mask applied: bytes 0x12 and 0x09 give 0x1209, masked
                    // to 521.
                    Cap_Measure_Base = (values[5] << 8) + values[4] & 2047;
                    Cap_Measure_Counts = (values[7] << 8) + values[6] & 2047;
                    Cap_Measure_Counts_Plus_Cap0 = (values[9] << 8) + values[8] & 2047;
                    Cap_Measure_Counts_Plus_Cap1 = (values[11] << 8) + values[10] & 2047;

                    BitArray tempBitArray = new BitArray(new byte[] { tempsettings[4] });

                    // Bits 4 and 5 pick CapRef1: a setup byte of 0b01100000 has bit 4 clear and
                    // bit 5 set, giving 2 and so 1.5. Two bits can only give 0 to 3, so every case
                    // is covered.
                    switch (BitsToInt(4, 5, tempBitArray))
                    {
                        case 0:
                            CapRef1 = 0.5m;
                            break;
                        case 1:
                            CapRef1 = 1.0m;
                            break;
                        case 2:
                            CapRef1 = 1.5m;
                            break;
                        case 3:
                            CapRef1 = 2.0m;
                            break;
                    }

                    // Bits 6 and 7 pick CapRef2 the same way; for 0b01100000 they give 1, so 1.0.
                    switch (BitsToInt(6, 7, tempBitArray))
                    {
                        case 0:
                            CapRef2 = 0.5m;
                            break;
                        case 1:
                            CapRef2 = 1.0m;
                            break;
                        case 2:
                            CapRef2 = 1.5m;
                            break;
                        case 3:
                            CapRef2 = 2.0m;
                            break;
                    }

                    try
                    {
                        // Decimal division throws DivideByZeroException when the base count or any
                        // count is zero, or when the counts with and without the added capacitor
                        // are equal, since their reciprocals then cancel; the catch below reports
                        // it instead of showing a result.
                        Capacitance1 = (1 / Cap_Measure_Base) * (CapRef1 / ((1 / Cap_Measure_Counts_Plus_Cap0) - (1 / Cap_Measure_Counts)));
                        Capacitance2 = (1 / Cap_Measure_Base) * (CapRef2 / ((1 / Cap_Measure_Counts_Plus_Cap1) - (1 / Cap_Measure_Counts)));

                        // Results are rounded to two decimal places before the pF suffix is added.
                        Cap1AnswerText.Text = Math.Round(Capacitance1, 2).ToString() + " pF";
                        Cap2AnswerText.Text = Math.Round(Capacitance2, 2).ToString() + " pF";
                    }
                    catch (DivideByZeroException)
                    {
                        MessageBox.Show("Cannot divide by zero. Make sure correct channel is chosen and enabled.", "Calculation error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Capacitance calculation is not enabled. Enable it in the settings window, write it to the chip and try again.", "Calculation error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Start Streaming before doing calculation", "Calculation error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        /// <summary>
        /// Copies bits startindex through endindex inclusive, so (4, 5) yields two bits with bit 4
        /// as the lowest.
        /// </summary>
        public int BitsToInt(int startindex, int endindex, BitArray bitarray)
        {
            bool[] bits = new bool[endindex - startindex + 1];

            int bitsIndex = 0;

            for (int i = startindex; i <= endindex; i++)
            {
                bits[bitsIndex] = bitarray[i];
                bitsIndex++;
            }

            return BoolsToInt(bits);
        }

        public int BoolsToInt(bool[] bits)
        {
            int power = 0, result = 0;

            foreach (bool bit in bits)
            {
                int iBit = bit ? 1 : 0;
                // Each true bit adds 2 to the power of its position: [false, true] gives 0 + 2 =
                // 2.
                result += iBit << power++;
            }

            return result;
        }






    }
}
