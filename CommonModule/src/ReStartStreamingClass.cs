using BackEnd;

namespace CommonModule
{
    /// <summary>
    /// Resumes streaming after a transfer paused it.
    /// </summary>
    public static class ReStartStreamingClass
    {
        /// <summary>
        /// Resumes streaming on device 1; the IC stays marked as streaming throughout.
        /// </summary>
        public static void ReStartStreaming()
        {
            DeviceDictionary.GetDevDict(1).StartStreaming();
        }
    }
}
