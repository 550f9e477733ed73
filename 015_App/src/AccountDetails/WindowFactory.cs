using com.TalnoNor.Trading.cache;
using App.Panels;

namespace AccountDetails
{
    /// <summary>
    /// Opens the windows the market consensus panel's table menus ask for.
    /// </summary>
    internal static class WindowFactory
    {
        /// <summary>
        /// An order entry for the instrument and account of the source panel, as the panel factory links one
        /// (PanelManager.LinkPanelToOptions: the symbol lookup opens when the panel has no instrument), set to the
        /// inquiry's side.
        /// </summary>
        public static void DispatchAlgorithmOrder(ApplicationPanelBase source, AddAlgorithmInquiry inquiry)
        {
            LorbeVik.Cache.Instruments.InstrumentDescription instrument = null;
            Account account = null;
            System.Windows.Forms.Screen screen = null;
            if (source != null)
            {
                instrument = source.getInstrument()?.InstrumentDescription;
                account = source.GetAccount();
                screen = System.Windows.Forms.Screen.FromControl(source);
            }

            ApplicationPanelBase panel = PanelManager.Instance.CreateOrderEntryPanel(true, true, instrument == null, screen, instrument);
            if (panel == null)
            {
                return;
            }
            if (account != null)
            {
                panel.AccountLinking_In(account.ToList(), null);
            }

            OrderEntry.AdvancedOrderEntry orderEntry = (panel as AdvancedOrderEntryPanel)?.OrderEntryControl;
            if (orderEntry != null && inquiry?.AlgorithmId != null)
            {
                Instruments2.OrderParameters parameters = new Instruments2.OrderParameters();
                parameters.SetSide(inquiry.AlgorithmId.Value);
                orderEntry.ApplyParams(parameters);
            }
        }
    }
}
