namespace App.Panels
{
    /// <summary>
    /// The order entry the panel hosts (EntryControl) under the names its callers read it by: the
    /// positions and watch-list panels (OrderEntryControl), the chart (OrderEntry), the option chain (Entry).
    /// </summary>
    public partial class AdvancedOrderEntryPanel
    {
        public global::OrderEntry.AdvancedOrderEntry OrderEntryControl => advancedOE;

        /// <summary>The panel was opened by the chart as a ticket for one order (not from the panel list).</summary>
        public bool IsTicket { get; set; }

        // Declared nowhere else (hashed names, as the panel reads and writes them): a flag that keeps
        // the hosted order entry read-only like a detached panel (set by nothing known), and the
        // panel's width as last laid out (OnSizeChanged stores it).
        private bool zfn;
        private int zdl;
    }
}
