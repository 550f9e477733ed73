/*
 * Order-entry panel that places an order from a trading idea. Setting Idea looks up the idea's
 * subscription and calls Populate, which loads the instrument, order parameters and labels from
 * the idea. UpdateControls hides most inherited order-entry controls and leaves take-profit,
 * limit-price and stop-loss columns, an amount field, an optional product-type selector and one
 * place-order button. CalculatePriceTargets turns the idea's take-profit and stop-loss into ticks
 * or prices depending on the market kind, and UpdateRiskLabels and ConfirmOrder both use it. Quote
 * and risk events only set a pending flag, which Tick consumes to redraw the risk labels at most
 * once per tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderEntry2;
using IdeasModel;
using OrderCalculation;
using OrderValidation;

namespace App.TradingIdeas
{
    [ControlName("TradingIdeaAdvancedOE")]
    public class TradingIdeaAdvancedOrderEntry : NewStyleOrderEntryPanel2
    {
        private ActionActionPanel actionPanel;
        private AdvancedLabel lblTakeProfit;
        private AdvancedLabel lblStopLoss;
        private AdvancedLabel lblTakeProfitPrice;
        private AdvancedLabel lblStopLossPrice;
        private AdvancedLabel lblTakeProfitRisks;
        private AdvancedLabel lblStopLossRisks;
        private AdvancedLabel lblLimitPrice;
        private AdvancedLabel lblLimitPriceValue;
        private AdvancedButton btnBuySellOrder;
        /// <summary>
        /// Idea being shown; most members read it through the Idea property and assume it is set.
        /// </summary>
        private TradingIdeasResponseItem idea;
        /// <summary>
        /// Subscription whose Id matches the idea's SubscriptionId, resolved when Idea is assigned.
        /// </summary>
        private TradingIdeaSubscription subscription;
        private Panel contentPanel;
        /// <summary>
        /// When true, ProcessIsTrading refuses trading even if the base class allows it.
        /// </summary>
        private bool isIdeaRemoved;
        private bool isViewOnly;
        /// <summary>
        /// Guard for ApplyProductTypeChange: while false, product-type changes are recorded but no
        /// confirmation is asked.
        /// </summary>
        private bool productTypeEventsEnabled;
        /// <summary>
        /// Product type before the latest change, used to revert the selector when the user
        /// declines.
        /// </summary>
        private ProductType previousProductType;
        private ProductType currentProductType;
        /// <summary>
        /// Backing value returned by CounterpartyIsAllowed.
        /// </summary>
        private bool counterpartyAllowed;
        /// <summary>
        /// Set by quote and risk events and cleared by Tick after the risk labels are rebuilt, so
        /// bursts of updates cause one redraw.
        /// </summary>
        private bool refreshPending;

        public TradingIdeasResponseItem Idea
        {
            get
            {
                return idea;
            }
            // Assigning an idea resolves its subscription and repopulates the whole panel. First
            // throws if no subscription has a matching Id.
            set
            {
                idea = value;
                subscription = Connection.DCache.TradingIdeas.GetSubscriptions().Where(x => x.Id == idea.SubscriptionId).First();
                Populate();
            }
        }
        public bool IsIdeaRemoved
        {
            get
            {
                return isIdeaRemoved;
            }
            set
            {
                isIdeaRemoved = value;
            }
        }
        /// <summary>
        /// Amount editing needs both the base permission and the global order-entry setting.
        /// </summary>
        public override bool AllowAmountEditItem => base.AllowAmountEditItem && Panels.OrderEntrySettings.AllowAmountEdit;
        internal override bool CounterpartyIsAllowed => counterpartyAllowed;

        /// <summary>
        /// Product-type changes may arrive off the UI thread; BeginInvoke queues the handling on
        /// the control's thread instead of blocking the caller.
        /// </summary>
        private void OnProductTypeChanged(object sender, EventArgs e)
        {
            if (base.InvokeRequired)
            {
                BeginInvoke(new Action(ApplyProductTypeChange));
                return;
            }

            ApplyProductTypeChange();
        }

        /// <summary>
        /// Shifts current into previous before reading the new type, so the pair always describes
        /// the latest change.
        /// </summary>
        private void ApplyProductTypeChange()
        {
            previousProductType = currentProductType;
            currentProductType = OrderProcessor.ProductType;

            // No prompt in view-only mode or while Populate or a revert is changing the selector.
            if (isViewOnly == false && productTypeEventsEnabled)
            {
                var sv = string.Format(Localization.Localizer.GetString("panel.tradingIdeasV2.ModifyProductType"),
                    Calendar.NumberFormat.FormatProductType(Idea.GetInstrument(), previousProductType),
                    Calendar.NumberFormat.FormatProductType(Idea.GetInstrument(), currentProductType));

                // Global hotkeys are turned off for the modal question and turned back on after
                // either answer.
                Panels.GlobalHotkeys.Enabled = false;
                if (OrderEntry.AdvancedMessageBox.ShowWithOptions(sv, Localization.Localizer.GetString("general.confirmation"), MessageBoxButtons.YesNo,
                    AdvancedMessageBoxIcon.Question, true, null, null, true) != DialogResult.Yes)
                {
                    // Events are disabled around the revert so that selecting the old value does
                    // not raise a second confirmation.
                    productTypeEventsEnabled = false;
                    Ui2.ComboHelper.SelectValue(productTypeSelector, previousProductType);
                    productTypeEventsEnabled = true;
                }
                else
                {
                    // Accepted changes are stored on the idea, which UpdateRiskLabels prefers over
                    // the processor's product type.
                    Idea.SelectedProductType = currentProductType;
                }
                Panels.GlobalHotkeys.Enabled = true;
            }

        }
        /// <summary>
        /// Only marks the risk labels as stale; Tick does the work.
        /// </summary>
        private void OnRiskValuesChanged(object sender, EventArgs e)
        {
            refreshPending = true;
        }

        /// <summary>
        /// Invalidate repaints the panel after every size change.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        /// <summary>
        /// productTypeEventsEnabled stays false for the whole fill so that loading the idea's
        /// product type asks no question; the finally block turns it back on even on the early
        /// return or an exception.
        /// </summary>
        public override void Populate()
        {
            try
            {
                productTypeEventsEnabled = false;
                if (Idea.GetInstrument() != null)
                {
                    SetSymbol(Idea.GetInstrument());
                }
                else
                {
                    // Without an instrument nothing is loaded and the panel keeps its previous
                    // contents.
                    return;
                }

                base.Populate();
                if (Idea == null)
                {
                    return;
                }

                Localize();
                // A BuySell of 10000 selects the buy button style, and any other value selects
                // sell.
                btnBuySellOrder.AdvancedButtonStyle = Idea.BuySell == 10000 ? AdvancedStyle.AdvancedButtonStyle.ButtonBuy : AdvancedStyle.AdvancedButtonStyle.ButtonSell;
                lblLimitPriceValue.Text = Idea.GetInstrument().formatPrice(Idea.Price, true);
                UpdateRiskLabels();
                // The table is handed to the base class through OrderParams, which fills the
                // inherited order fields from these keys.
                var orderParams = new Hashtable {
                    {"InstrumentDescription", idea.GetInstrument()?.InstrumentDescription },
                    {"lBuySell",idea.BuySell },
                    {"dPrice",idea.Price },
                    {"dStopPrice",idea.StopPrice },
                    {"lOrdType",idea.OrderType },
                    {"lTif",idea.Tif },
                    {"expireTime",idea.ExpireTime},
                    {"productType", idea.ProductType }
                };

                // lVolume is only added when the idea carries a volume; otherwise the key is
                // absent from the table.
                if (idea.GetVolume().HasValue)
                {
                    orderParams["lVolume"] = idea.GetVolume().Value;
                }

                OrderParams = orderParams;
            }
            finally
            {
                productTypeEventsEnabled = true;
            }
        }

        /// <summary>
        /// Adds one rule on top of the base check: a removed idea is never tradable. The button's
        /// enabled state and reason tooltip then follow the result.
        /// </summary>
        protected override AppContext2.MenuState ProcessIsTrading(Calendar.Instrument2 sign, List<Account> accs)
        {
            var isTrading = base.ProcessIsTrading(sign, accs);
            if (isTrading.IsAllowed && isIdeaRemoved)
            {
                isTrading = AppContext2.MenuState.NotAllowed(Localization.Localizer.GetString("panel.tradingIdeasV2.AnalystOE.Errors.IdeaWasRemoved"));
            }

            if (btnBuySellOrder != null)
            {
                btnBuySellOrder.SetEnabilityByIsAllowed(isTrading.IsAllowed, isTrading.GetReason());
                btnBuySellOrder.Tooltip = btnBuySellOrder.Text;
            }

            return isTrading;
        }

        /// <summary>
        /// Quantity is taken in lots (see GetQuantity), the chosen account and product type are
        /// copied onto the idea, and the order is sent only after ConfirmOrder agrees.
        /// </summary>
        private void OnBuySellOrderClick(object sender, EventArgs e)
        {
            if (idea == null)
            {
                return;
            }

            if (idea.GetInstrument() == null)
            {
                return;
            }

            double lot = (double)GetQuantity();
            idea.SetAccount(SelectedAccount);
            idea.SelectedProductType = OrderProcessor.ProductType;

            Panels.GlobalHotkeys.Enabled = false;
            // Utils.ShowPlaceOrderConfirmation is passed by ref, so a "don't show again" choice in
            // the dialog can change it for later orders.
            if (ConfirmOrder("tradingIdeas.OE.Modify.PlaceOrder", "tradingIdeas.OE.ConfirmTitles.Placement", ref Utils.ShowPlaceOrderConfirmation, lot))
            {
                AppContext2.AppContext.CurrentUser()
                    .Connection.DCache.TradingIdeas.PlaceOrder(Idea, lot);
            }
            Panels.GlobalHotkeys.Enabled = true;
        }

        /// <summary>
        /// The title key is localized into the dialog text, and the action key goes into the order
        /// summary. The take-profit and stop-loss are converted to tick offsets and run through an
        /// OrderValidator; the dialog appears when confirmations are on or when there are warnings.
        /// With neither, the order is confirmed without a dialog.
        /// </summary>
        private bool ConfirmOrder(string title, string action, ref bool showNext, double quantity)
        {
            var orderSummary = ApplicationState.BuildOrderSummary(Idea, quantity, action, CalculatePriceTargets(), SelectedAccount);
            string text = Localization.Localizer.GetString(title);

            // Non-price modes are used as they stand. In price mode the distance from the idea
            // price is converted to ticks; for price 100 and take-profit 105, CaclulateTicks
            // receives a distance of 5.
            decimal? risksTpValue = default;
            if (!double.IsNaN(idea.GetTakeProfit()))
            {
                risksTpValue = idea.GetTakeProfitMode() != IOrderEntryView.OffsetMode.Price
                    ? (decimal)idea.GetTakeProfit()
                    : SelectedSymbol.CaclulateTicks(idea.Price, (decimal)idea.GetTakeProfit() - (decimal)idea.Price, true);
            }

            decimal? risksSlValue = default;
            if (!double.IsNaN(idea.GetStopLoss()))
            {
                // For stop-loss the distance is price minus stop, so price 100 and stop 96 give a
                // distance of 4 before the tick conversion.
                risksSlValue = idea.GetStopLossMode() != IOrderEntryView.OffsetMode.Price
                    ? (decimal)idea.GetStopLoss()
                    : SelectedSymbol.CaclulateTicks(idea.Price, (decimal)idea.Price - (decimal)idea.GetStopLoss(), true);
            }

            // A missing (NaN) side becomes a zero offset for the validator.
            double risksTpOffsetInst = risksTpValue.HasValue ? (double)risksTpValue.Value : 0d;
            double risksSlOffsetInst = risksSlValue.HasValue ? (double)risksSlValue.Value : 0d;

            OrderValidator validator = new OrderValidator();
            validator.SetInstrument(SelectedSymbol);
            validator.SetAccount(SelectedAccount);
            validator.SetOperation(Operation);
            validator.SetOrderType(idea.OrderType);
            validator.SetTakeProfitOffset(risksTpOffsetInst);
            validator.SetStopLossOffset(risksSlOffsetInst);
            // Both offsets above are in ticks, which matches this flag.
            validator.SetOffsetsInTicks(true);
            validator.SetTakeProfitEnabled(riskPanel.TakeProfitEnabled);
            validator.SetStopLossEnabled(riskPanel.StopLossEnabled);
            validator.SetTrailingStop(false);
            validator.SetQuantity(quantity);
            validator.SetPrice(idea.Price);
            validator.SetStopPrice(idea.StopPrice);
            var listOfWarnings = validator.GetWarnings(false, QuantitySettings, 0, 0, 0, 0d, 0, null, null);

            // When showNext is false, warnings alone still force the dialog.
            if (showNext || !string.IsNullOrEmpty(listOfWarnings))
            {
                var productTypeText = Utils.GetProductTypeText(idea.GetInstrument(), idea.OrderType);

                if (OrderEntry.AdvancedMessageBox.ShowInstrumentDialog(orderSummary, text, MessageBoxButtons.YesNo, ref showNext, idea.GetInstrument(), idea.GetAccount(), this, listOfWarnings, showNext, productTypeText) != DialogResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Consumes refreshPending set by newQuote and OnRiskValuesChanged, so many updates within
        /// one tick cost a single label rebuild.
        /// </summary>
        public override void Tick()
        {
            base.Tick();

            if (refreshPending)
            {
                UpdateRiskLabels();
                refreshPending = false;
            }
        }

        /// <summary>
        /// Refreshes dependent panels and lot display first, so that the risk labels are computed
        /// from the updated amount.
        /// </summary>
        public void RefreshLots(bool showLots)
        {
            RefreshDependentPanel();
            UpdateLots(showLots);
            UpdateRiskLabels();
        }

        public override void newQuote(QuoteMessage message)
        {
            base.newQuote(message);

            // Only Quote1Message quotes mark the risk labels stale; other quote messages only
            // reach the base class.
            if (message is Quote1Message)
            {
                refreshPending = true;
            }
        }

        /// <summary>
        /// Takes the normalized targets from CalculatePriceTargets, computes risk texts through
        /// CalculateSlTpRisk, then shows or hides each take-profit and stop-loss column according
        /// to whether that target exists (is not NaN).
        /// </summary>
        private void UpdateRiskLabels()
        {

            if (Idea.GetInstrument() == null)
            {
                return;
            }

            bool isFutureMarketRisks = Utils.IsFuturesMarket();
            // Points mode for the stop-loss is treated like a futures market for the value
            // calculation below.
            bool isFutureMarketValues = Idea.GetStopLossMode() == IOrderEntryView.OffsetMode.Points;

            var instrument = Idea.GetInstrument();
            var account = SelectedAccount;
            int orderType = 10030;
            int operation = Idea.BuySell;
            decimal entryPrice = (decimal)Idea.Price;
            decimal openPrice = (decimal)Idea.StopPrice;

            PriceTargetValues targets = CalculatePriceTargets();
            double stopLoss = targets.StopLoss;
            double stopLossLimit = targets.StopLossLimit;
            var stopLossMode = targets.StopLossMode;
            double takeProfit = targets.TakeProfit;
            var takeProfitMode = targets.TakeProfitMode;

            AssetBalance baseAssetBalance = null;
            AssetBalance quoteAssetBalance = null;
            NewStyleOrderEntryPanel2.ResolveAssetBalances(account, instrument, operation, ref quoteAssetBalance, ref baseAssetBalance);

            ProductType productType = Idea.SelectedProductType ?? OrderProcessor.ProductType;

            // In lot mode this amount is multiplied by LotSize before the risk call, so the risk
            // is always computed on units.
            decimal amount = amountSelector.Value;

            // With a stop-loss limit present, the risk uses the limit. In ticks mode the limit is
            // added to the stop, so a 10-tick stop with a 2-tick limit gives 12; in price mode the
            // limit price replaces the stop.
            double stopLossVal = stopLoss;
            if (!double.IsNaN(stopLossLimit))
            {
                stopLossVal = stopLossMode == IOrderEntryView.OffsetMode.Ticks ? stopLoss + stopLossLimit : stopLossLimit;
            }

            NewStyleOrderEntryPanel2.CalculateSlTpRisk(true, true, orderType, operation == 10000, isFutureMarketRisks || isFutureMarketValues, isFutureMarketRisks,
                !double.IsNaN(stopLossVal) ? (decimal)stopLossVal : decimal.Zero, !double.IsNaN(takeProfit) ? (decimal)takeProfit : decimal.Zero,
                instrument, account, baseAssetBalance, entryPrice, openPrice,
                AppContext2.AppContext.CurrentUser().GetQuantitySettings().IsLotMode() ? amount * (decimal)instrument.LotSize : amount,
                productType, out _, out string stopLossRiskText, out _, out string takeProfitRiskText,
                null, null, decimal.MinusOne, decimal.MinusOne, false, null, -1d, true, null);

            if (!double.IsNaN(stopLoss))
            {
                // Price mode shows a formatted price, and the other modes show a formatted tick
                // offset from the entry price.
                var stopLossValFull = stopLossMode == IOrderEntryView.OffsetMode.Price ? instrument.formatPrice(stopLoss, true)
                    : instrument.formatOffset(NewStyleOrderEntryPanel2.CalculateTickOffset(instrument, (double)entryPrice, (decimal)stopLoss, true), true, false);

                if (!double.IsNaN(stopLossLimit))
                {
                    string stopLossLimitText;
                    if (stopLossMode == IOrderEntryView.OffsetMode.Price)
                    {
                        stopLossLimitText = instrument.formatPrice(stopLossLimit, true);
                    }
                    else
                    {
                        var limitOffset = NewStyleOrderEntryPanel2.CalculateTickOffset(instrument, (double)entryPrice, (decimal)stopLossLimit, true);

                        // The computed offset is negated when the limit is negative.
                        if (stopLossLimit < 0)
                        {
                            limitOffset = -limitOffset;
                        }
                        stopLossLimitText = instrument.formatOffset(limitOffset, true, false);
                    }
                    // With a limit the label reads "stop/limit".
                    stopLossValFull += "/" + stopLossLimitText;
                }

                lblStopLoss.Visible = lblStopLossPrice.Visible = lblStopLossRisks.Visible = true;

                lblStopLossPrice.Text = stopLossValFull;
                lblStopLossRisks.Text = stopLossRiskText;
            }
            else
            {
                lblStopLoss.Visible = lblStopLossPrice.Visible = lblStopLossRisks.Visible = false;
            }

            if (!double.IsNaN(takeProfit))
            {
                lblTakeProfitPrice.Text = takeProfitMode == IOrderEntryView.OffsetMode.Price ? instrument.formatPrice(takeProfit, true) : instrument.formatOffset(NewStyleOrderEntryPanel2.CalculateTickOffset(instrument, (double)entryPrice, (decimal)takeProfit, true), true, false);
                lblTakeProfitRisks.Text = takeProfitRiskText;
                lblTakeProfit.Visible = lblTakeProfitPrice.Visible = lblTakeProfitRisks.Visible = true;
            }
            else
            {
                lblTakeProfit.Visible = lblTakeProfitPrice.Visible = lblTakeProfitRisks.Visible = false;
            }
        }

        /// <summary>
        /// Normalizes the take-profit and stop-loss. On futures markets they become tick or
        /// distance values marked Ticks; elsewhere they become absolute prices marked Price. NaN
        /// inputs stay NaN with Price mode, and any unmatched mode is returned unchanged.
        /// </summary>
        private PriceTargetValues CalculatePriceTargets()
        {
            IOrderEntryView.OffsetMode takeProfitType, stopLossType;
            bool isFutureMarketRisks = Utils.IsFuturesMarket();
            var takeProfitRawType = Idea.GetTakeProfitMode();
            var stopLossRawType = Idea.GetStopLossMode();

            var sign = Idea.GetInstrument();
            var account = SelectedAccount;
            var orderType = 10030;
            var operation = Idea.BuySell;
            decimal entryPrice = (decimal)Idea.Price;
            decimal openPrice = (decimal)Idea.StopPrice;

            double stopLossRaw;
            double stopLoss2Raw = double.NaN;
            double stopLoss = idea.GetStopLoss();
            double stopLossLimit = Idea.GetStopLossLimit();
            double takeProfitRaw;
            double takeProfit = Idea.GetTakeProfit();

            if (double.IsNaN(takeProfit))
            {
                takeProfitRaw = double.NaN;
                takeProfitType = IOrderEntryView.OffsetMode.Price;
            }
            else if (isFutureMarketRisks && takeProfitRawType == IOrderEntryView.OffsetMode.Ticks)
            {
                // The take-profit offset is passed positive when BuySell is 10000 and negated
                // otherwise.
                takeProfitRaw = orderType != 10076
                    ? (double)NewStyleOrderEntryPanel2.CalculateTickOffset(sign, account, orderType, operation, entryPrice, openPrice, (decimal)takeProfit * (operation == 10000 ? 1 : -1), false, null, true)
                    : takeProfit;
                takeProfitType = IOrderEntryView.OffsetMode.Ticks;
            }
            else if (!isFutureMarketRisks && takeProfitRawType == IOrderEntryView.OffsetMode.Price)
            {
                takeProfitRaw = takeProfit;
                takeProfitType = IOrderEntryView.OffsetMode.Price;
            }
            else if (isFutureMarketRisks && takeProfitRawType == IOrderEntryView.OffsetMode.Price)
            {
                // Price targets become a distance from entry in the trade's favour: with side
                // 10000, entry 100 and take-profit 103 give 3, and with the other side, entry 100
                // and take-profit 97 give 3.
                takeProfitRaw = (double)(operation == 10000
                                ? (decimal)takeProfit - entryPrice
                                : entryPrice - (decimal)takeProfit);
                takeProfitType = IOrderEntryView.OffsetMode.Ticks;
            }
            else if (!isFutureMarketRisks && takeProfitRawType == IOrderEntryView.OffsetMode.Ticks)
            {
                // The tick offset is first resolved, then turned into an absolute take-profit
                // price for non-futures display.
                decimal temp = orderType != 10076
                    ? NewStyleOrderEntryPanel2.CalculateTickOffset(sign, account, orderType, operation, entryPrice, openPrice, (decimal)takeProfit * (operation == 10000 ? 1 : -1), false, null, true)
                    : (decimal)takeProfit;
                takeProfitRaw = (double)Utils.TakeProfitOffsetToPrice(orderType, operation == 10000, true, temp, sign, account, entryPrice, openPrice, null);
                takeProfitType = IOrderEntryView.OffsetMode.Price;
            }
            else
            {
                takeProfitRaw = takeProfit;
                takeProfitType = Idea.GetTakeProfitMode();
            }

            if (double.IsNaN(stopLoss))
            {
                stopLossRaw = double.NaN;
                stopLossType = IOrderEntryView.OffsetMode.Price;
            }
            else if ((isFutureMarketRisks && stopLossRawType == IOrderEntryView.OffsetMode.Ticks) || stopLossRawType == IOrderEntryView.OffsetMode.Points)
            {
                // The stop offset uses the opposite sign multiplier to take-profit: negated for
                // side 10000, positive otherwise.
                stopLossRaw = (double)NewStyleOrderEntryPanel2.CalculateTickOffset(sign, account, orderType, operation, entryPrice, openPrice, (decimal)stopLoss * (operation == 10000 ? -1 : 1), true, null, true);
                stopLossType = IOrderEntryView.OffsetMode.Ticks;

                if (!double.IsNaN(stopLossLimit))
                {
                    stopLoss2Raw = (double)NewStyleOrderEntryPanel2.CalculateTickOffset(sign, account, orderType, operation, entryPrice, openPrice, (decimal)stopLossLimit, true, null, true);

                    // The limit offset is negated when the limit is negative.
                    if (stopLossLimit < 0)
                    {
                        stopLoss2Raw = -stopLoss2Raw;
                    }
                }
            }
            else if (!isFutureMarketRisks && stopLossRawType == IOrderEntryView.OffsetMode.Price)
            {
                stopLossRaw = stopLoss;
                stopLoss2Raw = stopLossLimit;
                stopLossType = IOrderEntryView.OffsetMode.Price;
            }
            else if (isFutureMarketRisks && stopLossRawType == IOrderEntryView.OffsetMode.Price)
            {
                // Converts to distances: with side 10000, entry 100, stop 95 and limit 94, the
                // stop is 5 and the limit 1; the other side mirrors the subtraction.
                if (operation == 10000)
                {
                    stopLossRaw = (double)(entryPrice - (decimal)stopLoss);
                    if (!double.IsNaN(stopLossLimit))
                    {
                        stopLoss2Raw = stopLoss - stopLossLimit;
                    }
                }
                else
                {
                    stopLossRaw = (double)((decimal)stopLoss - entryPrice);
                    if (!double.IsNaN(stopLossLimit))
                    {
                        stopLoss2Raw = stopLossLimit - stopLoss;
                    }
                }

                stopLossType = IOrderEntryView.OffsetMode.Ticks;
            }
            else if (!isFutureMarketRisks && stopLossRawType == IOrderEntryView.OffsetMode.Ticks)
            {
                int lot = operation == 10000 ? -1 : 1;
                decimal tempVal = NewStyleOrderEntryPanel2.CalculateTickOffset(sign, account, orderType, operation, entryPrice, openPrice, (decimal)stopLoss * lot, true, null, true);
                stopLossRaw = (double)Utils.StopLossOffsetToPrice(orderType, operation == 10000, true, tempVal, sign, account, entryPrice, openPrice, null);
                if (!double.IsNaN(stopLossLimit))
                {
                    // The limit offset is measured from the already computed stop price, not from
                    // the entry, so the limit price is placed relative to the stop.
                    decimal tempVal2 = NewStyleOrderEntryPanel2.CalculateTickOffset(sign, account, orderType, operation, (decimal)stopLossRaw, openPrice, (decimal)stopLossLimit * lot, true, null, true);

                    if (stopLossLimit < 0)
                    {
                        tempVal2 = -tempVal2;
                    }

                    stopLoss2Raw = (double)Utils.StopLossOffsetToPrice(orderType, operation == 10000, true, tempVal2, sign, account, (decimal)stopLossRaw, openPrice, null);
                }

                stopLossType = IOrderEntryView.OffsetMode.Price;
            }
            else
            {
                stopLossRaw = stopLoss;
                stopLoss2Raw = stopLossLimit;
                stopLossType = Idea.GetStopLossMode();
            }

            return new PriceTargetValues
            {
                StopLossMode = stopLossType,
                StopLoss = stopLossRaw,
                StopLossLimit = stopLoss2Raw,
                TakeProfitMode = takeProfitType,
                TakeProfit = takeProfitRaw
            };
        }

        /// <summary>
        /// Outside lot mode the amount field holds units, so it is divided by LotSize: 500 units
        /// with LotSize 100 give 5 lots. With null settings or in lot mode the value is returned
        /// unchanged.
        /// </summary>
        private decimal GetQuantity()
        {
            if (QuantitySettings != null && !QuantitySettings.IsLotMode())
            {
                return amountSelector.Value / (decimal)Idea.GetInstrument().LotSize;
            }

            return amountSelector.Value;
        }

        /// <summary>
        /// Amount divided by the effective price and LotSize, then cut down to a multiple of
        /// LotStep. For example, 1050 at price 10 with LotSize 1 and LotStep 10 gives 105, trimmed
        /// to 100. A zero price returns zero instead of dividing.
        /// </summary>
        private decimal CalculateLotsFromAmount(decimal amountPrice, bool checkAgressive = true)
        {
            Calendar.Instrument2 sign = Idea.GetInstrument();
            decimal price = GetEffectivePrice(checkAgressive);
            if (price == decimal.Zero)
            {
                return decimal.Zero;
            }

            decimal quant = amountPrice / price;
            quant /= (decimal)sign.LotSize;
            if (quant % sign.LotStep != decimal.Zero)
            {
                quant -= (quant % sign.LotStep);
            }

            return (decimal)Utils.RoundToStep((double)quant, (double)Idea.GetInstrument().LotStep);
        }

        /// <summary>
        /// Inverse of CalculateLotsFromAmount without step rounding: lots times effective price
        /// times LotSize.
        /// </summary>
        private decimal CalculateAmountFromLots(decimal amount, bool checkAgressive = true)
        {
            decimal price = GetEffectivePrice(checkAgressive);
            return amount * price * (decimal)Idea.GetInstrument().LotSize;
        }

        /// <summary>
        /// For order type 10030, an order price beyond the current quote is replaced by the quote.
        /// With side 10000 the price is capped at the ask, so price 101 with ask 100 gives 100;
        /// with side 10001 it is raised to the bid. A NaN quote or checkAgressive false keeps the
        /// idea price.
        /// </summary>
        private decimal GetEffectivePrice(bool checkAgressive = true)
        {
            Calendar.Instrument2 sign = Idea.GetInstrument();
            int operation = Idea.BuySell;
            int orderType = Idea.OrderType;

            decimal orderPrice = (decimal)Idea.Price;

            double marketPrice = operation == 10000 ? sign.Level1.getAsk(SelectedAccount) : sign.Level1.getBid(SelectedAccount);

            decimal isAgressivePrice = orderPrice;

            if (checkAgressive && !double.IsNaN(marketPrice))
            {
                if (operation == 10000 && orderType == 10030 && orderPrice > (decimal)marketPrice)
                {
                    isAgressivePrice = (decimal)marketPrice;
                }

                if (operation == 10001 && orderType == 10030 && orderPrice < (decimal)marketPrice)
                {
                    isAgressivePrice = (decimal)marketPrice;
                }
            }

            if (isAgressivePrice != orderPrice)
            {
                orderPrice = isAgressivePrice;
            }

            return orderPrice;
        }

        private decimal CalculateUnits(decimal amount)
        {
            Calendar.Instrument2 sign = Idea.GetInstrument();
            return amount * (decimal)sign.LotSize;
        }

        /// <summary>
        /// Hides the inherited controls this panel does not use and then lays out its own labels in
        /// three columns. It runs on each layout pass, so positions come from here rather than from
        /// InitializeComponent.
        /// </summary>
        public override void UpdateControls()
        {
            instrumentSelector.Visible = instrumentLabel.Visible = instrumentSelector.Enabled = false;
            if (contentPanel != null)
            {
                // The content panel is centred horizontally when it is narrower than the control,
                // and otherwise sits at the left edge.
                var xValue = contentPanel.Width < this.Width ? this.Width / 2 - contentPanel.Width / 2 : 0;

                contentPanel.Location = new System.Drawing.Point(xValue, 0);
            }


            orderTypeSelector.Visible = orderTypeLabel.Visible = false;

            validitySelector.Visible = validityLabel.Visible = false;

            buyRadioButton.Visible = sellRadioButton.Visible = sideLabel.Visible = false;
            if (lotsHintLabel != null)
                lotsHintLabel.Visible = false;
            stopPriceSelector.Visible = stopPriceLabel.Visible = false;

            if (amountHintLabel != null)
                amountHintLabel.Visible = false;
            expirationPicker.Visible = expirationLabel.Visible = false;

            slTpToggle.Visible = false;
            if (riskPanel != null)
                riskPanel.Visible = false;

            accountLabel.Visible = false;
            accountSelector.Visible = false;
            limitPriceSelector.Visible = false;
            limitPriceLabel.Visible = false;

            productTypeSelector.Visible = productTypeLabel.Visible = IsProductAllowed;

            placeOrderButton.Visible = false;

            lotsSelector.Visible = false;

            expirationLabel.Visible = false;
            expirationPicker.Visible = false;

            marginLabel.Visible = false;
            if (ocoPanel != null)
                ocoPanel.Visible = false;


            if (summaryPanel != null)
            {
                summaryPanel.UpdateLayout();
            }

            // The layout below needs the controls created by InitializeComponent.
            if (lblTakeProfit == null) return;

            int x = 4;
            int width = 124;
            int padding = 8;
            int y = 10;
            int secondX, thirdX;
            // Three columns of 124 with two 8-pixel gaps need 392 pixels. A narrower control
            // shrinks the columns: width 320 gives (320-20)/3 = 100, with columns at 4, 112 and
            // 220.
            var minPanelWidth = x + width * 3 + padding * 2;
            if (this.Width < minPanelWidth)
            {
                width = (this.Width - (x + padding * 2)) / 3;
                secondX = x + width + padding;
                thirdX = secondX + width + padding;
            }
            else
            {
                secondX = x + width + padding;
                thirdX = secondX + width + padding;
            }
            lblTakeProfit.Width = width;
            lblTakeProfit.Location = new System.Drawing.Point(x, y);
            lblLimitPrice.Width = width;
            lblLimitPrice.Location = new System.Drawing.Point(secondX, y);
            // The stop-loss header is 50 wider and shifted 25 left, so it keeps the same centre as
            // its column while fitting the longer stop/limit caption.
            lblStopLoss.Width = width + 50;
            lblStopLoss.Location = new System.Drawing.Point(thirdX - 25, y);

            y += lblTakeProfit.Height;
            lblTakeProfitPrice.Location = new System.Drawing.Point(x, y);
            lblTakeProfitPrice.Width = width;

            lblLimitPriceValue.Location = new System.Drawing.Point(secondX, y);
            lblLimitPriceValue.Width = width;

            lblStopLossPrice.Location = new System.Drawing.Point(thirdX, y);
            lblStopLossPrice.Width = width;
            y += lblTakeProfitPrice.Height;

            // The risk rows exist only outside view-only mode, and y grows only when they are
            // shown, so the rows below move up otherwise.
            lblTakeProfitRisks.Visible = lblStopLossRisks.Visible = !isViewOnly;
            if (!isViewOnly)
            {
                lblTakeProfitRisks.Location = new System.Drawing.Point(x, y);
                lblTakeProfitRisks.Width = width;

                lblStopLossRisks.Location = new System.Drawing.Point(thirdX, y);
                lblStopLossRisks.Width = width;

                y += lblTakeProfitRisks.Height;
            }

            amountSelector.Visible = amountLabel.Visible = !isViewOnly && !Localization.Localizer.IsHidden("panel.tradingIdeasV2.SubscriberOE.amount");
            // With width 124 the inputs start at 4+82+5 = 91 and are 82+16+124-10 = 212 wide,
            // indented under the full-width captions.
            int buttonSize = width * 3 + padding * 2;
            var txtWidth = (2 * width) / 3 + padding * 2 + width - 10;
            var outsideX = x + ((2 * width) / 3) + 5;
            if (!isViewOnly)
            {
                amountLabel.Location = new System.Drawing.Point(x, y);
                amountLabel.Width = buttonSize;
                y += amountLabel.Height + 3;
            }
            if (!isViewOnly)
            {
                amountSelector.Location = new Point(outsideX, y);
                amountSelector.Width = txtWidth;
                y += amountSelector.Height + 12;
            }

            // The product-type rows take space only when product selection is allowed; otherwise
            // the button moves up.
            if (!isViewOnly && IsProductAllowed)
            {
                productTypeLabel.Location = new System.Drawing.Point(x, y);
                productTypeLabel.Width = buttonSize;
                y += productTypeLabel.Height + 3;

                productTypeSelector.Location = new Point(outsideX, y);
                productTypeSelector.Width = txtWidth;
                y += productTypeSelector.Height+12;

            }

            //SEND ORDER
            btnBuySellOrder.Visible = !isViewOnly && !Localization.Localizer.IsHidden("panel.tradingIdeasV2.SubscriberOE.PlaceBuyOrder");
            if (!isViewOnly)
            {
                btnBuySellOrder.Location = new System.Drawing.Point(outsideX, y);
                btnBuySellOrder.Width = txtWidth;
            }

        }

        /// <summary>
        /// Take-profit texts are always green and stop-loss texts always red, whatever the theme.
        /// The null checks cover calls made before the labels exist.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (lblTakeProfitRisks != null)
            {
                lblTakeProfitRisks.CustomForeColor = lblTakeProfitPrice.CustomForeColor = Color.FromArgb(125, 192, 55);
            }

            if (lblStopLossRisks != null)
            {
                lblStopLossRisks.CustomForeColor = lblStopLossPrice.CustomForeColor = Color.FromArgb(251, 9, 9);
            }

            if (btnBuySellOrder != null)
            {
                btnBuySellOrder.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_13px_regular;
            }

            if (lblLimitPriceValue != null)
            {
                lblLimitPriceValue.CustomForeColor = AppContext2.ThemeManager.Current2().ThemePalette.LinkColor;
            }

            BackColor = AppContext2.ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
        }

        /// <summary>
        /// Button and stop-loss captions depend on the idea, so nothing idea-specific is set until
        /// an idea is assigned.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            if (Idea == null)
            {
                return;
            }

            if (btnBuySellOrder != null)
            {
                btnBuySellOrder.Text = Idea.BuySell == 10000 ? Localization.Localizer.GetString("panel.tradingIdeasV2.SubscriberOE.PlaceBuyOrder")
                    : Localization.Localizer.GetString("panel.tradingIdeasV2.SubscriberOE.PlaceSellOrder");
            }

            if (lblStopLoss != null)
            {
                // The caption switches to the stop-loss-limit text when the idea has a stop-loss
                // limit (not NaN).
                lblStopLoss.Text = Localization.Localizer.GetString(double.IsNaN(Idea.GetStopLossLimit())
                    ? "panel.tradingIdeasV2.SubscriberOE.StopLoss"
                    : "panel.tradingIdeasV2.SubscriberOE.StopLossLimit");
            }

            if (lblTakeProfit != null)
            {
                lblTakeProfit.Text = Localization.Localizer.GetString("panel.tradingIdeasV2.SubscriberOE.TakeProfit");
            }

            if (lblLimitPrice != null)
            {
                lblLimitPrice.Text = Localization.Localizer.GetString("panel.tradingIdeasV2.SubscriberOE.LimitPrice");
            }

            // A colon is appended to whatever text the amount label holds at this point.
            if (amountLabel != null)
                amountLabel.Text += ":";
        }

        /// <summary>
        /// Left empty, so this panel adds no menu entries in this step.
        /// </summary>
        protected override void AddMenuNew()
        {
        }

        /// <summary>
        /// actionPanel is disposed here, before the base class disposes the remaining components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && actionPanel != null)
            {
                actionPanel.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the labels and the button inside contentPanel with placeholder texts and
        /// positions. Populate, UpdateRiskLabels, Localize and UpdateControls later replace the
        /// texts and positions. Layout is suspended while the controls are built and resumed once
        /// at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TradingIdeaAdvancedOrderEntry));
            lblTakeProfit = new AdvancedLabel();
            lblStopLoss = new AdvancedLabel();
            lblTakeProfitPrice = new AdvancedLabel();
            lblStopLossPrice = new AdvancedLabel();
            lblTakeProfitRisks = new AdvancedLabel();
            lblStopLossRisks = new AdvancedLabel();
            lblLimitPrice = new AdvancedLabel();
            lblLimitPriceValue = new AdvancedLabel();
            btnBuySellOrder = new AdvancedButton();
            contentPanel = new Panel();
            contentPanel.SuspendLayout();
            SuspendLayout();

            lblTakeProfit.AutoSize = true;
            lblTakeProfit.CustomBackColor = Color.Empty;
            lblTakeProfit.CustomForeColor = Color.Empty;
            lblTakeProfit.CustomShadowColor = Color.Empty;
            lblTakeProfit.Location = new Point(4, 15);
            lblTakeProfit.Name = "lblTakeProfit";
            lblTakeProfit.PreferSystemRenderingHint = false;
            lblTakeProfit.ShowToolTip = false;
            lblTakeProfit.Size = new Size(62, 13);
            lblTakeProfit.TabIndex = 0;
            lblTakeProfit.Text = "Take profit:";
            lblTakeProfit.TextAlign = ContentAlignment.MiddleLeft;
            lblTakeProfit.TextAlignment = StringAlignment.Near;
            lblTakeProfit.TextLineAlignment = StringAlignment.Center;

            lblStopLoss.AutoSize = true;
            lblStopLoss.CustomBackColor = Color.Empty;
            lblStopLoss.CustomForeColor = Color.Empty;
            lblStopLoss.CustomShadowColor = Color.Empty;
            lblStopLoss.Location = new Point(265, 15);
            lblStopLoss.Name = "lblStopLoss";
            lblStopLoss.PreferSystemRenderingHint = false;
            lblStopLoss.ShowToolTip = false;
            lblStopLoss.Size = new Size(58, 13);
            lblStopLoss.TabIndex = 4;
            lblStopLoss.Text = "Stop Loss:";
            lblStopLoss.TextAlign = ContentAlignment.MiddleLeft;
            lblStopLoss.TextAlignment = StringAlignment.Near;
            lblStopLoss.TextLineAlignment = StringAlignment.Center;

            lblTakeProfitPrice.AutoSize = true;
            lblTakeProfitPrice.CustomBackColor = Color.Empty;
            lblTakeProfitPrice.CustomForeColor = Color.Empty;
            lblTakeProfitPrice.CustomShadowColor = Color.Empty;
            lblTakeProfitPrice.Location = new Point(66, 10);
            lblTakeProfitPrice.Name = "lblTakeProfitPrice";
            lblTakeProfitPrice.PreferSystemRenderingHint = false;
            lblTakeProfitPrice.ShowToolTip = false;
            lblTakeProfitPrice.Size = new Size(65, 13);
            lblTakeProfitPrice.TabIndex = 5;
            lblTakeProfitPrice.Text = "1.12345678";
            lblTakeProfitPrice.TextAlign = ContentAlignment.MiddleLeft;
            lblTakeProfitPrice.TextAlignment = StringAlignment.Near;
            lblTakeProfitPrice.TextLineAlignment = StringAlignment.Center;

            lblStopLossPrice.AutoSize = true;
            lblStopLossPrice.CustomBackColor = Color.Empty;
            lblStopLossPrice.CustomForeColor = Color.Empty;
            lblStopLossPrice.CustomShadowColor = Color.Empty;
            lblStopLossPrice.Location = new Point(322, 10);
            lblStopLossPrice.Name = "lblStopLossPrice";
            lblStopLossPrice.PreferSystemRenderingHint = false;
            lblStopLossPrice.ShowToolTip = false;
            lblStopLossPrice.Size = new Size(65, 13);
            lblStopLossPrice.TabIndex = 6;
            lblStopLossPrice.Text = "1.12345678";
            lblStopLossPrice.TextAlign = ContentAlignment.MiddleLeft;
            lblStopLossPrice.TextAlignment = StringAlignment.Near;
            lblStopLossPrice.TextLineAlignment = StringAlignment.Center;

            lblTakeProfitRisks.AutoSize = true;
            lblTakeProfitRisks.CustomBackColor = Color.Empty;
            lblTakeProfitRisks.CustomForeColor = Color.Empty;
            lblTakeProfitRisks.CustomShadowColor = Color.Empty;
            lblTakeProfitRisks.Location = new Point(66, 23);
            lblTakeProfitRisks.Name = "lblTakeProfitRisks";
            lblTakeProfitRisks.PreferSystemRenderingHint = false;
            lblTakeProfitRisks.ShowToolTip = false;
            lblTakeProfitRisks.Size = new Size(79, 13);
            lblTakeProfitRisks.TabIndex = 8;
            lblTakeProfitRisks.Text = "R$ 100000000";
            lblTakeProfitRisks.TextAlign = ContentAlignment.MiddleLeft;
            lblTakeProfitRisks.TextAlignment = StringAlignment.Near;
            lblTakeProfitRisks.TextLineAlignment = StringAlignment.Center;

            lblStopLossRisks.AutoSize = true;
            lblStopLossRisks.CustomBackColor = Color.Empty;
            lblStopLossRisks.CustomForeColor = Color.Empty;
            lblStopLossRisks.CustomShadowColor = Color.Empty;
            lblStopLossRisks.Location = new Point(322, 23);
            lblStopLossRisks.Name = "lblStopLossRisks";
            lblStopLossRisks.PreferSystemRenderingHint = false;
            lblStopLossRisks.ShowToolTip = false;
            lblStopLossRisks.Size = new Size(79, 13);
            lblStopLossRisks.TabIndex = 9;
            lblStopLossRisks.Text = "R$ 100000000";
            lblStopLossRisks.TextAlign = ContentAlignment.MiddleLeft;
            lblStopLossRisks.TextAlignment = StringAlignment.Near;
            lblStopLossRisks.TextLineAlignment = StringAlignment.Center;

            btnBuySellOrder.Location = new Point(107, 138);
            btnBuySellOrder.Name = "btnBuySellOrder";
            btnBuySellOrder.Size = new Size(188, 23);
            btnBuySellOrder.TabIndex = 14;
            btnBuySellOrder.Text = "Place buy order";

            lblLimitPrice.AutoSize = true;
            lblLimitPrice.CustomBackColor = Color.Empty;
            lblLimitPrice.CustomForeColor = Color.Empty;
            lblLimitPrice.CustomShadowColor = Color.Empty;
            lblLimitPrice.Location = new Point(4, 15);
            lblLimitPrice.Name = "lblLimitPrice";
            lblLimitPrice.PreferSystemRenderingHint = false;
            lblLimitPrice.ShowToolTip = false;
            lblLimitPrice.Size = new Size(62, 13);
            lblLimitPrice.TabIndex = 0;
            lblLimitPrice.Text = "Limit Price:";
            lblLimitPrice.TextAlign = ContentAlignment.MiddleLeft;
            lblLimitPrice.TextAlignment = StringAlignment.Near;
            lblLimitPrice.TextLineAlignment = StringAlignment.Center;

            lblLimitPriceValue.AutoSize = true;
            lblLimitPriceValue.CustomBackColor = Color.Empty;
            lblLimitPriceValue.CustomForeColor = Color.Empty;
            lblLimitPriceValue.CustomShadowColor = Color.Empty;
            lblLimitPriceValue.Location = new Point(4, 15);
            lblLimitPriceValue.Name = "lblLimitPriceValue";
            lblLimitPriceValue.PreferSystemRenderingHint = false;
            lblLimitPriceValue.ShowToolTip = false;
            lblLimitPriceValue.Size = new Size(62, 13);
            lblLimitPriceValue.TabIndex = 0;
            lblLimitPriceValue.Text = "N/A";
            lblLimitPriceValue.TextAlign = ContentAlignment.MiddleLeft;
            lblLimitPriceValue.TextAlignment = StringAlignment.Near;
            lblLimitPriceValue.TextLineAlignment = StringAlignment.Center;

            contentPanel.Controls.Add(lblLimitPriceValue);
            contentPanel.Controls.Add(lblLimitPrice);
            contentPanel.Controls.Add(btnBuySellOrder);
            contentPanel.Controls.Add(lblTakeProfitPrice);
            contentPanel.Controls.Add(lblStopLossRisks);
            contentPanel.Controls.Add(lblStopLossPrice);
            contentPanel.Controls.Add(lblTakeProfitRisks);
            contentPanel.Controls.Add(lblStopLoss);
            contentPanel.Controls.Add(lblTakeProfit);
            contentPanel.Location = new System.Drawing.Point(3, 3);
            contentPanel.Name = "panel1";
            contentPanel.Size = new System.Drawing.Size(400, 200);
            contentPanel.TabIndex = 15;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(contentPanel);
            Name = "TradingIdeaAdvancedOE";
            Size = new Size(397, 168);
            contentPanel.ResumeLayout(false);
            contentPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
