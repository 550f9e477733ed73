using App.PortfolioManagement.Orders;
using OrderEntry;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using ApplicationHost = Charting.UserSession;

namespace OrderEntry
{
    public class PortfolioOrderEntryPanel : NewStyleOrderEntryPanel2
    {
        /// <summary>
        /// Orders from this panel are tagged as placed from market order entry.
        /// </summary>
        public override PlacedFrom PlacedFrom => PlacedFrom.MARKET_ORDER_ENTRY_U;

        public override PlacedFrom VisualPlacedFrom => PlacedFrom.MARKET_ORDER_ENTRY_U_VISUAL;

        public override OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.Portfolio;

        public PortfolioOrderEntryPanel(ApplicationHost app, SessionSettings sessionSettings)
            : base(app, sessionSettings)
        {
        }

        public override void SetPlacedFrom()
        {
            // Keeps the visual tag when it is already set, so only a non-visual origin is
            // overwritten.
            if (OrderEntryState.GetPlacedFrom() != PlacedFrom.MARKET_ORDER_ENTRY_U_VISUAL)
            {
                OrderEntryState.SetPlacedFrom(PlacedFrom.MARKET_ORDER_ENTRY_U);
            }
        }
    }
}
