using System.Xml;

namespace CommonModule
{
    /// <summary>
    /// The IC that the program works on, loaded from its IC description.
    /// </summary>
    public class ICModel
    {
        /// <summary>
        /// The IC that the program works on now.
        /// </summary>
        public static ICModel CurrentIC { get; set; }

        /// <summary>
        /// The loaded IC description.
        /// </summary>
        public XmlDocument ICDocument { get; set; }

        /// <summary>
        /// The IC's name, e.g. IQS269A.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// The IC's data folder, ending with a path separator, since callers append file names.
        /// </summary>
        public string XMLDataPath { get; set; }

        /// <summary>
        /// True while the adapter streams the IC's data.
        /// </summary>
        public bool IsStreaming { get; set; }
    }
}
