using System.Collections;
using System.ComponentModel;

namespace TreeSettingsModule
{
    /// <summary>
    /// Legacy object used for SEL7 (two-byte) addresses. Used for the reading and writing of "composite multiplier modules" for SEL7, since these come as triplets e.g., 0 400 A23C, and have to be grouped back together.
    /// </summary>
    public class CompMultModel : INotifyPropertyChanged
    {
        private int _compensation;
        private int _coarsemultiplier;
        private int _finemultiplier;

        /// <summary>
        /// PropertyChanged Event that can be registered and unregistered at runtime.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Function that is used to invoke the PropertyChanged events.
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
        /// First byte of HexValue (there are two bytes for each commaned).
        /// </summary>
        public byte HexValue_0 { get; set; }

        /// <summary>
        /// Second byte of HexValue (there are two bytes for each command).
        /// </summary>
        public byte HexValue_1 { get; set; }

        public byte Address_0 { get; set; }

        public byte Address_1 { get; set; }

        /// <summary>
        /// Compensation get and set
        /// </summary>
        public int Compensation
        {
            get
            {
                return _compensation;
            }
            set
            {
                _compensation = value;
                OnPropertyChanged("Compensation");
            }
        }

        /// <summary>
        /// Coarse multiplier get and set
        /// </summary>
        public int CoarseMultiplier
        {
            get
            {
                return _coarsemultiplier;
            }
            set
            {
                _coarsemultiplier = value;
                OnPropertyChanged("CoarseMultiplier");
            }
        }

        /// <summary>
        /// Fine multiplier get and set
        /// </summary>
        public int FineMultiplier
        {
            get
            {
                return _finemultiplier;
            }
            set
            {
                _finemultiplier = value;
                OnPropertyChanged("FineMultiplier");
            }
        }

        /// <summary>
        /// Takes the values set in each of the integers representing compensation, coarse, and fine multipliers, converts them to bits, and places these bits into the hex value in the specificed format.
        /// These can later be converted into strings when writing to file.
        /// </summary>
        public void CalculateHexValues()
        {
            //convert each integer value to a bit array to be able to get individual bits to create bytes.
            BitArray compbit = new BitArray(new int[] { Compensation });
            // Lengthened to 10 bits so bits 8 and 9 can be read; a byte-built array is padded with
            // zeros.
            compbit.Length = 10; //set these bitarrays to have 10 bits total
            // Casting to byte keeps only the low 8 bits; only bits 0-1 are used.
            BitArray coarsebit = new BitArray(new byte[] { (byte)CoarseMultiplier });
            coarsebit.Length = 10;
            BitArray finebit = new BitArray(new byte[] { (byte)FineMultiplier });
            finebit.Length = 10;
            // The low 8 bits of Compensation go into the first byte.
            HexValue_0 = (byte)BitsToInt(0, 7, compbit);
            // Second byte layout: bits 0-3 fine, 4-5 coarse, 6-7 compensation bits 8-9. E.g. comp
            // 300, coarse 1, fine 5 give bytes 0x2C and 0x55.
            HexValue_1 = (byte)BoolsToInt(new bool[] { finebit[0], finebit[1], finebit[2], finebit[3], coarsebit[0], coarsebit[1], compbit[8], compbit[9] });
        }
        /// <summary>
        /// Calculates each individual's integer's value based on the values in the hex bytes. The values are take and combined using the BoolsToInt method.
        /// </summary>
        public void CalculateProperties()
        {
            BitArray combbit = new BitArray(new byte[] { HexValue_0 });
            BitArray fracbit = new BitArray(new byte[] { HexValue_1 });
            // Inverse of CalculateHexValues, so Compensation is a 10-bit value from 0 to 1023.
            Compensation = BoolsToInt(new bool[] { combbit[0], combbit[1], combbit[2], combbit[3], combbit[4], combbit[5], combbit[6], combbit[7], fracbit[6], fracbit[7] });
            // Coarse ranges 0-3 and fine ranges 0-15.
            CoarseMultiplier = (byte)BoolsToInt(new bool[] { fracbit[4], fracbit[5] });
            FineMultiplier = (byte)BoolsToInt(new bool[] { fracbit[0], fracbit[1], fracbit[2], fracbit[3] });
        }
        /// <summary>
        /// Converts a range of bits from a hex value into a single integer.
        /// </summary>
        /// <param name="startindex">Start bit index</param>
        /// <param name="endindex">End bit index</param>
        /// <param name="bitarray">bit array to convert integer from</param>
        /// <returns></returns>
        public int BitsToInt(int startindex, int endindex, BitArray bitarray) //get integer from [startindex - endindex] multiple bits from bit array incoming
        {
            // Indices past the array's length throw, so endindex has to be below bitarray.Length.
            bool[] bits = new bool[endindex - startindex + 1];
            int index1 = 0;
            for (int currIndex = startindex; currIndex <= endindex; currIndex++)
            {
                bits[index1] = bitarray[currIndex];
                index1 += 1;
            }
            return BoolsToInt(bits);
        }

        /// <summary>
        /// Converts an array of bits (bool type) to an integer based on based on bit handling.
        /// </summary>
        /// <param name="bits">array of bools representing bits in order low-order to high-order</param>
        /// <returns></returns>
        public int BoolsToInt(bool[] bits) //IMPORTANT: gets an integer based on booleans where the index 7 is the most significant bit and index 0 is the least significant, so index 7 is 128, index 0 is 1
        {
            int index2 = 0;
            int sum = 0;
            foreach (bool currbit in bits)
            {
                int toadd = 0;
                if (currbit == true)
                {
                    toadd = 1; //convert back to integer 1, 0
                }
                else
                {
                    toadd = 0;
                }
                sum += toadd << index2; //sum up the ints by powers of two
                index2 += 1;
            }
            return sum;
        }
    }
}
