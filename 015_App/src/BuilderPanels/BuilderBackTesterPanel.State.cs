namespace BuilderPanels
{
    internal partial class BuilderBackTesterPanel
    {
        /// <summary>The instrument picked in the header's combo when no test item is set (the chart then shows it).</summary>
        private IInstrument selectedInstrument;

        /// <summary>The instrument combo in the panel's header: slot 0 is the main instrument, slot i+1 the item's other instrument i.</summary>
        internal com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox cbInstruments
        {
            get { return symbolComboBox; }
        }
    }
}
