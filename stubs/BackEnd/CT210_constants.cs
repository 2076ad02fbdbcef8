// Stand-in for the adapter's constants: the modes that the callers hand to DeviceWrapper.
namespace BackEnd
{
    /// <summary>
    /// Modes of the adapter.
    /// </summary>
    public class CT210_constants
    {
        /// <summary>
        /// How the adapter ends an I2C transfer with a stop bit.
        /// </summary>
        public enum STOPBIT_CONTROL
        {
            OFF,
            ON,
            _SET,
            _UNSET,
            ENABLED,
            DISABLED
        }

        /// <summary>
        /// Whether the adapter waits for the IC's ready line between transfers.
        /// </summary>
        public enum EVENTMODE
        {
            DISABLED
        }
    }
}
