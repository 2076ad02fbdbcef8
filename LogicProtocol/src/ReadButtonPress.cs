using CommonModule;
using Prism.Events;

namespace LogicProtocol
{
    /// <summary>
    /// The Read button of the pop-up settings window.
    /// </summary>
    public static class ReadButtonPress
    {
        /// <summary>
        /// Has the settings tree read all settings from the chip.
        /// </summary>
        public static void ExecuteRead()
        {
            EventAg.ReadButtonPressAggregator.GetEvent<PubSubEvent>().Publish();
        }
    }
}
