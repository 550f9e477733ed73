namespace OrderEntry
{
    /// <summary>
    /// The three switches the layout hands the SL/TP control (UpdateControls(allowTS, isVisibleSLTP,
    /// AllowSL, AllowTP, ...)): whether a trailing stop is allowed for the symbol, account and
    /// product type (isAllowTS, as UpdateQuantityStyle computes it), and whether the stop loss and the
    /// take profit are enabled on the entry.
    /// </summary>
    public partial class NewStyleOrderEntryPanel
    {

        /// <summary>The origin reported for closes from the close-position dialog (set by the constructor).</summary>
        private com.TalnoNor.Trading.util.PlacedFrom cancelPlacedFrom;
    }
}
