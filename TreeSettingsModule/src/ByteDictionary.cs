using System;
using System.Collections.Generic;
using System.Xml;
using CommonModule;
using System.Linq;
namespace TreeSettingsModule
{
    /// <summary>
    /// The byteDict static class is a representation of the byte structure of the schedule tree.
    /// Keys are the memory addresses of the bytes, and each byte in the tree has an ByteModel.
    /// This static class is used to access the ByteModels individually and iterate through them.
    /// </summary>
    public class ByteDictionary
    {
        /// <summary>
        /// Dictionary with keys as hexadecimal strings representing the address of the byte in the tree memory,
        /// and values as ByteModel objects that can be bound to UI elements.
        /// </summary>
        static public Dictionary<string, ByteModel> byteDict = new Dictionary<string, ByteModel>();
        /// <summary>
        /// Snapshot taken with CloneDictionaryCloningValues; its entries carry only HexValue, so it
        /// can be compared but not bound to controls.
        /// </summary>
        static public Dictionary<string, ByteModel> prevbyteDict = new Dictionary<string, ByteModel>();

        static public int counter = 0;
        /// <summary>
        /// Returns true when no byte differs from the snapshot, and also when no snapshot exists
        /// yet, in which case no Changed flag is touched.
        /// </summary>
        static public bool Compare()
        {
            // Every Mem address under the tree node must exist in both dictionaries, or the
            // indexers throw KeyNotFoundException.
            XmlNode root = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree");
            bool NothingChanged = true;
            if (prevbyteDict.Count > 0)
            {
                foreach (XmlNode block in root.ChildNodes)
                {
                    foreach (XmlNode Mem in block.ChildNodes)
                    {
                        // The byte is rebuilt from its controls first, so the comparison sees the
                        // current UI state rather than the last loaded value.
                        byteDict[Mem.Attributes["Address"].Value].CalculateHexValueFromProperties();
                        if (byteDict[Mem.Attributes["Address"].Value].HexValue != prevbyteDict[Mem.Attributes["Address"].Value].HexValue)
                        {
                            byteDict[Mem.Attributes["Address"].Value].Changed = true;
                            NothingChanged = false;
                        }
                        else
                        {
                            byteDict[Mem.Attributes["Address"].Value].Changed = false;
                        }
                    }
                }

            }
            return NothingChanged;
        }

        /// <summary>
        /// Creates a deep copy of a Dictionary with mutable values.
        /// </summary>
        /// <typeparam name="TKey">Key type</typeparam>
        /// <typeparam name="TValue">Value Type (must be ICloneable)</typeparam>
        /// <param name="original">Dictionary object to be copied</param>
        /// <returns></returns>
        static public Dictionary<TKey, TValue> CloneDictionaryCloningValues<TKey, TValue>(Dictionary<TKey, TValue> original) where TValue : ICloneable
        {
            // Keeping the original comparer keeps key lookups behaving the same in the copy.
            Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>(original.Count, original.Comparer);
            foreach (KeyValuePair<TKey, TValue> entry in original)
            {
                // The clone only goes as deep as the value's Clone implementation; ByteModel.Clone
                // copies only the HexValue.
                ret.Add(entry.Key, (TValue)entry.Value.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Method that returns a ByteModel bound to the string address passed as the parameter. If there's no existing ByteModel, a new one is created.
        /// </summary>
        /// <param name="word">The string memory address of the byte to look for.</param>
        /// <returns>The ByteModel at the specified address.</returns>
        static public ByteModel GetByte(string word)
        {
            ByteModel result;
            if (byteDict.TryGetValue(word, out result))
            {
                return result;
            }
            else
            {
                // An unknown address gets an empty ByteModel with HexValue 0 and no properties,
                // which is added to the shared dictionary as a side effect of reading.
                byteDict.Add(word, new ByteModel());
                byteDict.TryGetValue(word, out result);
                return result;
            }
        }

        /// <summary>
        /// Method that sets the ByteModel bound to the specified memory address.
        /// </summary>
        /// <param name="key">The key (memory address) of the ByteModel to set.</param>
        /// <param name="dev">The ByteModel itself.</param>
        static public void SetByte(string key, ByteModel dev)
        {
            if (byteDict.ContainsKey(key))
            {
                // Replaces the model at that address; controls bound to the old instance keep
                // pointing at it.
                byteDict[key] = dev;
            }
            else
            {
                byteDict.Add(key, dev);
            }
        }
    }
}
