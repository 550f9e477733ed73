/*
 * Shows one trading idea (side, limit price, stop loss, take profit) as a compact order-entry card
 * on top of AdvancedOrderEntry, and places a real order from it after confirmation. Setting
 * TradingIdea runs Populate, which loads the instrument and copies the idea into order parameters
 * for the inherited controls. UpdateControls hides most inherited inputs and stacks the
 * SL/limit/TP labels, quantity, product type, leverage, expiry and the place button from the top
 * down. CalculateSlTp converts the idea's SL and TP between price and offset form to match the
 * current offset display mode, and both the labels and the order confirmation use its result.
 * Quotes and other change sources only set needsRefresh, and Tick redraws the labels later.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Execution;
using Ideas;
using Instruments2;
using OrderChecks;
using OrderEntry;
using OrderEntry2;
using Resources;
using HistoryRequests2;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderSide = App.Alerts.OffsetType;

namespace TradingIdeas2
{
    using TradingIdeaData = global::TradingIdeas.TradingSignal;
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;
    // The holder of the global hotkeys switch the card turns off around its modal confirmations (the other
    // rendering calls it GlobalHotkeys.Enabled): the program's hotkey dispatcher.
    using TotalPanel = AccountSelection.KeyGestureParser;
    [ScreenName("TradingIdeaAdvancedOE")]
    public partial class TradingIdeaAdvancedOrderEntry : AdvancedOrderEntry
    {
        /// <summary>The order entry of a trading-idea card, on the session's data and settings.</summary>
        public TradingIdeaAdvancedOrderEntry(Charting.AppContext app) : base(global::Charting.UserSession.Current, app.GetSettings())
        {
            // Builds panel1 with the SL, TP and limit labels and the place button; the positions
            // set there are only initial, because UpdateControls moves everything.
            InitializeComponent();
        }

        /// <summary>
        /// Each assignment runs Populate right away, so the card reloads the instrument, labels and
        /// order parameters even when the same idea is assigned again.
        /// </summary>
        public TradingIdeaData TradingIdea { get { return tradingIdea; } set { tradingIdea = value; Populate(); } }
        /// <summary>
        /// When true, ProcessIsTrading turns an otherwise allowed result into a refusal with the
        /// "idea was removed" message, which disables the place button.
        /// </summary>
        public bool ValidateIdeaRemoval { get { return ideaWasRemoved; } set { ideaWasRemoved = value; } }
        /// <summary>
        /// Height of the expiry control plus a 10-pixel margin when it is shown, otherwise 0; a
        /// 40-pixel control reserves 50.
        /// </summary>
        public int ReservedHeight { get { return advancedExpiryControl.Visible ? advancedExpiryControl.Height + 10 : 0; } }
        /// <summary>
        /// Lock-free add/remove: read the current delegate, combine or remove, and retry
        /// CompareExchange until no other thread replaced the field in between, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event EventHandler DataTelroNexteChanged { add { EventHandler e, f; do { e = OnDataTelroNexteChanged; f = (EventHandler)Delegate.Combine(e, value); } while ((object)e != (object)Interlocked.CompareExchange(ref OnDataTelroNexteChanged, f, e)); } remove { EventHandler e, f; do { e = OnDataTelroNexteChanged; f = (EventHandler)Delegate.Remove(e, value); } while ((object)e != (object)Interlocked.CompareExchange(ref OnDataTelroNexteChanged, f, e)); } }
        /// <summary>
        /// Same lock-free pattern as above. The event is raised from QtyControl_QuantityTypeChanged
        /// after the base handling.
        /// </summary>
        public event Action QuantityTypeChanged { add { Action a, b; do { a = OnQuantityTypeChanged; b = (Action)Delegate.Combine(a, value); } while ((object)a != (object)Interlocked.CompareExchange(ref OnQuantityTypeChanged, b, a)); } remove { Action a, b; do { a = OnQuantityTypeChanged; b = (Action)Delegate.Remove(a, value); } while ((object)a != (object)Interlocked.CompareExchange(ref OnQuantityTypeChanged, b, a)); } }

        /// <summary>
        /// The change can arrive off the UI thread; BeginInvoke queues the handler asynchronously
        /// so the confirmation dialog and combo changes run on the control's thread.
        /// </summary>
        private void OnProductTypeChanged(object sender, EventArgs e)
        {
            if (InvokeRequired) { BeginInvoke(new Action(HandleProductTypeChanged)); }
            else { HandleProductTypeChanged(); }
        }
        
        private void HandleProductTypeChanged()
        {
            // Shifting current into previous lets the prompt name both types and lets a rejection
            // restore the old one.
            previousProductType = currentProductType;
            currentProductType = OrderEntryState.ProductType;
            // productTypeEventsEnabled is false during Populate and during the revert below, so
            // programmatic changes never open the prompt and the revert cannot prompt again.
            if (!isReadOnly && productTypeEventsEnabled)
            {
                string text = string.Format(Charting.Localization2.Translate("panel.tradingIdeasV2.ModifyProductType"), CachedInstrument.FormatProductType(TradingIdea.Instrument, previousProductType), CachedInstrument.FormatProductType(TradingIdea.Instrument, currentProductType));
                // Global shortcuts stay off while the modal box is open and are switched back on
                // after either answer.
                TotalPanel.ShortcutsEnabled = false;
                if (AdvancedMessageBox.ShowWithFocus(text, Charting.Localization2.Translate("general.confirmation"), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", default(OrderEntry2.MessageBoxOptions)) != DialogResult.Yes)
                {
                    // Reselects the previous type with prompting suppressed; without the flag, the
                    // reselect would fire this handler and ask again.
                    productTypeEventsEnabled = false;
                    ComboBoxHelper.SelectValue(productTypeComboBox, previousProductType);
                    productTypeEventsEnabled = true;
                }
                else
                {
                    // Only an accepted change is stored on the idea, which is what the order later
                    // reads.
                    TradingIdea.SelectedProductType = OrderEntryState.ProductType;
                }
                TotalPanel.ShortcutsEnabled = true;
            }
        }

        /// <summary>
        /// Shared handler for change sources; it only flags the labels, and Tick redraws them once
        /// on its next run.
        /// </summary>
        private void MarkForRefresh(object sender, EventArgs e) { needsRefresh = true; }

        /// <summary>
        /// Forces a repaint, because the label columns are positioned from Width.
        /// </summary>
        protected override void OnResize(EventArgs e) { base.OnResize(e); Invalidate(); }

        /// <summary>
        /// Base handling runs first so the quantity control is updated before subscribers of
        /// QuantityTypeChanged are told.
        /// </summary>
        protected override void QtyControl_QuantityTypeChanged() { base.QtyControl_QuantityTypeChanged(); if (OnQuantityTypeChanged != null) { OnQuantityTypeChanged(); } }

        public override void Populate()
        {
            try
            {
                // Suppresses product-type prompts while SetSymbol, base.Populate and ApplyParams
                // may change the combo; the finally block re-enables them even on the early return
                // or an exception.
                productTypeEventsEnabled = false;
                // Without an instrument nothing is loaded; the method returns and the finally
                // still restores the flag.
                if (TradingIdea.Instrument != null) { SetSymbol(TradingIdea.Instrument); }
                else { return; }
                base.Populate(); if (TradingIdea == null) return;
                Localize();
                // The side value 10000 selects the Buy button style; any other value selects Sell.
                btnBuySellOrder.Style = TradingIdea.Side == 10000 ? AdvancedStyle.AdvancedButtonStyle.Buy : AdvancedStyle.AdvancedButtonStyle.Sell;
                lblLimitPriceValue.Text = TradingIdea.Instrument.formatPrice(TradingIdea.Price, true);
                UpdateSlTpLabels();
                // Copies the idea's fields into a fresh parameter object, and ApplyParams pushes
                // them into the inherited controls. The idea's VolumeType is what goes in as the
                // order type.
                OrderParameters orderParameters = new OrderParameters();
                orderParameters.SetInstrument(tradingIdea.Instrument?.InstrumentDescription);
                orderParameters.SetSide(tradingIdea.Side);
                orderParameters.SetPrice(tradingIdea.Price);
                orderParameters.SetStopPrice(tradingIdea.StopPrice);
                orderParameters.SetOrderType(tradingIdea.VolumeType);
                orderParameters.SetTimeInForce(tradingIdea.TimeInForce);
                orderParameters.SetExpirationDate(tradingIdea.ExpirationTime);
                orderParameters.SetProductType(tradingIdea.Product);
                ApplyParams(orderParameters);
            }
            finally { productTypeEventsEnabled = true; }
        }

        /// <summary>
        /// Adds the idea-removal rule on top of the base trading checks, then applies the final
        /// result to the place button's enabled state and message.
        /// </summary>
        protected override TradeHistory.TradeAccessResult ProcessIsTrading()
        {
            TradeHistory.TradeAccessResult result = base.ProcessIsTrading();
            // Checked only when the base allows trading, so a base refusal keeps its own message.
            if (result.IsAllowed && ideaWasRemoved)
            {
                result = TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("panel.tradingIdeasV2.AnalystOE.Errors.IdeaWasRemoved"));
            }
            if (btnBuySellOrder != null)
            {
                btnBuySellOrder.SetEnabilityByIsAllowed(result.IsAllowed, result.Message);
                // The tooltip is set to the button text, whatever SetEnabilityByIsAllowed left
                // there.
                btnBuySellOrder.Tooltip = btnBuySellOrder.Text;
            }
            return result;
        }
        
        /// <summary>
        /// Copies the current card state (account, quantity in lots, trailing percent, product
        /// type, leverage) into the idea before confirming, because the confirmation text and
        /// PlaceRealOrder read these values from the idea.
        /// </summary>
        private void BtnBuySellOrder_Click(object sender, EventArgs e)
        {
            if (tradingIdea == null) { return; }
            if (tradingIdea.Instrument == null) return;
            // Quantity is always stored in lots; in units mode 5000 with a lot size of 1000 gives
            // 5.
            double value = (double)GetQuantityInLots();
            tradingIdea.Account = SelectedAccount;
            tradingIdea.Quantity = value;
            tradingIdea.TrailingPercent = TrailingPercent;
            tradingIdea.SelectedProductType = OrderEntryState.ProductType;
            if (leverageControl != null && HasLeverages)
            {
                tradingIdea.SetLeverage(leverageControl.SelectedLeverage);
            }
            TotalPanel.ShortcutsEnabled = false;
            // The flag is passed by ref so the dialog can change it for later clicks; shortcuts
            // are off for the whole confirm-and-place step.
            ConfirmAndPlaceOrder("tradingIdeas.OE.Modify.PlaceOrder", "tradingIdeas.OE.ConfirmTitles.Placement", ref com.TalnoNor.Trading.util.Utils.ShowIdeaOrderConfirmation);
            TotalPanel.ShortcutsEnabled = true;
        }

        /// <summary>
        /// Computes SL/TP, builds the confirmation text, blanks the legs the SL/TP panel has
        /// disabled, collects warnings from a request built with the card's values, asks when
        /// needed, and then places the order from TradingIdea through the quote cache.
        /// </summary>
        private void ConfirmAndPlaceOrder(string title, string action, ref bool showNext)
        {
            OrderTriggerState slTp = CalculateSlTp();
            // When the SL/TP state has no prices, null is passed so the confirmation text carries
            // no SL/TP part.
            string text = global::TradingIdeas.SignalUtils.BuildConfirmationText(TradingIdea, action, slTp.HasNoPrices ? null : slTp, SelectedAccount);
            string localizedTitle = Charting.Localization2.Translate(title);
            // A disabled stop loss blanks both its trigger and its limit with NaN. A disabled take
            // profit blanks TrailingPrice, which is the field that carries the take-profit value
            // in this state.
            if (!_slTpPanel.IsSlEnabled) { slTp.StopPrice = slTp.LimitPrice = double.NaN; }
            if (!_slTpPanel.IsTpEnabled) { slTp.TrailingPrice = double.NaN; }
            // The request here serves only to compute the warning text; the order itself goes out
            // from TradingIdea on the last line.
            OrderRequest request = new OrderRequest();
            request.SetInstrument(SelectedSymbol);
            request.SetAccount(SelectedAccount);
            request.SetSide(Operation);
            request.SetOrderType(tradingIdea.VolumeType);
            request.SetIsIdeaOrder(true);
            request.SetSlTp(slTp);
            request.SetIsModify(false);
            request.SetQuantity(tradingIdea.Quantity);
            request.SetPrice(tradingIdea.Price);
            request.SetStopPrice(tradingIdea.StopPrice);
            string warnings = request.GetWarnings(false, null, null, null);
            // Warnings force the dialog even when showNext is false, so an order with warnings is
            // never placed without a Yes.
            if (showNext || !string.IsNullOrEmpty(warnings))
            {
                string productName = Utils.GetUnspreadedPriceAttention(tradingIdea.Instrument, tradingIdea.VolumeType);
                // Closes any open popups before the modal box.
                PopupManager.Current2().HideAll();
                // Any answer other than Yes returns without placing the order.
                if (AdvancedMessageBox.ShowWithInstrumentAndWarnings(text, localizedTitle, MessageBoxButtons.YesNo, ref showNext, tradingIdea.Instrument, tradingIdea.Account, this, warnings, showNext, productName) != DialogResult.Yes) { return; }
            }
            global::Charting.UserSession.Current.DCache.quoteCache.PlaceRealOrder(TradingIdea, warnings);
        }

        public override void Tick()
        {
            // Base work runs first; the label refresh then runs at most once per tick, however
            // many times needsRefresh was set in between.
            base.Tick();
            if (needsRefresh) { UpdateSlTpLabels(); needsRefresh = false; }
        }

        /// <summary>
        /// The order matters: SL/TP are recomputed, the lots display updated, and only then the
        /// labels redrawn, because they read lotsInput.Quantity.
        /// </summary>
        public void RefreshLots(bool showLots)
        {
            RefreshSlTp();
            UpdateLots(showLots);
            UpdateSlTpLabels();
        }

        public override void newQuote(QuoteMessage message)
        {
            base.newQuote(message);
            // Only Quote1Message marks the labels for refresh; other quote types update only the
            // base.
            if (message is Quote1Message) { needsRefresh = true; }
        }

        /// <summary>
        /// Formats the SL, SL-limit and TP labels and their risk texts from CalculateSlTp, in price
        /// or tick-offset form according to the trigger type of each leg.
        /// </summary>
        private void UpdateSlTpLabels()
        {
            if (TradingIdea.Instrument == null) { return; }
            // Offset view means offset mode is on and the display is not SPREAD; CalculateSlTp
            // uses the same test, so the two stay in step.
            bool offsetView = Utils.GetSltpOffsetMode() && Utils.OffsetMode != OffsetModeView.SPREAD;
            bool trailingStop = TradingIdea.StopLossKind == OrderSide.TRAILING;
            OrderTriggerState slTp = CalculateSlTp();
            double slPrice = slTp.StopPrice;
            // In the trigger state, TrailingPrice holds the take-profit value and LimitTriggerType
            // holds its kind, while StopPrice and LimitPrice hold the stop and its limit.
            double tpPrice = slTp.TrailingPrice;
            double slLimitPrice = slTp.LimitPrice;
            OrderSide slOffsetType = slTp.StopTriggerType;
            OrderSide tpOffsetType = slTp.LimitTriggerType;
            IInstrument instrument = TradingIdea.Instrument;
            Account account = SelectedAccount;
            // Risk and offset math use this fixed order type, not the idea's VolumeType.
            int orderType = 10030;
            int side = TradingIdea.Side;
            decimal price = (decimal)TradingIdea.Price;
            decimal stopPrice = (decimal)TradingIdea.StopPrice;
            // A product-type override on the idea wins over the card's selected product type.
            ProductType productType = TradingIdea.ProductTypeOverride ?? OrderEntryState.ProductType;
            decimal quantity = lotsInput.Quantity;
            double slValue = slPrice;
            // With a stop limit, the risk is computed at the limit. For OFFSET the two offsets add
            // up: a stop offset of 20 and a limit offset of 5 give 25. For PRICE the limit price
            // itself is used.
            if (!double.IsNaN(slLimitPrice))
            {
                slValue = ((slTp.StopTriggerType == OrderSide.OFFSET) ? (slPrice + slLimitPrice) : slLimitPrice);
            }
            string slRiskText;
            string tpRiskText;
            // Values are treated as offsets in offset view or for a trailing stop. When settings
            // count in lots, the quantity is converted to units: 2 lots times a lot size of 100000
            // gives 200000.
            Utils.CalculateSlTpRisks(true, true, orderType, side == 10000, offsetView || trailingStop, offsetView, (decimal)slValue, (decimal)tpPrice, instrument, account, GetAssetBalanceForOperation(account, instrument, side), price, stopPrice, Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? quantity * (decimal)instrument.LotSize : quantity, productType, out slRiskText, out tpRiskText, -1m, true, null, -1.0, true, null, default(double?), default(TriggerPrice?), default(TriggerPrice?));
            // A PRICE stop shows as a price; otherwise the value becomes a tick count against the
            // idea's price and is formatted as an offset.
            string text = (slOffsetType == OrderSide.PRICE) ? instrument.formatPrice(slPrice, true) : instrument.formatOffset(instrument.CaclulateTicks((double)price, (decimal)slPrice, true), true, false);
            if (!double.IsNaN(slLimitPrice))
            {
                string limitText;
                if (slOffsetType == OrderSide.PRICE)
                {
                    limitText = instrument.formatPrice(slLimitPrice, true);
                }
                else
                {
                    decimal value = instrument.CaclulateTicks((double)price, (decimal)slLimitPrice, true);
                    // The sign of the raw limit value is applied to the tick count, so a limit
                    // placed on the other side of the stop keeps its direction in the label.
                    if (slLimitPrice < 0.0)
                    {
                        value = -value;
                    }
                    limitText = instrument.formatOffset(value, true, false);
                }
                // The label reads "stop/limit", for example 1.10500/1.10450.
                text = text + "/" + limitText;
            }
            lblStopLossPrice.Text = text;
            lblStopLossRisks.Text = slRiskText;
            lblTakeProfitPrice.Text = ((tpOffsetType == OrderSide.PRICE) ? instrument.formatPrice(tpPrice, true) : instrument.formatOffset(instrument.CaclulateTicks((double)price, (decimal)tpPrice, true), true, false));
            lblTakeProfitRisks.Text = tpRiskText;
            // Right-aligned again after the text changes, since an auto-sized label can change
            // width.
            lblStopLossRisks.Location = new Point(Width - lblStopLossRisks.Width, lblStopLossRisks.Top);
        }

        /// <summary>
        /// Turns the idea's raw SL and TP into an OrderTriggerState for the current view. In offset
        /// view a leg usually comes out as OFFSET, otherwise as PRICE; a trailing stop always
        /// becomes OFFSET, and kinds that match no case keep their values and kind. The take profit
        /// is settled first and then copied into whichever stop-loss case returns.
        /// </summary>
        private OrderTriggerState CalculateSlTp()
        {
            bool offsetView = Utils.GetSltpOffsetMode() && Utils.OffsetMode != OffsetModeView.SPREAD;
            // The take-profit kind is read from StopPriceKind and the stop-loss kind from
            // StopLossKind.
            OrderSide tpOffsetType = TradingIdea.StopPriceKind;
            OrderSide slOffsetType = TradingIdea.StopLossKind;
            IInstrument instrument = TradingIdea.Instrument;
            Account account = SelectedAccount;
            int orderType = 10030;
            int side = TradingIdea.Side;
            decimal price = (decimal)TradingIdea.Price;
            decimal stopPrice = (decimal)TradingIdea.StopPrice;
            double slPrice = double.NaN;
            // The stop trigger comes from StopPrice and its limit from StopLossPrice; a NaN limit
            // means the stop has no limit, and Localize uses the same test.
            double stopLoss = tradingIdea.StopPrice;
            double slLimitPrice = TradingIdea.StopLossPrice;
            OrderSide resultTpOffsetType;
            double tpPrice;
            // An offset kept as an offset: the sign flips for sides other than 10000 before
            // CalculateOffset normalizes it.
            if (offsetView && tpOffsetType == OrderSide.OFFSET)
            {
                decimal signedTakeProfit = (decimal)TradingIdea.TakeProfitPrice * ((side != 10000) ? -1m : 1m);
                tpPrice = ((orderType != 10076) ? ((double)Utils.CalculateOffset(instrument, account, orderType, side, price, stopPrice, signedTakeProfit, new bool?(false), true)) : TradingIdea.TakeProfitPrice);
                resultTpOffsetType = OrderSide.OFFSET;
            }
            else if (!offsetView && tpOffsetType == OrderSide.PRICE)
            {
                tpPrice = TradingIdea.TakeProfitPrice;
                resultTpOffsetType = OrderSide.PRICE;
            }
            else if (offsetView && tpOffsetType == OrderSide.PRICE)
            {
                // A price shown as its distance from entry: on side 10000, a price of 1.1000 with
                // TP 1.1050 gives 0.0050; on the other side, TP 1.0950 gives 0.0050.
                tpPrice = (double)((side == 10000) ? ((decimal)TradingIdea.TakeProfitPrice - price) : (price - (decimal)TradingIdea.TakeProfitPrice));
                resultTpOffsetType = OrderSide.OFFSET;
            }
            else if (!offsetView && tpOffsetType == OrderSide.OFFSET)
            {
                // An offset shown as a price: the offset is normalized first, and
                // GetTakeProfitValue then turns it into an absolute price around entry.
                decimal signedTakeProfit = (decimal)TradingIdea.TakeProfitPrice * ((side != 10000) ? -1m : 1m);
                decimal tpOffset = (orderType != 10076) ? Utils.CalculateOffset(instrument, account, orderType, side, price, stopPrice, signedTakeProfit, new bool?(false), true) : ((decimal)TradingIdea.TakeProfitPrice);
                tpPrice = (double)Utils.GetTakeProfitValue(orderType, side == 10000, true, tpOffset, instrument, account, price, stopPrice, null);
                resultTpOffsetType = OrderSide.PRICE;
            }
            else
            {
                // Kinds that match none of the four cases pass through unchanged.
                tpPrice = TradingIdea.TakeProfitPrice;
                resultTpOffsetType = TradingIdea.StopPriceKind;
            }
            // A trailing stop is converted to an offset whatever the view. Its sign factor is the
            // reverse of the take profit's: side 10000 is multiplied by -1.
            if ((offsetView && slOffsetType == OrderSide.OFFSET) || slOffsetType == OrderSide.TRAILING)
            {
                slPrice = (double)Utils.CalculateOffset(instrument, account, orderType, side, price, stopPrice, (decimal)stopLoss * ((side != 10000) ? 1m : -1m), new bool?(true), true);
                OrderSide offsetSlType = OrderSide.OFFSET;
                double limitValue = slLimitPrice;
                if (!double.IsNaN(limitValue))
                {
                    slLimitPrice = (double)Utils.CalculateOffset(instrument, account, orderType, side, price, stopPrice, (decimal)limitValue, new bool?(true), true);
                    // A negative limit keeps its negative sign after normalization.
                    if (limitValue < 0.0)
                    {
                        slLimitPrice = -slLimitPrice;
                    }
                }
                return new OrderTriggerState
                {
                    StopTriggerType = offsetSlType,
                    StopPrice = slPrice,
                    LimitPrice = slLimitPrice,
                    LimitTriggerType = resultTpOffsetType,
                    TrailingPrice = tpPrice
                };
            }
            // Price stored and price shown: nothing is converted.
            if (!offsetView && slOffsetType == OrderSide.PRICE)
            {
                slPrice = stopLoss;
                OrderSide priceSlType = OrderSide.PRICE;
                return new OrderTriggerState
                {
                    StopTriggerType = priceSlType,
                    StopPrice = slPrice,
                    LimitPrice = slLimitPrice,
                    LimitTriggerType = resultTpOffsetType,
                    TrailingPrice = tpPrice
                };
            }
            // A price converted to offsets. On side 10000, price 1.1000 and stop 1.0950 give an
            // offset of 0.0050, and a limit of 1.0940 gives 0.0010, measured from the stop rather
            // than from entry. The other side mirrors this.
            if (offsetView && slOffsetType == OrderSide.PRICE)
            {
                if (side == 10000)
                {
                    slPrice = (double)(price - (decimal)stopLoss);
                    if (!double.IsNaN(slLimitPrice))
                    {
                        slLimitPrice = stopLoss - slLimitPrice;
                    }
                }
                else
                {
                    slPrice = (double)((decimal)stopLoss - price);
                    if (!double.IsNaN(slLimitPrice))
                    {
                        slLimitPrice = slLimitPrice - stopLoss;
                    }
                }
                OrderSide convertedSlType = OrderSide.OFFSET;
                return new OrderTriggerState
                {
                    StopTriggerType = convertedSlType,
                    StopPrice = slPrice,
                    LimitPrice = slLimitPrice,
                    LimitTriggerType = resultTpOffsetType,
                    TrailingPrice = tpPrice
                };
            }
            // Offsets converted to prices. The limit offset is measured from the computed stop
            // price, which is passed as the base, so the limit price is chained off the stop.
            if (!offsetView && slOffsetType == OrderSide.OFFSET)
            {
                int direction = (side == 10000) ? -1 : 1;
                decimal slOffset = Utils.CalculateOffset(instrument, account, orderType, side, price, stopPrice, (decimal)stopLoss * direction, new bool?(true), true);
                slPrice = (double)Utils.GetStopLossValue(orderType, side == 10000, true, slOffset, instrument, account, price, stopPrice, null);
                if (!double.IsNaN(slLimitPrice))
                {
                    decimal limitOffset = Utils.CalculateOffset(instrument, account, orderType, side, (decimal)slPrice, stopPrice, (decimal)slLimitPrice * direction, new bool?(true), true);
                    if (slLimitPrice < 0.0)
                    {
                        limitOffset = -limitOffset;
                    }
                    slLimitPrice = (double)Utils.GetStopLossValue(orderType, side == 10000, true, limitOffset, instrument, account, (decimal)slPrice, stopPrice, null);
                }
                OrderSide absoluteSlType = OrderSide.PRICE;
                return new OrderTriggerState
                {
                    StopTriggerType = absoluteSlType,
                    StopPrice = slPrice,
                    LimitPrice = slLimitPrice,
                    LimitTriggerType = resultTpOffsetType,
                    TrailingPrice = tpPrice
                };
            }
            // Any other combination keeps the raw stop and the idea's own kind.
            slPrice = stopLoss;
            return new OrderTriggerState
            {
                StopTriggerType = slOffsetType,
                StopPrice = slPrice,
                LimitPrice = slLimitPrice,
                LimitTriggerType = resultTpOffsetType,
                TrailingPrice = tpPrice
            };
        }
        
        /// <summary>
        /// In units mode the quantity is divided by the lot size: 250 units with a lot size of 100
        /// gives 2.5 lots. In lots mode it is returned as entered.
        /// </summary>
        private decimal GetQuantityInLots()
        {
            if (lotsInput != null && !lotsInput.IsLotsMode)
            {
                return lotsInput.Quantity / (decimal)TradingIdea.Instrument.LotSize;
            }
            return lotsInput.Quantity;
        }

        /// <summary>
        /// Hides the inherited inputs the idea already fixes (account, order type, prices,
        /// validity, SL/TP panel, side, comments, margin), then stacks the visible rows from top =
        /// 10, with each row advancing top by its height plus a gap.
        /// </summary>
        public override void UpdateControls()
        {
            if (panel1 != null)
            {
                panel1.Location = new Point(0, 0);
                panel1.Width = Width;
            }
            accountLabel.Visible = AccountList.ShowEnabled = false;
            orderTypeLabel.Visible = orderTypeCombo.Visible = false;
            priceLabel.Visible = (priceInput.Visible = priceTypeLabel.Visible = false);
            stopPriceLabel.Visible = false;
            stopPriceTypeLabel.Visible = (stopPriceInput.Visible = false);
            validityPanel.Visible = false;
            tiffButtonList.Visible = false;
            if (_slTpPanel != null) { _slTpPanel.Visible = false; }
            expirationLabel.Visible = false;
            expirationPicker.Visible = false;
            sideLabel.Visible = false;
            sideSelector.Visible = false;
            // The product type row appears only for pending orders on an editable card.
            labelProductType.Visible = (productTypeComboBox.Visible = HasPendingOrders && !isReadOnly);
            careCommentLabel.Visible = false;
            careCommentTextBox.Visible = false;
            advancedControlsPanel.Visible = false;
            if (marginInfoControl != null) { marginInfoControl.Visible = false; }
            // The same flag decides the expiry row below, and ReservedHeight reads the control's
            // Visible state.
            bool showExpiry = IsAdvancedExpiryVisible && advancedExpiryControl != null && advancedExpiryControl.HasCustomExpiry;
            if (advancedExpiryControl != null) { advancedExpiryControl.Visible = showExpiry; }
            SetLoadingState(false);
            // Without the labels there is nothing to lay out, so the layout stops here.
            if (lblTakeProfit == null) return;
            int left = 0; int top = 10;
            lblTakeProfit.Location = new Point(left, top);
            // Three columns per row: TP on the left, limit centered, and SL right-aligned.
            lblLimitPrice.Location = new Point(Width / 2 - lblLimitPrice.Width / 2, top);
            lblStopLoss.Location = new Point(Width - lblStopLoss.Width, top);
            top += lblTakeProfit.Height;
            lblTakeProfitPrice.Location = new Point(left, top);
            lblLimitPriceValue.Location = new Point(Width / 2 - lblLimitPriceValue.Width / 2, top);
            lblStopLossPrice.Location = new Point(Width - lblStopLossPrice.Width, top);
            top += lblTakeProfitPrice.Height;
            // The risk row exists only on editable cards, so read-only cards are shorter.
            lblTakeProfitRisks.Visible = (lblStopLossRisks.Visible = (!isReadOnly));
            if (!isReadOnly)
            {
                lblTakeProfitRisks.Location = new Point(left, top);
                lblStopLossRisks.Location = new Point(Width - lblStopLossRisks.Width, top);
                top += lblTakeProfitRisks.Height;
            }
            // Inputs are 200 pixels wide and right-aligned; a width of 397 puts them at x = 197.
            int inputWidth = 200; int inputLeft = Width - inputWidth;
            // The quantity row is shown only when IsOcoEnabled is true; otherwise it is hidden and
            // takes no space.
            if (IsOcoEnabled)
            {
                top += 16;
                // It is given a height of 0; LayoutControls sizes it, and the resulting Height
                // then advances top.
                lotsInput.Bounds = new Rectangle(0, top, Width, 0);
                lotsInput.LayoutControls(true, left + 2, inputWidth, inputLeft, inputWidth, 25, 0);
                top += lotsInput.Height + 8;
            }
            else { lotsInput.Visible = false; }
            if (!isReadOnly && HasPendingOrders)
            {
                labelProductType.Location = new Point(left, top + 4);
                productTypeComboBox.Width = inputWidth;
                productTypeComboBox.Location = new Point(inputLeft, top);
                top += productTypeComboBox.Height + 8;
            }
            if (!isReadOnly && leverageControl != null)
            {
                if (HasLeverages)
                {
                    leverageControl.Bounds = new Rectangle(0, top, Width, 25);
                    leverageControl.LayoutControls(left, inputWidth, inputLeft, inputWidth);
                    leverageControl.Visible = true;
                    top += leverageControl.Height + 8;
                }
                else { leverageControl.Visible = false; }
            }
            if (showExpiry)
            {
                // The expiry row gets a larger gap on read-only cards.
                if (isReadOnly) { top += 16; }
                else { top += 8; }
                advancedExpiryControl.ArrangeBelow(0, ref top, Width);
                top += 16;
            }
            // The place button is hidden on read-only cards or when its localization key is
            // hidden; it is sized and placed only on editable cards.
            btnBuySellOrder.Visible = (!isReadOnly && !Localizer.IsHidden("panel.tradingIdeasV2.SubscriberOE.PlaceBuyOrder"));
            if (!isReadOnly) { btnBuySellOrder.Width = Width; btnBuySellOrder.Location = new Point(0, top); }
        }
        
        /// <summary>
        /// The three header labels share one theme color; the TP price and risk share the TP color,
        /// and the SL pair shares the SL color.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (lblStopLoss != null) { lblStopLoss.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_LabelColor; }
            if (lblTakeProfit != null) { lblTakeProfit.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_LabelColor; }
            if (lblLimitPrice != null) { lblLimitPrice.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_LabelColor; }
            if (lblTakeProfitRisks != null) { lblTakeProfitRisks.CustomForeColor = (lblTakeProfitPrice.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_TpValueColor); }
            if (lblStopLossRisks != null) { lblStopLossRisks.CustomForeColor = (lblStopLossPrice.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_SlValueColor); }
            if (btnBuySellOrder != null) { btnBuySellOrder.Font = AppContext2.Instance.GetFonts().GetButtonFont(); }
            if (lblLimitPriceValue != null) { lblLimitPriceValue.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_OE_LimitValueColor; }
            BackColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_BackgroundColor;
            // The quantity input takes the card's background so the row blends in.
            if (lotsInput != null) { lotsInput.SetBackColor(BackColor); }
        }
        public override void Localize()
        {
            // Without an idea only the base texts are set.
            base.Localize(); if (TradingIdea == null) return;
            if (btnBuySellOrder != null) { btnBuySellOrder.Text = TradingIdea.Side == 10000 ? Charting.Localization2.Translate("panel.tradingIdeasV2.SubscriberOE.PlaceBuyOrder") : Charting.Localization2.Translate("panel.tradingIdeasV2.SubscriberOE.PlaceSellOrder"); }
            // The stop header reads "stop loss limit" only when the idea has a stop-limit price.
            if (lblStopLoss != null) { lblStopLoss.Text = Charting.Localization2.Translate(double.IsNaN(TradingIdea.StopLossPrice) ? "panel.tradingIdeasV2.SubscriberOE.StopLoss" : "panel.tradingIdeasV2.SubscriberOE.StopLossLimit"); }
            if (lblTakeProfit != null) { lblTakeProfit.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.SubscriberOE.TakeProfit"); }
            if (lblLimitPrice != null) { lblLimitPrice.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.SubscriberOE.LimitPrice"); }
            if (amountLabel != null) { amountLabel.Text += ":"; }
        }


        /// <summary>
        /// Disposes the component container before the base cleanup, on explicit disposal only.
        /// </summary>
        protected override void Dispose(bool disposing) { if (disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TradingIdeaAdvancedOrderEntry));
            lblTakeProfit = new AdvancedStyle.AdvancedLabel();
            lblStopLoss = new AdvancedStyle.AdvancedLabel();
            lblTakeProfitPrice = new AdvancedStyle.AdvancedLabel();
            lblStopLossPrice = new AdvancedStyle.AdvancedLabel();
            lblTakeProfitRisks = new AdvancedStyle.AdvancedLabel();
            lblStopLossRisks = new AdvancedStyle.AdvancedLabel();
            lblLimitPrice = new AdvancedStyle.AdvancedLabel();
            lblLimitPriceValue = new AdvancedStyle.AdvancedLabel();
            btnBuySellOrder = new AdvancedStyle.AdvancedButton { IsTradingButton = true };
            panel1 = new System.Windows.Forms.Panel();
            panel1.SuspendLayout();
            SuspendLayout();
            lblTakeProfit.AutoSize = true;
            lblTakeProfit.CustomBackColor = Color.Empty;
            lblTakeProfit.CustomForeColor = Color.Empty;
            lblTakeProfit.CustomShadowColor = Color.Empty;
            lblTakeProfit.Location = new Point(4, 15);
            lblTakeProfit.Name = "lblTakeProfit";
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
            lblStopLoss.ShowToolTip = false;
            lblStopLoss.Size = new Size(58, 13);
            lblStopLoss.TabIndex = 4;
            lblStopLoss.Text = "Stop Loss:";
            lblStopLoss.TextAlign = ContentAlignment.MiddleRight;
            lblStopLoss.TextAlignment = StringAlignment.Near;
            lblStopLoss.TextLineAlignment = StringAlignment.Center;
            lblTakeProfitPrice.AutoSize = true;
            lblTakeProfitPrice.CustomBackColor = Color.Empty;
            lblTakeProfitPrice.CustomForeColor = Color.Empty;
            lblTakeProfitPrice.CustomShadowColor = Color.Empty;
            lblTakeProfitPrice.Location = new Point(66, 10);
            lblTakeProfitPrice.Name = "lblTakeProfitPrice";
            lblTakeProfitPrice.ShowToolTip = false;
            lblTakeProfitPrice.Size = new Size(65, 13);
            lblTakeProfitPrice.TabIndex = 5;
            lblTakeProfitPrice.Text = "1.12345678";
            lblTakeProfitPrice.TextAlign = ContentAlignment.MiddleCenter;
            lblTakeProfitPrice.TextAlignment = StringAlignment.Near;
            lblTakeProfitPrice.TextLineAlignment = StringAlignment.Center;
            lblStopLossPrice.AutoSize = true;
            lblStopLossPrice.CustomBackColor = Color.Empty;
            lblStopLossPrice.CustomForeColor = Color.Empty;
            lblStopLossPrice.CustomShadowColor = Color.Empty;
            lblStopLossPrice.Location = new Point(322, 10);
            lblStopLossPrice.Name = "lblStopLossPrice";
            lblStopLossPrice.ShowToolTip = false;
            lblStopLossPrice.Size = new Size(65, 13);
            lblStopLossPrice.TabIndex = 6;
            lblStopLossPrice.Text = "1.12345678";
            lblStopLossPrice.TextAlign = ContentAlignment.MiddleCenter;
            lblStopLossPrice.TextAlignment = StringAlignment.Near;
            lblStopLossPrice.TextLineAlignment = StringAlignment.Center;
            lblTakeProfitRisks.AutoSize = true;
            lblTakeProfitRisks.CustomBackColor = Color.Empty;
            lblTakeProfitRisks.CustomForeColor = Color.Empty;
            lblTakeProfitRisks.CustomShadowColor = Color.Empty;
            lblTakeProfitRisks.Location = new Point(66, 23);
            lblTakeProfitRisks.Name = "lblTakeProfitRisks";
            lblTakeProfitRisks.ShowToolTip = false;
            lblTakeProfitRisks.Size = new Size(79, 13);
            lblTakeProfitRisks.MaximumSize = new Size(100, 20);
            lblTakeProfitRisks.TabIndex = 8;
            lblTakeProfitRisks.Text = "R$ 100000000";
            lblTakeProfitRisks.TextAlign = ContentAlignment.MiddleCenter;
            lblTakeProfitRisks.TextAlignment = StringAlignment.Near;
            lblTakeProfitRisks.TextLineAlignment = StringAlignment.Center;
            lblStopLossRisks.AutoSize = true;
            lblStopLossRisks.CustomBackColor = Color.Empty;
            lblStopLossRisks.CustomForeColor = Color.Empty;
            lblStopLossRisks.CustomShadowColor = Color.Empty;
            lblStopLossRisks.Location = new Point(322, 23);
            lblStopLossRisks.Name = "lblStopLossRisks";
            lblStopLossRisks.ShowToolTip = false;
            lblStopLossRisks.Size = new Size(79, 13);
            lblStopLossRisks.MaximumSize = new Size(100, 20);
            lblStopLossRisks.TabIndex = 9;
            lblStopLossRisks.Text = "R$ 100000000";
            lblStopLossRisks.TextAlign = ContentAlignment.MiddleCenter;
            lblStopLossRisks.TextAlignment = StringAlignment.Near;
            lblStopLossRisks.TextLineAlignment = StringAlignment.Center;
            btnBuySellOrder.Location = new Point(107, 138);
            btnBuySellOrder.Name = "btnBuySellOrder";
            btnBuySellOrder.Size = new Size(188, 25);
            btnBuySellOrder.TabIndex = 14;
            btnBuySellOrder.Text = "Place buy order";
            lblLimitPrice.AutoSize = true;
            lblLimitPrice.CustomBackColor = Color.Empty;
            lblLimitPrice.CustomForeColor = Color.Empty;
            lblLimitPrice.CustomShadowColor = Color.Empty;
            lblLimitPrice.Location = new Point(4, 15);
            lblLimitPrice.Name = "lblLimitPrice";
            lblLimitPrice.ShowToolTip = false;
            lblLimitPrice.Size = new Size(62, 13);
            lblLimitPrice.TabIndex = 0;
            lblLimitPrice.Text = "Limit Price:";
            lblLimitPrice.TextAlign = ContentAlignment.MiddleCenter;
            lblLimitPrice.TextAlignment = StringAlignment.Near;
            lblLimitPrice.TextLineAlignment = StringAlignment.Center;
            lblLimitPriceValue.AutoSize = true;
            lblLimitPriceValue.CustomBackColor = Color.Empty;
            lblLimitPriceValue.CustomForeColor = Color.Empty;
            lblLimitPriceValue.CustomShadowColor = Color.Empty;
            lblLimitPriceValue.Location = new Point(4, 15);
            lblLimitPriceValue.Name = "lblLimitPriceValue";
            lblLimitPriceValue.ShowToolTip = false;
            lblLimitPriceValue.Size = new Size(62, 13);
            lblLimitPriceValue.TabIndex = 0;
            lblLimitPriceValue.Text = "N/A";
            lblLimitPriceValue.TextAlign = ContentAlignment.MiddleCenter;
            lblLimitPriceValue.TextAlignment = StringAlignment.Near;
            lblLimitPriceValue.TextLineAlignment = StringAlignment.Center;
            panel1.Controls.Add(lblLimitPriceValue);
            panel1.Controls.Add(lblLimitPrice);
            panel1.Controls.Add(btnBuySellOrder);
            panel1.Controls.Add(lblTakeProfitPrice);
            panel1.Controls.Add(lblStopLossRisks);
            panel1.Controls.Add(lblStopLossPrice);
            panel1.Controls.Add(lblTakeProfitRisks);
            panel1.Controls.Add(lblStopLoss);
            panel1.Controls.Add(lblTakeProfit);
            panel1.Location = new Point(3, 3);
            panel1.Name = "panel1";
            panel1.Size = new Size(400, 400);
            panel1.TabIndex = 15;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Name = "TradingIdeaAdvancedOE";
            Size = new Size(397, 168);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
        
        /// <summary>
        /// Forwards sender and args unchanged to the subscribers of DataTelroNexteChanged, and does
        /// nothing when there are none.
        /// </summary>
        private void RaiseDataTelroNexteChanged(object sender, EventArgs args)
        {
            if (OnDataTelroNexteChanged == null) return;
            OnDataTelroNexteChanged(sender, args);
        }
    }
}
