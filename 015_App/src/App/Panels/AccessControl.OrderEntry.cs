using System.Windows.Forms;

namespace App.Panels
{
    public partial class AccessControl
    {
        /// <summary>
        /// Opens a new order entry in the active workspace (as ShowOrder does) and gives it back, so the caller can
        /// link its instrument or account to it; null when it may not be opened. The four flags, the screen and the
        /// owner are the caller's placement choices (the option chain passes true/true/true for a price click and
        /// false/true/false for its "new order"; what each flag means is not told); the workspace places the panel
        /// itself, so they are not used.
        /// </summary>
        public ApplicationPanelBase OpenOrderEntry(bool flag1, bool flag2, bool flag3, Screen screen, object owner, bool flag4)
        {
            return OpenPanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
        }

        /// <summary>
        /// Opens a new order entry for a panel's request (the assets panel's asset sale) and links the request's account and
        /// instrument to it, as a linked panel would; null when it may not be opened. Side, product type and quantity stay on
        /// the request (the order entry takes none of them from outside).
        /// </summary>
        public static ApplicationPanelBase OpenOrderEntry(ApplicationPanelBase sender, OrderEntryRequest request)
        {
            ApplicationPanelBase panel = Instance?.OpenOrderEntry(false, true, false, null, sender, false);
            if (panel == null || request == null)
            {
                return panel;
            }
            if (request.Account != null)
            {
                panel.AccountLinking_In(new System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> { request.Account }, sender);
            }
            if (request.Instrument != null && request.Instrument.InstrumentDescription != null)
            {
                panel.SymbolLinking_In(request.Instrument.InstrumentDescription, sender);
            }
            return panel;
        }
    }
}
