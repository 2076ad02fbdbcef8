using CommonModule;
using Prism.Events;

namespace LogicProtocol
{
    /// <summary>
    /// The Write Changes button of the pop-up settings window.
    /// </summary>
    public static class WriteButtonPress
    {
        /// <summary>
        /// Has the settings tree write its changed settings to the chip.
        /// </summary>
        public static void ExecuteWrite()
        {
            EventAg.WriteButtonPressAggregator.GetEvent<PubSubEvent>().Publish();
        }
    }
}
