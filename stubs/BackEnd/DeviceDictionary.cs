// Stand-in for the adapter list: device 1 is the one connected adapter, always present.
using System.Collections.Generic;

namespace BackEnd
{
    /// <summary>
    /// The connected adapters by number.
    /// </summary>
    public static class DeviceDictionary
    {
        private static readonly Dictionary<int, DeviceWrapper> _devices = new Dictionary<int, DeviceWrapper>
        {
            { 1, new DeviceWrapper() }
        };

        /// <summary>
        /// The adapter with that number.
        /// </summary>
        public static DeviceWrapper GetDevDict(int number)
        {
            return _devices[number];
        }
    }
}
