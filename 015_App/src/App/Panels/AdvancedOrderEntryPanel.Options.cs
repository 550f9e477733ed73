namespace App.Panels
{
    /// <summary>
    /// The panel's options for hosts that show the order entry as a tool (the risk calculator): no order
    /// confirmations or messages from the hosted entry, and the caption kept on the entry's symbol (which
    /// UpdatePanelName does on each symbol change already). layoutHost is the scrollable host of the entry.
    /// </summary>
    public partial class AdvancedOrderEntryPanel
    {
        public AdvancedOrderEntryPanel(global::Charting.AppContext app, ApplicationPanelBase baseCompositPanel, bool hideOrderMessages, bool autoSyncCaptionWithSymbol,
            bool satelite = false, bool useDefaultSymbolLookupSelection = true)
            : this(app, baseCompositPanel, satelite, useDefaultSymbolLookupSelection)
        {
            HideOrderMessages = hideOrderMessages;
            AutoSyncCaptionWithSymbol = autoSyncCaptionWithSymbol;
            if (hideOrderMessages && advancedOE != null)
                advancedOE.IsSkipConfirmation = true;
        }

        public bool HideOrderMessages { get; private set; }

        public bool AutoSyncCaptionWithSymbol { get; private set; }

        protected AdvancedControls.AdvancedScrollablePanel layoutHost => controlPanel;
    }
}
