/*
 * Builds and runs the chart's order-entry side panel, a panel of quick trade buttons plus actions
 * to close, reverse and cancel, and it also receives trading-line requests from the chart through
 * VisualTrading. The constructor hides the classic order-entry controls and creates the button
 * set. UpdateControls then stacks whatever is visible from top to bottom, and ProcessIsTrading and
 * UpdateActionAvailability refresh the permission flags that UpdateControls and Tick read. Chart
 * requests either set up the panel state and submit through OnSubmitClicked, or build an
 * OrderModifyRequest that is sent asynchronously and reported back through the args'
 * ActionFinished and SetInErrorFlag callbacks. An attached ChartQuantityBarControl supplies
 * quantity, time in force, expiry and leverage for orders placed visually.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Bindings2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Execution;
using Instruments2;
using OrderEntry2;
using Positions;
using Pricing;
using OrderSide = App.Alerts.OffsetType;
using Resources;
using Screens;

using Account = com.TalnoNor.Trading.cache.Account;
using InstrumentDescription = LorbeVik.Cache.Instruments.InstrumentDescription;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
using Quote1Message = com.TalnoNor.Trading.message.Quote1Message;
using SLTPTriggerParameters = com.TalnoNor.Trading.commons.SLTPTriggerParameters;
using AccountFilter = TradeHistory.AccountFilter;
using ITradeItem = OrderTypes.PositionBase;
using OrderParams = OrderTypes.OrderTypeBase;
using ApplicationHost = Charting.UserSession;
// The chart's trading-line requests and their values (the chart panel hands them to VisualTrading).
using VisualTradingAction = ChartStyles.VisualTradingAction;
using VisualTradingArgs = ChartStyles.TradingContext;
// The SL/TP of an order or position (PositionBase.SlTpHolder), read off the order model.
using static Charting.OrderNames;


using HistoryRequests2;
namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

   public partial class NewStyleOrderEntryPanel : AdvancedOrderEntry, VisualTradingController
   {
      /// <summary>
      /// Write-only switch for single/OCO mode. It changes the two mode buttons and then asks for
      /// the order parameters to be rebuilt.
      /// </summary>
      public bool SingleOrderMode
      {
         set
         {
            // The body runs only when the Enabled state of either button differs from the new
            // value, so setting the same value twice raises RaiseUpdateOrderParams only once.
            if (singleOrderButton.Enabled != value || ocoOrderButton.Enabled != value)
            {
               // With true, the single button becomes checked and enabled and the OCO button
               // enabled but unchecked. With false, all four properties of both buttons are set to
               // false, which leaves neither mode selectable.
               if (value)
               {
                  singleOrderButton.Checked = ocoOrderButton.Enabled = value;
                  singleOrderButton.Enabled = value;
                  ocoOrderButton.Checked = !value;
               }
               else
               {
                  singleOrderButton.Checked =
                  singleOrderButton.Enabled =
                  ocoOrderButton.Enabled =
                  ocoOrderButton.Checked = value;
               }

               RaiseUpdateOrderParams();
            }
         }
      }

      /// <summary>
      /// Without an attached quantity bar, the answer comes from the panel's OCO button and the
      /// isOcoAllowed flag cached by ProcessIsTrading. With a bar, it uses the bar's checkbox and a
      /// fresh IsOcoAllowed query, so the two paths can differ until ProcessIsTrading runs again.
      /// </summary>
      public bool IsOcoModeActive
      {
         get
         {
            if (chartQuantityBar == null)
            {
               return ocoOrderButton != null && ocoOrderButton.Checked && isOcoAllowed;
            }
            else
            {
               return chartQuantityBar.IsOcoChecked && IsOcoAllowed();
            }
         }
      }

      /// <summary>
      /// Returns the value set through the setter if there is one, otherwise CHART_OE.
      /// OnClosePositionsClick, OnReversePositionsClick and OnCancelOrdersClick tag their requests
      /// with this value.
      /// </summary>
      public virtual com.TalnoNor.Trading.util.PlacedFrom PlacedFrom { get => placedFromOverride ?? com.TalnoNor.Trading.util.PlacedFrom.CHART_OE; set => placedFromOverride = value; }
      public virtual com.TalnoNor.Trading.util.PlacedFrom VisualPlacedFrom { get => com.TalnoNor.Trading.util.PlacedFrom.CHART_VISUAL; }
      public override OrderEntryPanelKind OrderEntryPanelType
      {
         get { return OrderEntryPanelKind.advancedChart; }
      }
      protected override SltpMode SLTPMode
      {
         get { return SltpMode.PoinLot; }
      }
      /// <summary>
      /// The base constructor runs first with its third argument false. The body then overrides the
      /// base defaults for this chart variant.
      /// </summary>
      public NewStyleOrderEntryPanel(ApplicationHost app, SessionSettings sessionSettings)
         : base(app, sessionSettings, false)
      {
         // These four flags start as true so the buttons can show before ProcessIsTrading replaces
         // them with real permission checks.
         isMarketAllowed = true;
         isLimitAllowed = true;
         isStopAllowed = true;
         isStopLimitAllowed = true;
         isTifVisible = true;
         // The close dialog opened by VisualTrading's ORDER_CANCEL case uses this value. The
         // direct close path in that case uses VisualPlacedFrom.
         this.cancelPlacedFrom = com.TalnoNor.Trading.util.PlacedFrom.CHART_VISUAL_CONTEXT_MENU;

         // CreateQuickButtons has to run before EnsureActionButtons at the end of this
         // constructor. It creates orderModePanel, and EnsureActionButtons adds the single and OCO
         // buttons into that panel.
         this.CreateQuickButtons();

         // The classic account, symbol, order type, price and side inputs stay hidden. In this
         // panel the trade buttons and the chart choose those values instead.
         accountLabel.Visible = false;
         AccountList.ShowEnabled = false;
         symbolSelector.Visible = false;
         orderTypeComboBox.Visible = false;
         priceLabel.Visible = false;
         priceInput.Visible = false;
         stopPriceInput.Visible = false;
         stopPriceLabel.Visible = false;
         orderTypeLabel.Visible = false;
         orderTypeCombo.Visible = false;
         sideLabel.Visible = false;
         buySideCheckBox.Visible = false;
         sellSideCheckBox.Visible = false;

         tiffButtonList.Visible = isTifVisible;
         tifLabel.Visible = isTifVisible;

         productTypeComboBox.Visible = false;
         labelProductType.Visible = false;
         advancedControlsPanel.Visible = false;
         careCommentTextBox.Visible = false;
         priceLabel.Visible = false;
         careCommentLabel.Visible = false;

         IsAdvancedExpiryVisible = false;
         // Submits from this panel skip the confirmation step, and quantity and price are left
         // unlocked so the quick buttons and chart requests can change them before submitting.
         IsSkipConfirmation = true;
         IsOtherTradingAllowed = true;
         IsAdvancedQuantityVisible = false;
         IsOrderTypeEnabled = false;
         IsQuantityLocked = false;
         IsPriceLocked = false;
         leverageControl?.SetLabelVisible(false);

         if (_slTpPanel != null)
            _slTpPanel.ShowInfoButton = false;

         // EnsureActionButtons returns early if the action buttons already exist, so the second
         // call from Reinitilize creates nothing twice.
         this.EnsureActionButtons();
      }

      /// <summary>
      /// Closes every position of the selected symbol and account. Any exception is caught and
      /// logged, so a failing cache lookup leaves the panel running.
      /// </summary>
      private void OnClosePositionsClick(object sender, EventArgs e)
      {
         try
         {
            ApplicationHost multiDataCache = global::Charting.UserSession.Current;
            List<string> ids = new List<string>();
            // Only positions with an id (GetOrderId, as AdvancedChartOrderEntryPanel's close collects
            // them) are collected. Positions without one cannot be addressed by the close request.
            foreach (OrderTypes.Position2 position in multiDataCache.GetTradingCache().GetPositions(SelectedSymbol, SelectedAccount))
            {
               if (!string.IsNullOrEmpty(((ITradeItem)position).GetOrderID()))
               {
                  ids.Add(((ITradeItem)position).GetOrderID());
               }
            }
            PositionsPanel.ClosePositionsByIds(ids, com.TalnoNor.Trading.util.PlacedFrom.OTHER, null);
            // Task.Run moves the gateway call off the UI thread. The lambda captures the ids list
            // built above, and PositionsPanel.ShowOrderResult receives the result.
            Task.Run(() => multiDataCache.DCache.GetTradingGateway().ClosePositions(ids, PositionsPanel.ShowOrderResult, null, PlacedFrom, null, null));
         }
         catch (Exception ex)
         {
            Utils.LogException(ex, "NewStyleOrderEntryPanel::OnClosePositionsClick");
         }
      }
      /// <summary>
      /// Sends all positions of the selected symbol and account to
      /// PositionsPanel.ClosePositionsAsync. When reverseErrorCount is above zero, a confirmation
      /// with a localized warning is shown first.
      /// </summary>
      private void OnReversePositionsClick(object sender, EventArgs e)
      {
         try
         {
            List<OrderTypes.Position2> positions = global::Charting.UserSession.Current.GetTradingCache().GetPositions(SelectedSymbol, SelectedAccount);
            // Counts the positions for which PositionsPanel.IsPositionInvalid returns false. The
            // count is then put into the "positions.reverseError" message.
            int reverseErrorCount = 0;

            foreach (OrderTypes.Position2 position in positions)
            {
               if (!PositionsPanel.IsPositionInvalid(position))
               {
                  reverseErrorCount++;
               }
            }

            string reverseErrorMessage = reverseErrorCount == 0 ? null : Localizer.GetString("positions.reverseError", new string[]{ reverseErrorCount.ToString() }, null);

            // res starts as Yes, so when there is no warning message the request goes ahead
            // without a dialog. Only a No from the dialog stops it.
            DialogResult res = DialogResult.Yes;
            if (!string.IsNullOrEmpty(reverseErrorMessage))
               res = AdvancedMessageBox.ShowWithInstrumentAndWarnings(Charting.Localization2.Translate("panel.positions.confirmation.ReverseAllPositions"),
                  Charting.Localization2.Translate("screen.confirmation.ReversePosition"), MessageBoxButtons.YesNo,
                  ref Utils.ExpiryTimeConfirmationShow, null, null, null, reverseErrorMessage, true, "");

            // With an empty position list nothing is sent, even after the user confirms.
            if (res == System.Windows.Forms.DialogResult.Yes && positions.Count > 0)
               PositionsPanel.ClosePositionsAsync(positions, PlacedFrom);
         }
         catch (Exception ex)
         {
            Utils.LogException(ex, "NewStyleOrderEntryPanel::ReverseAllPositions");
         }
      }

      /// <summary>
      /// One handler serves the three cancel buttons. The sender chooses the filter that
      /// GetOrdersFor receives.
      /// </summary>
      private void OnCancelOrdersClick(object sender, EventArgs e)
      {
         try
         {
            // null means no filter, so cancelAllButton cancels every order of the symbol and
            // account. cancelAsksButton passes 10001 and cancelBidsButton passes 10000, the same
            // codes the sell and buy trade handlers put in Operation. Any other sender also ends
            // with null.
            int? type = null;
            if (sender == cancelAllButton)
            {
               type = null;
            }
            else if (sender == cancelAsksButton)
            {
               type = 10001;
            }
            else if (sender == cancelBidsButton)
            {
               type = 10000;
            }

            List<string> orderIds = new List<string>();
            List<OrderTypes.ProtectiveOrder> orders = global::Charting.UserSession.Current.GetTradingCache().GetOrdersFor(SelectedSymbol, SelectedAccount, type, true);
            for (int i = 0; i < orders.Count; i++)
            {
               var order = orders[i];
               // Null entries in the cache's list are skipped. The order ids are not checked for
               // empty strings here, unlike in OnClosePositionsClick.
               if (order != null)
               {
                  orderIds.Add(((ITradeItem)order).GetOrderID());
               }
            }

            // The gateway is called only when there is at least one id. It runs on a worker
            // thread, and ShowParameterMessage receives the result.
            if (orderIds.Count > 0)
            {
               Task.Run(() => global::Charting.UserSession.Current.DCache.GetTradingGateway().CancelOrders(orderIds, ShowParameterMessage, null, PlacedFrom));
            }
         }
         catch (Exception ex)
         {
            Utils.LogException(ex, "NewStyleOrderEntryPanel::OnCancelOrdersClick");
         }
      }
      /// <summary>
      /// Recomputes the four action flags from the trading cache. Tick copies them into the Enabled
      /// state of the close, reverse and cancel buttons. Each flag is false when no symbol or
      /// account is selected or when the list it depends on is empty.
      /// </summary>
      public void UpdateActionAvailability()
      {
         IInstrument sec = this.SelectedSymbol;
         Account account = this.SelectedAccount;

         // The lists are copied into arrays because the TradeAllowance checks take arrays. Sell
         // orders are fetched with 10001 and buy orders with 10000, matching the filters in
         // OnCancelOrdersClick.
         List<OrderTypes.Position2> positions = global::Charting.UserSession.Current.GetTradingCache().GetPositions(sec, account);
         OrderTypes.Position2[] positionsA = new OrderTypes.Position2[positions.Count];
         for (int i = 0; i < positions.Count; i++)
         {
            positionsA[i] = positions[i];
         }

         List<OrderTypes.ProtectiveOrder> orders = global::Charting.UserSession.Current.GetTradingCache().GetOrdersFor(sec, account, 10001, true);
         OrderTypes.ProtectiveOrder[] sellOrdersA = new OrderTypes.ProtectiveOrder[orders.Count];
         for (int i = 0; i < orders.Count; i++)
         {
            sellOrdersA[i] = orders[i];
         }

         orders = global::Charting.UserSession.Current.GetTradingCache().GetOrdersFor(sec, account, 10000, true);
         OrderTypes.ProtectiveOrder[] buyOrdersA = new OrderTypes.ProtectiveOrder[orders.Count];
         for (int i = 0; i < orders.Count; i++)
         {
            buyOrdersA[i] = orders[i];
         }

         // Each flag combines the null and count checks with the IsBlocked result of the
         // TradeAllowance call for that action. The checks use &&, so TradeAllowance is not called
         // when the list is empty.
         canClosePositions = sec != null && account != null && positionsA.Length > 0
                                            && TradeHistory.TradeAllowance.CanClosePositions(positionsA, true).IsBlocked;
         canCancelSellOrders = sec != null && account != null && sellOrdersA.Length > 0
                                            && TradeHistory.TradeAllowance.CheckOrdersCancel(sellOrdersA).IsBlocked;
         canCancelBuyOrders = sec != null && account != null && buyOrdersA.Length > 0
                                            && TradeHistory.TradeAllowance.CheckOrdersCancel(buyOrdersA).IsBlocked;
         canReversePositions = sec != null && account != null && positionsA.Length > 0
                                            && TradeHistory.TradeAllowance.CanReversePositions(positionsA, false).IsBlocked;
      }
      /// <summary>
      /// Lays out the visible controls from top to bottom. labelTopOffset is the running Y
      /// position, and each placed control adds its height plus a gap. Despite its name,
      /// controlHeight (118) is the width given to every right-hand control. labelWidth (25) is
      /// used as the row height of the tif, leverage and overnight rows, and as the step after the
      /// product type row.
      /// </summary>
      public override void UpdateControls()
      {
         int labelTopOffset = 10;

         int controlHeight = 118;
         int left = 0;
         int labelLeftOffset = 6;
         int labelControlLeftOffset = labelLeftOffset + left;
         int labelWidth = 25;
         int offset = 2, minOffset = 8;

         // When OCO is allowed the top margin grows by 2 + 8 − 3 = 7, so the order mode panel
         // starts at Y 17 instead of 10.
         if (isOcoAllowed)
            labelTopOffset += offset + minOffset - 3;
         if (singleOrderButton != null && ocoOrderButton != null && isOcoAllowed)
         {
            orderTypeCombo.Visible = false;
            // The mode panel is 118 wide. The single button gets half (59), and the OCO button
            // starts right after it with the remaining 118 − 59 = 59 pixels.
            orderModePanel.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, singleOrderButton.Height);
            singleOrderButton.Bounds = new Rectangle(singleOrderButton.Location, new Size(controlHeight / 2, singleOrderButton.Height));
            ocoOrderButton.Bounds = new Rectangle(singleOrderButton.Location.X + singleOrderButton.Width, ocoOrderButton.Location.Y,
                                        controlHeight - singleOrderButton.Width, ocoOrderButton.Height);
            labelTopOffset += orderModePanel.Height + minOffset;
            orderModePanel.Visible =
               true;
         }
         else if (singleOrderButton != null && ocoOrderButton != null)
         {
            orderModePanel.Visible = false;
         }

         // The settings section (lots, product type, tif, leverage, overnight, SL/TP) is shown
         // only if at least one of these six order types is available for the symbol and account.
         // The false argument makes IsOrderTypeAllowed pass IsVisible = false to the availability
         // check.
         if (IsOrderTypeAllowed(10076, false)
              || IsOrderTypeAllowed(10031, false)
              || IsOrderTypeAllowed(10030, false)
              || IsOrderTypeAllowed(10073, false)
              || IsOrderTypeAllowed(10033, false)
              || IsOrderTypeAllowed(10077, false))
         {
            // Tif
            if (lotsInput != null)
            {
               lotsInput.Visible = true;
               // The lots input gets height 0 here, and LayoutControls then sets its real height.
               // labelTopOffset reads Height only after that call, so the two calls must stay in
               // this order.
               lotsInput.Bounds = new Rectangle(left, labelTopOffset, Width, 0);
               lotsInput.LayoutControls(true, labelLeftOffset, left, labelControlLeftOffset, controlHeight, labelWidth, minOffset);
               labelTopOffset += lotsInput.Height;
            }

            // ProductType
            if (HasPendingOrders)
            {
               labelProductType.Visible =
               productTypeComboBox.Visible = true;

               labelProductType.Bounds = new Rectangle(labelLeftOffset, labelTopOffset, left,
                                              21);
               productTypeComboBox.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight,
                                              21);

               // The product type row is 21 pixels tall, but the offset advances by 25 + 8 − 3 =
               // 30.
               labelTopOffset += labelWidth + minOffset - 3;
            }
            else
            {
               labelProductType.Visible =
                  productTypeComboBox.Visible = false;
            }
            tiffButtonList.Visible = tifLabel.Visible = isTifVisible;

            if (isTifVisible)
            {
               tifLabel.Bounds =
                  new Rectangle(labelLeftOffset, labelTopOffset, left, labelWidth);

               tiffButtonList.Bounds =
                  new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, labelWidth);

               labelTopOffset += labelWidth + minOffset;
            }

            // Leverage
            if (leverageControl != null)
            {
               if (HasLeverages)
               {
                  leverageControl.Bounds =
                     new Rectangle(left, labelTopOffset, Width, labelWidth);
                  leverageControl.LayoutControls(labelLeftOffset, left, labelControlLeftOffset, controlHeight);

                  leverageControl.Visible = true;
                  labelTopOffset += labelWidth + minOffset;
               }
               else
               {
                  leverageControl.Visible = false;
               }
            }

            if (overnightExecutionCheckBox != null)
            {
               if (IsOtherTradingAllowed && CanTradeOtherSymbol)
               {
                  overnightExecutionCheckBox.Bounds
                     = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, labelWidth);
                  overnightExecutionCheckBox.Visible = true;
                  labelTopOffset += labelWidth + minOffset;
               }
               else
               {
                  overnightExecutionCheckBox.Visible = false;
               }
            }

            // The SL/TP panel is laid out only after the control's handle exists (Created). Before
            // that, it keeps its previous bounds and takes no space in the stack. The extra
            // 10-pixel gap is added only when the panel ends up visible after its own
            // UpdateControls.
            if (_slTpPanel != null && Created)
            {
               _slTpPanel.Bounds = new Rectangle(left, labelTopOffset, Width, 0);
               _slTpPanel.UpdateControls(isAllowTS, IsCareModeEnabled, IsStopLossEnabled, IsTakeProfitEnabled, labelLeftOffset, left, labelControlLeftOffset, controlHeight, labelWidth, minOffset);
               labelTopOffset += _slTpPanel.Height;

               if (_slTpPanel.Visible)
                  labelTopOffset += offset + minOffset;
            }
         }
         else
         {
            // When none of the six order types is available, the whole settings section is hidden,
            // and the trade buttons start right below the order mode panel.
            labelProductType.Visible =
               productTypeComboBox.Visible =
                  expiryLabel.Visible = false;

            if (lotsInput != null)
            {
               lotsInput.Visible = false;
            }
            if (overnightExecutionCheckBox != null)
               overnightExecutionCheckBox.Visible = false;

            if (_slTpPanel != null)
               _slTpPanel.Visible = false;

            tiffButtonList.Visible =
               tifLabel.Visible = false;
         }

         bool showSell_Item_Button = false;
         bool showBuy_Item_Button = false;
         bool showSell_Anonymous_Button = false;
         bool showBuy_Anonymous_Button = false;
         bool showAdd_Anonymous_Button = false;
         bool showAdd_Item_Button = false;

         // Each pair of trade buttons is driven by a base-class flag: the market pair by
         // IsAdvancedCommentVisible, the bid/ask pair by IsLimitButtonVisible, and the add pair by
         // IsMarketButtonVisible. With its flag set, a button is visible if its order type passes
         // IsOrderTypeAllowed without the session check, or if the cached permission from
         // ProcessIsTrading is true. With the flag cleared, the button is hidden.
         var shouldShowMarketButtons = IsAdvancedCommentVisible;

         if (sellMarketButton != null) showSell_Item_Button = sellMarketButton.Visible = shouldShowMarketButtons ? IsOrderTypeAllowed(10031, false) : false;
         if (buyMarketButton != null) showBuy_Item_Button = buyMarketButton.Visible = shouldShowMarketButtons ? IsOrderTypeAllowed(10031, false) : false;

         if (IsAdvancedCommentVisible)
         {
            if (sellMarketButton != null && (isMarketAllowed | showSell_Item_Button))
            {
               showSell_Item_Button = true;
               sellMarketButton.Visible = true;
            }

            if (buyMarketButton != null && (isMarketAllowed | showBuy_Item_Button))
            {
               showBuy_Item_Button = true;
               buyMarketButton.Visible = true;
            }
         }

         // Both the bid/ask pair and the add pair check order type 10030 and, as a fallback, the
         // cached isLimitAllowed.
         var shouldShowLimitButtons = IsLimitButtonVisible;

         if (sellBidButton != null) showSell_Anonymous_Button = sellBidButton.Visible = shouldShowLimitButtons ? IsOrderTypeAllowed(10030, false) : false;
         if (buyAskButton != null) showBuy_Anonymous_Button = buyAskButton.Visible = shouldShowLimitButtons ? IsOrderTypeAllowed(10030, false) : false;

         if (IsLimitButtonVisible)
         {
            if (sellBidButton != null && (isLimitAllowed | showSell_Anonymous_Button))
            {
               showSell_Anonymous_Button = true;
               sellBidButton.Visible = true;
            }

            if (buyAskButton != null && (isLimitAllowed | showBuy_Anonymous_Button))
            {
               showBuy_Anonymous_Button = true;
               buyAskButton.Visible = true;
            }
         }

         var shouldShowAddButtons = IsMarketButtonVisible;

         if (addAskButton != null) showAdd_Anonymous_Button = addAskButton.Visible = shouldShowAddButtons ? IsOrderTypeAllowed(10030, false) : false;
         if (addBidButton != null) showAdd_Item_Button = addBidButton.Visible = shouldShowAddButtons ? IsOrderTypeAllowed(10030, false) : false;

         if (IsMarketButtonVisible)
         {
            if (addAskButton != null && (isLimitAllowed | showAdd_Anonymous_Button))
            {
               showAdd_Anonymous_Button = true;
               addAskButton.Visible = true;
            }

            if (addBidButton != null && (isLimitAllowed | showAdd_Item_Button))
            {
               showAdd_Item_Button = true;
               addBidButton.Visible = true;
            }
         }

         // Trade buttons are 26 pixels tall and placed every 34 pixels. The default order puts
         // addAsk, sellBid and sellMarket first, then a 5 + 2 + 8 = 15 pixel gap, then buyMarket,
         // buyAsk and addBid.
         if (!Utils.IsReversedButtonsOrder)
         {
            if (showAdd_Anonymous_Button)
            {
               addAskButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showSell_Anonymous_Button)
            {
               sellBidButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showSell_Item_Button)
            {
               sellMarketButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            // The 15-pixel gap is added whenever any of addAsk, sellBid or sellMarket is shown,
            // even if no buy-side button follows.
            if (showAdd_Anonymous_Button | showSell_Anonymous_Button | showSell_Item_Button)
               labelTopOffset += 5 + offset + minOffset;

            if (showBuy_Item_Button)
            {
               buyMarketButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showBuy_Anonymous_Button)
            {
               buyAskButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showAdd_Item_Button)
            {
               addBidButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }
         }
         else
         {
            // The reversed order is the mirror image: addBid, buyAsk and buyMarket come first,
            // then sellMarket, sellBid and addAsk. The gap still depends on the addAsk, sellBid
            // and sellMarket flags.
            if (showAdd_Item_Button)
            {
               addBidButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showBuy_Anonymous_Button)
            {
               buyAskButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showBuy_Item_Button)
            {
               buyMarketButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showAdd_Anonymous_Button | showSell_Anonymous_Button | showSell_Item_Button)
               labelTopOffset += 5 + offset + minOffset;

            if (showSell_Item_Button)
            {
               sellMarketButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showSell_Anonymous_Button)
            {
               sellBidButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }

            if (showAdd_Anonymous_Button)
            {
               addAskButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 26);
               labelTopOffset += 34;
            }
         }

         // 2 + 8 − 3 = 7 pixels separate the trade buttons from the action buttons. Each action
         // button is 25 tall and placed every 33 pixels.
         labelTopOffset += offset + minOffset - 3;

         // Position and order action buttons
         if (closePositionsButton != null)
         {
            // The show flags decide visibility. The Enabled state is set separately by Tick from
            // the flags of UpdateActionAvailability.
            if (showClosePositionsButton)
            {
               closePositionsButton.Visible = true;
               this.closePositionsButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 25);
               labelTopOffset += 33;
            }
            else
            {
               closePositionsButton.Visible = false;
            }
         }

         if (reversePositionsButton != null)
         {
            if (showReversePositionsButton)
            {
               reversePositionsButton.Visible = true;
               this.reversePositionsButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 25);
               labelTopOffset += 33;
            }
            else
            {
               reversePositionsButton.Visible = false;
            }
         }

         if (cancelBidsButton != null)
         {
            if (showCancelBidsButton)
            {
               cancelBidsButton.Visible = true;
               this.cancelBidsButton.Bounds = new System.Drawing.Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 25);
               labelTopOffset += 33;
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
               this.cancelAsksButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 25);
               labelTopOffset += 33;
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
               // cancelAllButton is the last control, so labelTopOffset is not advanced after it.
               this.cancelAllButton.Bounds = new Rectangle(labelControlLeftOffset, labelTopOffset, controlHeight, 25);
            }
            else
            {
               cancelAllButton.Visible = false;
            }
         }
      }

      /// <summary>
      /// After the base class fills the leverage list, the same list and its visibility are pushed
      /// to the attached quantity bar. Without a bar only the base work happens.
      /// </summary>
      protected override void PopulateLeverages()
      {
         base.PopulateLeverages();
         if (chartQuantityBar == null) return;

         chartQuantityBar.SetLeverageVisible(HasLeverages);
         chartQuantityBar.SetLeverages(AvailableLeverages);
      }
      /// <summary>
      /// Rebuilds the time-in-force list for the panel and the quantity bar's tif options. It also
      /// decides whether expireTime is replaced by the computed default expiry.
      /// </summary>
      protected override void PopulateTifs(int orderType, IInstrument instrument, string Account, int? currentTif = null, bool setExpireTime = true)
      {
         // Calls from a worker thread are re-run on the UI thread with the same arguments, because
         // the method changes controls.
         if (InvokeRequired)
         {
            Invoke(new Action<int, IInstrument, string, int?, bool>(PopulateTifs),
               orderType, instrument, Account, currentTif, setExpireTime);
            return;
         }

         // While this flag is true, the two tiffButtonList selection handlers at the end of the
         // class do not copy ExpireTime into expireTime, so the clearing and refilling below
         // cannot overwrite it.
         populatingTifs = true;

         int tif = AppTitles.GetDefaultTifs(Utils.TifSettings).Item1;

         DateTime selectedDateTime =
            Utils.GetExpireTime(orderType, Utils.CutExpireTimeAtHourEnd,
               Utils.CutExpireTimeAtEvening, Utils.CutExpireTimeAtMorning, instrument);

         // Precedence for tif: the item selected before clearing, then currentTif, then the
         // default for the order type. tif is used only to check whether the new list still
         // contains that value.
         tif = currentTif.HasValue ? currentTif.Value : Utils.GetDefaultTif(orderType, instrument);

         if (tiffButtonList.SelectedItem != null)
            tif = (int)((Utils.ComboItem)tiffButtonList.SelectedItem).value;

         tiffButtonList.Items.Clear();
         try
         {
            var tiffList = new List<Utils.ComboItem>();

            AddTifItems(tiffList, instrument, SelectedAccount, orderType);

            var _tiffList = new ArrayListCustom();
            _tiffList.AddRange(tiffList);

            tiffButtonList.Items = _tiffList;

            var tiffFilteredList = new List<Utils.ComboItem>();

            // The bar's list joins the tifs of order types 10030, 10073 and 10033. Each
            // AddTifItems call adds nothing if its order type is unavailable.
            AddTifItems(tiffFilteredList, instrument, SelectedAccount, 10030);
            AddTifItems(tiffFilteredList, instrument, SelectedAccount, 10073);
            AddTifItems(tiffFilteredList, instrument, SelectedAccount, 10033);

            // Removes duplicate tif values and keeps the first item for each, in the order of
            // first appearance. A tif allowed for all three types would otherwise appear three
            // times.
            tiffFilteredList = tiffFilteredList.GroupBy(p => p.value).Select(g => g.First()).ToList();

            var _tiffFilteredList = new ArrayListCustom();
            _tiffFilteredList.AddRange(tiffFilteredList);

            // The bar gets the default tif for type 10030 and the expiry computed above. Only the
            // bar receives the setExpireTime argument as it was passed in, since the panel may
            // reduce it below.
            if (chartQuantityBar != null)
               chartQuantityBar.LoadTifOptions(_tiffFilteredList, Utils.GetDefaultTif(10030, instrument), selectedDateTime, null,
                  setExpireTime);

            // If the earlier tif is not in the new list, the first item is selected. An empty list
            // keeps no selection.
            if (!ComboBoxHelper.IsValueInCombo(tiffButtonList, tif) && tiffButtonList.Items.Count > 0)
               tiffButtonList.SelectedIndex = 0;

            // An instrument close to or past its expiry gets a date not earlier than its last trade date
            setExpireTime = setExpireTime && 
                            (expireTime == DateTime.MinValue || (instrument.isFutureSymbol() && instrument.LastTradeDate < expireTime));
            // The default expiry is written only if setExpireTime survives the test above and the
            // selected tif is 11003 or 11005. Any other tif keeps expireTime as it is.
            if (setExpireTime && tiffButtonList.SelectedItem != null)
            {
               if ((int)((Utils.ComboItem)tiffButtonList.SelectedItem).value == 11003 ||
                   (int)((Utils.ComboItem)tiffButtonList.SelectedItem).value == 11005)
               {
                  expireTime = selectedDateTime;
               }
            }
         }
         catch (Exception ex)
         {
            Utils.LogException(ex, "NewStyleOrderEntryPanel::PopulateTifs");
         }
         finally
         {
            // This runs even after an exception, so the combo always gets its date items and
            // populatingTifs is reset. Otherwise the selection handlers would stop tracking
            // ExpireTime.
            AppendTifDatesToCombo(expireTime, tiffButtonList);
            populatingTifs = false;
         }

         tiffButtonList.Refresh();
      }


      /// <summary>
      /// Appends one localized item per code in ActiveTradeManager.TifCodes, in that array's order,
      /// using the matching name from TifNames. If the order type is unknown or unavailable for the
      /// instrument and account, nothing is added.
      /// </summary>
      public static void AddTifItems(List<Utils.ComboItem> tiffList, IInstrument instrument, Account account, int orderType)
      {
         OrderParams orderParams = global::Charting.UserSession.Current.OrderTypes.GetOrderParams(orderType);
         if (orderParams == null || !orderParams.IsAvailable(new OrderValidationContext() { Request = instrument, TradingAccount = account }))
            return;

         for (int tifPos = 0; tifPos < Charting.ActiveTradeManager.TifCodes.Length; tifPos++)
         {
            int tif = Charting.ActiveTradeManager.TifCodes[tifPos];
            bool allowed = OrderBuilder.IsTifAllowed(instrument, tif, orderType);

            // A tif not allowed for the requested type is still listed if any of five other order
            // types allows it. A list built for type 10030 can therefore contain tifs that only
            // 10031 accepts.
            if (!allowed)
               allowed = OrderBuilder.IsTifAllowed(instrument, tif, 10031) ||
                         OrderBuilder.IsTifAllowed(instrument, tif, 10030) ||
                         OrderBuilder.IsTifAllowed(instrument, tif, 10073) ||
                         OrderBuilder.IsTifAllowed(instrument, tif, 10033) ||
                         OrderBuilder.IsTifAllowed(instrument, tif, 10076);

            if (allowed)
               tiffList.Add(new Utils.ComboItem(Charting.Localization2.Translate(Charting.ActiveTradeManager.TifNames[tifPos]), tif));
         }
      }

      /// <summary>
      /// Re-translates the button texts and tooltips after the base class. Each null check covers a
      /// whole group, because EnsureActionButtons creates the five action buttons together and
      /// CreateQuickButtons creates the six trade buttons together.
      /// </summary>
      public override void Localize()
      {
         base.Localize();

         if (closePositionsButton != null)
         {
            closePositionsButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.closePosButton");
            reversePositionsButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.reversePosButton");
            cancelAllButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelAllButton");
            cancelAsksButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelAsksButton");
            cancelBidsButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelBidsButton");

            closePositionsButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.closePosButton.tooltip");
            reversePositionsButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.reversePosButton.tooltip");
            cancelAllButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.cancelAllButton.tooltip");
            cancelAsksButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.cancelAsksButton.tooltip");
            cancelBidsButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.cancelBidsButton.tooltip");
         }

         if (sellMarketButton != null)
         {
            sellMarketButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.SellMarketButton");
            buyMarketButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.BuyMarketButton");
            sellBidButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.SellBidButton");
            buyAskButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.BuyAskButton");
            addAskButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.AddAskButton");
            // The resource keys ending in "AddBitButton" are used as they are for addBidButton
            // here and in CreateQuickButtons.
            addBidButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.AddBitButton");

            sellMarketButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.SellMarketButton.ToolTip");
            buyMarketButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.BuyMarketButton.ToolTip");
            sellBidButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.SellBidButton.ToolTip");
            buyAskButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.BuyAskButton.ToolTip");
            addAskButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.AddAskButton.ToolTip");
            addBidButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.AddBitButton.ToolTip");
         }
         
         if (singleOrderButton != null)
         {
            singleOrderButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.singleOrderRadio");
            singleOrderButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.singleOrderRadio.descr");
         }

         if (ocoOrderButton != null)
         {
            ocoOrderButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.ocoOrderButton.descr");
         }
         
         if (overnightExecutionCheckBox != null)
         {
            overnightExecutionCheckBox.Text = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Short");
            overnightExecutionCheckBox.ActiveInfoText = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.Active");
            overnightExecutionCheckBox.InactiveInfoText = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.InActive");
         }

         if (_slTpPanel != null)
            _slTpPanel.SetInfoText(Charting.Localization2.Translate("panel.advancedChart.OE.SLTP.InfoText"));

         chartQuantityBar?.Localize();
      }
      /// <summary>
      /// Left empty so this panel does not build the margin info control of the base class.
      /// </summary>
      protected override void InitializeMarginInfoControl()
      {
      }

      /// <summary>
      /// Left empty so this panel does not build the market data control of the base class.
      /// </summary>
      protected override void InitializeMarketDataControl()
      {
      }

      /// <summary>
      /// Instrument settings that the base class applies to its own controls are passed on to the
      /// attached quantity bar with the same table and update mode.
      /// </summary>
      protected override void ApplyControlsParamsTable(Dictionary<string, ControlParameter> controlsParams, DefaultValueUpdate updateToDefaultValue)
      {
         base.ApplyControlsParamsTable(controlsParams, updateToDefaultValue);

         if (chartQuantityBar != null)
            chartQuantityBar.ApplyInstrumentSettings(SelectedSymbol, SelectedAccount, currentSessionSettings, controlsParams, updateToDefaultValue);
      }

      /// <summary>
      /// Left empty, so the base class's placed-from step does nothing here. The quick handlers and
      /// VisualTrading set OrderEntryState's placed-from value themselves before submitting.
      /// </summary>
      public override void SetPlacedFrom()
      {
      }

      /// <summary>
      /// Refreshes the cached order type permissions that UpdateControls and IsOcoModeActive read,
      /// then sets the Enabled state of the trade buttons with a reason message. OCO also requires
      /// isOcoDisabled to be false.
      /// </summary>
      protected override TradeHistory.TradeAccessResult ProcessIsTrading()
      {
         isOcoAllowed = !isOcoDisabled && IsOrderTypeAllowed(10076);
         isMarketAllowed = IsOrderTypeAllowed(10031);
         isLimitAllowed = IsOrderTypeAllowed(10030);
         isStopAllowed = IsOrderTypeAllowed(10073);
         isStopLimitAllowed = IsOrderTypeAllowed(10033);

         // If sellMarketButton does not exist, this allowed result is returned unchanged.
         // Otherwise the method returns the result of the second, type 10030, check.
         TradeHistory.TradeAccessResult tradingAllowed = TradeHistory.TradeAccessResult.CreateAllowed();

         // The market pair is gated by a permission check for type 10031 across all sessions, for
         // the selected account, symbol and product type.
         if (sellMarketButton != null)
         {
            tradingAllowed = TradeHistory.TradeAllowance.CheckTradePermissionAllSessions(new AccountFilter(new List<Account>() { SelectedAccount }, SelectedSymbol,
                   10031, OrderEntryState.ProductType));
                   
            sellMarketButton.SetEnabilityByIsAllowed(tradingAllowed.IsAllowed, tradingAllowed.Message);
            buyMarketButton.SetEnabilityByIsAllowed(tradingAllowed.IsAllowed, tradingAllowed.Message);

            tradingAllowed = TradeHistory.TradeAllowance.CheckTradePermissionAllSessions(new AccountFilter(new List<Account>() { SelectedAccount }, SelectedSymbol,
                   10030, OrderEntryState.ProductType));

            TradeHistory.TradeAccessResult tradingAllowedBuy = tradingAllowed;
            TradeHistory.TradeAccessResult tradingAllowedSell = tradingAllowed;
            Account acc = SelectedAccount;
            // The side-specific instrument checks run only when the 10030 check passed and an
            // account is selected. Otherwise both sides keep the 10030 result, and a null account
            // disables the four buttons anyway.
            if (tradingAllowed.IsAllowed && acc != null)
            {
               tradingAllowedBuy = TradeHistory.TradeAllowance.CheckInstrumentTrading(SelectedSymbol, TradeHistory.TradeAllowance.TradeOperation.BuyItem);
               tradingAllowedSell = TradeHistory.TradeAllowance.CheckInstrumentTrading(SelectedSymbol, TradeHistory.TradeAllowance.TradeOperation.SellItem);
            }
            
            // The pairing follows the side codes the handlers set: sellBid (10001) and addBid
            // (10000) use the sell result, while buyAsk (10000) and addAsk (10001) use the buy
            // result.
            sellBidButton.SetEnabilityByIsAllowed(tradingAllowedSell.IsAllowed && acc != null, tradingAllowedSell.Message);
            buyAskButton.SetEnabilityByIsAllowed(tradingAllowedBuy.IsAllowed && acc != null, tradingAllowedBuy.Message);
            addAskButton.SetEnabilityByIsAllowed(tradingAllowedBuy.IsAllowed && acc != null, tradingAllowedBuy.Message);
            addBidButton.SetEnabilityByIsAllowed(tradingAllowedSell.IsAllowed && acc != null, tradingAllowedSell.Message);
         }

         return tradingAllowed;
      }

      /// <summary>
      /// The base class reads the form first. For orders marked CHART_VISUAL while the bar is
      /// shown, this method then overwrites quantity, display amount, tif, expiry and leverage with
      /// the bar's values. The quick buttons mark their orders CHART_OE, so they keep the panel's
      /// values.
      /// </summary>
      protected override void GetDataFromForm()
      {
         base.GetDataFromForm();

         // The chart bar's quantity, time in force, expiry and leverage are used only for orders
         // started from visual trading while the bar is shown. Other orders keep the panel's expiry.
         if (chartQuantityBar != null
            && chartQuantityBar.ControlVisible 
            && OrderEntryState.GetPlacedFrom() == com.TalnoNor.Trading.util.PlacedFrom.CHART_VISUAL)
         {
            double quantity = (double)chartQuantityBar.Quantity;
            // When the account is not tradable, the bar's quantity is divided by the lot size, for
            // example 1000 with LotSize 100 gives 10. DisplayAmount gets the same divided value.
            if (!IsAccountTradable)
            {
               quantity /= OrderEntryState.Instrument.LotSize;
            }

            OrderEntryState.Quantity = quantity;
            OrderEntryState.DisplayAmount = quantity;
            
            OrderEntryState.TimeInForce = chartQuantityBar.SelectedTif;
            OrderEntryState.ExpireDate = chartQuantityBar.ExpireDate;
            OrderEntryState.SetLeverage(chartQuantityBar.Leverage);
         }
         else
         {
            // expireTime is the panel's own copy, kept up to date by the tif selection handlers
            // and PopulateTifs.
            OrderEntryState.ExpireDate = expireTime;
         }
      }
      /// <summary>
      /// Copies the flags computed by UpdateActionAvailability into the action buttons on each
      /// tick. Cancel All is enabled if either side can be cancelled.
      /// </summary>
      public override void Tick()
      {
         base.Tick();

         if (closePositionsButton != null)
         {
            closePositionsButton.Enabled = canClosePositions;
            reversePositionsButton.Enabled = canReversePositions;
            cancelAllButton.Enabled = canCancelSellOrders || canCancelBuyOrders;
            cancelBidsButton.Enabled = canCancelBuyOrders;
            cancelAsksButton.Enabled = canCancelSellOrders;
         }
      }
      /// <summary>
      /// Unsubscribing from the bar before the base Dispose keeps the bar from holding this panel
      /// through its SingleOcoCheckedChanged event.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (chartQuantityBar != null)
            DetachQuantityBar(chartQuantityBar);

         base.Dispose(disposing);
      }

      /// <summary>
      /// Handles clicks on the single and OCO buttons and also the quantity bar's
      /// SingleOcoCheckedChanged event. Any sender that is not an AdvancedButton is ignored. The
      /// click goes through the button's group, and the order parameters are rebuilt only when the
      /// clicked button ends up checked.
      /// </summary>
      private void OnOrderModeButtonClick(object sender, EventArgs e)
      {
         if (sender is AdvancedButton button)
         {
            if (button.Group != null)
               button.Group.ClickButton(button);

            if (button.Checked)
            {
               RaiseUpdateOrderParams();
            }
         }
      }
      /// <summary>
      /// The four price-based handlers share one sequence: set Operation, select order type 10030,
      /// set the price from the last quote, apply, mark the order CHART_OE and submit. Without a
      /// last quote they do nothing. This one uses side code 10000 with the bid-side price.
      /// </summary>
      private void OnAddBidClick(object sender, EventArgs e)
      {
         Quote1Message quoteMessage = SelectedSymbol?.LastQuote;
         if (quoteMessage != null)
         {
            Operation = 10000;
            SelectOrderType(10030);
            SetPrice((decimal)quoteMessage.BidSpread(SelectedAccount, SelectedSymbol, true));
            ApplyOperation();
            OrderEntryState.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.CHART_OE);
            OnSubmitClicked(placeOrderButton, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Side code 10001 with the ask-side price from AskSpread.
      /// </summary>
      private void OnAddAskClick(object sender, EventArgs e)
      {
         Quote1Message quoteMessage = SelectedSymbol?.LastQuote;
         if (quoteMessage != null)
         {
            Operation = 10001;
            SelectOrderType(10030);
            SetPrice((decimal)quoteMessage.AskSpread(SelectedAccount, SelectedSymbol, true));
            ApplyOperation();
            OrderEntryState.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.CHART_OE);
            OnSubmitClicked(placeOrderButton, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Side code 10000 with the ask-side price, the same side as OnAddBidClick but priced from
      /// the opposite quote side.
      /// </summary>
      private void OnBuyAskClick(object sender, EventArgs e)
      {
         Quote1Message quoteMessage = SelectedSymbol?.LastQuote;
         if (quoteMessage != null)
         {
            Operation = 10000;
            SelectOrderType(10030);
            SetPrice((decimal)quoteMessage.AskSpread(SelectedAccount, SelectedSymbol, true));
            ApplyOperation();
            OrderEntryState.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.CHART_OE);
            OnSubmitClicked(placeOrderButton, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Side code 10001 with the bid-side price from BidSpread.
      /// </summary>
      private void OnSellBidClick(object sender, EventArgs e)
      {
         Quote1Message quoteMessage = SelectedSymbol?.LastQuote;
         if (quoteMessage != null)
         {
            Operation = 10001;
            SelectOrderType(10030);
            SetPrice((decimal)quoteMessage.BidSpread(SelectedAccount, SelectedSymbol, true));
            ApplyOperation();
            OrderEntryState.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.CHART_OE);
            OnSubmitClicked(placeOrderButton, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The market handlers set no price and do not need a quote. They submit immediately with
      /// order type 10031, side code 10000 here and 10001 in OnSellMarketClick.
      /// </summary>
      private void OnBuyMarketClick(object sender, EventArgs e)
      {
         Operation = 10000;
         SelectOrderType(10031);
         ApplyOperation();
         OrderEntryState.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.CHART_OE);
         OnSubmitClicked(placeOrderButton, EventArgs.Empty);
      }

      private void OnSellMarketClick(object sender, EventArgs e)
      {
         Operation = 10001;
         SelectOrderType(10031);
         ApplyOperation();
         OrderEntryState.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.CHART_OE);
         OnSubmitClicked(placeOrderButton, EventArgs.Empty);
      }
      /// <summary>
      /// Creates orderModePanel and the six trade buttons, wires each button to its handler and
      /// adds them to Controls. Their positions are set later by UpdateControls. TabStop is false
      /// on all of them, so keyboard focus does not move onto trading buttons.
      /// </summary>
      private void CreateQuickButtons()
      {
         tiffButtonList.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         this.orderModePanel = new Panel();
         this.Controls.Add(orderModePanel);
         orderModePanel.TabStop = false;

         sellMarketButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         sellMarketButton.Name = "AdvancedCharOE.sellMarketButton";
         sellMarketButton.Style = AdvancedButtonStyle.Sell;

         sellMarketButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         sellMarketButton.Click += new EventHandler(this.OnSellMarketClick);
         sellMarketButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.SellMarketButton");
         sellMarketButton.TabStop = false;
         this.Controls.Add(sellMarketButton);

         buyMarketButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         buyMarketButton.Name = "AdvancedCharOE.buyMarketButton";
         buyMarketButton.Style = AdvancedButtonStyle.Buy;
         buyMarketButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         buyMarketButton.Click += new EventHandler(this.OnBuyMarketClick);
         buyMarketButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.BuyMarketButton");
         buyMarketButton.TabStop = false;
         this.Controls.Add(buyMarketButton);

         sellBidButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         sellBidButton.Name = "AdvancedCharOE.sellBidButton";
         sellBidButton.Style = AdvancedButtonStyle.Sell;

         sellBidButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         sellBidButton.Click += new EventHandler(this.OnSellBidClick);
         sellBidButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.SellBidButton");
         sellBidButton.TabStop = false;
         this.Controls.Add(sellBidButton);

         buyAskButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         buyAskButton.Name = "AdvancedCharOE.buyAskButton";
         buyAskButton.Style = AdvancedButtonStyle.Buy;

         buyAskButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         buyAskButton.Click += new EventHandler(this.OnBuyAskClick);
         buyAskButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.BuyAskButton");
         buyAskButton.TabStop = false;

         Controls.Add(buyAskButton);

         addAskButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         addAskButton.Name = "AdvancedCharOE.addAskButton";
         addAskButton.Style = AdvancedButtonStyle.Sell;

         addAskButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         addAskButton.Click += new System.EventHandler(this.OnAddAskClick);

         addAskButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.AddAskButton");
         addAskButton.TabStop = false;
         this.Controls.Add(addAskButton);

         addBidButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         addBidButton.Name = "AdvancedCharOE.addBidButton";
         addBidButton.Style = AdvancedButtonStyle.Buy;

         addBidButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
         addBidButton.Click += new EventHandler(this.OnAddBidClick);
         addBidButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.AddBitButton");
         addBidButton.TabStop = false;
         this.Controls.Add(addBidButton);
      }
      
      /// <summary>
      /// Builds the single/OCO button pair with single checked, subscribes both to the given
      /// handler and ties them into one AdvancedButtonGroup. It is static and returns the buttons
      /// through out parameters, so callers add them to their own container.
      /// </summary>
      public static void CreateSingleOcoButtons(out AdvancedButton singleOrderButton,
         out AdvancedButton ocoOrderButton,
         EventHandler Checked_Changed)
      {
         singleOrderButton = new AdvancedButton();
         singleOrderButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.singleOrderRadio");
         singleOrderButton.Style = AdvancedButtonStyle.GroupButton;
         singleOrderButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Left;
         singleOrderButton.Size = new System.Drawing.Size(49, 21);
         singleOrderButton.Checked = true;
         singleOrderButton.Click += Checked_Changed;
         singleOrderButton.TabStop = true;
         singleOrderButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.singleOrderRadio.descr");
         
         ocoOrderButton = new AdvancedButton();
         ocoOrderButton.Text = "OCO";
         ocoOrderButton.Style = AdvancedButtonStyle.GroupButton;
         ocoOrderButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
         ocoOrderButton.Size = new System.Drawing.Size(49, 21);
         ocoOrderButton.Click += Checked_Changed;
         ocoOrderButton.TabStop = true;

         // Both buttons are still at location (0, 0), so the OCO button is placed at X 0 + 49 =
         // 49, next to the single button.
         ocoOrderButton.Location = new Point(
            singleOrderButton.Location.X + singleOrderButton.Width,
            ocoOrderButton.Location.Y);

         ocoOrderButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.ocoOrderButton.descr");

         // The group object is not stored here. OnOrderModeButtonClick reaches it through the
         // button's Group property.
         new AdvancedButtonGroup(new List<AdvancedButton>()
         {
            singleOrderButton, ocoOrderButton
         });
      }
      /// <summary>
      /// Creates the single/OCO pair inside orderModePanel and the five action buttons, all wired
      /// to their handlers. The existence of closePositionsButton is the guard against creating
      /// them twice, so these buttons must keep being created together.
      /// </summary>
      protected void EnsureActionButtons()
      {
         if (this.closePositionsButton != null)
            return;

         CreateSingleOcoButtons(out singleOrderButton, out ocoOrderButton, this.OnOrderModeButtonClick);

         orderModePanel.Controls.Add(singleOrderButton);
         orderModePanel.Controls.Add(ocoOrderButton);

         closePositionsButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         closePositionsButton.Style = AdvancedButtonStyle.Blue;
         closePositionsButton.Click += new EventHandler(this.OnClosePositionsClick);
         closePositionsButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.closePosButton");
         closePositionsButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.closePosButton.tooltip");
         closePositionsButton.TabStop = false;
         closePositionsButton.Height = 24;
         this.Controls.Add(closePositionsButton);

         reversePositionsButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         reversePositionsButton.Style = AdvancedButtonStyle.Blue;
         reversePositionsButton.Click += new EventHandler(this.OnReversePositionsClick);
         reversePositionsButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.reversePosButton");
         reversePositionsButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.reversePosButton.tooltip");
         reversePositionsButton.TabStop = false;
         // The reverse button starts hidden when its localization key is marked hidden.
         // UpdateControls later sets its visibility from showReversePositionsButton.
         reversePositionsButton.Visible = !Localizer.IsHidden("panel.newOrderEntry.reversePosButton");
         this.Controls.Add(reversePositionsButton);

         cancelAllButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         cancelAllButton.Style = AdvancedButtonStyle.Blue;
         cancelAllButton.Click += new EventHandler(this.OnCancelOrdersClick);
         cancelAllButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelAllButton");
         cancelAllButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.cancelAllButton.tooltip");
         cancelAllButton.TabStop = false;
         this.Controls.Add(cancelAllButton);

         cancelAsksButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         cancelAsksButton.Style = AdvancedButtonStyle.Blue;
         cancelAsksButton.Click += new System.EventHandler(this.OnCancelOrdersClick);
         cancelAsksButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelAsksButton");
         cancelAsksButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.cancelAsksButton.tooltip");
         cancelAsksButton.TabStop = false;
         this.Controls.Add(cancelAsksButton);


         cancelBidsButton = new AdvancedButton()
            {
               IsTradingButton = true,
            };
         cancelBidsButton.Style = AdvancedButtonStyle.Blue;
         cancelBidsButton.Click += new EventHandler(this.OnCancelOrdersClick);
         cancelBidsButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.cancelBidsButton");
         cancelBidsButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.cancelBidsButton.tooltip");
         cancelBidsButton.TabStop = false;
         this.Controls.Add(cancelBidsButton);

         // The five action buttons share the application's regular font. The trade buttons keep
         // their own font.
         closePositionsButton.Font = reversePositionsButton.Font = cancelAllButton.Font = cancelAsksButton.Font = cancelBidsButton.Font = AppContext2.Instance.GetFonts().GetRegularFont();
      }
      
      /// <summary>
      /// After the base class reinitializes, the action buttons are created again only if they do
      /// not exist yet.
      /// </summary>
      public override void Reinitilize()
      {
         base.Reinitilize();

         EnsureActionButtons();
      }

      /// <summary>
      /// Returns false when the order type registry or the order type is missing. Otherwise it asks
      /// the order type whether it is available for the selected symbol and account. checkSession
      /// is passed as IsVisible.
      /// </summary>
      protected bool IsOrderTypeAllowed(int orderType, bool checkSession = true)
      {
         OrderParams orderParams = global::Charting.UserSession.Current.OrderTypes?.GetOrderParams(orderType);
         if (orderParams == null)
            return false;

         return orderParams.IsAvailable(new OrderValidationContext()
         {
            Request = SelectedSymbol,
            TradingAccount = SelectedAccount,
            IsVisible = checkSession
         });
      }

      /// <summary>
      /// The same availability test as IsOrderTypeAllowed, fixed to type 10076 and without setting
      /// IsVisible. IsOcoModeActive uses it when a quantity bar is attached.
      /// </summary>
      private bool IsOcoAllowed()
      {
         OrderParams orderParams = global::Charting.UserSession.Current.OrderTypes.GetOrderParams(10076);
         if (orderParams == null)
            return false;

         return orderParams.IsAvailable(new OrderValidationContext()
         {
            Request = SelectedSymbol,
            TradingAccount = SelectedAccount
         });
      }

      /// <summary>
      /// After each base interface update, the order parameters are rebuilt so they match the
      /// refreshed controls.
      /// </summary>
      protected override void UpdateInterface(DefaultValueUpdate updateToDefaultValue)
      {
         base.UpdateInterface(updateToDefaultValue);

         RaiseUpdateOrderParams();
      }

      public ProductType SelectedProductType
      {
         get
         {
            // With nothing selected, the product type defaults to General (the "no product type" of the plans).
            return productTypeComboBox.SelectedItem != null
                      ? (ProductType)((Utils.ComboItem)productTypeComboBox.SelectedItem).value
                      : ProductType.General;
         }
      }
      /// <summary>
      /// Accepts a bar only while none is attached. A second call before DetachQuantityBar is
      /// ignored and leaves the first bar attached.
      /// </summary>
      public void AttachQuantityBar(ChartQuantityBarControl quantityBar)
      {
         if (chartQuantityBar == null)
         {
            this.chartQuantityBar = quantityBar;
            this.chartQuantityBar.SingleOcoCheckedChanged += this.OnOrderModeButtonClick;
         }
      }
      /// <summary>
      /// The argument is not used. Whichever bar is attached is unsubscribed and cleared.
      /// </summary>
      public void DetachQuantityBar(ChartQuantityBarControl quantityBar)
      {
         if (chartQuantityBar != null)
         {
            chartQuantityBar.SingleOcoCheckedChanged -= this.OnOrderModeButtonClick;
            chartQuantityBar = null;
         }
      }

      /// <summary>
      /// Dispatches a chart trading request. Some cases only open a dialog or call a panel helper.
      /// The SL/TP and price-move cases start asynchronous modify requests without awaiting them,
      /// so this method returns before the request is sent. Unlisted actions are ignored.
      /// </summary>
      public void VisualTrading(ITradeItem parentBaseOrderPosition,
         VisualTradingAction AdvancedChartTradingOperation,
         VisualTradingArgs AdvancedChartTradingOperationValues = null)
      {
         switch (AdvancedChartTradingOperation)
         {
            case VisualTradingAction.TrailingStop:
               {
                  // The TrailingStop case works on the order carried in the args, not on
                  // parentBaseOrderPosition. Without args or an order it does nothing.
                  OrderParameters baseOrderPosition = AdvancedChartTradingOperationValues?.Order;
                  if (baseOrderPosition == null)
                     break;

                  baseOrderPosition.SetPlacedFrom(this.VisualPlacedFrom);

                  // When the tif control is hidden, the user cannot have picked a tif, so the
                  // default for the order's type is used.
                  if (!this.isTifVisible)
                  {
                     baseOrderPosition.SetTimeInForce(Utils.GetDefaultTif(baseOrderPosition.GetOrderType().Value, SelectedSymbol));
                  }

                  // Converts an order of type 10073 or 10033 to 10033 when stop-limit use is on
                  // and type 10033 is permitted for the account and symbol.
                  if (Utils.UseStopLimitOrders)
                  {
                     int? psordertype = baseOrderPosition.GetOrderType();
                     if ((psordertype == 10073 || psordertype == 10033)
                         && TradeHistory.TradeAllowance.CheckTradePermissionAllSessions(new AccountFilter( 
                           new List<Account> { SelectedAccount }, SelectedSymbol, 10033, OrderEntryState.ProductType)).IsAllowed)
                     {
                        baseOrderPosition.SetOrderType(10033);

                        double? origBase = baseOrderPosition.GetPrice();
                        // The original price becomes the stop price. The limit price is moved from
                        // it by Utils.StopLimitOffset through CalculatePrice: forward for side
                        // 10000 and backward for other sides.
                        double slPrice =
                           baseOrderPosition.GetSide() == 10000
                              ? (double)SelectedSymbol.CalculatePrice(origBase.Value, (decimal)Utils.StopLimitOffset, true)
                              : (double)SelectedSymbol.CalculatePrice(origBase.Value, (decimal)(-Utils.StopLimitOffset), true);
                        baseOrderPosition.SetPrice(slPrice);

                        baseOrderPosition.SetStopPrice(origBase);
                     }
                  }

                  // An order with an extension gets its tif from the extension's main order type
                  // and a separate stop tif from its OrderType. This overrides the tif set above.
                  if (baseOrderPosition.GetExtension() != null)
                  {
                     OrderExtension extension = baseOrderPosition.GetExtension();

                     extension.StopLimitOffset = Utils.StopLimitOffset;
                     baseOrderPosition.SetTimeInForce(Utils.GetDefaultTif(extension.MainOrderType, SelectedSymbol));
                     extension.StopTif = Utils.GetDefaultTif(extension.OrderType, SelectedSymbol);
                  }

                  // ApplyParams loads the prepared order into the panel. No submit happens in this
                  // case.
                  ApplyParams(AdvancedChartTradingOperationValues.Order);

                  break;
               }
            case VisualTradingAction.TrailingStopOnPosition:
               OrderActions.ShowCancelOrder((OrderTypes.ProtectiveOrder)parentBaseOrderPosition, VisualPlacedFrom, null);
               break;
            case VisualTradingAction.AllPositionsClose:
               // Opens the close-all dialog filtered to the item's instrument. A null instrument
               // puts a null entry in the filter list.
               ClosePositionsForm.ShowCloseAllPositions(true, null, new List<InstrumentDescription>() { parentBaseOrderPosition.Instrument?.InstrumentDescription }, null);
               break;
            case VisualTradingAction.OrderAndSimiliarPositionsClose:
               ClosePositionsForm.ShowCloseAllPositions(true, null, null, parentBaseOrderPosition.GetRelatedPositions().ToList());
               break;
            case VisualTradingAction.CloseByMarket:
               {
                  // Asks for confirmation, then sends the item to OrdersPanel.ExecuteAsMarket. A
                  // No leaves it unchanged.
                  if (OrdersPanel.ShowYesNoMessage(Charting.Localization2.Translate("chart.menu.changeToMarket.confirmation.message"),
                         Charting.Localization2.Translate("chart.menu.changeToMarket.confirmation.caption")) == DialogResult.Yes)
                     OrdersPanel.ExecuteAsMarket(this, new ArrayList() { parentBaseOrderPosition }, this.VisualPlacedFrom, false);
                  break;
               }
            case VisualTradingAction.TrailingStopOnOrder:
               // The discarded task means errors and completion are reported only through the
               // args' callbacks inside AdvancedChartChangeParentOrder.
               _ = AdvancedChartChangeParentOrder((OrderTypes.ProtectiveOrder)parentBaseOrderPosition,
                  AdvancedChartTradingOperationValues);
               break;
            case VisualTradingAction.ORDER_CANCEL:
               {
                  // The close dialog opens when the setting forces it or OrderEligibility requires
                  // it for this position. Otherwise the position is closed directly. The two paths
                  // are tagged with different placed-from values.
                  if (Utils.AlwaysShowCloseDialog ||
                      OrderEligibility.IsDialogRequired((OrderTypes.Position2)parentBaseOrderPosition))
                  {
                     PositionsPanel.ShowClosePositionDialog((OrderTypes.Position2)parentBaseOrderPosition, cancelPlacedFrom, 
                        null, true, false, null);
                  }
                  else
                  {
                     PositionsPanel.ClosePosition((OrderTypes.Position2)parentBaseOrderPosition, VisualPlacedFrom);
                  }
                  break;
               }
            case VisualTradingAction.NotTrackPositions:
               ClosePositionsForm.ShowCloseAllPositions(false, null, null, null);
               break;
            case VisualTradingAction.ORDER_SL:
            case VisualTradingAction.ORDER_TP:
            case VisualTradingAction.TEMPActiveSlPriceLocked:
            case VisualTradingAction.TEMPsetActiveTP:
            case VisualTradingAction.TEMPDeleteSlPrice:
            case VisualTradingAction.TEMPDeleteTP:
            case VisualTradingAction.TEMPActiveSlLimitPrice:
               // All seven SL/TP actions share one request built from the item and
               // VisualPlacedFrom. AdvancedChartTrailingStopOCO chooses the calculation for each
               // action.
               _ = AdvancedChartTrailingStopOCO(new OrderModifyRequest(parentBaseOrderPosition, VisualPlacedFrom),
                  AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
               break;
            case VisualTradingAction.BreakevenPointSetup:
               {
                  OrderTypes.Position2 position = parentBaseOrderPosition as OrderTypes.Position2;
                  // A non-position item or a position without a contract is ignored. After
                  // confirmation, the position is passed to ClosePositionsAsync.
                  if (position == null || position.Contract == null)
                  {
                     break;
                  }

                  if (PositionsPanel.ConfirmAction(Charting.Localization2.Translate("chart.menu.breakevenPoint.confirmation.message"),
                         Charting.Localization2.Translate("chart.menu.breakevenPoint.confirmation.caption")) == DialogResult.Yes)
                     PositionsPanel.ClosePositionsAsync(new List<OrderTypes.Position2> { position }, VisualPlacedFrom);
                  break;
               }
            case VisualTradingAction.ChangeQuantity:
               {
                  // The args' Items are cast to the expected type. A wrong item type makes Cast
                  // throw here, and missing args end the case.
                  List<OrderTypes.ProtectiveOrder> Orders = AdvancedChartTradingOperationValues?.Items.Cast<OrderTypes.ProtectiveOrder>().ToList();
                  if (Orders == null)
                     break;

                  OrdersPanel.SubmitOrderAction(0, null, null, null, Orders, null, VisualPlacedFrom);
                  break;
               }
            case VisualTradingAction.ClosePositions:
               {
                  List<OrderTypes.Position2> positions = AdvancedChartTradingOperationValues?.Items.Cast<OrderTypes.Position2>().ToList();
                  if (positions == null)
                     break;

                  PositionsPanel.ClosePositionsByMode(PositionCloseAction.CLOSE_ALL, null, null, false, null, positions, VisualPlacedFrom, null);
                  break;
               }
            case VisualTradingAction.ORDER_PENDING_PRICE_MODIFY:
               _ = AdvancedChartChangeOrderPrice((OrderTypes.ProtectiveOrder)parentBaseOrderPosition, AdvancedChartTradingOperationValues);
               break;
            case VisualTradingAction.Default:
               {
                  // A quick-trade click on the chart: its order type and side at the clicked price (the stop
                  // price of a stop order, else the limit price) are placed as the quick buttons place theirs.
                  Charting.QuickOrderTicket ticket = AdvancedChartTradingOperationValues?.QuickTradeConfig;
                  if (ticket?.OrderType == null || ticket.Side == null)
                     break;
                  // The ticket needs both an order type and a side. Prices are set only when
                  // present, and the order is marked VisualPlacedFrom so GetDataFromForm takes the
                  // quantity bar's values.
                  Operation = ticket.Side.Value;
                  SelectOrderType(ticket.OrderType.Value);
                  if (ticket.OrderPrice != null)
                     SetPrice((decimal)ticket.OrderPrice.Value);
                  if (ticket.StopPrice != null)
                     SetStopPrice((decimal)ticket.StopPrice.Value);
                  ApplyOperation();
                  OrderEntryState.SetPlacedFrom(VisualPlacedFrom);
                  OnSubmitClicked(placeOrderButton, EventArgs.Empty);
                  break;
               }
         }
      }
      /// <summary>
      /// Computes a new stop for the item's SL/TP holder from a dragged price, relative to the
      /// position's open price or the order's price. The stop is stored as a trailing tick
      /// distance, as an offset in ticks or percent (orders only), or as an absolute price. The
      /// trigger price is reset to the default for a stop.
      /// </summary>
      private OrderTriggerState CalcSLTP_AddActiveSL(ITradeItem baseOrderPosition, double slPrice, bool isTrStop)
      {
         bool isPosition = baseOrderPosition is OrderTypes.Position2;
         IInstrument instrument = baseOrderPosition.GetInstrument();
         double origBase = isPosition ? baseOrderPosition.GetOpenPrice() : baseOrderPosition.GetPrice();
         // The holder is made from the item's SL/TP; it is changed and returned.
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;

         // The offset decision depends on the TP side: with no TP, the global offset-mode setting
         // decides; otherwise the stop follows whether the TP is held as an offset rather than a
         // price.
         bool isOffestLocal = sltp.IsTrailingPriceUnset
            ? Utils.GetSltpOffsetMode()
            : sltp.LimitTriggerType != OrderSide.Price;

         // A trailing stop stores the distance from the base price in ticks. The limit price is
         // left as it was.
         if (isTrStop)
         {
            sltp.StopTriggerType = OrderSide.TrailingStop;
            sltp.StopPrice = PriceCalculator.CalculateTicks(origBase, slPrice, instrument);
         }
         else if (!isPosition & isOffestLocal)
         {
            OrderSide ss;
            // With stop-limit use on, the offset is always in points, and the limit field gets the
            // raw StopLimitOffset. Otherwise the TP's type is reused, or the configured offset
            // mode when there is no TP.
            if (Utils.UseStopLimitOrders)
               ss = OrderSide.Points;
            else if (!sltp.IsTrailingPriceUnset)
               ss = sltp.LimitTriggerType;
            else
               ss = PriceCalculator.ToOffsetType(Utils.OffsetMode);
            
            double priceSelect =
               ss == OrderSide.Percent
                  ? PriceCalculator.CalculatePercent(origBase, slPrice)
                  : PriceCalculator.CalculateTicks(origBase, slPrice, instrument);

            sltp.StopTriggerType = ss;
            sltp.StopPrice = priceSelect;

            if (Utils.UseStopLimitOrders)
            {
               sltp.LimitPrice = Utils.StopLimitOffset;
            }
         }
         else
         {
            // Positions and price-mode stops store the dragged price as it is. With stop-limit use
            // on, the limit price is derived from the tick distance between base and stop plus
            // StopLimitOffset, on the side given by side code 10000.
            sltp.StopTriggerType = OrderSide.Price;
            sltp.StopPrice = slPrice;

            if (Utils.UseStopLimitOrders)
            {
               int points = PriceCalculator.CalculateTicks(origBase, slPrice, instrument);
               sltp.LimitPrice = PriceCalculator.CalculateLimitPrice(instrument, baseOrderPosition.GetSide() == 10000, origBase,
                  points, Utils.StopLimitOffset, OrderSide.Points);
            }
         }
         
         sltp.StopTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true);
         
         return sltp;
      }
      /// <summary>
      /// Handles dragging an existing stop line. The trigger type already stored on the holder
      /// decides whether the stop is written as a price, as a recomputed stop-limit pair, or as an
      /// offset of its current kind.
      /// </summary>
      private OrderTriggerState CalcSLTP_AddActiveSLLocked(ITradeItem baseOrderPosition, double slPrice, bool isTrStop)
      {
         IInstrument instrument = baseOrderPosition.GetInstrument();
         bool isPosition = baseOrderPosition is OrderTypes.Position2;
         double origBase = isPosition ? baseOrderPosition.GetOpenPrice() : baseOrderPosition.GetPrice();
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;

         if (isTrStop)
         {
            sltp.StopTriggerType = OrderSide.TrailingStop;
            sltp.StopPrice = PriceCalculator.CalculateTicks(origBase, slPrice, instrument);
            // A trailing stop has no limit part, so the limit is cleared to NaN.
            sltp.LimitPrice = double.NaN;
         }
         else if (sltp.StopTriggerType == OrderSide.Price)
         {
            // A price-mode stop moves its limit by the same amount, which keeps the gap. For
            // example, stop 1.2000 dragged to 1.2010 gives a delta of 0.0010, and limit 1.1990
            // becomes 1.2000. The subtraction is done in decimal so the delta is not disturbed by
            // binary rounding.
            decimal delta_sl = (decimal) slPrice - (decimal) sltp.StopPrice;
            sltp.StopPrice = slPrice;

            if (!sltp.IsLimitPriceUnset)
            {
               sltp.LimitPrice = (double) ((decimal)sltp.LimitPrice + delta_sl);
            }
         }
         else if (sltp.IsStopLimit)
         {
            // For a stop-limit, positions and the off setting of GetSltpOffsetMode give price
            // mode. With stop-limit use on, the limit is derived from the base-to-stop distance.
            // In offset mode the limit gets StopLimitOffset. If stop-limit use is off, the limit
            // is cleared to NaN in both modes.
            bool local_isOffestLocal = isPosition || !Utils.GetSltpOffsetMode();
            OrderSide ss = local_isOffestLocal
               ? OrderSide.Price
               : PriceCalculator.ToOffsetType(Utils.OffsetMode);
            double priceSelect;
            double priceLimitSelect = double.NaN;

            if (local_isOffestLocal)
            {
               priceSelect = slPrice;
               if (Utils.UseStopLimitOrders)
               {
                  bool isPositionSide = baseOrderPosition.GetSide() == 10000;
                  double offsetValue = PriceCalculator.CalculatePriceDistance(instrument, origBase, priceSelect, OrderSide.Price);
                  priceLimitSelect = PriceCalculator.CalculateLimitPrice(instrument, isPositionSide, origBase, offsetValue,
                     Utils.StopLimitOffset, OrderSide.Points);
               }
            }
            else
            {
               priceSelect = ss == OrderSide.Percent
                  ? PriceCalculator.CalculatePercent(origBase, slPrice)
                  : PriceCalculator.CalculateTicks(origBase, slPrice, instrument);

               if (Utils.UseStopLimitOrders)
               {
                  priceLimitSelect = Utils.StopLimitOffset;
               }
            }

            sltp.StopTriggerType = ss;
            sltp.StopPrice = priceSelect;
            sltp.LimitPrice = priceLimitSelect;
         }
         else
         {
            // Any other offset stop keeps its trigger type and gets the new distance in percent or
            // ticks from the base price.
            sltp.StopPrice = sltp.StopTriggerType == OrderSide.Percent
               ? PriceCalculator.CalculatePercent(origBase, slPrice)
               : PriceCalculator.CalculateTicks(origBase, slPrice, instrument);
         }

         return sltp;
      }
      /// <summary>
      /// Sets the limit part of a stop-limit from a dragged limit price. If the stop is held as an
      /// offset, the absolute stop price is first rebuilt from the base price, and the limit is
      /// stored as its distance from that stop. Otherwise the dragged price is stored directly.
      /// </summary>
      private OrderTriggerState CalcSLTP_SetActiveSLLimit(ITradeItem baseOrderPosition, double sllPrice)
      {
         IInstrument instrument = baseOrderPosition.GetInstrument();
         double origBase = baseOrderPosition is OrderTypes.Position2 ? baseOrderPosition.GetOpenPrice() : baseOrderPosition.GetPrice();
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;

         if (sltp.StopTriggerType != OrderSide.Price)
         {
            double stopPrice = PriceCalculator.CalculatePositionSlTp(instrument, baseOrderPosition.GetSide() == 10000, true, origBase,
               sltp.StopPrice, sltp.StopTriggerType);
            sltp.LimitPrice = PriceCalculator.CalculatePriceDistance(instrument, stopPrice, sllPrice, OrderSide.Price);
         }
         else
         {
            sltp.LimitPrice = sllPrice;
         }

         return sltp;
      }
      /// <summary>
      /// Clears the stop, its limit and the stop trigger price. The TP fields keep their values.
      /// </summary>
      private OrderTriggerState CalcSLTP_RemoveActiveSL(ITradeItem baseOrderPosition)
      {
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;
         sltp.StopPrice = double.NaN;
         sltp.LimitPrice = double.NaN;
         sltp.StopTriggerPrice = null;

         return sltp;
      }
      /// <summary>
      /// Computes a new TP from a dragged price. On this holder, LimitTriggerType and TrailingPrice
      /// carry the TP's kind and value. Orders may store it as an offset, while positions always
      /// store the price. The TP trigger price is reset to its default.
      /// </summary>
      private OrderTriggerState CalcSLTP_AddActiveTP(ITradeItem baseOrderPosition, double tpPrice)
      {
         var isPosition = baseOrderPosition is OrderTypes.Position2;
         var instrument = baseOrderPosition.GetInstrument();
         var origBase = isPosition ? baseOrderPosition.GetOpenPrice() : baseOrderPosition.GetPrice();
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;

         // When there is no stop or the stop is a stop-limit, the global offset-mode setting
         // decides. Otherwise the TP follows whether the stop is held as an offset. With an
         // offset, the TP reuses the stop's trigger type, or the configured offset mode in the
         // first case.
         bool isOffestLocal = sltp.IsStopPriceUnset || sltp.IsStopLimit
            ? Utils.GetSltpOffsetMode()
            : sltp.StopTriggerType != OrderSide.Price;
         
         if (!isPosition & isOffestLocal)
         {
            OrderSide ss;
            if (sltp.IsStopPriceUnset || sltp.IsStopLimit)
               ss = PriceCalculator.ToOffsetType(Utils.OffsetMode);
            else
               ss = sltp.StopTriggerType;

            double priceSelect = ss == OrderSide.Percent
               ? PriceCalculator.CalculatePercent(origBase, tpPrice)
               : PriceCalculator.CalculateTicks(origBase, tpPrice, instrument);

            sltp.LimitTriggerType = ss;
            sltp.TrailingPrice = priceSelect;
         }
         else
         {
            sltp.LimitTriggerType = OrderSide.Price;
            sltp.TrailingPrice = tpPrice;
         }

         sltp.LimitTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false);
                  
         return sltp;
      }
      /// <summary>
      /// Moves an existing TP and keeps its kind: a price stays a price, and percent or tick
      /// offsets are recomputed from the base price.
      /// </summary>
      private OrderTriggerState CalcSLTP_EditActiveTP(ITradeItem baseOrderPosition, double tpPrice)
      {
         var isPosition = baseOrderPosition is OrderTypes.Position2;
         var instrument = baseOrderPosition.GetInstrument();
         var origBase = isPosition ? baseOrderPosition.GetOpenPrice() : baseOrderPosition.GetPrice();
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;

         if (sltp.LimitTriggerType == OrderSide.Price)
         {
            sltp.TrailingPrice = tpPrice;
         }
         else
         {
            sltp.TrailingPrice = sltp.LimitTriggerType == OrderSide.Percent 
                                   ? PriceCalculator.CalculatePercent(origBase, tpPrice) 
                                   : PriceCalculator.CalculateTicks(origBase, tpPrice, instrument);
         }
         
         return sltp;
      }
      /// <summary>
      /// Clears the TP value and its trigger price. The stop fields keep their values.
      /// </summary>
      private OrderTriggerState CalcSLTP_RemoveActiveTP(ITradeItem baseOrderPosition)
      {
         OrderTriggerState sltp = baseOrderPosition.SlTpHolder;
                  
         sltp.TrailingPrice = double.NaN;
         sltp.LimitTriggerPrice = null;

         return sltp;
      }
      /// <summary>
      /// Orders carry one flag. Positions carry separate SL and TP flags, chosen by the action: the
      /// four SL actions set the SL flag, and the three TP actions set the TP flag. Other actions
      /// on a position change nothing.
      /// </summary>
      private void ApplyOtherTradingFlag(OrderModifyRequest data, VisualTradingAction operation, bool isAllowOTHTrading)
      {
         if (!(data.GetOrder() is OrderTypes.Position2))
         {
            data.SetAllowOtherTrading(isAllowOTHTrading);
            return;
         }

         switch (operation)
         {
            case VisualTradingAction.ORDER_SL:
            case VisualTradingAction.TEMPActiveSlPriceLocked:
            case VisualTradingAction.TEMPDeleteSlPrice:
            case VisualTradingAction.TEMPActiveSlLimitPrice:
               data.SetSlAllowOtherTrading(isAllowOTHTrading);
               break;
            case VisualTradingAction.ORDER_TP:
            case VisualTradingAction.TEMPsetActiveTP:
            case VisualTradingAction.TEMPDeleteTP:
               data.SetTpAllowOtherTrading(isAllowOTHTrading);
               break;
         }
      }
      /// <summary>
      /// Runs the SL/TP calculation for the action, stores the resulting holder on the request,
      /// applies the other-trading flag if the chart sent one, and sends the request.
      /// ActionFinished always runs after a response when args exist, and SetInErrorFlag runs as
      /// well when the response contains an error element.
      /// </summary>
      private async Task AdvancedChartTrailingStopOCO(OrderModifyRequest data, VisualTradingAction operation, 
         VisualTradingArgs AdvancedChartTradingOperationValues)
      {
         OrderTriggerState sltpCaculated = null;
         ITradeItem dataOrder = data.GetOrder();

         switch (operation)
         {
            case VisualTradingAction.ORDER_SL:
               sltpCaculated = CalcSLTP_AddActiveSL(dataOrder, AdvancedChartTradingOperationValues.NewPrice,
                  AdvancedChartTradingOperationValues.IsTrailingStop);
               break;
            case VisualTradingAction.TEMPActiveSlPriceLocked:
               sltpCaculated = CalcSLTP_AddActiveSLLocked(dataOrder, AdvancedChartTradingOperationValues.NewPrice,
                  AdvancedChartTradingOperationValues.IsTrailingStop);
               break;
            case VisualTradingAction.TEMPActiveSlLimitPrice:
               sltpCaculated = CalcSLTP_SetActiveSLLimit(dataOrder, AdvancedChartTradingOperationValues.NewPrice);
               break;
            case VisualTradingAction.TEMPDeleteSlPrice:
               sltpCaculated = CalcSLTP_RemoveActiveSL(dataOrder);
               break;
            case VisualTradingAction.ORDER_TP:
               sltpCaculated = CalcSLTP_AddActiveTP(dataOrder, AdvancedChartTradingOperationValues.NewPrice);
               break;
            case VisualTradingAction.TEMPsetActiveTP:
               sltpCaculated = CalcSLTP_EditActiveTP(dataOrder, AdvancedChartTradingOperationValues.NewPrice);
               break;
            case VisualTradingAction.TEMPDeleteTP:
               sltpCaculated = CalcSLTP_RemoveActiveTP(dataOrder);
               break;
         }

         // For an action outside the seven SL/TP cases the request keeps its own holder and is
         // still sent.
         if (sltpCaculated != null)
         {
            data.SlTpHolder = sltpCaculated;
         }

         if (AdvancedChartTradingOperationValues != null && AdvancedChartTradingOperationValues.AllowOtherTrading.HasValue)
         {
            ApplyOtherTradingFlag(data, operation, AdvancedChartTradingOperationValues.AllowOtherTrading.Value);
         }

         // The response is checked as raw text for an "<error code" element. Any other content
         // counts as success.
         string rawres = await data.SendAsync();

         if (AdvancedChartTradingOperationValues != null)
         {
            AdvancedChartTradingOperationValues.ActionFinished?.Invoke();

            if (rawres.IndexOf("<error code") != -1)
            {
               AdvancedChartTradingOperationValues.SetInErrorFlag?.Invoke();
            }
         }
      }
      
      /// <summary>
      /// Sends the new limit price from the chart, keeps the order's current stop price, and sets
      /// no callback. Here the error flag is raised before ActionFinished, the reverse of
      /// AdvancedChartTrailingStopOCO.
      /// </summary>
      private async Task AdvancedChartChangeOrderPrice(OrderTypes.ProtectiveOrder order, VisualTradingArgs AdvancedChartTradingOperationValues)
      {
         OrderModifyRequest data = new OrderModifyRequest((ITradeItem)order, this.VisualPlacedFrom) { Callback = null };
         data.SetPrice(AdvancedChartTradingOperationValues.NewPrice);
         data.SetStopPrice(order.GetStopPrice());

         string rawres = await data.SendAsync();

         if (rawres.IndexOf("<error code") != -1)
         {
            AdvancedChartTradingOperationValues.SetInErrorFlag?.Invoke();
         }

         AdvancedChartTradingOperationValues.ActionFinished?.Invoke();
      }

      /// <summary>
      /// Moves a parent order's price line and shifts any absolute SL/TP with it by the same number
      /// of ticks, so protection keeps its distance from the order.
      /// </summary>
      private async Task AdvancedChartChangeParentOrder(OrderTypes.ProtectiveOrder parentOrder, VisualTradingArgs AdvancedChartTradingOperationValues)
      {
         ITradeItem parentItem = parentOrder;
         OrderModifyRequest data = new OrderModifyRequest(parentItem, this.VisualPlacedFrom);
         data.Callback = null;

         // For type 10034 the chart price is turned into a trailing distance from the related
         // positions and the side. The request also keeps the chart price as RealTrailingPrice.
         if (parentOrder.GetOrderType() == 10034)
         {
            data.SetPrice((double)Utils.CalculateTrailingDistance(parentItem.GetInstrument(), parentItem.GetRelatedPositions(),
               parentItem.GetSide(), AdvancedChartTradingOperationValues.NewPrice));
            data.RealTrailingPrice = AdvancedChartTradingOperationValues.NewPrice;
         }
         else if (parentOrder.GetOrderType() == 10033)
         {
            // For type 10033 the limit moves as far as the stop, which keeps their gap. For
            // example, price 101 with stop 100 dragged to 105 gives price 106 and stop 105.
            data.SetPrice(parentItem.GetPrice() + AdvancedChartTradingOperationValues.NewPrice - parentOrder.GetStopPrice());
            data.SetStopPrice(AdvancedChartTradingOperationValues.NewPrice);
         }
         else
         {
            data.SetPrice(AdvancedChartTradingOperationValues.NewPrice);
         }

         // Only SL and TP held as absolute prices are shifted. Offset values are relative to the
         // order price and move with it anyway.
         bool moveSl = !data.SlTpHolder.IsStopPriceUnset && data.SlTpHolder.StopTriggerType == OrderSide.Price;
         bool moveTp = !data.SlTpHolder.IsTrailingPriceUnset && data.SlTpHolder.LimitTriggerType == OrderSide.Price;

         if (moveSl | moveTp)
         {
            IInstrument instrument = parentItem.GetInstrument();
            double oldPrice = parentItem.GetPrice();
            double newPrice = AdvancedChartTradingOperationValues.NewPrice;
            // factor gives the direction: +1 when the new price is above the old one, otherwise
            // −1, which includes an unchanged price. The tick count from CalculateTicks is
            // multiplied by it before it is applied to the stop, its limit and the TP.
            int factor = oldPrice < AdvancedChartTradingOperationValues.NewPrice ? 1 : -1;
            int points = PriceCalculator.CalculateTicks(oldPrice, newPrice, parentItem.GetInstrument());

            if (moveSl)
            {
               data.SlTpHolder.StopPrice = (double)instrument.CalculatePrice(data.SlTpHolder.StopPrice, points * factor, true);
               if (!data.SlTpHolder.IsLimitPriceUnset)
               {
                  data.SlTpHolder.LimitPrice = (double)instrument.CalculatePrice(data.SlTpHolder.LimitPrice, points * factor, true);
               }
            }

            if (moveTp)
            {
               data.SlTpHolder.TrailingPrice = (double)instrument.CalculatePrice(data.SlTpHolder.TrailingPrice, points * factor, true);
            }
         }

         // ActionFinished runs after every response. SetInErrorFlag runs only when the response
         // contains an error element and a handler is set.
         string rawres = await data.SendAsync();

         if (rawres.IndexOf("<error code") != -1 && AdvancedChartTradingOperationValues.SetInErrorFlag != null)
         {
            AdvancedChartTradingOperationValues.SetInErrorFlag.Invoke();
         }

         AdvancedChartTradingOperationValues.ActionFinished?.Invoke();
      }
      /// <summary>
      /// Picking the same tif again still takes the current ExpireTime as the panel's expiry,
      /// unless PopulateTifs is rebuilding the list.
      /// </summary>
      protected override void tiffButtonList_OnSameItemSelected(object sender, EventArgs e)
      {
         base.tiffButtonList_OnSameItemSelected(sender, e);

         if (!populatingTifs)
         {
            expireTime = ExpireTime;
         }
      }
      /// <summary>
      /// A changed selection updates expireTime, which GetDataFromForm uses for orders outside the
      /// quantity bar path. The update is skipped while PopulateTifs fills the list.
      /// </summary>
      protected override void tiffButtonList_SelectedIndexChanged(object sender, EventArgs e)
      {
         base.tiffButtonList_SelectedIndexChanged(sender, e);

         if (!populatingTifs)
         {
            expireTime = ExpireTime;
         }
      }
   }
}
