using Prism.Events;

namespace CommonModule
{
    /// <summary>
    /// One event aggregator per message that the modules send each other; each carries a
    /// PubSubEvent.
    /// </summary>
    public static class EventAg
    {
        /// <summary>
        /// Rebuild the button row.
        /// </summary>
        public static IEventAggregator ButtonsEventAggregator = new EventAggregator();

        /// <summary>
        /// Re-read the toggle buttons' states from the chip.
        /// </summary>
        public static IEventAggregator CheckButtonsEventAggregator = new EventAggregator();

        /// <summary>
        /// Click the ack-reset button.
        /// </summary>
        public static IEventAggregator ClickAckResetEventAggregator = new EventAggregator();

        /// <summary>
        /// Click the ATI-all button.
        /// </summary>
        public static IEventAggregator ClickATIAllEventAggregator = new EventAggregator();

        /// <summary>
        /// The reset was acknowledged: the ack-reset button shows normal.
        /// </summary>
        public static IEventAggregator ClearResetAggregator = new EventAggregator();

        /// <summary>
        /// The chip reset: the ack-reset button shows red.
        /// </summary>
        public static IEventAggregator SetResetAggregator = new EventAggregator();

        /// <summary>
        /// Rebuild the settings tree.
        /// </summary>
        public static IEventAggregator TreeEventAggregator = new EventAggregator();

        /// <summary>
        /// Read all settings from the chip.
        /// </summary>
        public static IEventAggregator ReadButtonPressAggregator = new EventAggregator();

        /// <summary>
        /// Write the changed settings to the chip.
        /// </summary>
        public static IEventAggregator WriteButtonPressAggregator = new EventAggregator();
    }
}
