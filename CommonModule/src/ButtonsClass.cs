using Prism.Events;

namespace CommonModule
{
    /// <summary>
    /// Lets other modules ask the button row to update itself.
    /// </summary>
    public static class ButtonsClass
    {
        /// <summary>
        /// Has the button row re-read its toggle buttons' states from the chip.
        /// </summary>
        public static void CheckToggleButtonStatus()
        {
            EventAg.CheckButtonsEventAggregator.GetEvent<PubSubEvent>().Publish();
        }
    }
}
