using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using CommonModule;

namespace TreeSettingsModule
{
    /// <summary>
    /// ByteModel is an object that represents one byte in the tree. This is the object that's bound to the controls and updates when
    /// the user interacts with them. This object is stored in a the byteDict dictionary in the ByteDictionary class.
    /// </summary>
    public class ByteModel : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Observable Collection of PropertyModels that represent the controls and their bindings for the respective byte.
        /// </summary>
        private ObservableCollection<PropertyModel> _properties;
        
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

        public object Clone()
        {
            // Only HexValue is copied; Properties, Name and Changed are not, so the clone suits
            // comparison only.
            return new ByteModel { HexValue = this.HexValue };
        }

        /// <summary>
        /// PropertyModel getter and setter for the Observable Collection of PropertyModels used for binding controls.
        /// </summary>
        public ObservableCollection<PropertyModel> Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
            }
        }

        /// <summary>
        /// Constructor for ByteModel. Simply cals the Observable Collection constructor.
        /// </summary>
        public ByteModel()
        {
            _properties = new ObservableCollection<PropertyModel>();
        }

        private void _properties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Variable to hold the name of the ByteModel. This is used for SEL7 address, which has two values at the same address.
        /// </summary>
        public string Name { get; set; } //Name needed for SEL7 addresses
        /// <summary>
        /// byte hexidecimal value for the byte
        /// </summary>
        public byte HexValue { get; set; } //HexValue is used for both setting and getting the hex value. It sets the hex value to the hex value represented by all the controls and bindings.
        /// <summary>
        /// Set by ByteDictionary.Compare when HexValue differs from the previous snapshot.
        /// </summary>
        public bool Changed { get; set; }

        //Method to calculate the HexValue property of this Byte Model. Called when PropertyChanged function raised from properties.
        //This updates byte in the tree model
        //Each control (or pair of controls) has its own method for updating the HexValue 
        public void CalculateHexValueFromProperties()
        {
            // Position of the selected radio option; reset for each radio property before
            // counting.
            int counter = 0;
            // Properties are applied in order onto the current HexValue, so bits not covered by
            // any property keep their previous state.
            foreach (var currProperty in Properties.ToList())
            {    
                switch (currProperty.TypeOfControl)
                {
                    case "TreeCheck":
                        if (currProperty.TreeCheck)
                        {
                            HexValue = CommonFunctions.SetBit(HexValue, currProperty.Index);
                        }
                        else
                        {
                            HexValue = CommonFunctions.ClearBit(HexValue, currProperty.Index);
                        }
                        break;
                    case "TreeRadio":
                        // The index of the first checked option becomes the field value, e.g. the
                        // third option writes 2 into the bit range. If none is checked, the bits
                        // are left as they were.
                        counter = 0;
                        foreach (bool option in currProperty.TreeRadioOptions.ToList())
                        {
                            if (option && currProperty.Indices.Count == 0)
                            {
                                HexValue = (byte)SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, counter);
                                break;
                            }
                            else if (option && currProperty.Indices.Count > 0)
                            {
                                HexValue = (byte)SetMultipleBits(HexValue, currProperty.Indices, counter);
                                break;
                            }
                            else
                            {
                                counter += 1;
                            }
                        }
                        break;
                    case "TreeSlider":
                        // Only the low (EndIndex - StartIndex + 1) bits of the slider are stored;
                        // higher bits are dropped.
                        HexValue = (byte)SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, currProperty.TreeSlider);                 
                        break;
                    case "MultiBitProperty":
                        int treeslidersecondary = 0;
                        // The other half of the value lives in the byte at OtherAddress, in the
                        // property with the same Name. If none is found the value stays 0.
                        var currByte = ByteDictionary.GetByte(currProperty.OtherAddress); // get the second byte for the entire value
                        foreach (PropertyModel prop in currByte.Properties.ToList())
                        {
                            if (prop.Name == currProperty.Name) // find the name of the property that matches the name of our property (should be exactly one byte (CM)) to get the value for the second byte. always the second byte
                            {
                                treeslidersecondary = prop.TreeSlider;
                            }
                        }
                        // Bits StartIndex_2..EndIndex_2 of the partner slider are written into
                        // this byte's StartIndex..EndIndex.
                        HexValue = (byte)(SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, treeslidersecondary, currProperty.StartIndex_2, currProperty.EndIndex_2));
                        break;
                    //The cases are for each byte of the value
                    case "MultiByteProperty_0":
                        // This byte holds bits MultiByteStartIndex..MultiByteEndIndex of its own
                        // slider value. E.g. with range 0-7 and slider 300 (0x12C), it stores
                        // 0x2C.
                        HexValue = (byte)SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, currProperty.TreeSlider, currProperty.MultiByteStartIndex, currProperty.MultiByteEndIndex);
                        break;
                    //The cases are for each byte of the value
                    case "MultiByteProperty_1":
                        // The full value's slider sits on the partner byte, so this byte copies
                        // its share of those bits from there.
                        int treeslider = 0;
                        var currByte2 = ByteDictionary.GetByte(currProperty.OtherAddress); // get the second byte for the entire value
                        foreach (PropertyModel prop in currByte2.Properties.ToList())
                        {
                            if (prop.Name == currProperty.Name) // find the name of the property that matches the name of our property (should be exactly one byte (CM)) to get the value for the second byte. always the second byte
                            {
                                treeslider = prop.TreeSlider;
                                break;
                            }
                        }
                        HexValue = (byte)SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, treeslider, currProperty.MultiByteStartIndex, currProperty.MultiByteEndIndex);
                        break;
                    //Used for discrete byte values, e.g. 72, 33, 245.
                    case "TreeRadioDiscrete":
                        counter = 0;
                        foreach (bool option in currProperty.TreeRadioOptions.ToList())
                        {
                            if (option && currProperty.Indices.Count == 0)
                            {
                                // Writes the discrete value tied to the selected option rather
                                // than the option index. RadioDiscreteValues needs at least as
                                // many entries as there are options.
                                HexValue = (byte)SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, currProperty.RadioDiscreteValues[counter]);
                                break;
                            }
                            else if (option && currProperty.Indices.Count > 0)
                            {
                                HexValue = (byte)SetMultipleBits(HexValue, currProperty.Indices, currProperty.RadioDiscreteValues[counter]);
                                break;
                            }
                            else
                            {
                                counter += 1;
                            }
                        }
                        break;
                    //Used for discrete byte values, e.g. 72, 33, 245.
                    case "TreeRadioDiscreteDependant":
                        counter = 0;
                        foreach (bool option in currProperty.TreeRadioOptions.ToList())
                        {
                            if (option)
                            {
                                // Each entry is "factor*address": the factor, parsed with the
                                // invariant culture, is multiplied by the HexValue at that address
                                // and cast to int, truncating. E.g. "0.5*10" with 0x10 holding 7
                                // writes 3.
                                HexValue = (byte)SetMultipleBits(HexValue, currProperty.StartIndex, currProperty.EndIndex, (int)(double.Parse(currProperty.RadioDiscreteValuesDependant[counter].Split('*')[0], CultureInfo.InvariantCulture) * ByteDictionary.GetByte(currProperty.RadioDiscreteValuesDependant[counter].Split('*')[1]).HexValue));
                                break;
                            }
                            else
                            {
                                counter += 1;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the properties according to the hex value of the byte.
        /// Used when reading from the text file, where there are only
        /// hexadecimal numbers (one number per byte).
        /// </summary>
        public void CalculatePropertiesFromHexValue()
        {
            // A one-byte BitArray, so bit indices 0-7 are valid and index 0 is the least
            // significant bit.
            BitArray bitarray = new BitArray(new byte[] { HexValue });

            foreach (var prop in Properties.ToList())
            {
                switch (prop.TypeOfControl)
                {
                    case "TreeCheck":
                        if (bitarray[prop.Index])
                        {
                            prop.TreeCheck = true;
                        }
                        else
                        {
                            prop.TreeCheck = false;
                        }
                        break;
                    case "TreeRadio":
                        for (int i = 0; i < prop.AmountOfRadioButtons; i++)
                        {
                            // Every option is cleared before one is set, so only one stays
                            // checked.
                            prop.TreeRadioOptions[i] = false;  //sets all the buttons to false on load so that the radio buttons show false until the correct value is read from the hex file
                        }
                        if (prop.Indices.Count == 0)
                        {
                            // The bit field value is used as an option index, so a value at or
                            // past the option count throws.
                            prop.TreeRadioOptions[BitsToInt(prop.StartIndex, prop.EndIndex, bitarray)] = true;
                        }
                        else
                        {
                            prop.TreeRadioOptions[BitsToInt(prop.Indices, bitarray)] = true;
                        }
                        break;
                    case "TreeSlider":
                        prop.TreeSlider = BitsToInt(prop.StartIndex, prop.EndIndex, bitarray);
                        break;
                    case "MultiBitProperty":
                        var currByte = ByteDictionary.GetByte(prop.OtherAddress); // get the second byte for the entire value
                        foreach (PropertyModel prop2 in currByte.Properties.ToList())
                        {
                            if (prop2.Name == prop.Name) // find the name of the property that matches the name of our property (should be exactly one byte (CM)) to get the value for the second byte. always the second byte
                            {
                                var currbyte_primary = BitsToInt(prop.StartIndex, prop.EndIndex, bitarray);
                                // The partner slider's own bits are merged with this byte's
                                // StartIndex..EndIndex bits, which go to StartIndex_2..EndIndex_2
                                // of the full value.
                                prop2.TreeSlider = CreateCompositeInt(new int[] { prop2.TreeSlider, currbyte_primary }, new int[] { prop2.StartIndex, prop.StartIndex_2 }, new int[] { prop2.EndIndex, prop.EndIndex_2 }); // piece the two together
                                break;
                            }
                        }
                        break;
                    case "MultiByteProperty_0":
                        // The partial value is saved so the partner byte can recombine it without
                        // rereading this byte.
                        prop.MultiBytePartialValue = BitsToInt(prop.StartIndex, prop.EndIndex, bitarray);
                        var currByte2 = ByteDictionary.GetByte(prop.OtherAddress); // get the second byte for the entire value
                        foreach (PropertyModel prop2 in currByte2.Properties.ToList())
                        {
                            if (prop2.Name == prop.Name) // find the name of the property that matches the name of our property (should be exactly one byte (CM)) to get the value for the second byte. always the second byte
                            {
                                // Uses the partner's MultiBytePartialValue as it stands, so the
                                // combined value is only correct once the partner byte has been
                                // loaded too.
                                prop.TreeSlider = CreateCompositeInt(new int[] { prop.MultiBytePartialValue, prop2.MultiBytePartialValue }, new int[] { prop.MultiByteStartIndex, prop2.MultiByteStartIndex }, new int[] { prop.MultiByteEndIndex, prop2.MultiByteEndIndex });
                                break;
                            }
                        }
                        break;
                    case "MultiByteProperty_1":
                        prop.MultiBytePartialValue = BitsToInt(prop.StartIndex, prop.EndIndex, bitarray);
                        var currByte3 = ByteDictionary.GetByte(prop.OtherAddress); // get the second byte for the entire value
                        foreach (PropertyModel prop2 in currByte3.Properties.ToList())
                        {
                            if (prop2.Name == prop.Name) // find the name of the property that matches the name of our property (should be exactly one byte (CM)) to get the value for the second byte. always the second byte
                            {
                                // The full value is stored on the partner's slider, mirroring how
                                // MultiByteProperty_1 reads it back from there.
                                prop2.TreeSlider = CreateCompositeInt(new int[] { prop2.MultiBytePartialValue, prop.MultiBytePartialValue }, new int[] { prop2.MultiByteStartIndex, prop.MultiByteStartIndex }, new int[] { prop2.MultiByteEndIndex, prop.MultiByteEndIndex });
                                break;
                            }
                        }
                        break;
                    case "TreeRadioDiscrete":
                        for (int i = 0; i < prop.AmountOfRadioButtons; i++)
                        {
                            prop.TreeRadioOptions[i] = false;  //sets all the buttons to false on load so that the radio buttons show false until the correct value is read from the hex file
                        }
                        // If the bits match no listed value, all options stay unchecked.
                        for (int i = 0; i < prop.RadioDiscreteValues.Count; i++)
                        {
                            if (BitsToInt(prop.StartIndex, prop.EndIndex, bitarray) == prop.RadioDiscreteValues[i])
                            {
                                prop.TreeRadioOptions[i] = true;
                                break;
                            }
                        }
                        break;
                    case "TreeRadioDiscreteDependant":
                        for (int i = 0; i < prop.AmountOfRadioButtons; i++)
                        {
                            prop.TreeRadioOptions[i] = false;  //sets all the buttons to false on load so that the radio buttons show false until the correct value is read from the hex file
                        }
                        for (int i = 0; i < prop.RadioDiscreteValuesDependant.Count; i++)
                        {
                            // Uses Math.Floor, while writing uses an int cast; both truncate for
                            // non-negative products, so a written value reads back as the same
                            // option.
                            if (BitsToInt(prop.StartIndex, prop.EndIndex, bitarray) == (int)Math.Floor(double.Parse(prop.RadioDiscreteValuesDependant[i].Split('*')[0], CultureInfo.InvariantCulture) * ByteDictionary.GetByte(prop.RadioDiscreteValuesDependant[i].Split('*')[1]).HexValue))
                            {
                                prop.TreeRadioOptions[i] = true;
                                break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Uses a range of indices and an overall bit array to convert from bits in the bit array to specific integer values. 
        /// Each control has its own functions that use specific bits and their own formula to calculate integers from the underlying bits.
        /// </summary>
        /// <param name="startindex">start bit index</param>
        /// <param name="endindex">end bit index</param>
        /// <param name="bitarray">The bit array</param>
        /// <returns></returns>
        public int BitsToInt(int startindex, int endindex, BitArray bitarray)
        {
            // Bits are read low to high, so bit startindex becomes bit 0 of the result. E.g. bits
            // 2-3 of 0b1100 give 3.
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
        /// Uses a list of indices and an overall bit array to convert from bits in the bit array to specific integer values. 
        /// Each control has its own functions that use specific bits and their own formula to calculate integers from the underlying bits.
        /// </summary>
        /// <param name="indices">list of indexes</param>
        /// <param name="bitarray">The bit array</param>
        /// <returns></returns>
        public int BitsToInt(List<int> indices, BitArray bitarray)
        {
            // Indices need not be contiguous; the first listed index becomes the least significant
            // bit.
            bool[] bits = new bool[indices.Count];
            int index1 = 0;
            foreach (int currIndex in indices)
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
        public int BoolsToInt(bool[] bits)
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
                // Each bit is weighted by its position, so {true, false, true} gives 5.
                sum += toadd << index2; //sum up the ints by powers of two
                index2 += 1;
            }
            return sum;
        }
        /// <summary>
        /// Functions used to set bits in a hex byte. The first method sets a range of bits for control where each value can take on contiguous values.
        /// The second method sets bits for controls that have disjoint values because their could mean, e.g 3, 33, 240.
        /// The third set a range of bits, but uses only some bits from the second value, e.g. a range of bits has 4 bits, but the source value only has two for that value, so the other pairs of bits are discarded.
        /// </summary>
        /// <param name="hex">The original hex value</param>
        /// <param name="startindex">The starting bit index of the original hex value</param>
        /// <param name="endindex">The ending bit index of the original hex value</param>
        /// <param name="value">The slider value to add to the hex</param>
        /// <returns></returns>
        public int SetMultipleBits(int hex, int startindex, int endindex, int value)
        {
            int valueindex = 0; // index used to traverse new value's binary bits.
            // The byte is handled as a 32-bit array so the result can be copied back as a single
            // int.
            BitArray hexbit = new BitArray(new int[] { hex }); // bitarray to make operations on the original hex byte
            BitArray valuebit = new BitArray(new int[] { value }); // bitarry to get binary of value
            for (int x = startindex; x <= endindex; x++)
            {
                // Bit 0 of value goes to startindex. Indices above 31 throw
                // ArgumentOutOfRangeException.
                hexbit[x] = valuebit[valueindex]; //set bit of hex to be the same as bit of value
                valueindex += 1;
            }
            int[] arr = new int[1];
            hexbit.CopyTo(arr, 0); // magic, mutable word
            return arr[0]; //magic, mutable hex value. Convert previously manipulated bits to byte.
        }

        /// <summary>
        /// Functions used to set bits in a hex byte. The first method sets a range of bits for control where each value can take on contiguous values.
        /// The second method sets bits for controls that have disjoint values because their could mean, e.g 3, 33, 240.
        /// The third set a range of bits, but uses only some bits from the second value, e.g. a range of bits has 4 bits, but the source value only has two for that value, so the other pairs of bits are discarded.
        /// </summary>
        /// <param name="hex">The original hex value</param>
        /// <param name="hexstartindex">The hex value's bit range start index</param>
        /// <param name="hexendindex">The hex value's bit range end index</param>
        /// <param name="value">The value bits to set the hex value to</param>
        /// <param name="valuestartindex">The value's starting bit index</param>
        /// <param name="valueendindex">The value's ending bit index</param>
        /// <returns></returns>
        public int SetMultipleBits(int hex, int hexstartindex, int hexendindex, int value, int valuestartindex, int valueendindex)
        {
            BitArray hexbit = new BitArray(new int[] { hex });
            BitArray valuebit = new BitArray(new int[] { value });
            for (int x = hexstartindex; x <= hexendindex; x++)
            {
                // Reads value bits from valuestartindex upward, so a slice of a wider value can be
                // placed into this byte's range.
                hexbit[x] = valuebit[valuestartindex];
                valuestartindex += 1;
            }
            int[] arr = new int[1];
            hexbit.CopyTo(arr, 0); //magic, mutable word
            return arr[0]; //magic, mutable value
        }

        /// <summary>
        /// Functions used to set bits in a hex byte. The first method sets a range of bits for control where each value can take on contiguous values.
        /// The second method sets bits for controls that have disjoint values because their could mean, e.g 3, 33, 240.
        /// The third set a range of bits, but uses only some bits from the second value, e.g. a range of bits has 4 bits, but the source value only has two for that value, so the other pairs of bits are discarded.
        /// </summary>
        /// <param name="hex">The original hex value</param>
        /// <param name="indices">The list of indices to chhange</param>
        /// <param name="value">The value to change the hex byte to</param>
        /// <returns></returns>
        public int SetMultipleBits(int hex, List<int> indices, int value)
        {
            BitArray hexbit = new BitArray(new int[] { hex });
            BitArray valuebit = new BitArray(new int[] { value });
            int index = 0;
            foreach (int x in indices)
            {
                // Value bits are assigned in list order, so the first index gets the least
                // significant bit.
                hexbit[x] = valuebit[index];
                index += 1;
            }
            int[] arr = new int[1];
            hexbit.CopyTo(arr, 0); //magic, mutable word
            return arr[0]; //magic, mutable value
        }

        /// <summary>
        /// Used to get integer value from specific bits of a hex value.
        /// </summary>
        /// <param name="hex">The hex value to retrieve bits from.</param>
        /// <param name="startindex">The starting index for the hex value</param>
        /// <param name="endindex">The ending index for the hex value</param>
        /// <returns></returns>
        public int GetInteger(byte hex, int startindex, int endindex)
        {
            // BitArray over a single byte allows indices 0-7 only.
            BitArray hexbit = new BitArray(new byte[] { hex }); //this one uses the incoming hex value, not this.hexvalue
            return BitsToInt(startindex, endindex, hexbit);
        }

        /// <summary>
        /// Takes an array of integers and their respective bit ranges (start and end index), and places them into a single integer. This is used for converting
        /// integer values into a single integer for a multi-bit tree controls, e.g. combining fine and coarse multipliers with their associated bit commands.
        /// to get a single value.
        /// </summary>
        /// <param name="values">The array of integer values</param>
        /// <param name="startindices">Array of start indices for each integer</param>
        /// <param name="endindices">Array of ending indices for each integer</param>
        /// <returns></returns>
        public int CreateCompositeInt(int[] values, int[] startindices, int[] endindices) //get one integer from multiple, used for SEL7 getting value from fine, coarse, comp. Index range used to get only certain bit values from a piece of the overall byte value.
        {
            int hexvalue = 0;
            // Starts from zero, so result bits outside the given ranges are always 0.
            BitArray hexbit = new BitArray(new int[] { hexvalue }); // so the hex can be manipulated bitwise rather than as an integer
            int[] hexvaluearray = new int[1]; //magic, mutable integer
            // The three arrays are matched by position and must be the same length. Later ranges
            // overwrite earlier ones where they overlap.
            for (int i = 0; i < values.Count(); i++)
            {
                BitArray intbit = new BitArray(new int[] { values[i] }); //bits of the integer value to get bits from
                int index = 0;
                for (int j = startindices[i]; j <= endindices[i]; j++)
                {
                    hexbit[j] = intbit[index]; //get the bit value from the specific range using an overall int index
                    index += 1;
                }
            }
            hexbit.CopyTo(hexvaluearray, 0); //magic

            return hexvaluearray[0]; //magic, mutable integer
        }
    }
}
