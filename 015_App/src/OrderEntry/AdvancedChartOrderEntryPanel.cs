/*
 * Runs the order entry panel shown beside the advanced chart. The panel has a column of
 * quick-trade buttons (market, limit at bid or ask, and add to book), bulk buttons that close,
 * reverse or cancel for the selected symbol and account, and the TIF, expiry, leverage and SL/TP
 * controls inherited from OrderEntryPanelBase. The constructor hides the base form's unneeded
 * controls and builds the buttons. UpdateControls lays everything out top to bottom from flags
 * that ProcessIsTrading and RefreshOrderAvailability recompute and Tick applies. Quick-trade
 * clicks fill the base form and reuse its place-order path. VisualTrading turns chart gestures
 * into new orders, edits, closes and cancels, and an attached QuantityBar can supply quantity, TIF
 * and expiry for orders placed visually.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OptionTrader.Ui;
using Positions;
using Resources;


namespace OrderEntry
{
    public partial class AdvancedChartOrderEntryPanel : OrderEntryPanelBase, IVisualTradingPanel
    {
        /// <summary>
        /// Side, order type and time-in-force codes, passed as plain ints to the order cache,
        /// TradingRules, TifRules and the order parameter factory. Code here compares against these
        /// constants by name only, so every site that builds a request or tests a side or type must
        /// use the same constant.
        /// </summary>
        private const int SideBuy = 10000;
        private const int SideSell = 10001;
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int OrderTypeStopLimit = 10033;
        private const int OrderTypeTrailing = 10034;
        private const int OrderTypeStop = 10073;
        private const int OrderTypeOco = 10076;
        private const int TifGoodTillDate = 11003;
        private const int TifGoodTillDateTime = 11005;

        #region Public members

        /// <summary>
        /// Write-only switch between a single-order mode and a state with both mode buttons
        /// disabled. The setter does nothing unless one button's Enabled state differs from the
        /// value. Passing true enables both buttons and checks single while unchecking OCO. Passing
        /// false disables and unchecks both. Each real change triggers a relayout.
        /// </summary>
        public bool SingleOrderSelected
        {
            set
            {
                if ((singleOrderButton.Enabled != value) || (ocoOrderButton.Enabled != value))
                {
                    if (value)
                    {
                        // The chained assignment evaluates right to left, so
                        // singleOrderButton.Checked, singleOrderButton.Enabled and
                        // ocoOrderButton.Enabled all become true.
                        singleOrderButton.Checked = singleOrderButton.Enabled = ocoOrderButton.Enabled = value;
                        ocoOrderButton.Checked = !value;
                    }
                    else
                    {
                        singleOrderButton.Checked = singleOrderButton.Enabled = ocoOrderButton.Enabled = ocoOrderButton.Checked = value;
                    }

                    RefreshLayout();
                }
            }
        }

        /// <summary>
        /// Reports whether new orders should be sent as OCO. The source of the answer depends on
        /// whether a QuantityBar is attached.
        /// </summary>
        public bool IsOcoOrderActive
        {
            get
            {
                // With no bar attached, OCO is active only when the OCO toggle exists and is
                // checked, and ProcessIsTrading last found OCO allowed. The ocoOrderButton null
                // check covers calls made before CreatePositionButtons has run.
                if (attachedQuantityBar == null)
                {
                    return ocoOrderButton != null && ocoOrderButton.Checked && ocoOrdersAllowed;
                }

                // With a bar attached, the bar's own OCO flag decides. The permission check is a
                // fresh IsOCOAllowed call that does not set CheckSession in its validation
                // context, unlike the cached ocoOrdersAllowed.
                return attachedQuantityBar.IsOco && IsOCOAllowed();
            }
        }

        /// <summary>
        /// Tag attached to orders sent from the panel's own buttons and bulk actions. It is virtual
        /// so a derived panel can report a different origin.
        /// </summary>
        public virtual PlacedFrom PlacedFrom
        {
            get { return PlacedFrom.AdvancedChartOrderEntry; }
        }
        /// <summary>
        /// Tag attached to orders and edits that start from chart gestures in VisualTrading and
        /// ModifyOrderAsync. This is the property. The visualPlacedFrom field set in the
        /// constructor holds a different value.
        /// </summary>
        public virtual PlacedFrom VisualPlacedFrom
        {
            get { return PlacedFrom.AdvancedChartVisualTrading; }
        }

        public override OrderEntryPanelType OrderEntryPanelType
        {
            get { return OrderEntryPanelType.AdvancedChart; }
        }
        #endregion


        #region Constructors

        /// <summary>
        /// Used when instantiated from advanced chart OE
        /// </summary>
        public AdvancedChartOrderEntryPanel(MultiDataCache app, SessionSettings sessionSettings)
            : base(app, sessionSettings, false)
        {
            // Before ProcessIsTrading first runs, every basic order type is treated as allowed, so
            // UpdateControls can show the market and limit buttons on the first layout.
            marketOrdersAllowed = true;
            limitOrdersAllowed = true;
            stopOrdersAllowed = true;
            stopLimitOrdersAllowed = true;
            showTif = true;
            visualPlacedFrom = PlacedFrom.AdvancedChartPosition;
            // CreateTradingButtons must run before CreatePositionButtons at the end of the
            // constructor, because it creates orderModePanel and CreatePositionButtons adds the
            // single/OCO toggles to that panel.
            CreateTradingButtons();

            // These base form controls are hidden because this panel places orders through its own
            // buttons. Type, side, exchange and price entry come from the clicked button or from
            // the chart.
            cmbLeverageOrdinary.Visible = false;
            PanelOptions.ShowTitle = false;
            cmbAction.Visible = false;
            cmbLeverage.Visible = false;
            cmbIceberg.Visible = false;
            lblPrice.Visible = false;
            lblStop.Visible = false;
            lblLimit.Visible = false;
            lblEpeq.Visible = false;
            orderTypeSelector.Visible = false;
            lblOrderType.Visible = false;
            cmbExchange.Visible = false;
            lblExchange.Visible = false;

            // TIF stays visible because showTif was set to true above. UpdateControls reapplies
            // the same flag on every layout pass.
            cmbTif.Visible = showTif;
            lblTif.Visible = showTif;

            cmbOrderProductType.Visible = false;
            lblProductType.Visible = false;
            lblStopOrderEntry.Visible = false;
            cmbStopOrderEntry.Visible = false;
            cmbIceberg.Visible = false;
            buttonSelector.Visible = false;

            importHcLimitSliderToMainCurrencyPanel = false;
            oleVisible = true;
            advancedChartOpen = false;
            OrderEntryValueChange = false;
            ShowOrderSummary = false;

            // Leverage and SL/TP controls are created by the base class and can be absent, hence
            // the null checks. Only their chrome is trimmed here, and UpdateControls positions
            // them later.
            leverageSelector?.SetLabelVisible(false);
            if (sltpControl != null)
            {
                sltpControl.HideHeader = true;
                sltpControl.ShowAdvanced = false;
            }

            CreatePositionButtons();
        }

        #endregion

        #region Instance Methods
        /// <summary>
        /// Closes every open position of the selected symbol and account. It collects order ids
        /// from the position cache, notifies PositionsPanel, and then sends the close request
        /// through the trading session on a thread pool task so the UI thread does not wait.
        /// </summary>
        private void CloseAllPositions(object sender, EventArgs e)
        {
            MultiDataCache multiDataCache;
            List<string> ids;
            try
            {
                multiDataCache = AppContext.GetInstance().DataCache;
                ids = new List<string>();
                // Positions without an order id are skipped. With no open positions the list stays
                // empty but is still passed to both calls below.
                foreach (IPosition pos in multiDataCache.GetChildOrders().GetOpenPositions(SelectedSymbol, SelectedAccount))
                {
                    if (!string.IsNullOrEmpty(((BaseOrderPosition)pos).GetOrderId()))
                    {
                        ids.Add(((BaseOrderPosition)pos).GetOrderId());
                    }
                }
                PositionsPanel.ClosePositionsEverywhere(ids, PlacedFrom.Unknown, null);

                // The lambda captures the ids list and the cache instance taken above, so the
                // background request uses exactly the ids that were just collected, even if the
                // cache changes meanwhile.
                Task.Run(() =>
                {
                    TradingSession session = multiDataCache.DCache.GetTradingSession();
                    session.ClosePositions(ids, PositionsPanel.SendClosePositions, (List<RequestTag>)null, PlacedFrom, null, null);
                });
            }
            catch (Exception ee)
            {
                Utils.LogError(ee, "AdvancedChartOrderEntryPanel::CloseAllPositions");
            }
        }

        /// <summary>
        /// Reverses every open position of the selected symbol and account. A warning is shown
        /// first when any of them cannot be reversed, and the user must confirm before the request
        /// goes out.
        /// </summary>
        private void ReverseAllPositions(object sender, EventArgs e)
        {
            try
            {
                List<IPosition> positions = AppContext.GetInstance().DataCache.GetChildOrders().GetOpenPositions(SelectedSymbol, SelectedAccount);

                // Counts the positions that PositionsPanel will refuse to reverse. For example,
                // with 3 positions of which 1 fails CanReversePosition, errno is 1 and that count
                // is put into the localized error text.
                int errno = 0;
                foreach (IPosition pos in positions)
                {
                    if (!PositionsPanel.CanReversePosition(pos))
                    {
                        errno++;
                    }
                }

                string error = (errno == 0) ? null : Localization.GetString("positions.reverseError", new string[] { errno.ToString() }, null);

                // Yes is the default, so when every position can be reversed no dialog appears and
                // reversal proceeds directly.
                DialogResult dialogResult = DialogResult.Yes;
                if (!string.IsNullOrEmpty(error))
                {
                    // The dialog is modal and blocks here. Utils.ShowReverseWarning is passed by
                    // reference, so the message box can update that shared setting.
                    dialogResult = MessageBoxes.ShowWarning(Localization.GetString("panel.positions.confirmation.ReverseAllPositions"),
                        Localization.GetString("screen.confirmation.ReversePosition"), MessageBoxButtons.YesNo, ref Utils.ShowReverseWarning,
                        (Instrument)null, (Account)null, (IWin32Window)null, error, true, "");
                }

                // Reversal is requested only on Yes and only when there is at least one position.
                // All positions go to PositionsPanel, including those counted as not reversible.
                if (dialogResult == DialogResult.Yes && positions.Count > 0)
                {
                    PositionsPanel.ReversePositionsAsync(positions, PlacedFrom);
                }
            }
            catch (Exception ee)
            {
                Utils.LogError(ee, "NewStyleOrderEntryPanel::ReverseAllPositions");
            }
        }

        /// <summary>
        /// Shared click handler for the three cancel buttons. The sender picks the side filter,
        /// then all active orders of the selected symbol and account on that side are cancelled in
        /// one background request.
        /// </summary>
        private void CancelOrders(object sender, EventArgs e)
        {
            List<string> orderId;
            try
            {
                // A null mode means no side filter in FindByInstrument, which is how Cancel All
                // reaches both sides. A sender that matches no button also leaves mode null and
                // therefore cancels both sides.
                int? mode = null;

                if (sender == cancelAllButton)
                {
                    mode = null;
                }
                else if (sender == cancelAsksButton)
                {
                    mode = SideSell;
                }
                else if (sender == cancelBidsButton)
                {
                    mode = SideBuy;
                }

                orderId = new List<string>();
                List<Order> orderList = AppContext.GetInstance().DataCache.GetChildOrders().FindByInstrument(SelectedSymbol, SelectedAccount, mode, true, OrderFilter.Active);

                // Null entries from the cache are skipped rather than sent as empty ids.
                foreach (Order order in orderList)
                {
                    if (order != null)
                    {
                        orderId.Add(order.GetOrderId());
                    }
                }

                // An empty result sends nothing, so clicking a cancel button with no matching
                // orders creates no request.
                if (orderId.Count > 0)
                {
                    Task.Run(() =>
                    {
                        TradingSession session = AppContext.GetInstance().DataCache.DCache.GetTradingSession();
                        return session.RemoveOrders(orderId, OrderEntryPanelBase.SendCancelOrders, (List<RequestTag>)null, PlacedFrom);
                    });
                }
            }
            catch (Exception ee)
            {
                Utils.LogError(ee, "AdvancedChartOrderEntryPanel::CancelOrders");
            }
        }

        /// <summary>
        /// Recomputes the four bulk-action flags that Tick copies onto the close, reverse and
        /// cancel buttons. Each flag needs a symbol and an account, at least one matching item, and
        /// TradingRules approval of the whole set.
        /// </summary>
        public void RefreshOrderAvailability()
        {
            Instrument symbol = SelectedSymbol;
            Account account = SelectedAccount;
            // The cache is queried even when symbol or account is null. The flags below still come
            // out false in that case, because the null checks come first in each expression.
            IPosition[] positions = AppContext.GetInstance().DataCache.GetChildOrders().GetOpenPositions(symbol, account).ToArray();
            Order[] sellOrders = AppContext.GetInstance().DataCache.GetChildOrders().FindByInstrument(symbol, account, SideSell, true, OrderFilter.Active).ToArray();
            Order[] buyOrders = AppContext.GetInstance().DataCache.GetChildOrders().FindByInstrument(symbol, account, SideBuy, true, OrderFilter.Active).ToArray();

            // The && chain stops early, so TradingRules is consulted only for a non-empty set.
            // With 0 positions, canClosePositions and canReversePositions are false without
            // calling the rules.
            canClosePositions = symbol != null && account != null && positions.Length != 0 && TradingRules.CanClosePositions(positions).IsAllowed;
            canCancelSellOrders = symbol != null && account != null && sellOrders.Length != 0 && TradingRules.CanCancelOrders(sellOrders).IsAllowed;
            canCancelBuyOrders = symbol != null && account != null && buyOrders.Length != 0 && TradingRules.CanCancelOrders(buyOrders).IsAllowed;
            canReversePositions = symbol != null && account != null && positions.Length != 0 && TradingRules.CanReversePositions(positions, false).IsAllowed;
        }

        /// <summary>
        /// Lays out visible controls top to bottom in one column. x is always 6 because labelWidth
        /// is 0, and controls are 118 wide. The running top value is advanced after every placed
        /// row. The order of sections is fixed: order mode toggles,
        /// expiry/product/TIF/leverage/SL-TP, sell and buy trade buttons in a user-chosen order,
        /// then the bulk buttons.
        /// </summary>
        public override void UpdateControls()
        {
            int top = 10;
            int width = 118;
            int labelWidth = 0;
            int left = 6;
            int controlLeft = left + labelWidth;
            int rowHeight = 25;
            int gap = 2;
            int spacing = 8;

            // Adds a top margin of gap + spacing - 3 = 7 pixels when OCO is allowed, so top goes
            // from 10 to 17 before the mode toggles.
            if (ocoOrdersAllowed)
            {
                top += gap + spacing - 3;
            }

            if (singleOrderButton != null && ocoOrderButton != null && ocoOrdersAllowed)
            {
                orderTypeSelector.Visible = false;
                // The panel takes the full 118 width. Single gets half (59) and OCO gets the
                // remaining 118 - 59 = 59, starting where single ends, so odd widths still fill
                // the row.
                orderModePanel.Bounds = new Rectangle(controlLeft, top, width, singleOrderButton.Height);
                singleOrderButton.Bounds = new Rectangle(singleOrderButton.Location, new Size(width / 2, singleOrderButton.Height));
                ocoOrderButton.Bounds = new Rectangle(singleOrderButton.Location.X + singleOrderButton.Width, ocoOrderButton.Location.Y, width - singleOrderButton.Width, ocoOrderButton.Height);
                top += orderModePanel.Height + spacing;
                orderModePanel.Visible = true;
            }
            else if (singleOrderButton != null && ocoOrderButton != null)
            {
                orderModePanel.Visible = false;
            }

            // The expiry, product type, TIF, leverage and SL/TP block appears only when at least
            // one order type that uses it is valid for the symbol and account. Passing false skips
            // the session check, so the block stays visible outside trading hours.
            if (IsOrderTypeAvailable(OrderTypeOco, false) || IsOrderTypeAvailable(OrderTypeMarket, false) || IsOrderTypeAvailable(OrderTypeLimit, false)
                || IsOrderTypeAvailable(OrderTypeStop, false) || IsOrderTypeAvailable(OrderTypeStopLimit, false))
            {
                lblExpire.Visible = expirePanel.Visible = true;
                lblExpire.Bounds = new Rectangle(left, top, labelWidth, 21);
                expirePanel.Bounds = new Rectangle(controlLeft, top, width, expirePanel.Height);
                top += rowHeight + spacing;

                if (ProductTypeVisible)
                {
                    lblProductType.Visible = cmbOrderProductType.Visible = true;
                    lblProductType.Bounds = new Rectangle(left, top, labelWidth, 21);
                    cmbOrderProductType.Bounds = new Rectangle(controlLeft, top, width, 21);
                    // The product type row advances 3 pixels less than the other rows: 25 + 8 - 3
                    // = 30 instead of 33.
                    top += rowHeight + spacing - 3;
                }
                else
                {
                    lblProductType.Visible = cmbOrderProductType.Visible = false;
                }

                cmbTif.Visible = lblTif.Visible = showTif;
                if (showTif)
                {
                    lblTif.Bounds = new Rectangle(left, top, labelWidth, rowHeight);
                    cmbTif.Bounds = new Rectangle(controlLeft, top, width, rowHeight);
                    top += rowHeight + spacing;
                }

                if (leverageSelector != null)
                {
                    if (LeverageVisible)
                    {
                        // The leverage selector spans the whole panel width and arranges its own
                        // label and combo columns inside, using the same left, label width and
                        // control positions as the other rows.
                        leverageSelector.Bounds = new Rectangle(0, top, Width, rowHeight);
                        leverageSelector.ArrangeColumns(left, labelWidth, controlLeft, width);
                        leverageSelector.Visible = true;
                        top += rowHeight + spacing;
                    }
                    else
                    {
                        leverageSelector.Visible = false;
                    }
                }

                // SL/TP is placed only after the control has been created. Its Height is read back
                // after UpdateControls, because that call sizes the control from the current
                // settings. Extra spacing follows only when it ended up visible.
                if (sltpControl != null && Created)
                {
                    sltpControl.Bounds = new Rectangle(0, top, Width, 0);
                    sltpControl.UpdateControls(sltpSettings, SltpVisible, stopLossSettings, takeProfitSettings, left, labelWidth, controlLeft, width, rowHeight, spacing);
                    top += sltpControl.Height;
                    if (sltpControl.Visible)
                    {
                        top += gap + spacing;
                    }
                }
            }
            else
            {
                // When no order type is available, the whole block is hidden, and top is not
                // advanced, so the trade buttons move up.
                lblExpire.Visible = expirePanel.Visible = lblProductType.Visible = cmbOrderProductType.Visible = lblExpireTime.Visible = false;
                if (sltpControl != null)
                {
                    sltpControl.Visible = false;
                }
                cmbTif.Visible = lblTif.Visible = false;
            }

            bool buyMarketVisible = false;
            bool buyAskVisible = false;
            bool addBidVisible = false;
            bool sellMarketVisible = false;
            bool sellBidVisible = false;
            bool addAskVisible = false;

            // Each trade button is visible when its group's Show flag is on and the order type is
            // valid ignoring the session. The second pass below also shows it when the
            // session-checked flag from ProcessIsTrading allows that type. The locals carry the
            // final visibility into the positioning step.
            bool showMarket = ShowMarketButtons;
            if (sellMarketButton != null)
            {
                sellMarketVisible = sellMarketButton.Visible = showMarket && IsOrderTypeAvailable(OrderTypeMarket, false);
            }
            if (buyMarketButton != null)
            {
                buyMarketVisible = buyMarketButton.Visible = showMarket && IsOrderTypeAvailable(OrderTypeMarket, false);
            }
            if (ShowMarketButtons)
            {
                if (sellMarketButton != null && (marketOrdersAllowed || sellMarketVisible))
                {
                    sellMarketVisible = true;
                    sellMarketButton.Visible = true;
                }
                if (buyMarketButton != null && (marketOrdersAllowed || buyMarketVisible))
                {
                    buyMarketVisible = true;
                    buyMarketButton.Visible = true;
                }
            }

            bool showBidAsk = ShowBidAskButtons;
            if (sellBidButton != null)
            {
                sellBidVisible = sellBidButton.Visible = showBidAsk && IsOrderTypeAvailable(OrderTypeLimit, false);
            }
            if (buyAskButton != null)
            {
                buyAskVisible = buyAskButton.Visible = showBidAsk && IsOrderTypeAvailable(OrderTypeLimit, false);
            }
            if (ShowBidAskButtons)
            {
                if (sellBidButton != null && (limitOrdersAllowed || sellBidVisible))
                {
                    sellBidVisible = true;
                    sellBidButton.Visible = true;
                }
                if (buyAskButton != null && (limitOrdersAllowed || buyAskVisible))
                {
                    buyAskVisible = true;
                    buyAskButton.Visible = true;
                }
            }

            bool showAdd = ShowAddButtons;
            if (addAskButton != null)
            {
                addAskVisible = addAskButton.Visible = showAdd && IsOrderTypeAvailable(OrderTypeLimit, false);
            }
            if (addBidButton != null)
            {
                addBidVisible = addBidButton.Visible = showAdd && IsOrderTypeAvailable(OrderTypeLimit, false);
            }
            if (ShowAddButtons)
            {
                if (addAskButton != null && (limitOrdersAllowed || addAskVisible))
                {
                    addAskVisible = true;
                    addAskButton.Visible = true;
                }
                if (addBidButton != null && (limitOrdersAllowed || addBidVisible))
                {
                    addBidVisible = true;
                    addBidButton.Visible = true;
                }
            }

            // Default order puts sells on top: add-ask, sell-bid, sell-market, a 15-pixel
            // separator, then buy-market, buy-ask, add-bid. Each visible 26-pixel button advances
            // top by 34, so two sell buttons and one buy button take 34*3 + 15 = 117 pixels.
            if (!Utils.BuyButtonsFirst)
            {
                if (addAskVisible)
                {
                    addAskButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (sellBidVisible)
                {
                    sellBidButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (sellMarketVisible)
                {
                    sellMarketButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                // The separator depends only on sell buttons being visible. It is added even when
                // no buy button follows.
                if (addAskVisible || sellBidVisible || sellMarketVisible)
                {
                    top += 5 + gap + spacing;
                }
                if (buyMarketVisible)
                {
                    buyMarketButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (buyAskVisible)
                {
                    buyAskButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (addBidVisible)
                {
                    addBidButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
            }
            else
            {
                // With buy buttons first, the order mirrors the default so that market buttons sit
                // next to each other around the separator: add-bid, buy-ask, buy-market,
                // separator, sell-market, sell-bid, add-ask.
                if (addBidVisible)
                {
                    addBidButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (buyAskVisible)
                {
                    buyAskButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (buyMarketVisible)
                {
                    buyMarketButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                // Here, too, the separator is added only when a sell button is visible, so it
                // lands between the buy and sell groups.
                if (addAskVisible || sellBidVisible || sellMarketVisible)
                {
                    top += 5 + gap + spacing;
                }
                if (sellMarketVisible)
                {
                    sellMarketButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (sellBidVisible)
                {
                    sellBidButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
                if (addAskVisible)
                {
                    addAskButton.Bounds = new Rectangle(controlLeft, top, width, 26);
                    top += 34;
                }
            }

            // The bulk section starts 7 pixels below the last trade button. Each shown bulk button
            // is 25 high and advances top by 33. Cancel All is last, so nothing advances after it.
            top += gap + spacing - 3;

            if (closePositionButton != null)
            {
                if (showClosePositionButton)
                {
                    closePositionButton.Visible = true;
                    closePositionButton.Bounds = new Rectangle(controlLeft, top, width, 25);
                    top += 33;
                }
                else
                {
                    closePositionButton.Visible = false;
                }
            }
            if (reversePositionButton != null)
            {
                if (showReversePositionButton)
                {
                    reversePositionButton.Visible = true;
                    reversePositionButton.Bounds = new Rectangle(controlLeft, top, width, 25);
                    top += 33;
                }
                else
                {
                    reversePositionButton.Visible = false;
                }
            }
            if (cancelBidsButton != null)
            {
                if (showCancelBidsButton)
                {
                    cancelBidsButton.Visible = true;
                    cancelBidsButton.Bounds = new Rectangle(controlLeft, top, width, 25);
                    top += 33;
                }
                else
                {
                    cancelBidsButton.Visible = false;
                }
            }
            if (cancelAsksButton != null)
            {
                if (showCancelAsksButton)
                {
                    cancelAsksButton.Visible = true;
                    cancelAsksButton.Bounds = new Rectangle(controlLeft, top, width, 25);
                    top += 33;
                }
                else
                {
                    cancelAsksButton.Visible = false;
                }
            }
            if (cancelAllButton != null)
            {
                if (showCancelAllButton)
                {
                    cancelAllButton.Visible = true;
                    cancelAllButton.Bounds = new Rectangle(controlLeft, top, width, 25);
                }
                else
                {
                    cancelAllButton.Visible = false;
                }
            }
        }

        /// <summary>
        /// After the base class fills the leverage list, the attached QuantityBar gets the same
        /// visibility and choices, so chart orders and panel orders offer identical leverages.
        /// Without a bar this adds nothing to the base behaviour.
        /// </summary>
        protected override void PopulateLeverages()
        {
            base.PopulateLeverages();
            if (attachedQuantityBar == null)
            {
                return;
            }
            attachedQuantityBar.SetLeverageVisible(LeverageVisible);
            attachedQuantityBar.SetLeverages(Leverages);
        }

        /// <summary>
        /// Refills the TIF combo for the given order type and hands the QuantityBar a merged TIF
        /// list covering limit, stop and stop-limit. It keeps the user's current choice where
        /// possible and sets up the expiry time. Callers on other threads are re-dispatched to the
        /// UI thread with the same arguments.
        /// </summary>
        protected override void PopulateTifs(int orderType, Instrument instrument, string Account, int? currentTif = default, bool setExpireTime = true)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int, Instrument, string, int?, bool>(PopulateTifs), new object[] { orderType, instrument, Account, currentTif, setExpireTime });
                return;
            }

            // While filling is true, the TIF change handlers at the end of the class do not copy
            // ExpireTime into exSt, so repopulating the combo cannot overwrite the expiry the user
            // chose. The finally block clears it again.
            filling = true;
            int tif = TifConstants.GetTif(Utils.DefaultTif).Item1;
            DateTime defaultExpireTime = Utils.GetDefaultExpireTime(orderType, Utils.ExpireDays, Utils.ExpireHours, Utils.ExpireMinutes, instrument);
            // Precedence for the TIF to reselect: an existing combo selection wins, then an
            // explicit currentTif, then the default for the order type and instrument. For
            // example, with GTC selected and currentTif = Day, GTC is reselected if it is still
            // offered.
            tif = currentTif.HasValue ? currentTif.Value : Utils.GetDefaultTif(orderType, instrument);
            if (cmbTif.SelectedItem != null)
            {
                tif = (int)((Utils.ComboItem)cmbTif.SelectedItem).value;
            }
            cmbTif.Items.Clear();

            try
            {
                List<Utils.ComboItem> tifItems = new List<Utils.ComboItem>();
                AddTifItems(tifItems, instrument, SelectedAccount, orderType);
                ArrayListCustom items = new ArrayListCustom();
                items.AddRange(tifItems);
                cmbTif.Items = items;

                List<Utils.ComboItem> quantityBarTifs = new List<Utils.ComboItem>();
                AddTifItems(quantityBarTifs, instrument, SelectedAccount, OrderTypeLimit);
                AddTifItems(quantityBarTifs, instrument, SelectedAccount, OrderTypeStop);
                AddTifItems(quantityBarTifs, instrument, SelectedAccount, OrderTypeStopLimit);
                // The three lists can repeat the same TIF value. GroupBy on value keeps the first
                // occurrence, so the bar shows each TIF once, in the order limit, stop, stop-limit
                // first added it.
                quantityBarTifs = quantityBarTifs.GroupBy(p => p.value).Select(g => g.First()).ToList();
                ArrayListCustom quantityBarItems = new ArrayListCustom();
                quantityBarItems.AddRange(quantityBarTifs);

                if (attachedQuantityBar != null)
                {
                    attachedQuantityBar.SetTifItems(quantityBarItems, Utils.GetDefaultTif(OrderTypeLimit, instrument), defaultExpireTime, null, setExpireTime);
                }

                // If the remembered TIF is no longer offered for this instrument and type, the
                // first item is selected instead. An empty list leaves nothing selected.
                if (!ComboHelper.SelectByValue(cmbTif, tif) && cmbTif.Items.Count > 0)
                {
                    cmbTif.SelectedIndex = 0;
                }

                // The default expiry is applied only when no expiry has been chosen yet (exSt is
                // MinValue), or when the instrument is a future whose last trade date is before
                // the stored expiry. In every other case the user's earlier expiry is kept.
                setExpireTime = setExpireTime && (exSt == DateTime.MinValue || instrument.isFutureSymbol() && instrument.LastTradeDate < exSt);
                if (setExpireTime && cmbTif.SelectedItem != null)
                {
                    int selectedTif = (int)((Utils.ComboItem)cmbTif.SelectedItem).value;
                    if (selectedTif == TifGoodTillDate || selectedTif == TifGoodTillDateTime)
                    {
                        // Only the good-till-date TIFs use an expiry, so exSt changes only when
                        // one of them ends up selected.
                        exSt = defaultExpireTime;
                    }
                }
            }
            catch (Exception ee)
            {
                Utils.LogError(ee, "AdvancedChartOrderEntryPanel::PopulateTifs");
            }
            finally
            {
                // Runs even after an exception, so the combo always gets the stored expiry and
                // filling is always reset. Otherwise later user TIF changes would stop updating
                // exSt.
                ApplyExpireTime(exSt, cmbTif);
                filling = false;
            }

            cmbTif.Refresh();
        }

        /// <summary>
        /// Appends to the list, never clears, so callers can gather TIFs for several order types
        /// into one list. Nothing is added when the order type has no parameters or is invalid for
        /// this instrument and account.
        /// </summary>
        public static void AddTifItems(List<Utils.ComboItem> tiffList, Instrument instrument, Account account, int orderType)
        {
            OrderTypeParameters parameters = AppContext.GetInstance().DataCache.OrderParametersFactory.GetParameters(orderType);
            if (parameters == null || !parameters.IsValid(new ValidationContext { Instrument = instrument, Account = account }))
            {
                return;
            }

            // Walks TifConstants.Values and LocalizationKeys in parallel by index, so both arrays
            // must stay the same length and order. The output keeps that order.
            for (int i = 0; i < TifConstants.Values.Length; i++)
            {
                int tif = TifConstants.Values[i];
                bool allowed = TifRules.IsTifAllowed(instrument, tif, orderType);
                if (!allowed)
                {
                    // A TIF rejected for the requested type is still offered if any of market,
                    // limit, stop, stop-limit or OCO accepts it. For a limit request, a TIF
                    // allowed only for stop orders therefore appears in the list.
                    allowed = TifRules.IsTifAllowed(instrument, tif, OrderTypeMarket)
                        || TifRules.IsTifAllowed(instrument, tif, OrderTypeLimit)
                        || TifRules.IsTifAllowed(instrument, tif, OrderTypeStop)
                        || TifRules.IsTifAllowed(instrument, tif, OrderTypeStopLimit)
                        || TifRules.IsTifAllowed(instrument, tif, OrderTypeOco);
                }
                if (allowed)
                {
                    tiffList.Add(new Utils.ComboItem(Localization.GetString(TifConstants.LocalizationKeys[i]), tif));
                }
            }
        }

        /// <summary>
        /// Reapplies texts and tooltips after a language change. One null check guards each group,
        /// because CreatePositionButtons and CreateTradingButtons each create their whole group at
        /// once.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            if (closePositionButton != null)
            {
                closePositionButton.Text = Localization.GetString("panel.newOrderEntry.closePosButton");
                reversePositionButton.Text = Localization.GetString("panel.newOrderEntry.reversePosButton");
                cancelAllButton.Text = Localization.GetString("panel.newOrderEntry.cancelAllButton");
                cancelAsksButton.Text = Localization.GetString("panel.newOrderEntry.cancelAsksButton");
                cancelBidsButton.Text = Localization.GetString("panel.newOrderEntry.cancelBidsButton");
                closePositionButton.Tooltip = Localization.GetString("panel.newOrderEntry.closePosButton.tooltip");
                reversePositionButton.Tooltip = Localization.GetString("panel.newOrderEntry.reversePosButton.tooltip");
                cancelAllButton.Tooltip = Localization.GetString("panel.newOrderEntry.cancelAllButton.tooltip");
                cancelAsksButton.Tooltip = Localization.GetString("panel.newOrderEntry.cancelAsksButton.tooltip");
                cancelBidsButton.Tooltip = Localization.GetString("panel.newOrderEntry.cancelBidsButton.tooltip");
            }

            if (sellMarketButton != null)
            {
                sellMarketButton.Text = Localization.GetString("panel.newOrderEntry.SellMarketButton");
                buyMarketButton.Text = Localization.GetString("panel.newOrderEntry.BuyMarketButton");
                sellBidButton.Text = Localization.GetString("panel.newOrderEntry.SellBidButton");
                buyAskButton.Text = Localization.GetString("panel.newOrderEntry.BuyAskButton");
                addAskButton.Text = Localization.GetString("panel.newOrderEntry.AddAskButton");
                addBidButton.Text = Localization.GetString("panel.newOrderEntry.AddBitButton");
                sellMarketButton.Tooltip = Localization.GetString("panel.newOrderEntry.SellMarketButton.ToolTip");
                buyMarketButton.Tooltip = Localization.GetString("panel.newOrderEntry.BuyMarketButton.ToolTip");
                sellBidButton.Tooltip = Localization.GetString("panel.newOrderEntry.SellBidButton.ToolTip");
                buyAskButton.Tooltip = Localization.GetString("panel.newOrderEntry.BuyAskButton.ToolTip");
                addAskButton.Tooltip = Localization.GetString("panel.newOrderEntry.AddAskButton.ToolTip");
                addBidButton.Tooltip = Localization.GetString("panel.newOrderEntry.AddBitButton.ToolTip");
            }

            if (singleOrderButton != null)
            {
                singleOrderButton.Text = Localization.GetString("panel.newOrderEntry.singleOrderRadio");
                singleOrderButton.Tooltip = Localization.GetString("panel.newOrderEntry.singleOrderRadio.descr");
            }

            if (ocoOrderButton != null)
            {
                ocoOrderButton.Tooltip = Localization.GetString("panel.newOrderEntry.ocoOrderButton.descr");
            }

            if (sltpControl != null)
            {
                sltpControl.SetInfoText(Localization.GetString("panel.advancedChart.OE.SLTP.InfoText"));
            }

            attachedQuantityBar?.Localize();
        }

        /// <summary>
        /// Left empty so the base class does not build its margin info control for this panel.
        /// </summary>
        protected override void InitializeMarginInfoControl()
        {
        }

        /// <summary>
        /// Left empty so the base class does not build its market data control for this panel.
        /// </summary>
        protected override void InitializeMarketDataControl()
        {
        }

        /// <summary>
        /// Forwards per-control parameter settings to the attached QuantityBar along with the
        /// current symbol, account and order type, so the bar's defaults follow the panel's.
        /// </summary>
        protected override void ApplyControlsParamsTable(Dictionary<string, ControlParams> controlsParams, UpdateOptions updateToDefaultValue)
        {
            base.ApplyControlsParamsTable(controlsParams, updateToDefaultValue);
            if (attachedQuantityBar != null)
            {
                attachedQuantityBar.ApplyControlsParams(SelectedSymbol, SelectedAccount, currentOrderType, controlsParams, updateToDefaultValue);
            }
        }

        /// <summary>
        /// Left empty so the base class does not change the placed-from tag. Each click handler and
        /// chart action sets its own origin.
        /// </summary>
        public override void SetPlacedFrom()
        {
        }

        /// <summary>
        /// Recomputes, with the trading session taken into account, which order types are allowed,
        /// and enables or disables the quick-trade buttons. The returned status belongs to the last
        /// check made: the limit order check when the buttons exist, or Allowed otherwise.
        /// </summary>
        protected override ActionStatus ProcessIsTrading()
        {
            // ocoDisabled overrides availability, so OCO stays off even when the instrument
            // supports it. These flags feed UpdateControls and IsOcoOrderActive.
            ocoOrdersAllowed = !ocoDisabled && IsOrderTypeAvailable(OrderTypeOco, true);
            marketOrdersAllowed = IsOrderTypeAvailable(OrderTypeMarket, true);
            limitOrdersAllowed = IsOrderTypeAvailable(OrderTypeLimit, true);
            stopOrdersAllowed = IsOrderTypeAvailable(OrderTypeStop, true);
            stopLimitOrdersAllowed = IsOrderTypeAvailable(OrderTypeStopLimit, true);

            ActionStatus status = ActionStatus.Allowed();
            if (sellMarketButton != null)
            {
                // One market check controls both market buttons, because side does not enter the
                // request. The status message becomes the tooltip reason when a button is
                // disabled.
                status = TradingRules.CanPlaceOrder(new AccountsRequest(new List<Account> { SelectedAccount }, SelectedSymbol, OrderTypeMarket, OrderParams.GetProductType()));
                sellMarketButton.SetEnabilityByIsAllowed(status.IsAllowed, status.GetMessage());
                buyMarketButton.SetEnabilityByIsAllowed(status.IsAllowed, status.GetMessage());

                status = TradingRules.CanPlaceOrder(new AccountsRequest(new List<Account> { SelectedAccount }, SelectedSymbol, OrderTypeLimit, OrderParams.GetProductType()));
                ActionStatus askStatus = status;
                ActionStatus bidStatus = status;
                Account account = SelectedAccount;
                // Side checks run only when limit orders are allowed and an account is selected.
                // Otherwise both sides inherit the limit check's status and its message.
                if (status.IsAllowed && account != null)
                {
                    askStatus = TradingRules.CanTradeSide(SelectedSymbol, TradingRules.QuoteSide.Ask);
                    bidStatus = TradingRules.CanTradeSide(SelectedSymbol, TradingRules.QuoteSide.Bid);
                }

                // Sell-bid and add-bid follow the bid-side status, and buy-ask and add-ask follow
                // the ask-side status, matching the quote each button prices from. The account
                // test is repeated so the buttons are disabled with no account even when the
                // status allows.
                sellBidButton.SetEnabilityByIsAllowed(bidStatus.IsAllowed && account != null, bidStatus.GetMessage());
                buyAskButton.SetEnabilityByIsAllowed(askStatus.IsAllowed && account != null, askStatus.GetMessage());
                addAskButton.SetEnabilityByIsAllowed(askStatus.IsAllowed && account != null, askStatus.GetMessage());
                addBidButton.SetEnabilityByIsAllowed(bidStatus.IsAllowed && account != null, bidStatus.GetMessage());
            }
            return status;
        }

        /// <summary>
        /// After the base class reads the form, orders placed from the chart take quantity, TIF and
        /// expiry from an active QuantityBar instead of the panel. Other orders only get exSt as
        /// their expiry.
        /// </summary>
        protected override void GetDataFromForm()
        {
            base.GetDataFromForm();
            if (attachedQuantityBar != null && attachedQuantityBar.IsActive && OrderParams.GetPlacedFrom() == PlacedFrom.AdvancedChartVisualTrading)
            {
                // The bar holds units unless the panel counts in lots. When it does not, the
                // quantity is divided by the lot size: 500 units with LotSize 100 gives 5.
                double quantity = (double)attachedQuantityBar.Quantity;
                if (!QuantityInLots)
                {
                    quantity /= OrderParams.GetInstrument().LotSize;
                }
                OrderParams.SetQuantity(quantity);
                OrderParams.SetDisplayQuantity(quantity);
                OrderParams.SetExpireTime(attachedQuantityBar.ExpireTime);
                OrderParams.SetValidity(attachedQuantityBar.Tif);
                // The early return keeps the bar's expiry from being replaced by exSt.
                return;
            }
            OrderParams.SetExpireTime(exSt);
        }

        /// <summary>
        /// Runs on every periodic tick. It copies the flags from RefreshOrderAvailability onto the
        /// bulk buttons without querying the cache. Cancel All is enabled when either side has
        /// cancellable orders.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (closePositionButton != null)
            {
                closePositionButton.Enabled = canClosePositions;
                reversePositionButton.Enabled = canReversePositions;
                cancelAllButton.Enabled = canCancelSellOrders || canCancelBuyOrders;
                cancelBidsButton.Enabled = canCancelBuyOrders;
                cancelAsksButton.Enabled = canCancelSellOrders;
            }
        }

        /// <summary>
        /// Detaching first removes this panel's handler from the QuantityBar's event, so the bar
        /// holds no reference to the panel once it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (attachedQuantityBar != null)
            {
                DetachQuantityBar(attachedQuantityBar);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared handler for the single/OCO toggles and the QuantityBar's quantity type change.
        /// For an AdvancedButton sender, the button's group gets the click, and the layout is
        /// refreshed only when the button ends up checked. Any other sender is ignored.
        /// </summary>
        private void singleOrderButton_CheckedChanged(object sender, EventArgs e)
        {
            AdvancedButton button = sender as AdvancedButton;
            if (button != null)
            {
                if (button.Group != null)
                {
                    button.Group.ClickButton(button);
                }
                if (button.Checked)
                {
                    RefreshLayout();
                }
            }
        }

        /// <summary>
        /// Places a buy limit order at the current bid, computed by BidSpread for the selected
        /// account and symbol. Without a last quote the click does nothing, so no order goes out at
        /// a stale or zero price.
        /// </summary>
        private void AddBidButton_Click(object sender, EventArgs e)
        {
            Quote1Message quote = SelectedSymbol?.LastQuote;
            if (quote != null)
            {
                // Side and type are set before the price, and ApplyFormValues pushes them to
                // OrderParams. The origin tag is set afterwards and then the base place-order path
                // runs as if the main button had been clicked.
                Operation = SideBuy;
                SetOrderType(OrderTypeLimit);
                SetPrice((decimal)quote.BidSpread(SelectedAccount, SelectedSymbol, true));
                ApplyFormValues();
                OrderParams.SetPlacedFrom(PlacedFrom.AdvancedChartOrderEntry);
                placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Places a sell limit order at the current ask, computed by AskSpread. It follows the same
        /// sequence as AddBidButton_Click and does nothing without a quote.
        /// </summary>
        private void AddAskButton_Click(object sender, EventArgs e)
        {
            Quote1Message quote = SelectedSymbol?.LastQuote;
            if (quote != null)
            {
                Operation = SideSell;
                SetOrderType(OrderTypeLimit);
                SetPrice((decimal)quote.AskSpread(SelectedAccount, SelectedSymbol, true));
                ApplyFormValues();
                OrderParams.SetPlacedFrom(PlacedFrom.AdvancedChartOrderEntry);
                placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Places a buy limit order priced at the ask, so it can fill against the current offer. It
        /// does nothing when the symbol has no last quote.
        /// </summary>
        private void BuyAskButton_Click(object sender, EventArgs e)
        {
            Quote1Message quote = SelectedSymbol?.LastQuote;
            if (quote != null)
            {
                Operation = SideBuy;
                SetOrderType(OrderTypeLimit);
                SetPrice((decimal)quote.AskSpread(SelectedAccount, SelectedSymbol, true));
                ApplyFormValues();
                OrderParams.SetPlacedFrom(PlacedFrom.AdvancedChartOrderEntry);
                placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Places a sell limit order priced at the bid, so it can fill against the current bid. It
        /// does nothing when the symbol has no last quote.
        /// </summary>
        private void SellBidButton_Click(object sender, EventArgs e)
        {
            Quote1Message quote = SelectedSymbol?.LastQuote;
            if (quote != null)
            {
                Operation = SideSell;
                SetOrderType(OrderTypeLimit);
                SetPrice((decimal)quote.BidSpread(SelectedAccount, SelectedSymbol, true));
                ApplyFormValues();
                OrderParams.SetPlacedFrom(PlacedFrom.AdvancedChartOrderEntry);
                placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Market orders need no price, so unlike the limit handlers this one runs even when there
        /// is no quote.
        /// </summary>
        private void BuyMarketButton_Click(object sender, EventArgs e)
        {
            Operation = SideBuy;
            SetOrderType(OrderTypeMarket);
            ApplyFormValues();
            OrderParams.SetPlacedFrom(PlacedFrom.AdvancedChartOrderEntry);
            placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
        }

        private void SellMarketButton_Click(object sender, EventArgs e)
        {
            Operation = SideSell;
            SetOrderType(OrderTypeMarket);
            ApplyFormValues();
            OrderParams.SetPlacedFrom(PlacedFrom.AdvancedChartOrderEntry);
            placeOrderButton_Click(placeOrderButton, EventArgs.Empty);
        }

        /// <summary>
        /// Creates orderModePanel and the six quick-trade buttons, wires their clicks and adds them
        /// to the panel. Positions and sizes are set later by UpdateControls. TabStop is off so
        /// keyboard focus does not land on a button that sends an order.
        /// </summary>
        private void CreateTradingButtons()
        {
            cmbTif.TooltipDirection = ToolTipKind.DownLeft;

            orderModePanel = new Panel();
            Controls.Add(orderModePanel);
            orderModePanel.TabStop = false;

            sellMarketButton = new AdvancedButton() { IsTradingButton = true };
            sellMarketButton.Name = "AdvancedCharOE.sellMarketButton";
            sellMarketButton.Style = AdvancedButtonStyle.Sell;
            sellMarketButton.TooltipDirection = ToolTipKind.DownLeft;
            sellMarketButton.Click += SellMarketButton_Click;
            sellMarketButton.Text = Localization.GetString("panel.newOrderEntry.SellMarketButton");
            sellMarketButton.TabStop = false;
            Controls.Add(sellMarketButton);

            buyMarketButton = new AdvancedButton() { IsTradingButton = true };
            buyMarketButton.Name = "AdvancedCharOE.buyMarketButton";
            buyMarketButton.Style = AdvancedButtonStyle.Buy;
            buyMarketButton.TooltipDirection = ToolTipKind.DownLeft;
            buyMarketButton.Click += BuyMarketButton_Click;
            buyMarketButton.Text = Localization.GetString("panel.newOrderEntry.BuyMarketButton");
            buyMarketButton.TabStop = false;
            Controls.Add(buyMarketButton);

            sellBidButton = new AdvancedButton() { IsTradingButton = true };
            sellBidButton.Name = "AdvancedCharOE.sellBidButton";
            sellBidButton.Style = AdvancedButtonStyle.Sell;
            sellBidButton.TooltipDirection = ToolTipKind.DownLeft;
            sellBidButton.Click += SellBidButton_Click;
            sellBidButton.Text = Localization.GetString("panel.newOrderEntry.SellBidButton");
            sellBidButton.TabStop = false;
            Controls.Add(sellBidButton);

            buyAskButton = new AdvancedButton() { IsTradingButton = true };
            buyAskButton.Name = "AdvancedCharOE.buyAskButton";
            buyAskButton.Style = AdvancedButtonStyle.Buy;
            buyAskButton.TooltipDirection = ToolTipKind.DownLeft;
            buyAskButton.Click += BuyAskButton_Click;
            buyAskButton.Text = Localization.GetString("panel.newOrderEntry.BuyAskButton");
            buyAskButton.TabStop = false;
            Controls.Add(buyAskButton);

            addAskButton = new AdvancedButton() { IsTradingButton = true };
            addAskButton.Name = "AdvancedCharOE.addAskButton";
            addAskButton.Style = AdvancedButtonStyle.Sell;
            addAskButton.TooltipDirection = ToolTipKind.DownLeft;
            addAskButton.Click += AddAskButton_Click;
            addAskButton.Text = Localization.GetString("panel.newOrderEntry.AddAskButton");
            addAskButton.TabStop = false;
            Controls.Add(addAskButton);

            addBidButton = new AdvancedButton() { IsTradingButton = true };
            addBidButton.Name = "AdvancedCharOE.addBidButton";
            addBidButton.Style = AdvancedButtonStyle.Buy;
            addBidButton.TooltipDirection = ToolTipKind.DownLeft;
            addBidButton.Click += AddBidButton_Click;
            addBidButton.Text = Localization.GetString("panel.newOrderEntry.AddBitButton");
            addBidButton.TabStop = false;
            Controls.Add(addBidButton);
        }

        /// <summary>
        /// Builds the single/OCO toggle pair for any host: single starts checked, and both forward
        /// clicks to the given handler. The pair is joined into one AdvancedButtonGroup, which the
        /// CheckedChanged handler above reaches through button.Group.
        /// </summary>
        public static void CreateOrderModeButtons(out AdvancedButton singleOrderButton, out AdvancedButton ocoOrderButton, EventHandler Checked_Changed)
        {
            singleOrderButton = new AdvancedButton();
            singleOrderButton.Text = Localization.GetString("panel.newOrderEntry.singleOrderRadio");
            singleOrderButton.Style = AdvancedButtonStyle.Toggle;
            singleOrderButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Left;
            singleOrderButton.Size = new Size(49, 21);
            singleOrderButton.Checked = true;
            singleOrderButton.Click += Checked_Changed.Invoke;
            singleOrderButton.TabStop = true;
            singleOrderButton.Tooltip = Localization.GetString("panel.newOrderEntry.singleOrderRadio.descr");

            ocoOrderButton = new AdvancedButton();
            ocoOrderButton.Text = "OCO";
            ocoOrderButton.Style = AdvancedButtonStyle.Toggle;
            ocoOrderButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            ocoOrderButton.Size = new Size(49, 21);
            ocoOrderButton.Click += Checked_Changed.Invoke;
            ocoOrderButton.TabStop = true;
            // At creation single sits at x 0 with width 49, so OCO is placed at x 49 directly to
            // its right. A host's layout can resize both afterwards, as UpdateControls does here.
            ocoOrderButton.Location = new Point(singleOrderButton.Location.X + singleOrderButton.Width, ocoOrderButton.Location.Y);
            ocoOrderButton.Tooltip = Localization.GetString("panel.newOrderEntry.ocoOrderButton.descr");

            new AdvancedButtonGroup(new List<AdvancedButton> { singleOrderButton, ocoOrderButton });
        }

        /// <summary>
        /// Creates the mode toggles and the five bulk buttons once. The closePositionButton guard
        /// makes repeat calls, such as the one from Reinitilize, do nothing. orderModePanel must
        /// already exist.
        /// </summary>
        protected void CreatePositionButtons()
        {
            if (closePositionButton != null)
            {
                return;
            }

            CreateOrderModeButtons(out singleOrderButton, out ocoOrderButton, singleOrderButton_CheckedChanged);
            orderModePanel.Controls.Add(singleOrderButton);
            orderModePanel.Controls.Add(ocoOrderButton);

            closePositionButton = new AdvancedButton() { IsTradingButton = true };
            closePositionButton.Style = AdvancedButtonStyle.Bulk;
            closePositionButton.Click += CloseAllPositions;
            closePositionButton.Text = Localization.GetString("panel.newOrderEntry.closePosButton");
            closePositionButton.Tooltip = Localization.GetString("panel.newOrderEntry.closePosButton.tooltip");
            closePositionButton.TabStop = false; closePositionButton.Height = 24;
            Controls.Add(closePositionButton);

            reversePositionButton = new AdvancedButton() { IsTradingButton = true };
            reversePositionButton.Style = AdvancedButtonStyle.Bulk;
            reversePositionButton.Click += ReverseAllPositions;
            reversePositionButton.Text = Localization.GetString("panel.newOrderEntry.reversePosButton");
            reversePositionButton.Tooltip = Localization.GetString("panel.newOrderEntry.reversePosButton.tooltip");
            reversePositionButton.TabStop = false;
            // Reverse starts hidden when its label has no translation. UpdateControls later sets
            // its visibility from showReversePositionButton.
            reversePositionButton.Visible = !Localization.IsMissing("panel.newOrderEntry.reversePosButton");
            Controls.Add(reversePositionButton);

            cancelAllButton = new AdvancedButton() { IsTradingButton = true };
            cancelAllButton.Style = AdvancedButtonStyle.Bulk;
            // All three cancel buttons share CancelOrders, which tells them apart by reference
            // through the sender.
            cancelAllButton.Click += CancelOrders;
            cancelAllButton.Text = Localization.GetString("panel.newOrderEntry.cancelAllButton");
            cancelAllButton.Tooltip = Localization.GetString("panel.newOrderEntry.cancelAllButton.tooltip");
            cancelAllButton.TabStop = false;
            Controls.Add(cancelAllButton);

            cancelAsksButton = new AdvancedButton() { IsTradingButton = true };
            cancelAsksButton.Style = AdvancedButtonStyle.Bulk;
            cancelAsksButton.Click += CancelOrders;
            cancelAsksButton.Text = Localization.GetString("panel.newOrderEntry.cancelAsksButton");
            cancelAsksButton.Tooltip = Localization.GetString("panel.newOrderEntry.cancelAsksButton.tooltip");
            cancelAsksButton.TabStop = false;
            Controls.Add(cancelAsksButton);

            cancelBidsButton = new AdvancedButton() { IsTradingButton = true };
            cancelBidsButton.Style = AdvancedButtonStyle.Bulk;
            cancelBidsButton.Click += CancelOrders;
            cancelBidsButton.Text = Localization.GetString("panel.newOrderEntry.cancelBidsButton");
            cancelBidsButton.Tooltip = Localization.GetString("panel.newOrderEntry.cancelBidsButton.tooltip");
            cancelBidsButton.TabStop = false;
            Controls.Add(cancelBidsButton);

            // The five bulk buttons share one button font from the font manager, so they render
            // alike regardless of the panel's own font.
            cancelAsksButton.Font = cancelBidsButton.Font = cancelAllButton.Font = reversePositionButton.Font = closePositionButton.Font = AppContext2.GetInstance().GetFontManager().GetButtonFont();
        }

        /// <summary>
        /// After the base class rebuilds its state, position buttons are recreated if missing. The
        /// guard inside CreatePositionButtons prevents duplicates when they exist.
        /// </summary>
        public override void Reinitilize()
        {
            base.Reinitilize();

            CreatePositionButtons();
        }

        /// <summary>
        /// True when the order type has parameters and they validate for the selected symbol and
        /// account. checkSession = false asks about the instrument alone, which UpdateControls uses
        /// for visibility. true also requires the session to allow trading, which ProcessIsTrading
        /// uses. A missing parameter factory counts as not available.
        /// </summary>
        protected bool IsOrderTypeAvailable(int orderType, bool checkSession = true)
        {
            OrderTypeParameters parameters = AppContext.GetInstance().DataCache.OrderParametersFactory?.GetParameters(orderType);
            if (parameters == null)
            {
                return false;
            }
            return parameters.IsValid(new ValidationContext { Instrument = SelectedSymbol, Account = SelectedAccount, CheckSession = checkSession });
        }

        /// <summary>
        /// OCO validity for the selected symbol and account, used by IsOcoOrderActive when a
        /// QuantityBar is attached. CheckSession is not set in its validation context.
        /// </summary>
        private bool IsOCOAllowed()
        {
            OrderTypeParameters parameters = AppContext.GetInstance().DataCache.OrderParametersFactory.GetParameters(OrderTypeOco);
            if (parameters == null)
            {
                return false;
            }
            return parameters.IsValid(new ValidationContext { Instrument = SelectedSymbol, Account = SelectedAccount });
        }

        /// <summary>
        /// Any interface update from the base class is followed by a relayout, so visibility
        /// changes from new settings take effect at once.
        /// </summary>
        protected override void UpdateInterface(UpdateOptions updateToDefaultValue)
        {
            base.UpdateInterface(updateToDefaultValue);

            RefreshLayout();
        }

        /// <summary>
        /// Product type from the combo. With no selection it returns the enum's default value
        /// rather than null.
        /// </summary>
        public ProductType SelectedProductType
        {
            get
            {
                if (cmbOrderProductType.SelectedItem != null)
                {
                    return (ProductType)((Utils.ComboItem)cmbOrderProductType.SelectedItem).value;
                }
                return default(ProductType);
            }
        }

        /// <summary>
        /// Only the first bar is attached. Later calls are ignored until DetachQuantityBar runs, so
        /// the handler is never subscribed twice.
        /// </summary>
        public void AttachQuantityBar(QuantityBar quantityBar)
        {
            if (attachedQuantityBar == null)
            {
                attachedQuantityBar = quantityBar;
                attachedQuantityBar.OnQuantityTypeChange += new EventHandler(this.singleOrderButton_CheckedChanged);
            }
        }

        /// <summary>
        /// Detaches whichever bar is currently attached and does not compare it to the argument. A
        /// second call does nothing.
        /// </summary>
        public void DetachQuantityBar(QuantityBar quantityBar)
        {
            if (attachedQuantityBar != null)
            {
                attachedQuantityBar.OnQuantityTypeChange -= new EventHandler(this.singleOrderButton_CheckedChanged);
                attachedQuantityBar = null;
            }
        }

        /// <summary>
        /// Entry point for chart gestures. It dispatches on the operation and uses
        /// baseOrderPosition, cast to Order or IPosition as each case needs, together with the
        /// values object that holds prices, order parameters and callbacks. It is async void, so
        /// callers cannot await it or see its exceptions. Edits that go through OrderEditor report
        /// back only through the callbacks.
        /// </summary>
        public async void VisualTrading(BaseOrderPosition baseOrderPosition, ChartTradingOperation AdvancedChartTradingOperation, ChartTradingOperationValues AdvancedChartTradingOperationValues)
        {
            switch (AdvancedChartTradingOperation)
            {
                case ChartTradingOperation.OpenTrade:
                    {
                        // A new-order gesture without order parameters is dropped. The parameters
                        // are tagged with the visual origin and then adjusted before being loaded
                        // into the form.
                        OrderParameters par = AdvancedChartTradingOperationValues?.OrderParameters;
                        if (par == null)
                        {
                            return;
                        }
                        par.SetSourcePlacedFrom(VisualPlacedFrom);

                        // With TIF hidden the user cannot choose one, so the default for the
                        // order's type and symbol is applied.
                        if (!showTif)
                        {
                            par.SetTif(Utils.GetDefaultTif(par.GetOrderType().Value, SelectedSymbol));
                        }

                        // With SL-limit copy on, a stop or stop-limit order becomes a stop-limit
                        // when the rules allow it. The dragged price becomes the stop, and the
                        // limit is moved from it by ActivationTickAddon ticks: positive for buys,
                        // negated for sells. With an addon of 2, a buy stop at S gets a limit 2
                        // ticks away in the positive direction and a sell gets it 2 ticks the
                        // other way.
                        if (Utils.SLLimitCopyChecked)
                        {
                            int? type = par.GetOrderType();
                            if ((type == OrderTypeStop || type == OrderTypeStopLimit) &&
                                TradingRules.CanPlaceOrder(new AccountsRequest(new List<Account> { SelectedAccount }, SelectedSymbol, OrderTypeStopLimit, OrderParams.GetProductType())).IsAllowed)
                            {
                                par.SetOrderType(OrderTypeStopLimit);
                                double? stopPrice = par.GetPrice();
                                double limitPrice;
                                if (par.GetSide() == SideBuy)
                                {
                                    limitPrice = (double)SelectedSymbol.CalculatePrice(stopPrice.Value, (decimal)Utils.ActivationTickAddon, true);
                                }
                                else
                                {
                                    limitPrice = (double)SelectedSymbol.CalculatePrice(stopPrice.Value, (decimal)(-Utils.ActivationTickAddon), true);
                                }
                                par.SetPrice(limitPrice);
                                par.SetStopPrice(stopPrice);
                            }
                        }

                        // OCO legs get the activation addon as slippage and each leg gets the
                        // default TIF for its own order type.
                        if (par.GetOcoParameters() != null)
                        {
                            OcoParameters oco = par.GetOcoParameters();
                            oco.Slippage = Utils.ActivationTickAddon;
                            par.SetTif(Utils.GetDefaultTif(oco.FirstOrderType, SelectedSymbol));
                            oco.SecondTif = Utils.GetDefaultTif(oco.SecondOrderType, SelectedSymbol);
                        }
                        // The adjusted parameters are loaded into the form. Par is the same
                        // object, so the changes above are included.
                        ApplyParams(AdvancedChartTradingOperationValues.OrderParameters);
                        break;
                    }
                case ChartTradingOperation.EditOrder:
                    OrderActions.ShowEditor((Order)baseOrderPosition, VisualPlacedFrom, null);
                    break;
                case ChartTradingOperation.EditOrderWindow:
                    OrderManager.ShowOrderDetailsWindow(true, null, new List<InstrumentDescription>() { baseOrderPosition.Instrument?.InstrumentDescription }, null);
                    break;
                case ChartTradingOperation.EditMultipleOrder:
                    OrderManager.ShowOrderDetailsWindow(true, null, null, baseOrderPosition.GetUniqOrderIds().ToList());
                    break;
                case ChartTradingOperation.PositionReverse:
                    OrdersPanel.ShowReverseForm(this, new ArrayList() { baseOrderPosition }, VisualPlacedFrom, true);
                    break;
                case ChartTradingOperation.MoveOrder:
                    // Runs without awaiting, through the discard. Errors are reported only through
                    // the callbacks inside ModifyOrderAsync.
                    _ = ModifyOrderAsync((Order)baseOrderPosition, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
                    break;
                case ChartTradingOperation.PositionClose:
                    // With fast trading on, or SL/TP generated automatically, a modify dialog
                    // opens instead of an immediate close. The dialog is tagged with the
                    // visualPlacedFrom field set in the constructor, while the direct close uses
                    // the VisualPlacedFrom property.
                    if (Utils.FastTradingEnabled || OrderSettingsService.HasAutoGeneratedSLTP((IPosition)baseOrderPosition))
                    {
                        PositionsPanel.OpenModifyPositionDialog((IPosition)baseOrderPosition, visualPlacedFrom, null, true, false, null);
                    }
                    else
                    {
                        PositionsPanel.ClosePosition((IPosition)baseOrderPosition, VisualPlacedFrom);
                    }
                    break;
                case ChartTradingOperation.ShowOrdersWindow:
                    OrderManager.ShowOrderDetailsWindow(false, null, null, null);
                    break;
                case ChartTradingOperation.EditSLOrder:
                case ChartTradingOperation.EditTPOrder:
                case ChartTradingOperation.UpdateSLOrder:
                case ChartTradingOperation.UpdateTPOrder:
                case ChartTradingOperation.UpdateSLLimitOrder:
                    {
                        // SL/TP edits build one editor and fill it differently for positions,
                        // which are edited through targeted setters, and for pending orders, which
                        // are edited by replacing their whole SL/TP set.
                        var eo = new OrderEditor(baseOrderPosition, VisualPlacedFrom);
                        var dm = baseOrderPosition as IPosition;
                        if (dm != null)
                        {
                            // Existing trigger price settings are kept by default. A leg with no
                            // SL or TP gets null so no trigger is sent for it.
                            eo.CurrentSLTriggerPrice = baseOrderPosition.HasSL ? SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true) : (TriggerPrice?)null;
                            eo.CurrentTPTriggerPrice = baseOrderPosition.HasTP ? SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false) : (TriggerPrice?)null;
                            if (AdvancedChartTradingOperation == ChartTradingOperation.EditSLOrder || AdvancedChartTradingOperation == ChartTradingOperation.UpdateSLOrder)
                            {
                                if (AdvancedChartTradingOperationValues.UpdateOnTicks)
                                {
                                    // In tick mode the drag is converted to a tick distance from
                                    // the current stop, and the new stop price is that distance
                                    // applied back from the old stop. The sign is -1 for buys and
                                    // +1 for sells, so both distance and price are sent
                                    // consistently.
                                    eo.SetNewStopLoss((double)SelectedSymbol.CaclulateTicks(Utils.ValueOrDefault(baseOrderPosition.GetStopLossPrice(), 0d), (decimal)Utils.ValueOrDefault(AdvancedChartTradingOperationValues.Value, 0d), true));
                                    double? newStopLoss = eo.GetNewStopLoss();
                                    eo.SetNewStopLossPrice((double)baseOrderPosition.Instrument.CalculatePrice(baseOrderPosition.GetStopLossPrice(), (decimal)newStopLoss.Value * (baseOrderPosition.GetSide() == SideBuy ? -1 : 1), true));
                                }
                                else
                                {
                                    eo.SetNewStopLoss(AdvancedChartTradingOperationValues.Value);
                                    if (baseOrderPosition.HasStopLossLimit)
                                    {
                                        double limitPrice = ((BaseOrderPosition)dm.GetStopLossOrder()).GetPrice();
                                        double? newStopLoss = eo.GetNewStopLoss();
                                        double stopPrice = dm.GetStopLossOrder().GetStopPrice();
                                        // An existing stop-limit keeps its limit-to-stop gap:
                                        // limit 99.5 with stop 100, moved to 101, gives a new
                                        // limit of 100.5.
                                        eo.SetNewStopLossLimit(limitPrice + (newStopLoss - stopPrice));
                                    }
                                    else if (Utils.SLLimitCopyChecked)
                                    {
                                        // A new limit is derived only when there is no SL order
                                        // yet or the current one is trailing. It sits
                                        // ActivationTickAddon ticks below the stop for buys and
                                        // above it for sells.
                                        if (dm.GetStopLossOrder() == null || dm.GetStopLossOrder().GetOrderType() == OrderTypeTrailing)
                                        {
                                            int limitOffset = Utils.ActivationTickAddon;
                                            if (baseOrderPosition.GetSide() == SideBuy)
                                            {
                                                limitOffset = -limitOffset;
                                            }
                                            eo.SetNewStopLossLimit((double)SelectedSymbol.CalculatePrice(AdvancedChartTradingOperationValues.Value, (decimal)limitOffset, false));
                                        }
                                    }
                                }
                                eo.SetUpdateOnTicks(AdvancedChartTradingOperationValues.UpdateOnTicks);
                                // An edit resets the SL trigger to its default, while an update
                                // keeps the one read above.
                                if (AdvancedChartTradingOperation == ChartTradingOperation.EditSLOrder)
                                {
                                    eo.CurrentSLTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true);
                                }
                                eo.SetEditTarget(EditTarget.StopLoss);
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.EditTPOrder || AdvancedChartTradingOperation == ChartTradingOperation.UpdateTPOrder)
                            {
                                eo.SetNewTakeProfit(AdvancedChartTradingOperationValues.Value);
                                if (AdvancedChartTradingOperation == ChartTradingOperation.EditTPOrder)
                                {
                                    eo.CurrentTPTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false);
                                }
                                eo.SetEditTarget(EditTarget.TakeProfit);
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.UpdateSLLimitOrder)
                            {
                                // Moving only the limit line keeps the stop at the SL order's
                                // current stop price. SL order must exist here, because
                                // GetStopLossOrder is used without a null check.
                                eo.SetNewStopLoss(dm.GetStopLossOrder().GetStopPrice());
                                eo.SetNewStopLossLimit(AdvancedChartTradingOperationValues.Value);
                                eo.SetEditTarget(EditTarget.StopLoss);
                            }
                        }
                        else
                        {
                            var od = (Order)baseOrderPosition;
                            // Decides whether the order's stops should be expressed as tick
                            // offsets from the order price rather than as absolute prices. This is
                            // the case for trailing orders, any stop already in Offset mode, or no
                            // TP with the SL missing or in Ticks mode while SL-limit copy is
                            // enabled.
                            var isSLAutomatic = double.IsNaN(od.GetTakeProfit()) && ((double.IsNaN(od.GetStopLoss()) || od.GetStopLossType() == StopLevelMode.Mode.Ticks) && Utils.IsSLLimitCopyEnabled())
                                                || !double.IsNaN(od.GetTakeProfit()) && od.GetTakeProfitType() == StopLevelMode.Mode.Offset
                                                || !double.IsNaN(od.GetStopLoss()) && od.GetStopLossType() == StopLevelMode.Mode.Offset
                                                || od.GetOrderType() == OrderTypeTrailing;
                            // SL and TP both start from the dragged value with a type chosen by
                            // mode. The branches below then overwrite the leg that is not being
                            // edited with the order's current values, so that leg is re-sent
                            // unchanged.
                            double SLvalue = AdvancedChartTradingOperationValues.Value;
                            StopLevelMode.Mode SLType = AdvancedChartTradingOperationValues.UpdateOnTicks ? StopLevelMode.Mode.Ticks : (isSLAutomatic ? StopLevelMode.Mode.Offset : StopLevelMode.Mode.Price);
                            TriggerPrice? SLTriggerPrice = od.HasSL ? SLTPTriggerParameters.GetDefaultTriggerPrice(od, true) : (TriggerPrice?)null;

                            double TPvalue = AdvancedChartTradingOperationValues.Value;
                            StopLevelMode.Mode TPType = isSLAutomatic ? StopLevelMode.Mode.Offset : StopLevelMode.Mode.Price;
                            TriggerPrice? TPTriggerPrice = od.HasTP ? SLTPTriggerParameters.GetDefaultTriggerPrice(od, false) : (TriggerPrice?)null;

                            // In tick mode there is no absolute limit to keep, so the limit starts
                            // as NaN. Otherwise the current limit is carried over.
                            double SLLimit = AdvancedChartTradingOperationValues.UpdateOnTicks ? double.NaN : od.GetStopLossLimit();
                            if (AdvancedChartTradingOperation == ChartTradingOperation.EditSLOrder ||
                                AdvancedChartTradingOperation == ChartTradingOperation.UpdateSLOrder)
                            {
                                if (AdvancedChartTradingOperationValues.UpdateOnTicks)
                                {
                                    // In tick mode the dragged value is negated and turned into
                                    // ticks relative to the order price.
                                    SLvalue = (double)SelectedSymbol.CaclulateTicks(od.GetPrice(), -(decimal)AdvancedChartTradingOperationValues.Value, true);
                                    SLLimit = double.NaN;
                                }
                                else
                                {
                                    var HasStopLossLimit = od.HasStopLossLimit || Utils.SLLimitCopyChecked && (double.IsNaN(od.GetStopLoss()) || od.GetStopLossType() == StopLevelMode.Mode.Ticks);
                                    if (isSLAutomatic)
                                    {
                                        // In offset mode the SL becomes the tick distance from the
                                        // order price to the drag point. For a 100 order dragged
                                        // to 98.5, CaclulateTicks gets 100 and -1.5. A limit that
                                        // did not exist before is set to the ActivationTickAddon
                                        // tick count.
                                        SLvalue = (double)SelectedSymbol.CaclulateTicks(od.GetPrice(), (decimal)AdvancedChartTradingOperationValues.Value - (decimal)od.GetPrice(), true);
                                        if (HasStopLossLimit && !od.HasStopLossLimit)
                                        {
                                            SLLimit = Utils.ActivationTickAddon;
                                        }
                                    }
                                    else
                                    {
                                        SLvalue = AdvancedChartTradingOperationValues.Value;

                                        if (HasStopLossLimit)
                                        {
                                            if (!od.HasStopLossLimit)
                                            {
                                                var limitOffset = (od.GetSide() == SideBuy) ? -Utils.ActivationTickAddon : Utils.ActivationTickAddon;
                                                // For a new limit in price mode, the limit is offset
                                                // from the new stop by the addon: below it for buys,
                                                // above it for sells.
                                                SLLimit = (double)SelectedSymbol.CalculatePrice(SLvalue, (decimal)limitOffset, false);
                                            }
                                            else
                                            {
                                                // An existing limit keeps its gap to the stop. For
                                                // stop 100 and limit 99.5 dragged to 101, the limit
                                                // becomes 100.5.
                                                SLLimit = od.GetStopLossLimit() + (SLvalue - od.GetStopLoss());
                                            }
                                        }
                                    }
                                }
                                if (AdvancedChartTradingOperation == ChartTradingOperation.EditSLOrder)
                                {
                                    SLTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(od, true);
                                }
                                TPvalue = od.GetTakeProfit();
                                TPType = od.GetTakeProfitType();
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.EditTPOrder ||
                                AdvancedChartTradingOperation == ChartTradingOperation.UpdateTPOrder)
                            {
                                SLvalue = od.GetStopLoss();
                                SLType = od.GetStopLossType();
                                TPvalue = isSLAutomatic ? (double)SelectedSymbol.CaclulateTicks(od.GetPrice(), (decimal)AdvancedChartTradingOperationValues.Value - (decimal)od.GetPrice(), true) : AdvancedChartTradingOperationValues.Value;
                                if (AdvancedChartTradingOperation == ChartTradingOperation.EditTPOrder)
                                {
                                    TPTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(od, false);
                                }
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.UpdateSLLimitOrder)
                            {
                                SLvalue = od.GetStopLoss();
                                SLType = od.GetStopLossType();

                                TPvalue = od.GetTakeProfit();
                                TPType = od.GetTakeProfitType();

                                if (isSLAutomatic)
                                {
                                    // The tick change is measured from the current absolute limit
                                    // to the drag point. The result is negated when a buy's limit
                                    // moves up or a sell's limit moves down, so the stored offset
                                    // has the sign the offset mode expects.
                                    var ticks = (decimal)AdvancedChartTradingOperationValues.Value - (decimal)od.GetStopLossLimitAbs();
                                    SLLimit = (double)SelectedSymbol.CaclulateTicks(od.GetStopLossLimitAbs(), ticks, true);
                                    if (ticks > decimal.Zero && od.GetSide() == SideBuy)
                                    {
                                        SLLimit = -SLLimit;
                                    }
                                    else if (ticks < decimal.Zero && od.GetSide() == SideSell)
                                    {
                                        SLLimit = -SLLimit;
                                    }
                                }
                                else
                                {
                                    SLLimit = AdvancedChartTradingOperationValues.Value;
                                }
                            }
                            // All seven fields are sent together, so both the edited and unedited
                            // legs are replaced at once.
                            eo.SetValues(new SLTPValues
                            {
                                SLType = SLType,
                                StopLoss = SLvalue,
                                StopLossLimit = SLLimit,
                                SLTriggerPrice = SLTriggerPrice,
                                TPType = TPType,
                                TakeProfit = TPvalue,
                                TPTriggerPrice = TPTriggerPrice
                            });
                        }

                        // The success callback runs on every reply. The error callback also runs
                        // when the reply contains the "<error code" marker.
                        string errMessage = await eo.SendAsync();
                        AdvancedChartTradingOperationValues.OnSuccessCallBack?.Invoke();
                        if (errMessage.IndexOf("<error code") != -1 && AdvancedChartTradingOperationValues.OnErrorCallBack != null)
                        {
                            AdvancedChartTradingOperationValues.OnErrorCallBack();
                        }
                    }
                    break;
                case ChartTradingOperation.AttachSL:
                    {
                        // Attaching applies only to a position that already has an SL order.
                        // Anything else returns without action.
                        var orderModel = baseOrderPosition as IPosition;
                        if (orderModel == null || orderModel.GetStopLossOrder() == null)
                        {
                            return;
                        }

                        await PositionsPanel.AttachStopLossAsync(orderModel, VisualPlacedFrom);
                    }
                    break;
                case ChartTradingOperation.RemoveSL:
                    {
                        var om2 = baseOrderPosition as IPosition;
                        if (om2 != null)
                        {
                            // Positions remove their stop through StopsService. For pending orders
                            // below, the full SL/TP set is re-sent with the stop loss and its
                            // limit set to NaN and the take profit kept.
                            StopsService.RemoveStop(om2, 2, VisualPlacedFrom);
                        }
                        else
                        {
                            var od2 = baseOrderPosition as Order;
                            if (od2 != null)
                            {
                                var md2 = new OrderEditor(od2, VisualPlacedFrom);
                                md2.SetValues(new SLTPValues()
                                {
                                    StopLoss = double.NaN,
                                    StopLossLimit = double.NaN,
                                    SLType = od2.GetStopLossType(),
                                    TakeProfit = od2.GetTakeProfit(),
                                    TPType = od2.GetTakeProfitType()
                                });
                                await md2.SendAsync();
                            }
                        }
                    }
                    break;
                case ChartTradingOperation.RemoveTP:
                    {
                        var om3 = baseOrderPosition as IPosition;
                        if (om3 != null)
                        {
                            // Same as RemoveSL, but the take profit is set to NaN and the stop
                            // loss, its limit and type are kept.
                            StopsService.RemoveStop(om3, 3, VisualPlacedFrom);
                        }
                        else
                        {
                            var od3 = baseOrderPosition as Order;
                            if (od3 != null)
                            {
                                var md3 = new OrderEditor(od3, VisualPlacedFrom);
                                md3.SetValues(new SLTPValues()
                                {
                                    StopLoss = od3.GetStopLoss(),
                                    StopLossLimit = od3.GetStopLossLimit(),
                                    SLType = od3.GetStopLossType(),
                                    TakeProfit = double.NaN,
                                    TPType = od3.GetTakeProfitType()
                                });
                                await md3.SendAsync();
                            }
                        }
                    }
                    break;
                case ChartTradingOperation.CancelOrders:
                    {
                        // The null-conditional applies only to the values object. A null values
                        // object gives a null list and no cancel, while its Orders items must all
                        // be Order instances for the cast to succeed.
                        List<Order> odr = AdvancedChartTradingOperationValues?.Orders.Cast<Order>().ToList();
                        if (odr != null)
                        {
                            OrdersPanel.CancelOrders(0, null, null, null, odr, null, VisualPlacedFrom);
                        }
                    }
                    break;
                case ChartTradingOperation.ClosePositions:
                    {
                        // Same pattern as CancelOrders above, but the items are cast to IPosition
                        // and closed through PositionsPanel with the visual origin.
                        List<IPosition> odr2 = AdvancedChartTradingOperationValues?.Orders.Cast<IPosition>().ToList();
                        if (odr2 != null)
                        {
                            PositionsPanel.ClosePositions(default(ServiceFlags), null, null, false, null, odr2, VisualPlacedFrom, null);
                        }
                    }
                    break;
                case ChartTradingOperation.MoveStopLimitPrice:
                    {
                        // Moves only the limit price of a stop-limit order. The stop price is
                        // re-sent unchanged. ParentPosition is cleared so the edit targets the
                        // order itself.
                        var od4 = new OrderEditor(baseOrderPosition, VisualPlacedFrom) { ParentPosition = null };
                        od4.SetPrice(AdvancedChartTradingOperationValues.Value);
                        od4.SetStopPrice(((Order)baseOrderPosition).GetStopPrice());

                        string errMessage = await od4.SendAsync();
                        if (errMessage.IndexOf("<error code") != -1 && AdvancedChartTradingOperationValues.OnErrorCallBack != null)
                        {
                            AdvancedChartTradingOperationValues.OnErrorCallBack();
                        }
                        AdvancedChartTradingOperationValues.OnSuccessCallBack?.Invoke();
                    }
                    break;
                case ChartTradingOperation.None:
                    break;
            }
        }

        /// <summary>
        /// Applies a dragged price to a pending order according to its type, sends the edit, and
        /// reports the result through the callbacks. The error callback runs on an error reply and
        /// the success callback runs afterwards in either case.
        /// </summary>
        private async Task ModifyOrderAsync(Order parentOrder, ChartTradingOperation AdvancedChartTradingOperation, ChartTradingOperationValues AdvancedChartTradingOperationValues)
        {
            var editor = new OrderEditor(parentOrder, VisualPlacedFrom);
            editor.ParentPosition = null;
            if (parentOrder.GetOrderType() == OrderTypeTrailing)
            {
                // For trailing orders the dragged level becomes the new stop price, and the order
                // price is derived from it by Utils.CalculateTrailingPrice using the order's side
                // and ids.
                editor.SetPrice((double)Utils.CalculateTrailingPrice(parentOrder.GetInstrument(), parentOrder.GetUniqOrderIds(), parentOrder.GetSide(), AdvancedChartTradingOperationValues.Value));
                editor.SetNewStopLossPrice(AdvancedChartTradingOperationValues.Value);
            }
            else if (parentOrder.GetOrderType() == OrderTypeStopLimit)
            {
                // A stop-limit moves as a whole: the stop goes to the drag point and the limit
                // moves by the same amount. For stop 50 and limit 50.2 dragged to 51, the limit
                // becomes 51.2.
                editor.SetPrice(parentOrder.GetPrice() + AdvancedChartTradingOperationValues.Value - parentOrder.GetStopPrice());
                editor.SetStopPrice(AdvancedChartTradingOperationValues.Value);
            }
            else
            {
                editor.SetPrice(AdvancedChartTradingOperationValues.Value);
            }

            string errMessage = await editor.SendAsync();
            if (errMessage.IndexOf("<error code") != -1 && AdvancedChartTradingOperationValues.OnErrorCallBack != null)
            {
                AdvancedChartTradingOperationValues.OnErrorCallBack();
            }
            AdvancedChartTradingOperationValues.OnSuccessCallBack?.Invoke();
        }

        /// <summary>
        /// After a user picks a TIF again, exSt takes the current ExpireTime so GetDataFromForm and
        /// later PopulateTifs calls use the chosen expiry. This is skipped while PopulateTifs is
        /// refilling the combo.
        /// </summary>
        protected override void tiffButtonList_OnSameItemSelected(object sender, EventArgs e)
        {
            base.tiffButtonList_OnSameItemSelected(sender, e);
            if (!filling)
            {
                exSt = ExpireTime;
            }
        }

        /// <summary>
        /// Same as the same-item handler: a real user change of TIF stores the current expiry in
        /// exSt, and changes made while filling are ignored.
        /// </summary>
        protected override void tiffButtonList_SelectedIndexChanged(object sender, EventArgs e)
        {
            base.tiffButtonList_SelectedIndexChanged(sender, e);
            if (!filling)
            {
                exSt = ExpireTime;
            }
        }
        #endregion

    }

}
