/*
 * String constants naming the instrument and account lookups of the top panel.
 */
namespace Trading.Orders
{
    public class TopPanelLookupNames
    {
        public const string InstrumentLookupName = "MD_TOP_PANEL_INSTRUMENT_LOOKUP_NAME";
        public const string AccountLookupName = "MD_TOP_PANEL_ACCOUNT_LOOKUP_NAME";
    }
}
