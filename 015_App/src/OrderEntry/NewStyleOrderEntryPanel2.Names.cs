using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    /// <summary>
    /// The base entry's parts under the names the compact entry's layout gives them: the SL/TP
    /// control (laid out with the same UpdateControls call as the base's), the leverage selector
    /// (shown only when the symbol has leverages, laid out with LayoutControls); the quick-order
    /// buttons and the position/order action buttons with their switches, which it lays out in the
    /// base's order (sell add/limit/market, then buy market/limit/add; close, reverse, cancel bids,
    /// cancel asks, cancel all), the reverse button under the base's text key reversePosButton.
    /// </summary>
    public partial class NewStyleOrderEntryPanel2
    {

        protected AdvancedButton btnOnPrice => addAskButton;
        protected AdvancedButton btnHybrid => sellBidButton;
        protected AdvancedButton btnBuy => sellMarketButton;
        protected AdvancedButton mBtnBuy => buyMarketButton;
        protected AdvancedButton mBtnMidMarket => buyAskButton;
        protected AdvancedButton mBtnOnPrice => addBidButton;

        protected AdvancedButton btnAccountButton => closePositionsButton;
        protected AdvancedButton btnEditButton => reversePositionsButton;
        protected AdvancedButton UpdateOrRealTradeBtn => cancelBidsButton;
        protected AdvancedButton btnAccountSummary => cancelAsksButton;
        protected AdvancedButton btnClosePosition => cancelAllButton;

        // The top of the compact layout, row for row the base's UpdateControls: the single/OCO mode
        // pair in its panel (shown while OCO is allowed; the first button half the width, the second
        // the rest), the product-type row (caption and combo, under the same HasPendingOrders test as
        // the base's), the time-in-force row (caption and combo, always shown here), and the two
        // switches that force the quick buttons visible (market; limit and add).
        protected bool compoundingApplies => isOcoAllowed;
        protected Panel pnlCompound => orderModePanel;
        protected AdvancedButton rdlcCompoundChange => singleOrderButton;
        protected AdvancedButton rblCompoundPref => ocoOrderButton;
        protected bool renderMain => isMarketAllowed;
        protected bool renderOptional => isLimitAllowed;
    }
}
