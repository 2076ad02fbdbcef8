using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CommonModule
{
    /// <summary>
    /// Bit helpers for register bytes, and a visual tree search.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// The byte with bit index set.
        /// </summary>
        public static byte SetBit(byte value, int index)
        {
            return (byte)(value | (1 << index));
        }

        /// <summary>
        /// The byte with bit index cleared.
        /// </summary>
        public static byte ClearBit(byte value, int index)
        {
            return (byte)(value & ~(1 << index));
        }

        /// <summary>
        /// True when bit index of the byte is set.
        /// </summary>
        public static bool IsBitSet(byte value, int index)
        {
            return (value & (1 << index)) != 0;
        }

        /// <summary>
        /// Every descendant of type T in the visual tree below parent, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
