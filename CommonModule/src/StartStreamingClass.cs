using BackEnd;

namespace CommonModule
{
    /// <summary>
    /// Starts streaming the IC's data.
    /// </summary>
    public static class StartStreamingClass
    {
        /// <summary>
        /// Starts streaming on device 1 and marks the IC as streaming.
        /// </summary>
        public static void StartStreaming()
        {
            DeviceDictionary.GetDevDict(1).StartStreaming();
            ICModel.CurrentIC.IsStreaming = true;
        }
    }
}
