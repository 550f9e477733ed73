/*
 * Builds a compact order-entry panel on top of NewStyleOrderEntryPanel2. It hides most inherited
 * fields and adds its own buttons: quick market, bid/ask and add-bid/add-ask buttons, and close,
 * reverse and cancel buttons that act on the selected instrument and account. The constructor
 * creates the order buttons before the position and order-mode buttons, and UpdateControls then
 * lays everything out top to bottom by advancing one running y coordinate. RecalculateTotal
 * computes the can-close, can-reverse and can-cancel flags that Tick later copies into button
 * enablement, while ProcessIsTrading refreshes the order-type flags the layout reads. Chart
 * actions arrive through VisualTrading, which turns each chart operation into a new order, a
 * modify request, a close or a cancel, and an optional attached quick-trade bar can supply
 * quantity, expiry and OCO state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using OrderEntry;
using Panels;
using AccountsUi;
using NetTrader;
using App.Gui.Login;
using Ui2;
namespace OrderEntry2 {
    public partial class NewStyleOrderEntryPanel : NewStyleOrderEntryPanel2, VisualTradingController {
        internal override bool CounterpartyIsAllowed {
            get {
                return counterpartyAllowed;
            }
        }
        /// <summary>
        /// The handler is kept in two places: the base class receives it through its own setter,
        /// and the local refreshHandler copy is what RaiseRefresh and OrderModeButton_Click invoke,
        /// so setting null here silences both paths.
        /// </summary>
        public override Localization.RefreshCallback RefreshHandler {
            set {
                base.RefreshHandler = value;
                refreshHandler = value;
            }
        }
        /// <summary>
        /// A null handler makes this a no-op, so callers such as IsSingleOrderMode and
        /// UpdateInterface can raise a refresh before any handler has been attached.
        /// </summary>
        private void RaiseRefresh () {
            if (refreshHandler != null) {
                refreshHandler ();
            }
        }
        /// <summary>
        /// Write-only switch for the single/OCO pair. It does nothing when both buttons already
        /// have Enabled equal to value, so setting the same mode repeatedly raises no extra
        /// refreshes.
        /// </summary>
        public bool IsSingleOrderMode {
            set {
                if (singleOrderButton.Enabled != value || ocoOrderButton.Enabled != value) {
                    // True enables both buttons, checks single and unchecks OCO; false disables
                    // and unchecks both, so neither choice is selected in that state. Example:
                    // setting false while both are enabled leaves all four flags false and raises
                    // exactly one refresh.
                    if (value) {
                        singleOrderButton.Enabled = singleOrderButton.Checked = ocoOrderButton.Enabled = value;
                        ocoOrderButton.Checked = !value;
                    } else {
                        singleOrderButton.Enabled = singleOrderButton.Checked = ocoOrderButton.Enabled = ocoOrderButton.Checked = value;
                    }
                    RaiseRefresh ();
                }
            }
        }
        /// <summary>
        /// Placement source attached to the close, reverse and cancel requests sent from this
        /// panel's own buttons; derived panels can override it to report a different source.
        /// </summary>
        public virtual PlacedFrom PlacedFrom {
            get {
                return PlacedFrom.OrderEntryPanel;
            }
        }
        /// <summary>
        /// The allowed-type flags start true so the quick buttons pass the layout's allowed checks
        /// until ProcessIsTrading replaces the flags with real per-order-type results.
        /// </summary>
        public NewStyleOrderEntryPanel (DataCache app, SessionSettings sessionSettings) : base (app, sessionSettings) {
            isMarketAllowed = true;
            isLimitAllowed = true;
            isStopAllowed = true;
            isStopLimitAllowed = true;
            showTif = true;
            chartPlacedFrom = PlacedFrom.Chart;
            simplifiedMode = true;
            // CreateOrderButtons must run before CreatePositionButtons, because the latter adds
            // the order-mode buttons to orderModePanel, and that panel only exists once
            // CreateOrderButtons has created it.
            CreateOrderButtons ();
            // Hides the inherited fields this compact layout does not use; UpdateControls later
            // re-shows only the order-mode, quantity, product type, TIF and SL/TP rows, each when
            // its own condition holds.
            marketDataControl.Visible = false;
            headerPanel.Visible = false;
            counterpartyCombo.Visible = false;
            marginInfoControl.Visible = false;
            stopPriceLabel.Visible = false;
            expireDatePicker.Visible = false;
            trailingOffsetControl.Visible = false;
            counterpartyLabel.Visible = false;
            expireDateLabel.Visible = false;
            orderModeLabel.Visible = false;
            accountLabel.Visible = false;
            accountCombo.Visible = false;
            instrumentLookup.Visible = false;
            tifCombo.Visible = showTif;
            tifLabel.Visible = showTif;
            productTypeCombo.Visible = false;
            productTypeLabel.Visible = false;
            marginLabel.Visible = false;
            priceLabel.Visible = false;
            priceControl.Visible = false;
            stopPriceLabel.Visible = false;
            stopPriceControl.Visible = false;
            sideSelector.Visible = false;
            instrumentLabel.Visible = false;
            IsNotifyEnabled = false;
            // sltpControl may be null here, so its compact settings are applied only when it
            // exists; UpdateControls and applyControlParamsForSLTP guard it the same way.
            if (sltpControl != null) {
                sltpControl.CompactMode = true;
                sltpControl.ShowTitle = false;
            }
            CreatePositionButtons ();
        }
        /// <summary>
        /// Collects the ids of every position of the selected symbol and account whose position id
        /// is non-empty, then hands the list to the positions panel and afterwards to the account
        /// queries. Any exception is logged rather than thrown back into the click event.
        /// </summary>
        private void ClosePositionsButton_Click (object sender, EventArgs e) {
            try {
                List<string> positionIds = new List<string> ();
                foreach (IPosition position in AppContext2.AppContext.CurrentUser ().DataCache.GetOrderCache ().GetPositions (SelectedSymbol, SelectedAccount)) {
                    if (!string.IsNullOrEmpty (position.GetPositionId ())) {
                        positionIds.Add (position.GetPositionId ());
                    }
                }
                // The positions panel closes whole groups and leaves only the other ids in the list,
                // which are then closed directly through the account queries, with the result
                // reported through the positions panel callback.
                PositionsPanel.ClosePositionsByIds (positionIds, PlacedFrom.Unknown, null);
                // This call passes the panel's own PlacedFrom, while the positions panel call
                // above passes PlacedFrom.Unknown, so the two requests report different sources.
                Orders2.AccountQueries queries = AppContext2.AppContext.CurrentUser ().DataCache.DCache.GetAccountQueries ();
                queries.CloseByIds (positionIds, new Dispatch.ResultCallback (PositionsPanel.ReportCallbackResult), null, PlacedFrom, null, null);
            } catch (Exception ex) {
                Utils.LogException (ex, "NewStyleOrderEntryPanel::ClosePositions");
            }
        }
        /// <summary>
        /// Counts the positions for which PositionsPanel.IsInvalidPosition returns false; that
        /// count decides whether a confirmation is shown and fills the confirmation text.
        /// </summary>
        private void ReversePositionsButton_Click (object sender, EventArgs e) {
            try {
                List<IPosition> positionList = AppContext2.AppContext.CurrentUser ().DataCache.GetOrderCache ().GetPositions (SelectedSymbol, SelectedAccount);
                int num = 0;
                foreach (IPosition position in positionList) {
                    if (!PositionsPanel.IsInvalidPosition (position)) {
                        ++num;
                    }
                }
                // With num counted positions, text becomes the localized reverse message filled
                // with num; when num is 0, text stays null, no dialog is shown and okCancel keeps
                // its Yes default. Example: three counted positions produce the message with "3"
                // and a Yes/No question.
                string text = num == 0 ? null : Localization.Localizer.Get ("positions.reverseError", new string[] {num.ToString ()}, null);
                DialogResult okCancel = DialogResult.Yes;
                if (!string.IsNullOrEmpty (text)) {
                    // Utils.DoNotShowAgain is passed by ref, so a do-not-show-again choice made in
                    // this dialog is written back to that shared setting for later confirmations.
                    okCancel = AdvancedMessageBox.ShowInstrumentDialog (Localization.Localizer.Get ("panel.positions.confirmation.ReverseAllPositions"), Localization.Defaults.GetAppTitle (), MessageBoxButtons.YesNo, ref Utils.DoNotShowAgain, null, null, null, text, true, "");
                }
                // Reversing still needs a Yes answer and at least one position in the list,
                // counted or not. Each position is cast to Order while building the list; a failed
                // cast lands in the catch below and is only logged.
                if (okCancel == DialogResult.Yes && positionList.Count > 0) {
                    List<Order> collection = new List<Order> ();
                    foreach (Order order2 in positionList) {
                        collection.Add (order2);
                    }
                    Orders2.AccountQueries.ReversePositions (collection, PlacedFrom);
                }
            } catch (Exception ex) {
                Utils.LogException (ex, "NewStyleOrderEntryPanel::ReverseAllPositions");
            }
        }
        /// <summary>
        /// One handler serves all three cancel buttons, and sender picks the side filter for
        /// GetOrders: null for cancel-all, 10001 for asks and 10000 for bids, the same codes the
        /// sell and buy click handlers assign to Operation. Any other sender keeps the null default
        /// and so cancels every side.
        /// </summary>
        private void CancelOrdersButton_Click (object sender, EventArgs e) {
            try {
                int? nullable = null;
                if (sender == cancelAllButton) {
                    nullable = null;
                } else if (sender == cancelAsksButton) {
                    nullable = 10001;
                } else if (sender == cancelBidsButton) {
                    nullable = 10000;
                }
                List<string> orderIds = new List<string> ();
                List<Order> orderList = AppContext2.AppContext.CurrentUser ().DataCache.GetOrderCache ().GetOrders (SelectedSymbol, SelectedAccount, nullable, true);
                for (int a = 0; a < orderList.Count; a++) {
                    Order order = orderList [a];
                    // Null entries are skipped so the cast to DataCacheBusinessObject only meets
                    // real orders; the cast itself requires every order in the list to be one.
                    if (order != null) {
                        orderIds.Add (((DataCacheBusinessObject) order).Id);
                    }
                }
                // A request goes out only when at least one id was collected, so a click with no
                // matching orders sends nothing; the result is shown through
                // ShowMessageOnUiThread.
                if (orderIds.Count > 0) {
                    Orders2.AccountQueries cache = AppContext2.AppContext.CurrentUser ().DataCache.DCache.GetAccountQueries ();
                    cache.CancelOrders (orderIds, new Dispatch.ResultCallback (NewStyleOrderEntryPanel2.ShowMessageOnUiThread), null, PlacedFrom);
                }
            } catch (Exception ex) {
                Utils.LogException (ex, "NewStyleOrderEntryPanel::CancelOrders");
            }
        }
        /// <summary>
        /// Recomputes four flags from the order cache for the selected instrument and account:
        /// positions, sell-side orders (10001) and buy-side orders (10000). It does not touch any
        /// button; Tick copies these flags into the buttons' Enabled state, so a change here shows
        /// on the next Tick.
        /// </summary>
        public override void RecalculateTotal () {
            Instrument2 instrument = SelectedSymbol;
            Account account = SelectedAccount;
            List<IPosition> positionList = AppContext2.AppContext.CurrentUser ().DataCache.GetOrderCache ().GetPositions (instrument, account);
            // The order service checks below receive arrays, so each cached list is copied element
            // by element into a new array of the same length.
            IPosition[] positions = new IPosition[positionList.Count];
            for (int i = 0; i < positionList.Count; i++) {
                positions [i] = positionList [i];
            }
            List<Order> list2 = AppContext2.AppContext.CurrentUser ().DataCache.GetOrderCache ().GetOrders (instrument, account, 10001, true);
            Order[] sellOrdersArray = new Order[list2.Count];
            for (int j = 0; j < list2.Count; j++) {
                sellOrdersArray [j] = list2 [j];
            }
            list2 = AppContext2.AppContext.CurrentUser ().DataCache.GetOrderCache ().GetOrders (instrument, account, 10000, true);
            Order[] buyOrdersArray = new Order[list2.Count];
            for (int k = 0; k < list2.Count; k++) {
                buyOrdersArray [k] = list2 [k];
            }
            // Each flag is false unless instrument and account are set and the array is non-empty,
            // and the && order means the order service is only asked in that case. Close passes
            // true as its second argument, reverse passes false.
            canClosePositions = instrument != null && account != null && positions.Length != 0 && AppContext2.OrderService.CanClosePositions (positions, true).IsAllowed;
            canCancelSellOrders = instrument != null && account != null && sellOrdersArray.Length != 0 && AppContext2.OrderService.CanCancelOrders (sellOrdersArray).IsAllowed;
            canCancelBuyOrders = instrument != null && account != null && buyOrdersArray.Length != 0 && AppContext2.OrderService.CanCancelOrders (buyOrdersArray).IsAllowed;
            canReversePositions = instrument != null && account != null && positions.Length != 0 && AppContext2.OrderService.CanReversePositions (positions, false).IsAllowed;
        }
        /// <summary>
        /// Lays out every control top to bottom. marginTop is the running y position: each row puts
        /// its label at marginLeft and its control at xLabelButton with width buttonW, then
        /// advances marginTop by the row height plus separatorMargin. OE_Small switches to a single
        /// column without labels.
        /// </summary>
        public override void UpdateControls () {
            orderTypeLabel.Visible = orderTypeCombo.Visible = false;
            int marginLeft = 12;
            int marginTopUp = 10;
            int labelWidth = 100;
            int buttonsTop = 4;
            int marginTop = marginTopUp;
            // By default the group uses the full width minus 3 and separators the full width; an
            // active panel uses fixed widths of 332 and 335 instead.
            int buttonGroupWidth = Width - 3;
            int separatorWidth = Width;
            if (IsPanelActive) {
                buttonGroupWidth = 332;
                separatorWidth = 335;
            }
            // The button width is what remains after the left margin and the label column, clamped
            // to 100..200. Example: an active panel gives 332 − 12 − 100 = 220, clamped to 200; an
            // inactive panel 200 pixels wide gives 197 − 112 = 85, raised to 100.
            buttonGroupWidth -= marginLeft;
            buttonGroupWidth -= labelWidth;
            int buttonW = buttonGroupWidth;
            if (buttonW < 100) {
                buttonW = 100;
            } else if (buttonW > 200) {
                marginLeft += (buttonW - 200) / 2;
                buttonW = 200;
            }
            // Small mode drops the label column and fixes the button width at 118, replacing the
            // clamped width. Example: small mode gives xLabelButton = 6 + 0 = 6, the normal layout
            // gives 7 + 100 = 107.
            if (OE_Small) {
                labelWidth = 0;
                marginLeft = 6;
                buttonW = 118;
            } else {
                marginLeft = 7;
            }
            int xLabelButton = marginLeft + labelWidth;
            int labelHeight = 25;
            int separatorHeight = 2;
            int separatorMargin = 8;
            if (topSeparator != null) {
                topSeparator.Bounds = new Rectangle (0, 0, separatorWidth, separatorHeight);
            }
            // The order-mode separator and row appear only when OCO is allowed. In small mode the
            // separator is inset by buttonsTop (4) on the x axis and the step after it is 2 + 8 −
            // 3 = 7 pixels instead of 10.
            if (orderModeSeparator != null && isOcoAllowed) {
                if (OE_Small) {
                    orderModeSeparator.Bounds = new Rectangle (buttonsTop, marginTop, separatorWidth, separatorHeight);
                    marginTop += separatorHeight + separatorMargin - 3;
                } else {
                    orderModeSeparator.Bounds = new Rectangle (0, marginTop, separatorWidth, separatorHeight);
                    marginTop += separatorHeight + separatorMargin;
                }
                orderModeSeparator.Visible = true;
            } else if (orderModeSeparator != null) {
                orderModeSeparator.Visible = false;
            }
            if (singleOrderButton != null && ocoOrderButton != null && isOcoAllowed) {
                if (!OE_Small) {
                    orderModeLabel.Bounds = new Rectangle (marginLeft, marginTop, labelWidth, 21);
                    orderModeLabel.Visible = true;
                } else {
                    orderModeLabel.Visible = false;
                }
                // The panel takes the full button width and the single button its left half; OCO
                // starts where single ends and takes the rest, so any odd pixel goes to OCO. OCO's
                // x is read after single's new width is set, so these two lines must stay in this
                // order. Example: buttonW 118 gives 59 and 59.
                orderModePanel.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, singleOrderButton.Height);
                singleOrderButton.Bounds = new Rectangle (singleOrderButton.Location, new Size (buttonW / 2, singleOrderButton.Height));
                ocoOrderButton.Bounds = new Rectangle (singleOrderButton.Location.X + singleOrderButton.Width, ocoOrderButton.Location.Y, buttonW - singleOrderButton.Width, ocoOrderButton.Height);
                marginTop += orderModePanel.Height + separatorMargin;
                orderModePanel.Visible = true;
            } else if (singleOrderButton != null && ocoOrderButton != null) {
                orderModePanel.Visible = false;
            }
            // The quantity block, with product type, TIF and SL/TP beneath it, is shown when any
            // of the five order types tested here passes without the session check; otherwise the
            // else branch hides the whole block.
            if (IsOrderTypeAllowed (10076, false) || IsOrderTypeAllowed (10031, false) || IsOrderTypeAllowed (10030, false) || IsOrderTypeAllowed (10073, false) || IsOrderTypeAllowed (10033, false)) {
                quantityLabel.Visible = quantityControl.Visible = true;
                quantityLabel.Bounds = new Rectangle (marginLeft, marginTop, labelWidth, 21);
                quantityControl.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, quantityControl.Height);
                marginTop += labelHeight + separatorMargin;
                // The product row is 3 pixels tighter than the quantity row: 25 + 8 − 3 = 30
                // pixels instead of 33.
                if (IsProductAllowed) {
                    productTypeLabel.Visible = productTypeCombo.Visible = true;
                    productTypeLabel.Bounds = new Rectangle (marginLeft, marginTop, labelWidth, 21);
                    productTypeCombo.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 21);
                    marginTop += labelHeight + separatorMargin - 3;
                } else {
                    productTypeLabel.Visible = productTypeCombo.Visible = false;
                }
                tifCombo.Visible = tifLabel.Visible = showTif;
                if (showTif) {
                    tifLabel.Bounds = new Rectangle (marginLeft, marginTop, labelWidth, labelHeight);
                    tifCombo.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, labelHeight);
                    marginTop += labelHeight + separatorMargin;
                }
                // SL/TP is placed only once the panel's handle exists (Created). Its height starts
                // at 0 here, and marginTop then advances by whatever Height sltpControl has after
                // its own UpdateControls call.
                if (sltpControl != null && this.Created) {
                    sltpControl.Bounds = new Rectangle (0, marginTop, this.Width, 0);
                    sltpControl.UpdateControls (sltpSettings, OrderEntryEnabled, sltpPriceFormat, sltpOptions, marginLeft, labelWidth, xLabelButton, buttonW, labelHeight, separatorMargin);
                    marginTop += sltpControl.Height;
                }
                // The SL/TP separator follows sltpControl's visibility: it is hidden when the
                // control is hidden, otherwise placed right below it with the usual 10-pixel step.
                if (sltpSeparator != null) {
                    if (!sltpControl.Visible) {
                        sltpSeparator.Visible = false;
                    } else {
                        if (OE_Small) {
                            sltpSeparator.Bounds = new Rectangle (buttonsTop, marginTop, separatorWidth, separatorHeight);
                        } else {
                            sltpSeparator.Bounds = new Rectangle (0, marginTop, separatorWidth, separatorHeight);
                        }
                        marginTop += separatorHeight + separatorMargin;
                        sltpSeparator.Visible = true;
                    }
                }
            } else {
                quantityLabel.Visible = quantityControl.Visible = productTypeLabel.Visible = productTypeCombo.Visible = extraLabel.Visible = false;
                if (sltpControl != null) {
                    sltpControl.Visible = false;
                }
                if (sltpSeparator != null) {
                    sltpSeparator.Visible = false;
                }
                tifCombo.Visible = tifLabel.Visible = false;
            }
            // Visibility flags for the three buy-side (L) and three sell-side (S) quick buttons: 1
            // is the market pair, 2 the buy-ask/sell-bid pair and 3 the add-bid/add-ask pair. In
            // small mode these flags also decide which buttons get stacked further down.
            bool isL1BtnVisible = false;
            bool isL2BtnVisible = false;
            bool isL3BtnVisible = false;
            bool isS1BtnVisible = false;
            bool isS2BtnVisible = false;
            bool isS3BtnVisible = false;
            // Two half-width cells for the normal layout, each half of labelWidth + buttonW minus
            // 5 wide and 26 high. Example: labelWidth 100, buttonW 200 and marginLeft 7 give a
            // left cell at x 9 and a right cell at x 7 + 150 + 7 = 164, both 145 wide.
            Rectangle r_left = new Rectangle (marginLeft + 2, marginTop, (labelWidth + buttonW) / 2 - 5, 26);
            Rectangle r_right = new Rectangle (marginLeft + (labelWidth + buttonW) / 2 + 7, marginTop, (labelWidth + buttonW) / 2 - 5, 26);
            // First pass: a market button is visible only when the show option is on and type
            // 10031, the type the market handlers select, passes IsOrderTypeAllowed without the
            // session check.
            bool btnPlacesIsActive = OE_ShowBuyMarketSellMarket;
            if (sellMarketButton != null) {
                isS1BtnVisible = btnPlacesIsActive ? IsOrderTypeAllowed (10031, false) : false;
                sellMarketButton.Visible = isS1BtnVisible;
            }
            if (buyMarketButton != null) {
                isL1BtnVisible = btnPlacesIsActive ? IsOrderTypeAllowed (10031, false) : false;
                buyMarketButton.Visible = isL1BtnVisible;
            }
            // The second pass can also force the buttons visible when isMarketAllowed, set by
            // ProcessIsTrading with the session check, is true. In normal mode sell takes the
            // right cell and buy the left, swapped when Utils.SellButtonsOnLeft. The row advances
            // 34 pixels (26 plus 8) only after the buy button, so each pair shares one row; small
            // mode only sets the flag.
            if (OE_ShowBuyMarketSellMarket) {
                if (sellMarketButton != null && (isMarketAllowed || isS1BtnVisible)) {
                    if (OE_Small) {
                        isS1BtnVisible = true;
                    } else {
                        sellMarketButton.Bounds = !Utils.SellButtonsOnLeft ? r_right : r_left;
                    }
                    sellMarketButton.Visible = true;
                }
                if (buyMarketButton != null && (isMarketAllowed || isL1BtnVisible)) {
                    if (OE_Small) {
                        isL1BtnVisible = true;
                    } else {
                        buyMarketButton.Bounds = !Utils.SellButtonsOnLeft ? r_left : r_right;
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    buyMarketButton.Visible = true;
                }
            }
            // Same two-pass rule for the bid/ask pair, using type 10030, the type the bid/ask
            // handlers select, and isLimitAllowed for the forced visibility.
            bool btnAskActive = OE_ShowSellBidBuyASk;
            if (sellBidButton != null) {
                isS2BtnVisible = btnAskActive ? IsOrderTypeAllowed (10030, false) : false;
                sellBidButton.Visible = isS2BtnVisible;
            }
            if (buyAskButton != null) {
                isL2BtnVisible = btnAskActive ? IsOrderTypeAllowed (10030, false) : false;
                buyAskButton.Visible = isL2BtnVisible;
            }
            if (OE_ShowSellBidBuyASk) {
                if (sellBidButton != null && (isLimitAllowed || isS2BtnVisible)) {
                    if (OE_Small) {
                        isS2BtnVisible = true;
                    } else {
                        sellBidButton.Bounds = !Utils.SellButtonsOnLeft ? r_right : r_left;
                    }
                    sellBidButton.Visible = true;
                }
                if (buyAskButton != null && (isLimitAllowed || isL2BtnVisible)) {
                    if (OE_Small) {
                        isL2BtnVisible = true;
                    } else {
                        buyAskButton.Bounds = !Utils.SellButtonsOnLeft ? r_left : r_right;
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    buyAskButton.Visible = true;
                }
            }
            // The add pair follows the same rule, also keyed on type 10030 and isLimitAllowed; in
            // normal mode add-ask goes where the sell buttons go and add-bid where the buy buttons
            // go.
            bool addButtonsActive = OE_AddBidAddAsk;
            if (addAskButton != null) {
                isS3BtnVisible = addButtonsActive ? IsOrderTypeAllowed (10030, false) : false;
                addAskButton.Visible = isS3BtnVisible;
            }
            if (addBidButton != null) {
                isL3BtnVisible = addButtonsActive ? IsOrderTypeAllowed (10030, false) : false;
                addBidButton.Visible = isL3BtnVisible;
            }
            if (OE_AddBidAddAsk) {
                if (addAskButton != null && (isLimitAllowed || isS3BtnVisible)) {
                    if (OE_Small) {
                        isS3BtnVisible = true;
                    } else {
                        addAskButton.Bounds = !Utils.SellButtonsOnLeft ? r_right : r_left;
                    }
                    addAskButton.Visible = true;
                }
                if (addBidButton != null && (isLimitAllowed || isL3BtnVisible)) {
                    if (OE_Small) {
                        isL3BtnVisible = true;
                    } else {
                        addBidButton.Bounds = !Utils.SellButtonsOnLeft ? r_left : r_right;
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    addBidButton.Visible = true;
                }
            }
            // Small mode stacks the visible quick buttons in one column at xLabelButton, 34 pixels
            // apart. Without SellButtonsOnLeft the order is add-ask, sell-bid, sell-market,
            // divider, buy-market, buy-ask, add-bid, so both market buttons sit next to the
            // divider; with it the buys come first in reverse order and the sells follow.
            if (OE_Small) {
                if (!Utils.SellButtonsOnLeft) {
                    if (isS3BtnVisible) {
                        addAskButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    if (isS2BtnVisible) {
                        sellBidButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    if (isS1BtnVisible) {
                        sellMarketButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    // The divider between the sell and buy groups appears only when at least one
                    // sell button is visible, 5 pixels below the last stacked button, and adds the
                    // usual 10-pixel step after itself.
                    if (buttonsSeparator != null) {
                        if (isS3BtnVisible || isS2BtnVisible || isS1BtnVisible) {
                            marginTop += 5;
                            buttonsSeparator.Bounds = new Rectangle (buttonsTop, marginTop, separatorWidth, separatorHeight);
                            buttonsSeparator.Visible = true;
                            marginTop += separatorHeight + separatorMargin;
                        } else {
                            buttonsSeparator.Visible = false;
                        }
                    }
                    if (isL1BtnVisible) {
                        buyMarketButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                    }
                    if (isL2BtnVisible) {
                        buyAskButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                    }
                    if (isL3BtnVisible) {
                        addBidButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                    }
                } else {
                    if (isL3BtnVisible) {
                        addBidButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                    }
                    if (isL2BtnVisible) {
                        buyAskButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                    }
                    if (isL1BtnVisible) {
                        buyMarketButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                    }
                    if (buttonsSeparator != null) {
                        if (isS3BtnVisible || isS2BtnVisible || isS1BtnVisible) {
                            marginTop += 5;
                            buttonsSeparator.Bounds = new Rectangle (buttonsTop, marginTop, separatorWidth, separatorHeight);
                            buttonsSeparator.Visible = true;
                            marginTop += separatorHeight + separatorMargin;
                        } else {
                            buttonsSeparator.Visible = false;
                        }
                    }
                    if (isS1BtnVisible) {
                        sellMarketButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    if (isS2BtnVisible) {
                        sellBidButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                    if (isS3BtnVisible) {
                        addAskButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 26);
                        marginTop += 34;
                        r_left.Y = marginTop;
                        r_right.Y = marginTop;
                    }
                }
            } else {
                // The normal layout places buys and sells side by side in shared rows, so the
                // divider between the groups is hidden.
                if (buttonsSeparator != null) {
                    buttonsSeparator.Visible = false;
                }
                if (spareSeparator != null) {
                    spareSeparator.Visible = false;
                }
            }
            if (spareSeparator != null) {
                spareSeparator.Visible = false;
            }
            // The separator above the position and cancel buttons is shown whenever it exists,
            // with the same small-mode inset and tighter 7-pixel step used for the order-mode
            // separator.
            if (positionButtonsSeparator != null) {
                if (OE_Small) {
                    positionButtonsSeparator.Bounds = new Rectangle (buttonsTop, marginTop, separatorWidth, separatorHeight);
                    marginTop += separatorHeight + separatorMargin - 3;
                } else {
                    positionButtonsSeparator.Bounds = new Rectangle (0, marginTop, separatorWidth, separatorHeight);
                    marginTop += separatorHeight + separatorMargin;
                }
                positionButtonsSeparator.Visible = true;
            }
            // In small mode each shown position or cancel button gets its own 25-pixel row with a
            // 33-pixel step, in the order close, reverse, cancel bids, cancel asks, cancel all;
            // hidden buttons take no space.
            if (OE_Small) {
                if (closePositionsButton != null) {
                    if (showClosePositionsButton) {
                        closePositionsButton.Visible = true;
                        closePositionsButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 25);
                        marginTop += 33;
                    } else {
                        closePositionsButton.Visible = false;
                    }
                }
                if (reversePositionsButton != null) {
                    if (showReversePositionsButton) {
                        reversePositionsButton.Visible = true;
                        reversePositionsButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 25);
                        marginTop += 33;
                    } else {
                        reversePositionsButton.Visible = false;
                    }
                }
                if (cancelBidsButton != null) {
                    if (showCancelBidsButton) {
                        cancelBidsButton.Visible = true;
                        cancelBidsButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 25);
                        marginTop += 33;
                    } else {
                        cancelBidsButton.Visible = false;
                    }
                }
                if (cancelAsksButton != null) {
                    if (showCancelAsksButton) {
                        cancelAsksButton.Visible = true;
                        cancelAsksButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 25);
                        marginTop += 33;
                    } else {
                        cancelAsksButton.Visible = false;
                    }
                }
                if (cancelAllButton != null) {
                    if (showCancelAllButton) {
                        cancelAllButton.Visible = true;
                        cancelAllButton.Bounds = new Rectangle (xLabelButton, marginTop, buttonW, 25);
                        marginTop += 33;
                    } else {
                        cancelAllButton.Visible = false;
                    }
                }
            } else {
                // The normal layout pairs them: close takes the left cell when reverse is shown
                // and the right cell when alone, while reverse always takes the right cell. One
                // 33-pixel step covers the row when either button is shown.
                if (closePositionsButton != null) {
                    if (showClosePositionsButton) {
                        closePositionsButton.Visible = true;
                        closePositionsButton.Bounds = new Rectangle (showReversePositionsButton ? r_left.X : r_right.X, marginTop, showReversePositionsButton ? r_left.Width : r_right.Width, 25);
                    } else {
                        closePositionsButton.Visible = false;
                    }
                }
                if (reversePositionsButton != null) {
                    if (showReversePositionsButton) {
                        reversePositionsButton.Visible = true;
                        reversePositionsButton.Bounds = new Rectangle (r_right.X, marginTop, r_right.Width, 25);
                    } else {
                        reversePositionsButton.Visible = false;
                    }
                }
                if (showReversePositionsButton || showClosePositionsButton) {
                    marginTop += 33;
                }
                // Cancel bids and cancel asks pair the same way as close and reverse, with asks
                // fixed in the right cell; cancel all then sits alone in the right cell on its own
                // row.
                if (cancelBidsButton != null) {
                    if (showCancelBidsButton) {
                        cancelBidsButton.Visible = true;
                        cancelBidsButton.Bounds = new Rectangle (showCancelAsksButton ? r_left.X : r_right.X, marginTop, showCancelAsksButton ? r_left.Width : r_right.Width, 25);
                    } else {
                        cancelBidsButton.Visible = false;
                    }
                }
                if (cancelAsksButton != null) {
                    if (showCancelAsksButton) {
                        cancelAsksButton.Visible = true;
                        cancelAsksButton.Bounds = new Rectangle (r_right.X, marginTop, r_right.Width, 25);
                    } else {
                        cancelAsksButton.Visible = false;
                    }
                }
                if (showCancelBidsButton || showCancelAsksButton) {
                    marginTop += 33;
                }
                if (cancelAllButton != null) {
                    if (showCancelAllButton) {
                        cancelAllButton.Visible = true;
                        cancelAllButton.Bounds = new Rectangle (r_right.X, marginTop, r_right.Width, 25);
                        marginTop += 33;
                    } else {
                        cancelAllButton.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the TIF list for orderType and reselects a value. populatingTifs stays true for
        /// the whole rebuild, so the TIF selection handlers at the end of the class skip their
        /// update and don't overwrite selectedExpireTime while items change.
        /// </summary>
        protected override void PopulateTifs (int orderType, Instrument2 instrument, string Account, int? currentTif = null, bool setExpireTime = true) {
            populatingTifs = true;
            ArrayListCustom tiffList = new ArrayListCustom ();
            int tif = Localization.Defaults.ParseTif (Utils.DefaultTifName).Item1;
            int defaultTif = Utils.GetDefaultTif (orderType, instrument);
            DateTime defaultExpireTime = Utils.GetDefaultExpireTime (orderType, Utils.DefaultExpireDays, Utils.DefaultExpireHour, Utils.DefaultExpireMinute, instrument);
            // The preferred TIF is currentTif, or else the default for the order type and
            // instrument, but a selection already in the combo wins over both, so the user's pick
            // survives a repopulation when the new list still offers it.
            tif = currentTif.HasValue ? currentTif.Value : Utils.GetDefaultTif (orderType, instrument);
            if (tifCombo.SelectedItem != null) {
                tif = (int) ((Utils.ComboItem) tifCombo.SelectedItem).value;
            }
            tifCombo.Items.Clear ();
            try {
                PopulateTifList (tiffList, instrument, SelectedAccount, orderType);
                tifCombo.Items = tiffList;
                // An attached quick-trade bar receives the same list with the default TIF and
                // default expire time, keeping its TIF options in step with the panel's.
                if (attachedQuantityBar != null) {
                    attachedQuantityBar.PopulateTifOptions (tiffList, defaultTif, defaultExpireTime, null, setExpireTime);
                }
                // Falls back to the first entry when the preferred value is not in the new list;
                // an empty list leaves nothing selected.
                if (!ComboHelper.SelectByValue (tifCombo, tif) && tifCombo.Items.Count > 0) {
                    tifCombo.SelectedIndex = 0;
                }
                // The default expire time is applied only when the caller allows it and either no
                // expiry has been chosen yet (MinValue) or the instrument is a future whose
                // LastTradeDate is earlier than the chosen expiry; even then, only when the
                // selected TIF value is 11003 or 11005.
                setExpireTime = setExpireTime && (selectedExpireTime == DateTime.MinValue || (instrument.isFutureSymbol () && instrument.LastTradeDate < selectedExpireTime));
                if (setExpireTime && tifCombo.SelectedItem != null) {
                    if ((int) ((Utils.ComboItem) tifCombo.SelectedItem).value == 11003 || (int) ((Utils.ComboItem) tifCombo.SelectedItem).value == 11005) {
                        selectedExpireTime = defaultExpireTime;
                    }
                }
            } catch (Exception) {
            } finally {
                NewStyleOrderEntryPanel2.ApplyTifDateText (selectedExpireTime, tifCombo);
                populatingTifs = false;
            }
            tifCombo.Refresh ();
        }
        /// <summary>
        /// Fills tiffList with the values of Localization.Defaults.TifValues that are allowed for
        /// this instrument. The list stays empty when orderType has no rules or its rules reject
        /// the instrument and account. A TIF is kept when allowed for orderType or for any of the
        /// five fixed types tested, and its label comes from TifKeys at the same index, so the two
        /// arrays must line up.
        /// </summary>
        public static void PopulateTifList (ArrayListCustom tiffList, Instrument2 instrument, Account account, int orderType) {
            OrderType2 instrumentRules = AppContext2.AppContext.CurrentUser ().DataCache.OrderTypes.Find (orderType);
            if (instrumentRules == null || !instrumentRules.IsAllowed (new Calendar.AdvancedOrderParams {Instrument = instrument, Account = account})) {
                return;
            }
            for (int a = 0; a < Localization.Defaults.TifValues.Length; a++) {
                int type = Localization.Defaults.TifValues [a];
                if (IOrderProcessor.IsTifAllowed (instrument, type, orderType) || IOrderProcessor.IsTifAllowed (instrument, type, 10031) || IOrderProcessor.IsTifAllowed (instrument, type, 10030) || IOrderProcessor.IsTifAllowed (instrument, type, 10073) || IOrderProcessor.IsTifAllowed (instrument, type, 10033) || IOrderProcessor.IsTifAllowed (instrument, type, 10076)) {
                    tiffList.Add (new Utils.ComboItem (Localization.Localizer.Get (Localization.Defaults.TifKeys [a]), type));
                }
            }
        }
        /// <summary>
        /// After the base update, recolors each separator that exists from the current palette. The
        /// top separator only gets a top line color, taken from the chart background; every other
        /// separator gets the window background plus the top and bottom separator colors.
        /// </summary>
        public override void ThemeChanged () {
            base.ThemeChanged ();
            if (topSeparator != null) {
                topSeparator.Line.SetTopColor (AppContext2.ThemeManager.Current2 ().ThemePalette.Chart_BackgroundColor);
            }
            if (buttonsSeparator != null) {
                buttonsSeparator.BackColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_BackgroundColor;
                buttonsSeparator.Line.SetTopColor (AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorTopColor);
                buttonsSeparator.Line.BottomColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorBottomColor;
            }
            if (positionButtonsSeparator != null) {
                positionButtonsSeparator.BackColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_BackgroundColor;
                positionButtonsSeparator.Line.SetTopColor (AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorTopColor);
                positionButtonsSeparator.Line.BottomColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorBottomColor;
            }
            if (spareSeparator != null) {
                spareSeparator.BackColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_BackgroundColor;
                spareSeparator.Line.SetTopColor (AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorTopColor);
                spareSeparator.Line.BottomColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorBottomColor;
            }
            if (sltpSeparator != null) {
                sltpSeparator.BackColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_BackgroundColor;
                sltpSeparator.Line.SetTopColor (AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorTopColor);
                sltpSeparator.Line.BottomColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorBottomColor;
            }
            if (orderModeSeparator != null) {
                orderModeSeparator.BackColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_BackgroundColor;
                orderModeSeparator.Line.SetTopColor (AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorTopColor);
                orderModeSeparator.Line.BottomColor = AppContext2.ThemeManager.Current2 ().ThemePalette.Window_SeparatorBottomColor;
            }
        }
        /// <summary>
        /// Reapplies texts and tooltips after a language change. Testing one button per group is
        /// enough because CreatePositionButtons creates all five position buttons together and
        /// CreateOrderButtons creates all six quick buttons together. The OCO button keeps its
        /// fixed "OCO" text and only gets its tooltip.
        /// </summary>
        public override void Localize () {
            base.Localize ();
            if (closePositionsButton != null) {
                closePositionsButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.closePosButton");
                reversePositionsButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.reversePosButton");
                cancelAllButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.cancelAllButton");
                cancelAsksButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.cancelAsksButton");
                cancelBidsButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.cancelBidsButton");
                closePositionsButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.closePosButton.tooltip");
                reversePositionsButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.reversePosButton.tooltip");
                cancelAllButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.cancelAllButton.tooltip");
                cancelAsksButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.cancelAsksButton.tooltip");
                cancelBidsButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.cancelBidsButton.tooltip");
            }
            if (sellMarketButton != null) {
                sellMarketButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.SellMarketButton");
                buyMarketButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.BuyMarketButton");
                sellBidButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.SellBidButton");
                buyAskButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.BuyAskButton");
                addAskButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.AddAskButton");
                addBidButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.AddBitButton");
                sellMarketButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.SellMarketButton.ToolTip");
                buyMarketButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.BuyMarketButton.ToolTip");
                sellBidButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.SellBidButton.ToolTip");
                buyAskButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.BuyAskButton.ToolTip");
                addAskButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.AddAskButton.ToolTip");
                addBidButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.AddBitButton.ToolTip");
            }
            if (singleOrderButton != null) {
                singleOrderButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.singleOrderRadio");
                singleOrderButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.singleOrderRadio.descr");
            }
            if (ocoOrderButton != null) {
                ocoOrderButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.ocoOrderButton.descr");
            }
        }
        public override bool SlTpOffsetMode {
            get {
                return true;
            }
        }
        /// <summary>
        /// Adds "quickOCO" = true to the base price table when OCO is chosen. Without a bar, the
        /// panel's own OCO button must be checked and isOcoAllowed true; with a bar, the bar's OCO
        /// state and IsOcoTypeAllowed decide and the panel's button is ignored. Otherwise the key
        /// is left absent rather than set to false.
        /// </summary>
        public override Hashtable GetPrices () {
            Hashtable prices = base.GetPrices ();
            if (attachedQuantityBar == null) {
                if (ocoOrderButton != null && ocoOrderButton.Checked && isOcoAllowed) {
                    prices ["quickOCO"] = true;
                }
            } else if (attachedQuantityBar.IsOcoChecked && IsOcoTypeAllowed ()) {
                prices ["quickOCO"] = true;
            }
            return prices;
        }
        /// <summary>
        /// Layout runs before the theme update, so the separators are recolored after their bounds
        /// and visibility have been set.
        /// </summary>
        public override void ChartMode () {
            UpdateControls ();
            ThemeChanged ();
        }
        /// <summary>
        /// Empty overrides: the constructor hides the margin and market data controls, and their
        /// base initialization is skipped.
        /// </summary>
        protected override void InitializeMarginInfoControl () {}
        protected override void InitializeMarketDataControl () {}
        /// <summary>
        /// Forwards the SL/TP values together with the panel's sltpMode, always passing true as the
        /// second argument; nothing happens when sltpControl is null.
        /// </summary>
        protected override void applyControlParamsForSLTP (Dictionary<string, ControlParam> controlsParams, decimal offsetSL, decimal? offsetSLL, decimal offsetTP, InterfaceUpdateKind updateToDefaultValue, OrderModels.PriceTargetValues holder) {
            if (sltpControl != null) {
                sltpControl.ApplyControlParams (controlsParams, true, offsetSL, offsetSLL, offsetTP, sltpMode, updateToDefaultValue, holder);
            }
        }
        /// <summary>
        /// After the base applies the parameters, an attached bar is rebound to the current
        /// instrument, account and session settings so it reflects the same selection as the panel.
        /// </summary>
        public override void ApplyControlsParamsTable (Dictionary<string, ControlParam> controlsParams, InterfaceUpdateKind updateToDefaultValue) {
            base.ApplyControlsParamsTable (controlsParams, updateToDefaultValue);
            if (attachedQuantityBar != null) {
                attachedQuantityBar.BindOrderEntry (GetInstrument (), GetAccount (), sessionSettings);
            }
        }
        /// <summary>
        /// Marks the order as placed from the order entry panel only when the table has a
        /// "placedfrom" entry that isn't QuickTradePanel; a missing key or a quick-trade source
        /// leaves orderData unchanged. The cast requires the stored value to be a PlacedFrom.
        /// </summary>
        protected override void SetPlaceFrom (Hashtable hash) {
            if (hash.ContainsKey ("placedfrom") && (PlacedFrom) hash ["placedfrom"] != PlacedFrom.QuickTradePanel) {
                orderData.SetPlacedFrom (PlacedFrom.OrderEntryPanel);
            }
        }
        /// <summary>
        /// Refreshes the five allowed-type flags with the session check, then enables or disables
        /// the quick buttons. ocoDisabled overrides the OCO check. The returned state is the last
        /// trading check made, the one for 10030, or the default state when the quick buttons don't
        /// exist.
        /// </summary>
        protected override AppContext2.MenuState ProcessIsTrading (Instrument2 symb, List<Account> accs) {
            isOcoAllowed = !ocoDisabled && IsOrderTypeAllowed (10076, true);
            isMarketAllowed = IsOrderTypeAllowed (10031, true);
            isLimitAllowed = IsOrderTypeAllowed (10030, true);
            isStopAllowed = IsOrderTypeAllowed (10073, true);
            isStopLimitAllowed = IsOrderTypeAllowed (10033, true);
            AppContext2.MenuState advRights = AppContext2.MenuState.CreateDefault ();
            if (sellMarketButton != null) {
                // Both market buttons share a single 10031 check and show the same reason text
                // when disabled.
                advRights = AppContext2.OrderService.CheckTradingAllowed (accs, symb, 10031, orderData.TradingMode, -1, -1, -1, false, false, false, true, null, true, false);
                sellMarketButton.SetEnabilityByIsAllowed (advRights.IsAllowed, advRights.GetReason ());
                buyMarketButton.SetEnabilityByIsAllowed (advRights.IsAllowed, advRights.GetReason ());
                advRights = AppContext2.OrderService.CheckTradingAllowed (accs, symb, 10030, orderData.TradingMode, -1, -1, -1, false, false, false, true, null, true, false);
                AppContext2.MenuState advRightsBuyChart = advRights;
                AppContext2.MenuState advRightsSellChart = advRights;
                // The per-side chart checks run only when the 10030 check passes and spreadPlan
                // exists; otherwise both sides reuse the 10030 result. A null spreadPlan disables
                // all four limit buttons whatever the checks return.
                if (advRights.IsAllowed && spreadPlan != null) {
                    advRightsBuyChart = AppContext2.OrderService.CheckChartTradingAllowed (symb, AppContext2.OrderService.OrderSide.Buy);
                    advRightsSellChart = AppContext2.OrderService.CheckChartTradingAllowed (symb, AppContext2.OrderService.OrderSide.Sell);
                }
                sellBidButton.SetEnabilityByIsAllowed (advRightsSellChart.IsAllowed && spreadPlan != null, advRightsSellChart.GetReason ());
                buyAskButton.SetEnabilityByIsAllowed (advRightsBuyChart.IsAllowed && spreadPlan != null, advRightsBuyChart.GetReason ());
                // The add-ask button shares the buy-side check and the add-bid button the sell-side
                // one: these check the ask and the bid quote, the price each click sends.
                addAskButton.SetEnabilityByIsAllowed (advRightsBuyChart.IsAllowed && spreadPlan != null, advRightsBuyChart.GetReason ());
                addBidButton.SetEnabilityByIsAllowed (advRightsSellChart.IsAllowed && spreadPlan != null, advRightsSellChart.GetReason ());
            }
            return advRights;
        }
        /// <summary>
        /// Quantity, original quantity and expiry come from the bar only when a bar is attached and
        /// the order was placed from the quick-trade panel; the early return keeps
        /// selectedExpireTime from overwriting the bar's expiry. In every other case the panel's
        /// selectedExpireTime is used.
        /// </summary>
        protected override void GetDataFromForm () {
            base.GetDataFromForm ();
            if (attachedQuantityBar != null && orderData.GetPlacedFrom () == PlacedFrom.QuickTradePanel) {
                orderData.SetQuantity (attachedQuantityBar.Quantity);
                orderData.SetOriginalQuantity (attachedQuantityBar.Quantity);
                orderData.SetExpireTime (attachedQuantityBar.ExpireTime);
                return;
            }
            orderData.SetExpireTime (selectedExpireTime);
        }
        /// <summary>
        /// Copies the flags computed by RecalculateTotal into the buttons on each tick. Cancel all
        /// is enabled when either side can be cancelled, cancel bids follows the buy-side flag and
        /// cancel asks the sell-side flag.
        /// </summary>
        public override void Tick () {
            base.Tick ();
            if (closePositionsButton != null) {
                closePositionsButton.Enabled = canClosePositions;
                reversePositionsButton.Enabled = canReversePositions;
                cancelAllButton.Enabled = canCancelSellOrders || canCancelBuyOrders;
                cancelBidsButton.Enabled = canCancelBuyOrders;
                cancelAsksButton.Enabled = canCancelSellOrders;
            }
        }
        /// <summary>
        /// The bar's event subscription is removed before base disposal, so the bar holds no
        /// handler pointing at a disposed panel.
        /// </summary>
        protected override void Dispose (bool disposing) {
            if (attachedQuantityBar != null) {
                DetachQuantityBar (attachedQuantityBar);
            }
            base.Dispose (disposing);
        }
        /// <summary>
        /// Shared handler for the single/OCO buttons and the bar's OcoCheckedChanged event. The
        /// group toggles the pair when Group is set, and refresh fires only if the clicked button
        /// is checked afterwards. A sender that isn't an AdvancedButton is ignored.
        /// </summary>
        private void OrderModeButton_Click (object sender, EventArgs e) {
            AdvancedButton button = sender as AdvancedButton;
            if (button != null) {
                if (button.Group != null) {
                    button.Group.ClickButton (button);
                }
                if (refreshHandler != null && button.Checked) {
                    refreshHandler ();
                }
            }
        }
        /// <summary>
        /// Each limit handler sets the side, selects type 10030 and the spread-adjusted quote
        /// price, then calls placeOrderButton_Click so the order goes through the normal place
        /// path. This one sends Operation 10000 at the bid; with no instrument data or last quote,
        /// nothing happens.
        /// </summary>
        private void AddBidButton_Click (object sender, EventArgs e) {
            if (instrumentData != null && instrumentData.LastQuote != null) {
                Operation = 10000;
                SelectOrderTypeItem (10030);
                SetPriceProperty ((decimal) instrumentData.LastQuote.BidSpread (spreadPlan, instrumentData));
                placeOrderButton_Click (placeOrderButton, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Same steps as AddBidButton_Click, but with Operation 10001 at the spread-adjusted ask.
        /// </summary>
        private void AddAskButton_Click (object sender, EventArgs e) {
            if (instrumentData != null && instrumentData.LastQuote != null) {
                Operation = 10001;
                SelectOrderTypeItem (10030);
                SetPriceProperty ((decimal) instrumentData.LastQuote.AskSpread (spreadPlan, instrumentData));
                placeOrderButton_Click (placeOrderButton, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Operation 10000 at the spread-adjusted ask, through the same place path.
        /// </summary>
        private void BuyAskButton_Click (object sender, EventArgs e) {
            if (instrumentData != null && instrumentData.LastQuote != null) {
                Operation = 10000;
                SelectOrderTypeItem (10030);
                SetPriceProperty ((decimal) instrumentData.LastQuote.AskSpread (spreadPlan, instrumentData));
                placeOrderButton_Click (placeOrderButton, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Operation 10001 at the spread-adjusted bid, through the same place path.
        /// </summary>
        private void SellBidButton_Click (object sender, EventArgs e) {
            if (instrumentData != null && instrumentData.LastQuote != null) {
                Operation = 10001;
                SelectOrderTypeItem (10030);
                SetPriceProperty ((decimal) instrumentData.LastQuote.BidSpread (spreadPlan, instrumentData));
                placeOrderButton_Click (placeOrderButton, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The market handlers set no price and need no quote check: they set the side and type
        /// 10031 and reuse the place path.
        /// </summary>
        private void BuyMarketButton_Click (object sender, EventArgs e) {
            Operation = 10000;
            SelectOrderTypeItem (10031);
            placeOrderButton_Click (placeOrderButton, EventArgs.Empty);
        }
        private void SellMarketButton_Click (object sender, EventArgs e) {
            Operation = 10001;
            SelectOrderTypeItem (10031);
            placeOrderButton_Click (placeOrderButton, EventArgs.Empty);
        }
        /// <summary>
        /// Creates the top separator, the order-mode panel, the six quick buttons and five 273 by 2
        /// separators, adding each to Controls; UpdateControls later sets their bounds and
        /// visibility. Sell and add-ask use the sell style, buy and add-bid the buy style, and
        /// TabStop is off so tabbing skips the order-placing buttons.
        /// </summary>
        private void CreateOrderButtons () {
            tifCombo.TooltipDirection = TooltipDirection2.Right;
            topSeparator = new AdvancedPanel ();
            topSeparator.Height = 1;
            this.Controls.Add (topSeparator);
            orderModePanel = new Panel ();
            this.Controls.Add (orderModePanel);
            orderModePanel.TabStop = false;
            sellMarketButton = new AdvancedButton () {IsTradingButton = true};
            sellMarketButton.AdvancedButtonStyle = AdvancedButtonStyle.SellButtonCenter;
            sellMarketButton.TooltipDirection = TooltipDirection2.Right;
            sellMarketButton.Click += new EventHandler (SellMarketButton_Click);
            sellMarketButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.SellMarketButton");
            sellMarketButton.TabStop = false;
            this.Controls.Add (sellMarketButton);
            buyMarketButton = new AdvancedButton () {IsTradingButton = true};
            buyMarketButton.AdvancedButtonStyle = AdvancedButtonStyle.BuyButtonCenter;
            buyMarketButton.TooltipDirection = TooltipDirection2.Right;
            buyMarketButton.Click += new EventHandler (BuyMarketButton_Click);
            buyMarketButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.BuyMarketButton");
            buyMarketButton.TabStop = false;
            this.Controls.Add (buyMarketButton);
            sellBidButton = new AdvancedButton () {IsTradingButton = true};
            sellBidButton.AdvancedButtonStyle = AdvancedButtonStyle.SellButtonCenter;
            sellBidButton.TooltipDirection = TooltipDirection2.Right;
            sellBidButton.Click += new EventHandler (SellBidButton_Click);
            sellBidButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.SellBidButton");
            sellBidButton.TabStop = false;
            this.Controls.Add (sellBidButton);
            buyAskButton = new AdvancedButton () {IsTradingButton = true};
            buyAskButton.AdvancedButtonStyle = AdvancedButtonStyle.BuyButtonCenter;
            buyAskButton.TooltipDirection = TooltipDirection2.Right;
            buyAskButton.Click += new EventHandler (BuyAskButton_Click);
            buyAskButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.BuyAskButton");
            buyAskButton.TabStop = false;
            this.Controls.Add (buyAskButton);
            addAskButton = new AdvancedButton () {IsTradingButton = true};
            addAskButton.AdvancedButtonStyle = AdvancedButtonStyle.SellButtonCenter;
            addAskButton.TooltipDirection = TooltipDirection2.Right;
            addAskButton.Click += new EventHandler (AddAskButton_Click);
            addAskButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.AddAskButton");
            addAskButton.TabStop = false;
            this.Controls.Add (addAskButton);
            addBidButton = new AdvancedButton () {IsTradingButton = true};
            addBidButton.AdvancedButtonStyle = AdvancedButtonStyle.BuyButtonCenter;
            addBidButton.TooltipDirection = TooltipDirection2.Right;
            addBidButton.Click += new EventHandler (AddBidButton_Click);
            addBidButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.AddBitButton");
            addBidButton.TabStop = false;
            this.Controls.Add (addBidButton);
            orderModeSeparator = new AdvancedPanel ();
            orderModeSeparator.Size = new Size (273, 2);
            orderModeSeparator.TabStop = false;
            this.Controls.Add (orderModeSeparator);
            sltpSeparator = new AdvancedPanel ();
            sltpSeparator.Size = new Size (273, 2);
            sltpSeparator.TabStop = false;
            this.Controls.Add (sltpSeparator);
            spareSeparator = new AdvancedPanel ();
            spareSeparator.Size = new Size (273, 2);
            spareSeparator.TabStop = false;
            this.Controls.Add (spareSeparator);
            buttonsSeparator = new AdvancedPanel ();
            buttonsSeparator.Size = new Size (273, 2);
            buttonsSeparator.TabStop = false;
            this.Controls.Add (buttonsSeparator);
            positionButtonsSeparator = new AdvancedPanel ();
            positionButtonsSeparator.Size = new Size (273, 2);
            positionButtonsSeparator.TabStop = false;
            this.Controls.Add (positionButtonsSeparator);
        }
        /// <summary>
        /// Static and returns the pair through out parameters, with Checked_Changed wired to both
        /// Click events. Single starts checked and OCO is placed right after single's 49-pixel
        /// width. The AdvancedButtonGroup built over the pair is not stored here;
        /// OrderModeButton_Click calls ClickButton through each button's Group property.
        /// </summary>
        public static void CreateOrderModeButtons (out AdvancedButton singleOrderButton, out AdvancedButton ocoOrderButton, EventHandler Checked_Changed) {
            singleOrderButton = new AdvancedButton ();
            singleOrderButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.singleOrderRadio");
            singleOrderButton.AdvancedButtonStyle = AdvancedButtonStyle.GroupItem;
            singleOrderButton.GroupLocation = AdvancedButtonGroupLocation.LeftSide;
            singleOrderButton.Size = new Size (49, 21);
            singleOrderButton.Checked = true;
            singleOrderButton.Click += new EventHandler (Checked_Changed);
            singleOrderButton.TabStop = true;
            singleOrderButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.singleOrderRadio.descr");
            ocoOrderButton = new AdvancedButton ();
            ocoOrderButton.Text = "OCO";
            ocoOrderButton.AdvancedButtonStyle = AdvancedButtonStyle.GroupItem;
            ocoOrderButton.GroupLocation = AdvancedButtonGroupLocation.RightSide;
            ocoOrderButton.Size = new Size (49, 21);
            ocoOrderButton.Click += new EventHandler (Checked_Changed);
            ocoOrderButton.TabStop = true;
            ocoOrderButton.Location = new Point (singleOrderButton.Location.X + singleOrderButton.Width, ocoOrderButton.Location.Y);
            ocoOrderButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.ocoOrderButton.descr");
            new AdvancedButtonGroup (new List<AdvancedButton> () {singleOrderButton, ocoOrderButton});
        }
        /// <summary>
        /// The closePositionsButton guard keeps repeated calls, such as the one from Reinitilize,
        /// from creating duplicate buttons or duplicate click handlers. orderModePanel must already
        /// exist. All five position buttons get the palette's 12px bold font in one assignment at
        /// the end.
        /// </summary>
        protected void CreatePositionButtons () {
            if (closePositionsButton != null) {
                return;
            }
            CreateOrderModeButtons (out singleOrderButton, out ocoOrderButton, new EventHandler (OrderModeButton_Click));
            orderModePanel.Controls.Add (singleOrderButton);
            orderModePanel.Controls.Add (ocoOrderButton);
            closePositionsButton = new AdvancedButton () {IsTradingButton = true};
            closePositionsButton.AdvancedButtonStyle = AdvancedButtonStyle.TransparentLink;
            closePositionsButton.Click += new EventHandler (ClosePositionsButton_Click);
            closePositionsButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.closePosButton");
            closePositionsButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.closePosButton.tooltip");
            closePositionsButton.TabStop = false;
            closePositionsButton.Height = 24;
            this.Controls.Add (closePositionsButton);
            reversePositionsButton = new AdvancedButton () {IsTradingButton = true};
            reversePositionsButton.AdvancedButtonStyle = AdvancedButtonStyle.TransparentLink;
            reversePositionsButton.Click += new EventHandler (ReversePositionsButton_Click);
            reversePositionsButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.reversePosButton");
            reversePositionsButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.reversePosButton.tooltip");
            reversePositionsButton.TabStop = false;
            // Initial visibility follows whether the localization hides the reverse key, but
            // UpdateControls sets Visible from showReversePositionsButton every time it runs.
            reversePositionsButton.Visible = !Localization.Localizer.IsHidden ("panel.newOrderEntry.reversePosButton");
            this.Controls.Add (reversePositionsButton);
            cancelAllButton = new AdvancedButton () {IsTradingButton = true};
            cancelAllButton.AdvancedButtonStyle = AdvancedButtonStyle.TransparentLink;
            cancelAllButton.Click += new EventHandler (CancelOrdersButton_Click);
            cancelAllButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.cancelAllButton");
            cancelAllButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.cancelAllButton.tooltip");
            cancelAllButton.TabStop = false;
            this.Controls.Add (cancelAllButton);
            cancelAsksButton = new AdvancedButton () {IsTradingButton = true};
            cancelAsksButton.AdvancedButtonStyle = AdvancedButtonStyle.TransparentLink;
            cancelAsksButton.Click += new EventHandler (CancelOrdersButton_Click);
            cancelAsksButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.cancelAsksButton");
            cancelAsksButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.cancelAsksButton.tooltip");
            cancelAsksButton.TabStop = false;
            this.Controls.Add (cancelAsksButton);
            cancelBidsButton = new AdvancedButton () {IsTradingButton = true};
            cancelBidsButton.AdvancedButtonStyle = AdvancedButtonStyle.TransparentLink;
            cancelBidsButton.Click += new EventHandler (CancelOrdersButton_Click);
            cancelBidsButton.Text = Localization.Localizer.Get ("panel.newOrderEntry.cancelBidsButton");
            cancelBidsButton.Tooltip = Localization.Localizer.Get ("panel.newOrderEntry.cancelBidsButton.tooltip");
            cancelBidsButton.TabStop = false;
            this.Controls.Add (cancelBidsButton);
            closePositionsButton.Font = reversePositionsButton.Font = cancelAllButton.Font = cancelAsksButton.Font = cancelBidsButton.Font = AppContext2.ThemeManager.Current2 ().ThemePalette.Font_12px_bold;
        }
        /// <summary>
        /// Base reinitialization runs first; the guard in CreatePositionButtons then keeps existing
        /// buttons instead of creating new ones.
        /// </summary>
        public override void Reinitilize () {
            base.Reinitilize ();
            CreatePositionButtons ();
        }
        /// <summary>
        /// Looks up the rules for orderType; a null OrderTypes table or an unknown type gives
        /// false. The layout passes checkSession false, while ProcessIsTrading passes true.
        /// </summary>
        protected bool IsOrderTypeAllowed (int orderType, bool checkSession = true) {
            OrderType2 instrumentRules = AppContext2.AppContext.CurrentUser ().DataCache.OrderTypes?.Find (orderType);
            if (instrumentRules == null) {
                return false;
            }
            return instrumentRules.IsAllowed (new Calendar.AdvancedOrderParams {Instrument = SelectedSymbol, Account = currentAccount, CheckSession = checkSession});
        }
        /// <summary>
        /// Checks type 10076 with CheckRestrictions rather than the session flag; unlike
        /// IsOrderTypeAllowed it has no null guard on OrderTypes.
        /// </summary>
        private bool IsOcoTypeAllowed () {
            OrderType2 instrumentRules = AppContext2.AppContext.CurrentUser ().DataCache.OrderTypes.Find (10076);
            if (instrumentRules == null) {
                return false;
            }
            return instrumentRules.IsAllowed (new Calendar.AdvancedOrderParams {Instrument = SelectedSymbol, Account = currentAccount, CheckRestrictions = true});
        }
        /// <summary>
        /// Passes the table straight to sltpControl, so sltpControl must exist when this is called.
        /// </summary>
        public void ApplyAdvancedParams (Hashtable h) {
            sltpControl.ApplyParams (h);
        }
        /// <summary>
        /// The base update runs first, so refresh listeners see the updated interface.
        /// </summary>
        public override void UpdateInterface (InterfaceUpdateKind updateToDefaultValue, Hashtable rulesTable) {
            base.UpdateInterface (updateToDefaultValue, rulesTable);
            RaiseRefresh ();
        }
        /// <summary>
        /// Falls back to NORMAL when nothing is selected; the cast requires each item to be a
        /// Utils.ComboItem holding a ProductType.
        /// </summary>
        public ProductType SelectedProductType {
            get {
                if (productTypeCombo.SelectedItem != null) {
                    return (ProductType) ((Utils.ComboItem) productTypeCombo.SelectedItem).value;
                }
                return ProductType.NORMAL;
            }
        }
        /// <summary>
        /// Only one bar can be attached at a time; further calls are ignored until it is detached.
        /// The bar's OcoCheckedChanged event reuses OrderModeButton_Click.
        /// </summary>
        public void AttachQuantityBar (SingleOcoEntryPanel quantityBar) {
            if (attachedQuantityBar == null) {
                attachedQuantityBar = quantityBar;
                attachedQuantityBar.OcoCheckedChanged += new EventHandler (OrderModeButton_Click);
            }
        }
        /// <summary>
        /// Acts on attachedQuantityBar, whichever bar is attached. The new delegate over the same
        /// method removes the earlier subscription because C# matches delegates by target and
        /// method.
        /// </summary>
        public void DetachQuantityBar (SingleOcoEntryPanel quantityBar) {
            if (attachedQuantityBar != null) {
                attachedQuantityBar.OcoCheckedChanged -= new EventHandler (OrderModeButton_Click);
                attachedQuantityBar = null;
            }
        }
        /// <summary>
        /// Entry point for chart trading: each operation value maps to one action on parentOrder or
        /// on the values object. Several branches await a request and then run the OnCompleted and
        /// OnError callbacks from the values object.
        /// </summary>
        public async void VisualTrading (Order parentOrder, Localization.ChartOperation AdvancedChartTradingOperation, Localization.ChartOperationValues AdvancedChartTradingOperationValues) {
            switch (AdvancedChartTradingOperation) {
            case Localization.ChartOperation.TradeOrderEntry:
                // A new order quietly returns when no parameters are supplied. It marks the table
                // with fromChart and place, fills a default TIF when showTif is off, may convert a
                // stop to a stop-limit and resets the OCO TIFs, then assigns the table to
                // OrderParams.
                if (AdvancedChartTradingOperationValues == null || AdvancedChartTradingOperationValues.OrderParams == null || AdvancedChartTradingOperationValues.OrderParams.Count == 0) {
                    return;
                }
                AdvancedChartTradingOperationValues.OrderParams ["fromChart"] = true;
                AdvancedChartTradingOperationValues.OrderParams ["place"] = true;
                if (!showTif) {
                    AdvancedChartTradingOperationValues.OrderParams ["lTif"] = Utils.GetDefaultTif ((int) AdvancedChartTradingOperationValues.OrderParams ["lOrdType"], SelectedSymbol);
                }
                // Conversion needs the setting on, type 10073 and a passing trading check for
                // 10033; otherwise the order stays as sent. The limit is CalculatePrice of the
                // stop with +StopLimitOffsetTicks for side 10000 and the negated count otherwise.
                // Example: an offset of 2 passes 2 for side 10000 and −2 for any other side.
                if (Utils.ConvertStopToStopLimit && (int) AdvancedChartTradingOperationValues.OrderParams ["lOrdType"] == 10073) {
                    if (AppContext2.OrderService.CheckTradingAllowed (new List<Account> () {SelectedAccount}, SelectedSymbol, 10033, orderData.TradingMode, -1, -1, -1, false, false, false, true, null, true, false).IsAllowed) {
                        AdvancedChartTradingOperationValues.OrderParams ["lOrdType"] = 10033;
                        double price = 0;
                        double stopPrice = (double) AdvancedChartTradingOperationValues.OrderParams ["dStopPrice"];
                        if ((int) AdvancedChartTradingOperationValues.OrderParams ["lBuySell"] == 10000) {
                            price = (double) SelectedSymbol.CalculatePrice (stopPrice, Utils.StopLimitOffsetTicks, true);
                        } else {
                            price = (double) SelectedSymbol.CalculatePrice (stopPrice, -Utils.StopLimitOffsetTicks, true);
                        }
                        AdvancedChartTradingOperationValues.OrderParams ["dPrice"] = price;
                        AdvancedChartTradingOperationValues.OrderParams ["dStopPrice"] = stopPrice;
                    }
                }
                // For OCO, the offset is copied into the params, and the first leg's TIF (lTif)
                // and SecondTif are reset to the defaults for their order types, replacing any TIF
                // set above.
                if (AdvancedChartTradingOperationValues.OrderParams ["OCOParams"] != null) {
                    Calendar.OcoParams order = (Calendar.OcoParams) AdvancedChartTradingOperationValues.OrderParams ["OCOParams"];
                    order.StopLimitOffsetTicks = Utils.StopLimitOffsetTicks;
                    AdvancedChartTradingOperationValues.OrderParams ["lTif"] = Utils.GetDefaultTif (order.FirstOrderType, SelectedSymbol);
                    order.SecondTif = Utils.GetDefaultTif (order.SecondOrderType, SelectedSymbol);
                }
                OrderParams = AdvancedChartTradingOperationValues.OrderParams;
                break;
            // The following cases hand parentOrder to existing screens: order details, close
            // dialogs filtered by its instrument or account, execution as market, and
            // ModifyOrderFromChart for a price drag.
            case Localization.ChartOperation.Order:
                OrderBatchHelper.ShowOrderDetails (parentOrder, orderPlacedFrom, null);
                break;
            case Localization.ChartOperation.Instrument:
                ClosePositionsForm.ShowCloseDialog (true, null, new List<LorbeVik.Cache.Instruments.InstrumentDescription> () {parentOrder.Instrument?.InstrumentDescription}, null);
                break;
            case Localization.ChartOperation.Account:
                ClosePositionsForm.ShowCloseDialog (true, null, null, parentOrder.GetAccount ().AccountLogin);
                break;
            case Localization.ChartOperation.OrderLog:
                OrdersPanel.ExecuteOrdersAsMarket (this, new ArrayList () {parentOrder}, orderPlacedFrom);
                break;
            case Localization.ChartOperation.OrderEntry:
                ModifyOrderFromChart (parentOrder, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
                break;
            case Localization.ChartOperation.OCOorder:
                // Asks for confirmation when the close-confirmation setting is on or the checker
                // requires it, using chartPlacedFrom; otherwise closes directly with
                // orderPlacedFrom. parentOrder must be an IPosition here.
                if (Utils.ConfirmClosePosition || OrderTypeChecker.RequiresConfirmation ((IPosition) parentOrder)) {
                    IPosition eOrder = (IPosition) parentOrder;
                    PlacedFrom from = chartPlacedFrom;
                    bool checkRestrictions = true;
                    bool showAlert = false;
                    double? orderPrice = null;
                    PositionsPanel.ShowClosePositionDialog (eOrder, from, null, checkRestrictions, showAlert, orderPrice);
                } else {
                    PositionsPanel.ClosePosition ((IPosition) parentOrder, orderPlacedFrom);
                }
                break;
            case Localization.ChartOperation.CompletedOrders:
                ClosePositionsForm.ShowCloseDialog (false, null, null, null);
                break;
            case Localization.ChartOperation.CloseParent:
                // The request is constructed and not kept; its arguments carry the position, its
                // cache and chartPlacedFrom.
                new OrderLinkRequest (true, (IPosition) parentOrder, true, ((DataCacheBusinessObject) parentOrder).FDataCache, chartPlacedFrom, true);
                break;
            case Localization.ChartOperation.ModifyButLeavePs:
            case Localization.ChartOperation.ModifyButPlaceNew:
            case Localization.ChartOperation.ModifyPriceLl:
            case Localization.ChartOperation.ModifyPriceslLl:
            case Localization.ChartOperation.ModifyStopPriceLl:
                // All five modify cases share one request. Positions, and servers without
                // price-target support, set stop loss or take profit through the request's
                // setters; otherwise the else branch fills a PriceTargetValues block.
                Calendar.ModifyRequestData lOrderRequest = new Calendar.ModifyRequestData (parentOrder, orderPlacedFrom);
                if (parentOrder is IPosition || !serverSettings.SupportsPriceTargets ()) {
                    if (AdvancedChartTradingOperation == Localization.ChartOperation.ModifyButLeavePs || AdvancedChartTradingOperation == Localization.ChartOperation.ModifyButPlaceNew) {
                        // With offset mode and price-target support, the value is converted to
                        // ticks relative to the open price; a NaN open price or value is replaced
                        // by 0 first.
                        if (AdvancedChartTradingOperationValues.IsOffset && Utils.SupportsPriceTargets ()) {
                            lOrderRequest.SetStopLoss ((double) SelectedSymbol.CaclulateTicks (Utils.NanToDefault (parentOrder.GetOpenPrice (), 0), (decimal) Utils.NanToDefault (AdvancedChartTradingOperationValues.Value, 0), true));
                        } else {
                            lOrderRequest.SetStopLoss (AdvancedChartTradingOperationValues.Value);
                            // Keeps the stop-limit distance: the new limit equals the old limit
                            // price plus the stop's move. Example: old stop 50.00 with limit 49.50
                            // and new stop 52.00 gives 49.50 + 2.00 = 51.50.
                            if (parentOrder.HasStopLossLimit) {
                                lOrderRequest.SetStopLossLimit (parentOrder.GetStopLossOrder ().Price + (lOrderRequest.GetStopLoss () - parentOrder.GetStopLossOrder ().GetStopPrice ()));
                            } else if (Utils.ConvertStopToStopLimit) {
                                // Without an existing stop-limit, conversion adds one only when
                                // there is no stop-loss order or it has type 10034. The tick
                                // offset is negated for side 10000, the opposite sign to the
                                // new-order conversion above.
                                if (parentOrder.GetStopLossOrder () == null || parentOrder.GetStopLossOrder ().GetOrderType () == 10034) {
                                    int ticks = Utils.StopLimitOffsetTicks;
                                    if (parentOrder.GetSide () == 10000) {
                                        ticks = -ticks;
                                    }
                                    lOrderRequest.SetStopLossLimit ((double) SelectedSymbol.CalculatePrice (AdvancedChartTradingOperationValues.Value, ticks, false));
                                }
                            }
                        }
                        lOrderRequest.SetOffsetMode (AdvancedChartTradingOperationValues.IsOffset);
                        lOrderRequest.SetModifyMode (Calendar.ModifyMode.Ticks);
                    } else if (AdvancedChartTradingOperation == Localization.ChartOperation.ModifyPriceLl || AdvancedChartTradingOperation == Localization.ChartOperation.ModifyPriceslLl) {
                        // The price operations move the take profit in price mode;
                        // ModifyStopPriceLl keeps the current stop and sets only the stop-loss
                        // limit.
                        lOrderRequest.SetTakeProfit (AdvancedChartTradingOperationValues.Value);
                        lOrderRequest.SetModifyMode (Calendar.ModifyMode.Price);
                    } else if (AdvancedChartTradingOperation == Localization.ChartOperation.ModifyStopPriceLl) {
                        lOrderRequest.SetStopLoss (parentOrder.GetStopLossOrder ().GetStopPrice ());
                        lOrderRequest.SetStopLossLimit (AdvancedChartTradingOperationValues.Value);
                        lOrderRequest.SetModifyMode (Calendar.ModifyMode.Ticks);
                    }
                } else {
                    // True when targets should be sent in ticks: there is no take profit and
                    // either no stop loss or an offset one, with ticks configured for price
                    // targets; or an existing take profit or stop loss is already in ticks mode;
                    // or the order has type 10034.
                    bool isChangePriceBasedOnTicksL1 = (double.IsNaN (parentOrder.GetTakeProfitPrice ()) && ((double.IsNaN (parentOrder.GetStopLossPrice ()) || parentOrder.GetStopLossMode () == IOrderEntryView.OffsetMode.Offset) && Utils.UseTicksForPriceTargets ())) || ((!double.IsNaN (parentOrder.GetTakeProfitPrice ())) && parentOrder.GetTakeProfitMode () == IOrderEntryView.OffsetMode.Ticks) || ((!double.IsNaN (parentOrder.GetStopLossPrice ())) && parentOrder.GetStopLossMode () == IOrderEntryView.OffsetMode.Ticks) || parentOrder.GetOrderType () == 10034;
                    // Defaults before the per-operation changes: the l1cncl2 values fill the
                    // stop-loss fields, the l2cncl1 values the take-profit fields and
                    // l2cncl1slPrice the stop-loss limit. Offset mode forces Offset for the stop
                    // loss and NaN for the limit.
                    double l1cncl2Price = AdvancedChartTradingOperationValues.Value;
                    IOrderEntryView.OffsetMode l1cncl2TicksType = AdvancedChartTradingOperationValues.IsOffset ? IOrderEntryView.OffsetMode.Offset : (isChangePriceBasedOnTicksL1 ? IOrderEntryView.OffsetMode.Ticks : IOrderEntryView.OffsetMode.Price);
                    double l2cncl1Price = AdvancedChartTradingOperationValues.Value;
                    IOrderEntryView.OffsetMode l2cncl1TicksType = isChangePriceBasedOnTicksL1 ? IOrderEntryView.OffsetMode.Ticks : IOrderEntryView.OffsetMode.Price;
                    double l2cncl1slPrice = AdvancedChartTradingOperationValues.IsOffset ? double.NaN : parentOrder.GetStopLossLimitPrice ();
                    if (AdvancedChartTradingOperation == Localization.ChartOperation.ModifyButLeavePs || AdvancedChartTradingOperation == Localization.ChartOperation.ModifyButPlaceNew) {
                        if (AdvancedChartTradingOperationValues.IsOffset) {
                            // An offset move computes the stop loss with CaclulateTicks from the
                            // parent price and the negated value, and clears the limit to NaN.
                            l1cncl2Price = (double) SelectedSymbol.CaclulateTicks (parentOrder.Price, -(decimal) AdvancedChartTradingOperationValues.Value, true);
                            l2cncl1slPrice = double.NaN;
                        } else {
                            // The stop-limit follows the stop when the order already has one, or
                            // when conversion is on and the order has no stop loss or an offset
                            // one.
                            bool isChangeSLBasedOnTicks = parentOrder.HasStopLossLimit || (Utils.ConvertStopToStopLimit && (double.IsNaN (parentOrder.GetStopLossPrice ()) || parentOrder.GetStopLossMode () == IOrderEntryView.OffsetMode.Offset));
                            if (isChangePriceBasedOnTicksL1) {
                                l1cncl2Price = (double) SelectedSymbol.CaclulateTicks (parentOrder.Price, (decimal) AdvancedChartTradingOperationValues.Value - (decimal) parentOrder.Price, true);
                                if (isChangeSLBasedOnTicks && !parentOrder.HasStopLossLimit) {
                                    // In ticks mode a new stop-limit is the configured tick count
                                    // itself, stored in the price field.
                                    l2cncl1slPrice = Utils.StopLimitOffsetTicks;
                                }
                            } else {
                                l1cncl2Price = AdvancedChartTradingOperationValues.Value;
                                if (isChangeSLBasedOnTicks) {
                                    if (!parentOrder.HasStopLossLimit) {
                                        int ticks = parentOrder.GetSide () == 10000 ? -Utils.StopLimitOffsetTicks : Utils.StopLimitOffsetTicks;
                                        // In price mode a new limit is computed from the new stop
                                        // with StopLimitOffsetTicks, negated for side 10000, while
                                        // an existing limit keeps its distance. Example: stop
                                        // 100.00 with limit 99.75 moved to 101.00 gives 100.75.
                                        l2cncl1slPrice = (double) SelectedSymbol.CalculatePrice (l1cncl2Price, ticks, false);
                                    } else {
                                        l2cncl1slPrice = parentOrder.GetStopLossLimitPrice () + (l1cncl2Price - parentOrder.GetStopLossPrice ());
                                    }
                                }
                            }
                        }
                        // Stop-loss moves keep the current take profit and its mode.
                        l2cncl1Price = parentOrder.GetTakeProfitPrice ();
                        l2cncl1TicksType = parentOrder.GetTakeProfitMode ();
                    } else if (AdvancedChartTradingOperation == Localization.ChartOperation.ModifyPriceLl || AdvancedChartTradingOperation == Localization.ChartOperation.ModifyPriceslLl) {
                        // Take-profit moves keep the current stop loss and mode; the new take
                        // profit is sent in ticks or as a price according to the ticks flag.
                        l1cncl2Price = parentOrder.GetStopLossPrice ();
                        l1cncl2TicksType = parentOrder.GetStopLossMode ();
                        l2cncl1Price = isChangePriceBasedOnTicksL1 ? (double) SelectedSymbol.CaclulateTicks (parentOrder.Price, (decimal) AdvancedChartTradingOperationValues.Value - (decimal) parentOrder.Price, true) : AdvancedChartTradingOperationValues.Value;
                    } else if (AdvancedChartTradingOperation == Localization.ChartOperation.ModifyStopPriceLl) {
                        l1cncl2Price = parentOrder.GetStopLossPrice ();
                        l1cncl2TicksType = parentOrder.GetStopLossMode ();
                        l2cncl1Price = parentOrder.GetTakeProfitPrice ();
                        l2cncl1TicksType = parentOrder.GetTakeProfitMode ();
                        // In ticks mode the limit move is new value minus the current stop-limit
                        // level, and the CaclulateTicks result is negated when the move is upward
                        // for side 10000 or downward for side 10001. Example: level 100 moved to
                        // 101 on side 10000 gives a move of +1, and the result is negated.
                        if (isChangePriceBasedOnTicksL1) {
                            decimal ticks = (decimal) AdvancedChartTradingOperationValues.Value - (decimal) parentOrder.GetStopLossLimitLevel ();
                            l2cncl1slPrice = (double) SelectedSymbol.CaclulateTicks (parentOrder.GetStopLossLimitLevel (), ticks, true);
                            if (ticks > decimal.Zero && parentOrder.GetSide () == 10000) {
                                l2cncl1slPrice = -l2cncl1slPrice;
                            } else if (ticks < decimal.Zero && parentOrder.GetSide () == 10001) {
                                l2cncl1slPrice = -l2cncl1slPrice;
                            }
                        } else {
                            l2cncl1slPrice = AdvancedChartTradingOperationValues.Value;
                        }
                    }
                    lOrderRequest.PriceTargets = new OrderModels.PriceTargetValues {StopLossMode = l1cncl2TicksType, StopLossPrice = l1cncl2Price, StopLossLimitPrice = l2cncl1slPrice, TakeProfitMode = l2cncl1TicksType, TakeProfitPrice = l2cncl1Price};
                }
                // Awaits the server reply, then runs OnCompleted first and OnError afterwards when
                // the reply contains "<error code", so listeners get completion even when the
                // request failed.
                string msg = await lOrderRequest.SendAsync ();
                AdvancedChartTradingOperationValues.OnCompleted?.Invoke ();
                if (msg.IndexOf ("<error code") != -1 && AdvancedChartTradingOperationValues.OnError != null) {
                    AdvancedChartTradingOperationValues.OnError ();
                }
                break;
            case Localization.ChartOperation.TransactLog:
                IPosition closingPosition = parentOrder as IPosition;
                // Only a position that has a stop-loss order is closed; anything else returns
                // without action.
                if (closingPosition == null || closingPosition.GetStopLossOrder () == null) {
                    return;
                }
                await PositionsPanel.ClosePositionAsync (closingPosition, orderPlacedFrom);
                break;
            case Localization.ChartOperation.CancelOrderReq:
                // Removes the stop loss. Positions, and servers without price targets, go through
                // the confirm-and-cancel screen with 2; otherwise a modify sends NaN stop-loss and
                // limit while keeping the take profit.
                if (parentOrder is IPosition || !serverSettings.SupportsPriceTargets ()) {
                    ModifyOrderScreen.ConfirmAndCancelPosition (parentOrder, 2, orderPlacedFrom);
                } else {
                    await new Calendar.ModifyRequestData (parentOrder, orderPlacedFrom) {PriceTargets = new OrderModels.PriceTargetValues {StopLossPrice = double.NaN, StopLossLimitPrice = double.NaN, StopLossMode = parentOrder.GetStopLossMode (), TakeProfitPrice = parentOrder.GetTakeProfitPrice (), TakeProfitMode = parentOrder.GetTakeProfitMode ()}}.SendAsync ();
                }
                break;
            case Localization.ChartOperation.CncSltpReq:
                // Mirror of the case above for the take profit: 3 for the confirm screen, or a
                // modify sending NaN take profit while keeping the stop loss and its limit.
                if (parentOrder is IPosition || !serverSettings.SupportsPriceTargets ()) {
                    ModifyOrderScreen.ConfirmAndCancelPosition (parentOrder, 3, orderPlacedFrom);
                } else {
                    await new Calendar.ModifyRequestData (parentOrder, orderPlacedFrom) {PriceTargets = new OrderModels.PriceTargetValues {StopLossPrice = parentOrder.GetStopLossPrice (), StopLossLimitPrice = parentOrder.GetStopLossLimitPrice (), StopLossMode = parentOrder.GetStopLossMode (), TakeProfitPrice = double.NaN, TakeProfitMode = parentOrder.GetTakeProfitMode ()}}.SendAsync ();
                }
                break;
            case Localization.ChartOperation.TransactClear:
                // Cancels the orders carried by the chart values when that list exists; a null
                // values object or list does nothing.
                List<Order> orders = AdvancedChartTradingOperationValues?.Orders;
                if (orders != null) {
                    OrdersPanel.CancelOrdersByMode (0, null, null, null, orders, null, orderPlacedFrom);
                }
                break;
            case Localization.ChartOperation.HisTradeDeal:
                // Casts every chart order to IPosition and closes them with
                // PositionCloseMode.NewOrder; a null values object gives a null list and nothing
                // is closed.
                List<IPosition> orderList = AdvancedChartTradingOperationValues == null ? null : AdvancedChartTradingOperationValues.Orders.Cast<IPosition> ().ToList ();
                if (orderList != null) {
                    PositionsPanel.ClosePositions (PositionCloseMode.NewOrder, null, null, false, null, orderList, orderPlacedFrom, null);
                }
                break;
            case Localization.ChartOperation.ModifyOrder:
                // Moves only the price: the stop price is resent unchanged and the linked order
                // cleared. Here OnError runs before OnCompleted, the reverse of the modify cases
                // above.
                Calendar.ModifyRequestData m = new Calendar.ModifyRequestData (parentOrder, orderPlacedFrom) {LinkedOrder = null};
                m.SetPrice (AdvancedChartTradingOperationValues.Value);
                m.SetStopPrice (parentOrder.GetStopPrice ());
                string msg1 = await m.SendAsync ();
                if (msg1.IndexOf ("<error code") != -1 && AdvancedChartTradingOperationValues.OnError != null) {
                    AdvancedChartTradingOperationValues.OnError ();
                }
                AdvancedChartTradingOperationValues.OnCompleted?.Invoke ();
                break;
            case Localization.ChartOperation.None:
                break;
            }
        }
        /// <summary>
        /// Moves an order to a chart price. Type 10034 takes its price from CalculateTrailingPrice
        /// for the order's symbol, account and side; type 10033 keeps the limit-to-stop distance;
        /// any other type takes the value as its price. Example for 10033: limit 101 and stop 100
        /// dragged to 105 give price 106 and stop 105.
        /// </summary>
        private async void ModifyOrderFromChart (Order parentOrder, Localization.ChartOperation AdvancedChartTradingOperation, Localization.ChartOperationValues AdvancedChartTradingOperationValues) {
            Calendar.ModifyRequestData request = new Calendar.ModifyRequestData (parentOrder, orderPlacedFrom);
            request.LinkedOrder = null;
            if (parentOrder.GetOrderType () == 10034) {
                request.SetPrice ((double) Utils.CalculateTrailingPrice (parentOrder.GetSymbol (), parentOrder.GetAccount (), parentOrder.GetSide (), AdvancedChartTradingOperationValues.Value));
            } else if (parentOrder.GetOrderType () == 10033) {
                request.SetPrice (parentOrder.Price + AdvancedChartTradingOperationValues.Value - parentOrder.GetStopPrice ());
                request.SetStopPrice (AdvancedChartTradingOperationValues.Value);
            } else {
                request.SetPrice (AdvancedChartTradingOperationValues.Value);
            }
            // After the reply, OnError runs when it contains "<error code", then OnCompleted
            // always runs.
            string msg = await request.SendAsync ();
            if (msg.IndexOf ("<error code") != -1 && AdvancedChartTradingOperationValues.OnError != null) {
                AdvancedChartTradingOperationValues.OnError ();
            }
            AdvancedChartTradingOperationValues.OnCompleted?.Invoke ();
        }
        /// <summary>
        /// Both TIF selection handlers copy ExpireTime into selectedExpireTime only for changes
        /// made outside PopulateTifs; while it runs, populatingTifs is true and the copy is
        /// skipped, so its own expiry rules decide.
        /// </summary>
        protected override void tiffButtonList_OnSameItemSelected (object sender, EventArgs e) {
            base.tiffButtonList_OnSameItemSelected (sender, e);
            if (!populatingTifs) {
                selectedExpireTime = ExpireTime;
            }
        }
        protected override void tiffButtonList_SelectedIndexChanged (object sender, EventArgs e) {
            base.tiffButtonList_SelectedIndexChanged (sender, e);
            if (!populatingTifs) {
                selectedExpireTime = ExpireTime;
            }
        }
    }
}
