// Stand-in for the USB-to-I2C adapter and the IC behind it: 256 8-bit registers in memory,
// zero at the start, read and written as the adapter would.
using System;

namespace BackEnd
{
    /// <summary>
    /// One adapter with its IC.
    /// </summary>
    public class DeviceWrapper
    {
        /// <summary>
        /// Status byte of a reply whose transfer failed.
        /// </summary>
        private const byte FailedTransfer = 0x0E;

        private readonly byte[] _registers = new byte[256];

        /// <summary>
        /// The last stop bit mode set.
        /// </summary>
        public CT210_constants.STOPBIT_CONTROL StopBitMode { get; private set; }

        /// <summary>
        /// The last event mode set.
        /// </summary>
        public CT210_constants.EVENTMODE EventModeSetting { get; private set; }

        /// <summary>
        /// Whether the adapter streams the IC's data.
        /// </summary>
        public bool Streaming { get; private set; }

        /// <summary>
        /// Reads count registers from address upward. The reply holds four header bytes, the
        /// status in byte 1, then the register bytes from index 4; a read past the last register
        /// answers status 0x0E.
        /// </summary>
        /// <param name="address">Hex register address, with or without 0x: "10", "0x87", "0X80".</param>
        public byte[] I2CRead(string address, int count)
        {
            byte[] reply = new byte[4 + count];
            int start = Convert.ToInt32(address, 16);
            lock (_registers)
            {
                if (start + count > _registers.Length)
                {
                    reply[1] = FailedTransfer;
                }
                else
                {
                    Array.Copy(_registers, start, reply, 4, count);
                }
            }
            return reply;
        }

        /// <summary>
        /// Writes the bytes to the registers from address upward; a write past the last register
        /// changes nothing.
        /// </summary>
        public void CommsWrite(string address, byte[] data)
        {
            int start = Convert.ToInt32(address, 16);
            lock (_registers)
            {
                if (start + data.Length <= _registers.Length)
                {
                    Array.Copy(data, 0, _registers, start, data.Length);
                }
            }
        }

        /// <summary>
        /// Keeps the stop bit mode; the in-memory registers need no stop bit.
        /// </summary>
        public void StopBitControl(CT210_constants.STOPBIT_CONTROL mode)
        {
            StopBitMode = mode;
        }

        /// <summary>
        /// Keeps the event mode.
        /// </summary>
        public void EventMode(CT210_constants.EVENTMODE mode)
        {
            EventModeSetting = mode;
        }

        /// <summary>
        /// Starts streaming.
        /// </summary>
        public void StartStreaming()
        {
            Streaming = true;
        }

        /// <summary>
        /// Stops streaming.
        /// </summary>
        public void StopStreaming()
        {
            Streaming = false;
        }
    }
}
