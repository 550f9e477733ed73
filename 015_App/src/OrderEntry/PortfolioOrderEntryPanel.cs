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
        /// Orders from this panel (the ladder view's order entry) are tagged as placed from the ladder
        /// view's order entry, its visual trading as placed from the ladder view.
        /// </summary>
        public override PlacedFrom PlacedFrom => placedFromOverride ?? PlacedFrom.LADDER_VIEW_OE;

        /// <summary>
        /// Set by the ladder view, whose narrow strip hosts this entry: the host's wish that the entry's captions be
        /// read as tooltips (kept for the host; the entry lays itself out as usual).
        /// </summary>
        public bool ToolTipMode { get; set; }

        public override PlacedFrom VisualPlacedFrom => PlacedFrom.LADDER_VIEW;

        public override OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.Portfolio;

        public PortfolioOrderEntryPanel(ApplicationHost app, SessionSettings sessionSettings)
            : base(app, sessionSettings)
        {
        }

        public override void SetPlacedFrom()
        {
            // Keeps the visual tag when it is already set, so only a non-visual origin is
            // overwritten.
            if (OrderEntryState.GetPlacedFrom() != PlacedFrom.LADDER_VIEW)
            {
                OrderEntryState.SetPlacedFrom(PlacedFrom.LADDER_VIEW_OE);
            }
        }
    }
}
