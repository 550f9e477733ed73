/*
 * Shows an existing order or position in a modify panel and sends stop-loss, take-profit and
 * related changes for it. The constructor reads permissions and builds the controls. Populate
 * loads the order into the header labels, the amounts and the SL/TP panel, then UpdateControls
 * stacks the rows and sizes the form. SendModifyAsync reads the SL/TP panel state into a
 * ModifyRequestData, sends it and raises CloseFormHandler when the send ends. A SemaphoreSlim
 * shared by SendModifyAsync and OnOrderChanged makes order-change handling wait until an in-flight
 * send is over.
 */
using Panels;
using OrderEntry;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using LorbeVik.Cache.Routing;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using System.Linq;
using Ui2;
using Localization;
using Calendar;
using AppSettings;
using IOrderEntryView;
using TradeModels;
using TradeSettings;

namespace OrderEntry2
{
    public partial class ModifyOrderForm : NewStyleOrderEntryPanel2
    {
        /// <summary>
        /// Holds the cancel request handed to the constructor, which SendModifyAsync attaches to
        /// every outgoing request.
        /// </summary>
        protected override CacheFilter CancelRequestObject
        {
            get => cancelRequestObject;
            set => cancelRequestObject = value;
        }

        /// <summary>
        /// Returns the counterpartyIsAllowed field as it stands; nothing in this class assigns it.
        /// </summary>
        internal override bool CounterpartyIsAllowed => counterpartyIsAllowed;

        /// <summary>
        /// The modified order's side is fixed, so the operation always comes from the order and is
        /// never edited here.
        /// </summary>
        public override int Operation => currentOrder.GetSide();

        /// <summary>
        /// The setter does nothing on purpose, so the duration always reflects the order; this
        /// value feeds GetControlsParamsTable in UpdateInterface.
        /// </summary>
        public override int Duration
        {
            get => currentOrder.GetDuration();
            set { }
        }

        /// <summary>
        /// The instrument cannot change while modifying, so it is always the order's own
        /// instrument; SendModifyAsync uses it to convert SL/TP offsets into ticks.
        /// </summary>
        protected override Instrument2 SelectedSymbol
        {
            get
            {
                return currentOrder.GetInstrument();
            }
        }

        /// <summary>
        /// Besides returning the order's account, this getter also gives the SL/TP panel the
        /// account group name when the account belongs to a group. Any exception on the way yields
        /// null rather than an error.
        /// </summary>
        public override com.TalnoNor.Trading.cache.Account SelectedAccount
        {
            get
            {
                try
                {
                    if (sltpPanel != null)
                    {
                        var acc = userCache.GetAccountGroups().FindByAccount(currentOrder.GetAccount().ToString());

                        if (acc is not null)
                        {
                            sltpPanel.AccountGroupName = acc.ToString();
                        }
                    }
                    return this.currentOrder.GetAccount();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Holds the expiry in local time: Populate converts the order's server expiry to local
        /// time, and SendModifyAsync converts it back. DateTime.MinValue means no expiry was set.
        /// </summary>
        public override DateTime ExpireTime
        {
            get => this.expireTime;
            set => this.expireTime = value;
        }

        /// <summary>
        /// Raised when the form should close: after each send ends, through OnModifyFinished, or
        /// when the order is removed, canceled or filled in OnOrderChanged.
        /// </summary>
        public event ActionCallback CloseFormHandler;

        /// <summary>
        /// The order of steps matters. fieldPositions must exist before AddStaticControls registers
        /// fields in it. currentOrder and isByGroup must be set before LoadModifyPermissions reads
        /// them. jbInit must create the controls before AddStaticControls adds them to
        /// mainGroupBox.
        /// </summary>
        public ModifyOrderForm(Order order, CacheFilter CancelRequestObject, bool isByGroup = false)
        {
            this.fieldPositions = new Dictionary<FieldId, int>();
            this.expireTime = DateTime.MinValue;
            // An initial count of 1 makes the semaphore a single-entry gate between a running send
            // and OnOrderChanged.
            this.modifySemaphore = new SemaphoreSlim(1);
            this.userCache = AppContext2.AppContext.CurrentUser().Cache;
            this.cancelRequestObject = CancelRequestObject;
            this.currentOrder = order;
            // Positions follow a separate path in many places: a different order type, the closing
            // side for defaults, and the open price as the base for SL/TP.
            this.isPosition = order is IPosition;
            this.isByGroup = isByGroup;
            this.LoadModifyPermissions();
            this.DoubleBuffered = true;
            this.jbInit();
            this.AddStaticControls();
            ClientSize = new Size(346, 637);
        }

        /// <summary>
        /// Modifies the order after all control validations.
        /// </summary>
        /// <param name="showConfirm">Enables or disables the order confirmation dialog</param>
        public virtual void ModifyOrder(bool showConfirm = true)
        {

        }

        /// <summary>
        /// Builds the SL part, then the TP part, then the other request fields, and only then
        /// sends. A SL or TP that is switched off is sent as null rather than left out, so the
        /// request clears it. The finally block unblocks the form and raises CloseFormHandler
        /// whether the send succeeds or throws.
        /// </summary>
        protected async void SendModifyAsync(ModifyRequestData data, bool showConfirm = true)
        {
            // Reads the panel state once, and every SL/TP branch below works from this snapshot.
            AdvancedPanelState state = sltpPanel.CalculateResult();
            data.SetUseAdvancedValues(state.UseAdvancedValues);

            // Positions are priced with order type 10030 when the SL/TP prices are computed below;
            // orders use their own type.
            int orderType = isPosition ? 10030 : currentOrder.GetOrderType();

            if (!sltpPanel.SlEnabled)
            {
                data.SetStopLoss(null);
                data.SetStopLossLimit(null);
            }
            else if (state.UseAdvancedValues)
            {
                PriceTargetValues targets = sltpPanel.CreateValueHolder();
                if (targets != null)
                {
                    data.SetStopLoss(targets.StopLoss);
                    data.SetStopLossLimit(targets.StopLossLimit);
                }
                else
                {
                    data.SetStopLoss(state.SlValue);
                    data.SetStopLossLimit(state.SlLimitValue);
                }
            }
            else if (SlTpOffsetMode)
            {
                currentOrderType.GetSlTpOffsets(OrderTypeAdvancedParams, out decimal stopLoss, out decimal? stopLossLimit);
                data.SetStopLossTicks(SelectedSymbol.CaclulateTicks((currentOrder.GetOrderType() != 10033) ? (double)stopLoss : (double)stopLossLimit.GetValueOrDefault(), (decimal)state.SlValue, false));
            }
            else
            {
                data.SetStopLoss(state.SlPrice ?? (double)Utils.CalculateSlPrice(orderType, currentOrder.GetSide() == 10000, true, (decimal)state.SlValue, currentOrder.GetInstrument(), currentOrder.GetAccount(), (decimal)data.GetPrice(), (decimal)data.GetStopPrice(), counterparty));
                if (state.SlLimitPrice.HasValue)
                {
                    data.SetStopLossLimit(state.SlLimitPrice.Value);
                }
                else if (!double.IsNaN(state.SlLimitValue))
                {
                    data.SetStopLossLimit((double)Utils.CalculateSlPrice(orderType, currentOrder.GetSide() == 10000, true, (decimal)state.SlLimitValue, currentOrder.GetInstrument(), currentOrder.GetAccount(), (decimal)data.GetPrice(), (decimal)data.GetStopPrice(), counterparty));
                }
            }

            // Works like the SL part but has no advanced-values branch; take-profit has no limit
            // leg.
            if (!sltpPanel.TpEnabled)
            {
                data.SetTakeProfit(null);
            }
            else if (SlTpOffsetMode)
            {
                currentOrderType.GetSlTpOffsets(OrderTypeAdvancedParams, out decimal takeProfit, out decimal? takeProfitLimit);
                data.SetTakeProfitTicks(SelectedSymbol.CaclulateTicks((currentOrder.GetOrderType() != 10033) ? (double)takeProfit : (double)takeProfitLimit.GetValueOrDefault(), (decimal)state.TpValue, false));
            }
            else
            {
                data.SetTakeProfit(state.TpPrice ?? (double)Utils.CalculateTpPrice(orderType, currentOrder.GetSide() == 10000, true, (decimal)state.TpValue, currentOrder.GetInstrument(), currentOrder.GetAccount(), (decimal)data.GetPrice(), (decimal)data.GetStopPrice(), counterparty));
            }

            data.SetShowConfirm(showConfirm);
            data.BlockCallback = SetBlocked;
            data.SetSlTpOnly(isSlTpOnly);
            data.CancelRequest = CancelRequestObject;
            // Real expiry dates go to server time, while the no-expiry marker and MinValue are
            // passed through unchanged so the server can still tell them apart.
            data.SetExpireTime((ExpireTime != Utils.NoExpireDate && ExpireTime != DateTime.MinValue) ? AppContext2.AppContext.CurrentUser().GetSettings().ToServerTime(ExpireTime, AppContext2.AppContext.CurrentUser().Cache.DCache, false) : ExpireTime);
            data.Counterparty = counterparty;
            // Sends "-1" when the power-of-attorney combo is missing or empty; otherwise sends the
            // selected item's value. This assumes a selection exists once items exist.
            data.SetPowerOfAttorney((powerOfAttorneyCombo != null && powerOfAttorneyCombo.Items.Count > 0) ? (string)((Utils.ComboItem)powerOfAttorneyCombo.SelectedItem).value : "-1");
            // The received-by field is sent only when the feature is on, and then it is 8 when its
            // combo is hidden.
            if (ReceivedByFeatures.IsEnabled())
            {
                data.SetReceivedBy(receivedByCombo.Visible ? (int)((Utils.ComboItem)receivedByCombo.SelectedItem).value : 8);
            }
            // Price targets go only with plain orders; for a position the SL/TP fields set above
            // carry everything.
            if (!(data.GetOrder() is IPosition))
            {
                data.PriceTargets = sltpPanel.CreateValueHolder();
            }
            // Takes the gate before sending so that OnOrderChanged waits instead of closing the
            // form mid-send. Wait blocks the calling thread if the gate is already held.
            modifySemaphore.Wait();
            try
            {
                await data.SendAsync();
            }
            finally
            {
                modifySemaphore.Release();
                OnModifyFinished();
            }
        }

        /// <summary>
        /// Populates the control with the cache values.
        /// </summary>
        public override void Populate()
        {
            // For positions the order type is looked up as 10031, matching the type given to the
            // SL/TP panel further down.
            int order_type = (isPosition ? 10031 : currentOrder.GetOrderType());

            // The cached order type is cloned before SetOrder and LoadFromOrder are applied to it.
            // When the type is not in the cache, currentOrderType stays null and both calls are
            // skipped.
            this.currentOrderType = AppContext2.AppContext.CurrentUser().Cache.OrderTypes.Get(order_type)?.Clone();

            if (this.currentOrderType != null)
            {
                this.currentOrderType.SetOrder(this.currentOrder);
                this.currentOrderType.LoadFromOrder(this.currentOrder, new AdvancedOrderParams { IsByGroup = this.isByGroup });
            }

            this.UpdateAssetBalances(this.currentOrder.GetAccount(), this.currentOrder.GetInstrument());

            this.Subscribe();

            this.counterparty = null;

            // Shows a market price right away from the last valid quote, without waiting for the
            // next streamed quote from the subscription above.
            this.OnQuoteMessage(this.currentOrder.GetInstrument().GetLastValidQuote(this.currentOrder.GetOrderType()));

            this.selectedInstrument = this.currentOrder.GetInstrument();
            // Stored in local time; the no-expiry marker and MinValue both become MinValue, which
            // SendModifyAsync passes back unchanged.
            this.expireTime = this.currentOrder.GetExpireTime() != Utils.NoExpireDate && this.currentOrder.GetExpireTime() != DateTime.MinValue ? AppContext2.AppContext.CurrentUser().GetSettings().ToLocalTime(this.currentOrder.GetExpireTime(), AppContext2.AppContext.CurrentUser().Cache.DCache) : DateTime.MinValue;
            this.instrumentValue.Text = NumberFormat.FormatName(this.currentOrder.Symbol.DisplayName);

            string orderNumber = this.currentOrder.GetOrderId();
            // When modifying by group, the header shows the group id instead of the order id.
            if (this.isByGroup)
            {
                orderNumber = this.currentOrder.GetGroupId().ToString();
            }
            this.orderNumberValue.Text = orderNumber;
            this.routeValue.Text = this.currentOrder.Symbol.RouteName;
            this.productTypeValue.Text = NumberFormat.FormatProductType(this.currentOrder.GetInstrument(), this.currentOrder.ProductType);
            this.operationValue.Text = this.currentOrder.GetOperationText(false, this.isPosition, null);
            // Side 10000 takes the buy colour and 10001 the sell colour; any other side keeps the
            // current colour.
            if (this.currentOrder.GetSide() == 10000)
                this.operationValue.CustomForeColor = ThemeManager.Current2().ThemePalette.BuyColor;
            else if (this.currentOrder.GetSide() == 10001)
                this.operationValue.CustomForeColor = ThemeManager.Current2().ThemePalette.SellColor;

            List<Order> groupOrders = new List<Order>();

            // groupOrders stays empty for ungrouped orders, so a by-group modify of an ungrouped
            // order sums to zero amounts below.
            if (this.currentOrder.IsGrouped())
                groupOrders = AppContext2.AppContext.CurrentUser().Cache.GetOrders().GetGroupOrders(this.currentOrder.GetGroupId(), this.isPosition);

            InstrumentDescription instDescr = this.currentOrder.Symbol?.InstrumentDescription;
            int pipDecimalPlace = this.currentOrder.DataCache.GetLotMultiplier(instDescr);

            orderAmount = this.currentOrder.Amount;
            // The remaining amount is the leaves amount, or the full amount when nothing is
            // recorded as left, capped at the order's max amount. Example: amount 10 with leaves 0
            // gives 10, and a max of 8 then cuts it to 8.
            remainingAmount = this.currentOrder.GetLeavesAmount() != 0d ? this.currentOrder.GetLeavesAmount() : this.currentOrder.Amount;
            remainingAmount = Math.Min(this.currentOrder.GetMaxAmount(), remainingAmount);
            // By group, both totals are rebuilt as sums over the group's orders. These sums use
            // raw leaves amounts: no zero fallback and no max cap.
            if (this.isByGroup)
            {
                this.orderAmount = 0;
                this.remainingAmount = 0;
                for (int i = 0; i < groupOrders.Count; i++)
                {
                    var order = groupOrders[i];
                    orderAmount += order.Amount;
                    remainingAmount += order.GetLeavesAmount();
                }
            }

            // FormatAmount reads the orderAmount field, which is final at this point, including
            // the group total.
            this.amountValue.Text = this.FormatAmount(orderAmount, AppContext2.AppContext.CurrentUser().GetSettings());
            this.amountInUnits = (decimal)(AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots ? orderAmount : orderAmount * pipDecimalPlace);
            // amountInUnits ends up holding the remaining amount, scaled by the lot multiplier
            // unless amounts are shown in lots. Example: 2 remaining with multiplier 100 gives
            // 200. OrderTypeAdvancedParams sends this as its Quantity.
            this.amountInUnits = (decimal)(AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots ? remainingAmount : remainingAmount * pipDecimalPlace);

            // Must run after the amounts and order type are set above, because the advanced
            // controls read them.
            PopulateAdvancedControls();

            this.slAllowed = Utils.IsSlAllowed(this.currentOrder.Symbol, this.currentOrder.GetAccount());
            this.tpAllowed = Utils.IsTpAllowed(this.currentOrder.Symbol, this.currentOrder.GetAccount());

            // SL/TP editing needs both the FUNCTION_SLTP permission on the order's account and
            // SL/TP support on the order itself. UpdateControls and ThemeChanged read this flag.
            this.OrderEntryEnabled = AppContext2.AppContext.CurrentUser().Cache.IsAllowed("FUNCTION_SLTP", this.currentOrder != null && this.currentOrder.GetAccount() != null ? this.currentOrder.GetAccount() : null) && this.currentOrder.SupportsSlTp();

            if (this.sltpPanel != null)
            {
                this.sltpPanel.Account = this.currentOrder.GetAccount();
                this.sltpPanel.Instrument = this.currentOrder.GetInstrument();
                this.sltpPanel.OrderType = this.currentOrder.GetOrderType();
                this.sltpPanel.Quantity = (decimal)this.currentOrder.Amount;
                this.sltpPanel.Order = this.currentOrder;
                // Positions override the order type with 10031, use the position price (NaN
                // becomes 0) as the base, and expose breakeven unless its text key is hidden.
                if (this.isPosition)
                {
                    this.sltpPanel.OrderType = 10031;
                    IPosition position = this.currentOrder as IPosition;
                    this.sltpPanel.BasePrice = (decimal)Utils.NanToDefault(position != null ? position.Price : this.currentOrder.Price, 0d);
                    this.sltpPanel.AllowBreakeven = !Localizer.IsHidden("panel.newOrderEntry.breakeven");
                    this.sltpPanel.BreakevenPrice = Utils.GetBreakevenPrice((IPosition)this.currentOrder);
                }

                // Absolute mode applies to positions when SL/TP offsets are in use, and to orders
                // that already carry an absolute SL or TP offset. Relative mode applies to orders
                // with a relative SL or TP offset. Both can be true at once.
                this.sltpPanel.UseAbsoluteValues = this.isPosition && Utils.UseSlTpOffsets() ||
                                (!double.IsNaN(this.currentOrder.GetSlOffset()) && this.currentOrder.GetSlOffsetMode() == OffsetMode.Absolute) ||
                                (!double.IsNaN(this.currentOrder.GetTpOffset()) && this.currentOrder.GetTpOffsetMode() == OffsetMode.Absolute);
                this.sltpPanel.UseRelativeValues = (!double.IsNaN(this.currentOrder.GetSlOffset()) && this.currentOrder.GetSlOffsetMode() == OffsetMode.Relative ||
                                (!double.IsNaN(this.currentOrder.GetTpOffset()) && this.currentOrder.GetTpOffsetMode() == OffsetMode.Relative));

                // A leg counts as enabled when it exists either as an attached order or as a
                // non-NaN offset.
                this.sltpPanel.SlEnabled = this.currentOrder.GetStopLossOrder() != null || !double.IsNaN(this.currentOrder.GetSlOffset());
                this.sltpPanel.TpEnabled = this.currentOrder.GetTakeProfitOrder() != null || !double.IsNaN(this.currentOrder.GetTpOffset());
                // Trailing is on when the attached SL order has type 10034 or the SL offset mode
                // is Trailing.
                this.sltpPanel.TrailingStopEnabled = this.currentOrder.GetStopLossOrder() != null && this.currentOrder.GetStopLossOrder().GetOrderType() == 10034 ||
                                (!double.IsNaN(this.currentOrder.GetSlOffset()) && this.currentOrder.GetSlOffsetMode() == OffsetMode.Trailing);
            }
            // Loads the default tick offsets with nothing selected, so the panel reflects the
            // order's existing SL/TP legs.
            UpdateSlTpDefaults(false, false, 0);

            // The market price colour follows the quote shown, the closing side for a position
            // (its side flipped): the bid, shown for a sell or a buy position, takes the buy
            // colour and the ask the sell colour, as the chart's bid and ask lines do.
            if ((this.currentOrder is IPosition ? (this.currentOrder.GetSide() == 10000 ? 10001 : 10000) : this.currentOrder.GetSide()) == 10001)
                this.marketPriceValue.CustomForeColor = ThemeManager.Current2().ThemePalette.BuyColor;
            else
                this.marketPriceValue.CustomForeColor = ThemeManager.Current2().ThemePalette.SellColor;
        }

        /// <summary>
        /// Adds nothing of its own; it only calls the base version.
        /// </summary>
        protected override void PopulateAdvancedControls()
        {
            base.PopulateAdvancedControls();
        }

        /// <summary>
        /// The base handler runs first for every message; only Quote1Message updates reach this
        /// form's own refresh.
        /// </summary>
        public override void newQuote(QuoteMessage message)
        {
            base.newQuote(message);

            if (message == null || !(message is Quote1Message))
            {
                return;
            }

            // From a background thread, the position base price is refreshed through the shared
            // UI-thread control. Invoke waits until the UI thread runs it.
            if (ComboHelper.UiThreadControl.InvokeRequired)
            {
                ComboHelper.UiThreadControl.Invoke(new Action(() =>
                {
                    UpdateBasePrice(currentOrder.AveragePrice);
                }));
            }

            // Calling Invoke before the window is created would throw, so the market price label
            // is updated only once the form exists.
            if (this.Created)
            {
                this.Invoke(new Action<QuoteMessage>(this.OnQuoteMessage), message);
            }
        }

        /// <summary>
        /// Only positions track a moving base price; for orders the panel keeps the base set in
        /// Populate.
        /// </summary>
        private void UpdateBasePrice(double price)
        {
            if (isPosition && this.sltpPanel != null)
                this.sltpPanel.BasePrice = (decimal)Utils.NanToDefault(this.currentOrder.Price, 0d);
        }

        /// <summary>
        /// Rebuilds the control parameters from the order's account, instrument, type, duration and
        /// product type plus the given rules, and applies them on the UI thread. Any failure, such
        /// as a missing account, is logged rather than thrown.
        /// </summary>
        public override void UpdateInterface(InterfaceUpdateKind updateToDefaultValue, Hashtable rulesTable)
        {
            try
            {
                if (ComboHelper.UiThreadControl.InvokeRequired)
                {
                    ComboHelper.UiThreadControl.Invoke(new Action(() =>
                    {
                        this.ApplyControlsParamsTable(this.GetControlsParamsTable(this.currentOrder.GetAccount().ToString(), this.currentOrder.GetInstrument(), this.currentOrder.GetOrderType(), this.Duration, this.currentOrder.ProductType, rulesTable),
                        updateToDefaultValue);
                    }));
                }
                else
                {
                    this.ApplyControlsParamsTable(this.GetControlsParamsTable(this.currentOrder.GetAccount().ToString(), this.currentOrder.GetInstrument(), this.currentOrder.GetOrderType(), this.Duration, this.currentOrder.ProductType, rulesTable),
                        updateToDefaultValue);
                }
            }
            catch (Exception e)
            {
                Utils.LogError("OrderEntryBase::UpdateInterface() erro: " + e.Message);
            }
        }

        /// <summary>
        /// Updates the controls according to the cache values and data on screen.
        /// </summary>
        public override void UpdateControls()
        {
            // Duration cannot be modified here, so its row is always hidden.
            this.durationLabel.Visible = this.durationCombo.Visible = false;

            currentOrder.GetAccount().DataCache.GetPermissions()
                        .isAllowedForMyUser("FUNCTION_POSITIONSADMIN");

            const int valueWidth = 200;
            const int rowSpacing = 25;

            // Positions push value columns right, to x=170; orders use 123 for editable rows and
            // 120 for read-only ones. Orders also use taller editable rows: 31 against 25.
            int leftValueX = ((isPosition) ? 170 : 123);
            int valueX = ((isPosition) ? 170 : 120);

            // Example for an order with order number, instrument, route and product type: the rows
            // sit at 5, 30, 55 and 80; operation at 105; the next row at 105+31+8=144.
            int top = 5;

            int leftValueRowSpacing = ((isPosition) ? 25 : 31);

            if (this.fieldPositions.ContainsKey(FieldId.OrderNumber))
            {
                this.orderNumberValue.Location = new Point(valueX, top);
                this.orderNumberLabel.Location = new Point(20, top);
                this.orderNumberLabel.Height = 22;
                top += rowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.Instrument))
            {
                this.instrumentValue.Location = new Point(valueX, top);
                this.instrumentLabel.Location = new Point(20, top);
                this.instrumentLabel.Height = 22;
                top += rowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.Route))
            {
                this.routeValue.Location = new Point(valueX, top);
                this.routeLabel.Location = new Point(20, top);
                this.routeLabel.Height = 22;
                top += rowSpacing;
            }

            // Only the y is recorded for the order-type row; its controls are placed elsewhere
            // from fieldPositions.
            if (this.fieldPositions.ContainsKey(FieldId.OrderType))
            {
                this.fieldPositions[FieldId.OrderType] = top;
                top += rowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.ProductType))
            {
                this.productTypeValue.Location = new Point(valueX, top);
                this.productTypeLabel.Location = new Point(20, top);
                this.productTypeLabel.Height = 22;
                top += rowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.Operation))
            {
                this.operationValue.Location = new Point(valueX, top);
                this.operationLabel.Location = new Point(20, top);
                this.operationLabel.Height = 22;
                // Orders get 8 extra pixels after the operation row, on top of the editable row
                // spacing.
                top += ((isPosition) ? leftValueRowSpacing : leftValueRowSpacing + 8);
            }

            if (this.fieldPositions.ContainsKey(FieldId.PowerOfAttorney))
            {
                this.powerOfAttorneyCombo.Location = new Point(leftValueX, top);
                this.powerOfAttorneyLabel.Location = new Point(20, top);
                this.powerOfAttorneyLabel.Height = 22;
                this.fieldPositions[FieldId.PowerOfAttorney] = top;
                top += leftValueRowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.ReceivedBy))
            {
                this.receivedByCombo.Location = new Point(leftValueX, top);
                this.receivedByLabel.Location = new Point(20, top);
                this.receivedByLabel.Height = 22;
                this.fieldPositions[FieldId.ReceivedBy] = top;
                top += leftValueRowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.Amount))
            {
                this.amountValue.Location = new Point(leftValueX, top);
                this.amountLabel.Location = new Point(20, top);
                this.amountLabel.Height = 22;
                this.fieldPositions[FieldId.Amount] = top;
                top += leftValueRowSpacing;
            }

            // The disclosed-quantity row takes space only while its value box is enabled;
            // otherwise both its controls are hidden and no row is consumed.
            if (this.fieldPositions.ContainsKey(FieldId.DisclosedQuantity) && this.disclosedQuantityValue.Enabled)
            {
                this.disclosedQuantityLabel.Visible = this.disclosedQuantityValue.Visible = true;
                this.disclosedQuantityLabel.Location = new Point(20, top);
                this.disclosedQuantityLabel.Height = 22;
                this.fieldPositions[FieldId.DisclosedQuantity] = top;
                top += leftValueRowSpacing;
            }
            else
            {
                this.disclosedQuantityLabel.Visible = this.disclosedQuantityValue.Visible = false;
            }

            if (this.fieldPositions.ContainsKey(FieldId.Price))
            {
                this.fieldPositions[FieldId.Price] = top;
                top += leftValueRowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.StopPrice))
            {
                this.fieldPositions[FieldId.StopPrice] = top;
                top += leftValueRowSpacing;
            }

            // Extra controls go between the price rows and the validity rows, and they advance top
            // through the ref parameter.
            LayoutExtraControls(leftValueX - 20, valueWidth, rowSpacing, 10, 20, ref top);

            if (this.fieldPositions.ContainsKey(FieldId.Validity))
            {
                this.fieldPositions[FieldId.Validity] = top;
                top += leftValueRowSpacing;
            }

            if (this.fieldPositions.ContainsKey(FieldId.ExpireDate))
            {
                this.fieldPositions[FieldId.ExpireDate] = top;
                top += leftValueRowSpacing + 2;
            }

            if (this.fieldPositions.ContainsKey(FieldId.Counterparty))
            {
                this.fieldPositions[FieldId.Counterparty] = top;
                top += leftValueRowSpacing + 6;
            }

            // The 2 pixels keep the last row inside the box; the optional panels then start 10
            // pixels below it.
            this.mainGroupBox.Height = top + 2;

            top = this.mainGroupBox.Bottom + 10;

            // The separate power-of-attorney and received-by panels appear only in
            // ModifyOrderForm2 and only with their feature on. Each takes one row plus a 10-pixel
            // gap, and its label and combo are placed relative to the panel.
            if (ChannelFeatures.IsEnabled() && this is ModifyOrderForm2)
            {
                this.powerOfAttorneyPanel.Bounds = new Rectangle(0, top, this.Width, leftValueRowSpacing);
                this.powerOfAttorneyPanel.Visible = true;

                this.powerOfAttorneyLabel.Location = new Point(20, 0);
                this.powerOfAttorneyLabel.Height = 22;
                this.powerOfAttorneyLabel.Width = 98;

                this.powerOfAttorneyCombo.Location = new Point(valueX - 2, 0);
                this.powerOfAttorneyCombo.Width = valueWidth;

                top = top + leftValueRowSpacing + 10;
            }
            else
            {
                this.powerOfAttorneyPanel.Visible = false;
            }

            if (ReceivedByFeatures.IsEnabled() && this is ModifyOrderForm2)
            {
                this.receivedByPanel.Bounds = new Rectangle(0, top, this.Width, leftValueRowSpacing);
                this.receivedByPanel.Visible = true;

                this.receivedByLabel.Location = new Point(20, 0);
                this.receivedByLabel.Height = 22;
                this.receivedByLabel.Width = 98;

                this.receivedByCombo.Location = new Point(valueX - 2, 0);
                this.receivedByCombo.Width = valueWidth;

                top = top + leftValueRowSpacing + 10;
            }
            else
            {
                this.receivedByPanel.Visible = false;
            }

            // The SL/TP panel starts with zero height and sizes itself in its own UpdateControls.
            // Its height is read back only after that call.
            if (sltpPanel != null)
            {
                sltpPanel.Bounds = new Rectangle(0, top, this.Width, 0);
                sltpPanel.UpdateControls(trailingAllowed, OrderEntryEnabled, slAllowed, tpAllowed, 20, leftValueX - 20 - 3, leftValueX - 3, valueWidth, rowSpacing, 10);
                top += sltpPanel.Height;
            }

            // Listeners get the new height through RaiseHeightChanged, since the form height
            // depends on which rows are shown.
            this.Height = top;

            this.RaiseHeightChanged(new Size(this.Width, top));
        }

        /// <summary>
        /// Localizes the tscontrol
        /// </summary>
        public override void Localize()
        {
            this.instrumentLabel.Text = Localizer.GetString("screen.modifyOrder.instrument");

            this.routeLabel.Text = Localizer.GetString("screen.modifyOrder.route");

            this.operationLabel.Text = Localizer.GetString("screen.modifyOrder.operation");

            this.amountLabel.Text = Localizer.GetString("screen.modifyOrder.amount");

            this.disclosedQuantityLabel.Text = Localizer.GetString("screen.modifyOrder.disclosedQty");

            this.marketPriceLabel.Text = Localizer.GetString("screen.modifyOrder.market_price");

            this.mainGroupBox.Text = Localizer.GetString("screen.modifyOrder.Main parameters");

            // ModifyOrderForm2 shows these labels without the trailing colon used elsewhere.
            this.powerOfAttorneyLabel.Text = Localizer.GetString("panel.newOrderEntry.PowerOfAttorney") + ((this is ModifyOrderForm2) ? "" : ":");
            this.receivedByLabel.Text = Localizer.GetString("panel.newOrderEntry.ReceivedBy") + ((this is ModifyOrderForm2) ? "" : ":");

            if (sltpPanel != null)
            {
                sltpPanel.Localize();
            }
            SetToolTips();
        }

        /// <summary>
        /// Lets the SL/TP panel refresh any quote-based values on each timer tick.
        /// </summary>
        public override void Tick()
        {
            if (sltpPanel != null)
            {
                sltpPanel.OnQuoteRefresh();
            }
        }

        protected virtual void SetToolTips()
        {
            ToolTipHelper.ToolTipService().SetToolTip(this.powerOfAttorneyCombo, Localizer.GetString("panel.newOrderEntry.PowerOfAttorney.descr"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.receivedByCombo, Localizer.GetString("panel.newOrderEntry.ReceivedBy.descr"), false, false);
            if (sltpPanel != null)
            {
                sltpPanel.UpdateToolTips();
            }
        }


        /// <summary>
        /// Gets the account associated with the trade
        /// </summary>
        /// <returns>Account</returns>
        public override com.TalnoNor.Trading.cache.Account GetAccount()
        {
            return this.currentOrder.GetAccount();
        }

        /// <summary>
        /// Returns null unless the SL/TP panel exists and at least one of SL, TP or trailing is
        /// allowed.
        /// </summary>
        public string GetPendingMessage()
        {
            if (sltpPanel != null)
            {
                if (slAllowed || tpAllowed || trailingAllowed)
                {
                    return sltpPanel.BuildSltpString();
                }
            }
            return null;
        }

        /// <summary>
        /// Only switches a leg on; it never switches one off, and it needs sltpPanel to exist.
        /// </summary>
        public void MarkSlOrTpPending(bool isSl)
        {
            if (isSl)
            {
                sltpPanel.SlEnabled = true;
            }
            else
            {
                sltpPanel.TpEnabled = true;
            }
        }

        /// <summary>
        /// The disclosed quantity is checked only when its text key is shown and its box enabled,
        /// and that check runs on the UI thread. Each SL/TP value counts only while its leg is
        /// enabled. With no SL/TP panel, the result depends only on the amount and the disclosed
        /// quantity.
        /// </summary>
        public bool CanConfirmModify()
        {
            bool checkDisclosed = !Localizer.IsHidden("screen.modifyOrder.disclosedQty") && disclosedQuantityValue.Enabled;

            if (checkDisclosed)
            {
                if (InvokeRequired)
                {
                    Invoke(new Action(ValidateDisclosedQuantity));
                }
                else
                {
                    ValidateDisclosedQuantity();
                }
            }

            bool valid = amountInput.NumericBox.CorrectValue && (disclosedQuantityValue.IsValueValid() || !checkDisclosed);

            if (sltpPanel == null)
            {
                return valid;
            }

            return valid && (!sltpPanel.SlEnabled || sltpPanel.IsSlValueValid) && (!sltpPanel.TpEnabled || sltpPanel.IsTpValueValid);
        }

        /// <summary>
        /// Recomputes the defaults around the chosen tick offset before switching legs on. A
        /// selected leg is switched on only when the offset is nonzero, so an offset of 0 switches
        /// it off. Any selection then sends at once through ModifyOrder with no confirmation.
        /// </summary>
        public void ApplySlTpSelection(bool slSelected, bool tpSelected, int tickOffset)
        {
            UpdateSlTpDefaults(slSelected, tpSelected, tickOffset);

            if (slSelected)
            {
                sltpPanel.SlEnabled = slSelected && tickOffset != 0;
            }

            if (tpSelected)
            {
                sltpPanel.TpEnabled = tpSelected && tickOffset != 0;
            }

            if (slSelected || tpSelected)
            {
                this.ModifyOrder(false);
            }
        }

        /// <summary>
        /// Updates the SL TP ticks with the new order information.
        /// </summary>
        protected void UpdateSlTpDefaults(bool slSelected, bool tpSelected, int tickOffset)
        {
            // With no SL/TP level source for the instrument, the dictionary stays empty and only
            // the advanced parameters below feed ApplySltpDefaults.
            Dictionary<string, ControlParam> dictionary = new Dictionary<string, ControlParam>();
            LevelSource levels = AppContext2.AppContext.CurrentUser().GetSettings().GetSlTpLevels().Find(currentOrder.GetInstrument());

            if (levels != null)
            {
                dictionary.Add("SL_DEFAULT_OFFSET_TICKS", new ControlParam());
                dictionary.Add("TP_DEFAULT_OFFSET_TICKS", new ControlParam());
                dictionary.Add("Price", new ControlParam());

                decimal myTickValue = levels.GetStopOffsetTicks();
                decimal? myLimitTickValue = null;
                decimal myTickValueProfit = levels.GetLimitOffsetTicks();

                // Positions compute defaults from the closing side; with SL/TP offsets in use,
                // positions also ignore the embedded default.
                int op = Operation;

                bool defaultEmbedded = Utils.IsDefaultEmbedded();

                if (currentOrder != null && currentOrder is IPosition)
                {
                    op = (Operation == 10000) ? 10001 : 10000;

                    if (Utils.UseSlTpOffsets()) { defaultEmbedded = false; }
                }

                Quote1Message lastQuote = currentOrder.Symbol.LastQuote;

                // Missing quotes or NaN spreads become 0. Type 10034 orders take their price from
                // Utils.GetTrailingStopPrice, and type 10073 orders use the order price as the
                // stop price.
                AdvancedOrderParams priceParams = new AdvancedOrderParams
                {
                    IsBuy = op == 10000,
                    Bid = lastQuote != null ? (decimal)Utils.NanToDefault(lastQuote.BidSpread(currentOrder.GetInstrument()), 0d) : 0m,
                    Ask = lastQuote != null ? (decimal)Utils.NanToDefault(lastQuote.AskSpread(currentOrder.GetInstrument()), 0d) : 0m,
                    Price = currentOrder.GetOrderType() != 10034 ? (decimal)currentOrder.Price : Utils.GetTrailingStopPrice(currentOrder.GetInstrument(), currentOrder.GetAccount(), currentOrder.GetSide(), currentOrder.Price),
                    StopPrice = currentOrder.GetOrderType() != 10073 ? (decimal)currentOrder.GetStopPrice() : (decimal)currentOrder.Price,
                    Counterparty = null
                };

                // The fill price comes from the order type when it is in the cache, and falls back
                // to the raw order price otherwise.
                decimal myPrice = (decimal)currentOrder.Price;
                OrderType2 orderType = AppContext2.AppContext.CurrentUser().Cache.OrderTypes.Get(currentOrder.GetOrderType());

                if (orderType != null)
                {
                    myPrice = orderType.GetFillPrice(priceParams);
                }

                // Ticks are measured from the position's open price (NaN becomes 0), from the stop
                // price for type 10033 orders, and from the computed fill price otherwise.
                decimal fillPrice = isPosition ? (decimal)Utils.NanToDefault(((IPosition)currentOrder).GetOpenPrice(), 0d) :

                    currentOrder.GetOrderType() == 10033 ? (decimal)Utils.NanToDefault(currentOrder.GetStopPrice(), 0d) : myPrice;

                // A selected SL uses the given tick offset directly. Its limit leg sits
                // StopLossLimitOffset further out when the order has one or stop-loss limits are
                // globally on.
                if (slSelected)
                {
                    myTickValue = tickOffset;
                    if (currentOrder.HasStopLossLimit || Utils.UseStopLossLimit)
                    {
                        myLimitTickValue = (decimal)(tickOffset + Utils.StopLossLimitOffset);
                    }
                }
                else
                {
                    // With no selection, an existing SL order is turned back into ticks. Type
                    // 10034 SL orders are always treated as embedded.
                    if (currentOrder.GetStopLossOrder() != null)
                    {
                        bool stopEmbedded = defaultEmbedded || currentOrder.GetStopLossOrder().GetOrderType() == 10034;

                        // For a SL limit, the SL order's price gives the limit ticks and its stop
                        // price gives the stop ticks. The limit ticks are negated when the gap is
                        // on the profit side: above the fill for side 10000, below it for side
                        // 10001. Example: side 10000, fill 100, SL price 101 gives a gap of +1, so
                        // the sign flips.
                        if (currentOrder.HasStopLossLimit)
                        {
                            decimal profit = (decimal)currentOrder.GetStopLossOrder().Price - fillPrice;
                            bool invertProfit = currentOrder.GetSide() == 10000 && profit > 0 || currentOrder.GetSide() == 10001 && profit < 0;
                            myLimitTickValue = CalculateTickOffset(currentOrder.GetInstrument(), (double)fillPrice, profit, stopEmbedded);
                            if (invertProfit)
                                myLimitTickValue = -myLimitTickValue;

                            myTickValue = CalculateTickOffset(currentOrder.GetInstrument(), (double)fillPrice, (decimal)currentOrder.GetStopLossOrder().GetStopPrice() - fillPrice, stopEmbedded);
                        }
                        else
                            myTickValue = CalculateTickOffset(currentOrder.GetInstrument(), (double)fillPrice, (decimal)currentOrder.GetStopLossOrder().Price - fillPrice, stopEmbedded);
                    }
                }

                // Works like the SL branch but has no limit leg, and it uses the plain embedded
                // default.
                if (tpSelected)
                {
                    myTickValueProfit = tickOffset;
                }
                else
                {
                    if (currentOrder.GetTakeProfitOrder() != null)
                    {
                        myTickValueProfit = CalculateTickOffset(currentOrder.GetInstrument(), (double)fillPrice, (decimal)currentOrder.GetTakeProfitOrder().Price - fillPrice, defaultEmbedded);
                    }
                }

                dictionary["SL_DEFAULT_OFFSET_TICKS"].Value = myTickValue;
                dictionary["TP_DEFAULT_OFFSET_TICKS"].Value = myTickValueProfit;
                // Positions report their open price rather than the fill price computed above.
                dictionary["Price"].Value = isPosition ? (decimal)Utils.NanToDefault(((IPosition)currentOrder).GetOpenPrice(), 0d) : myPrice;

                // The stop-loss-limit key is added only when a limit tick value was found, so the
                // panel sees no limit default otherwise.
                if (myLimitTickValue.HasValue)
                {
                    dictionary.Add("SLL_DEFAULT_OFFSET_TICKS", new ControlParam());
                    dictionary["SLL_DEFAULT_OFFSET_TICKS"].Value = myLimitTickValue.Value;
                }
            }

            PriceTargetValues advancedParams = null;

            // Applies only to orders, and only when SL/TP offsets are in use. It starts from the
            // order's stored offsets and modes.
            if (!isPosition && Utils.UseSlTpOffsets())
            {
                advancedParams = new PriceTargetValues
                {
                    StopLoss = currentOrder.GetSlOffset(),
                    StopLossLimit = currentOrder.GetSlLimitOffset(),
                    StopLossMode = currentOrder.GetSlOffsetMode(),
                    TakeProfit = currentOrder.GetTpOffset(),
                    TakeProfitMode = currentOrder.GetTpOffsetMode()
                };

                if (isSlTpOnly)
                {
                    // In SL/TP-only mode, the selection is written as relative ticks when the
                    // order already works with offsets. Otherwise it is written as an absolute
                    // price.
                    bool offsetBased = advancedParams.IsStopLossOffset() && Utils.IsDefaultEmbedded() || advancedParams.IsTakeProfitOffset() || currentOrder.GetOrderType() == 10034;

                    if (tpSelected)
                    {
                        if (offsetBased)
                        {
                            advancedParams.TakeProfit = tickOffset;
                            advancedParams.TakeProfitMode = OffsetMode.Relative;
                        }
                        else
                        {
                            // The absolute TP is the order price moved tickOffset ticks, with the
                            // sign +1 for side 10000 and -1 otherwise; the SL below uses the
                            // opposite sign.
                            advancedParams.TakeProfit = (double)currentOrder.Symbol.CalculatePrice(currentOrder.Price, tickOffset * ((currentOrder.GetSide() == 10000) ? 1 : -1), true);
                            advancedParams.TakeProfitMode = OffsetMode.Absolute;
                        }
                    }

                    if (slSelected)
                    {
                        if (offsetBased)
                        {
                            advancedParams.StopLoss = tickOffset;
                            advancedParams.StopLossMode = OffsetMode.Relative;
                            if (currentOrder.HasStopLossLimit || Utils.UseStopLossLimit)
                            {
                                advancedParams.StopLossLimit = Utils.StopLossLimitOffset;
                            }
                        }
                        else
                        {
                            advancedParams.StopLoss = (double)currentOrder.Symbol.CalculatePrice(currentOrder.Price, tickOffset * ((currentOrder.GetSide() == 10000) ? -1 : 1), true);
                            advancedParams.StopLossMode = OffsetMode.Absolute;
                            if (currentOrder.HasStopLossLimit || Utils.UseStopLossLimit)
                            {
                                // The absolute SL limit is derived from the new SL price rather
                                // than the order price.
                                advancedParams.StopLossLimit = (double)currentOrder.Symbol.CalculatePrice(advancedParams.StopLoss, (decimal)Utils.StopLossLimitOffset, true);
                            }
                        }
                    }
                }
            }

            ApplySltpDefaults(dictionary, currentOrder.GetInstrument(), InterfaceUpdateKind.SlTpDefaults, advancedParams);
        }

        /// <summary>
        /// Enables or disables the permissions to change the order parameters
        /// </summary>
        private void LoadModifyPermissions()
        {
            Dictionary<string, bool> tempDictionary = OrderService.GetModifyPermissions(currentOrder, isByGroup);

            this.allowModifyOrderType = tempDictionary["allowModifyOrderType"];
            this.allowModifyAmount = tempDictionary["allowModifyAmount"];
            this.allowModifyPrice = tempDictionary["allowModifyPrice"];
            this.allowModifyTif = tempDictionary["allowModifyTif"];
        }

        /// <summary>
        /// Handle the quote and updates the controls
        /// </summary>
        /// <param name="message">quote message</param>
        private void OnQuoteMessage(QuoteMessage message)
        {
            if (message == null)
            {
                return;
            }

            // Only code 1 quotes provide spreads. For any other message both stay 0, and an order
            // would then show 0 as its market price.
            double buySpread = 0;
            double askSpread = 0;
            if (message.Code == 1)
            {
                Quote1Message quote = (Quote1Message)message;
                buySpread = quote.BidSpread(currentOrder.GetAccount(), currentOrder.Symbol);
                askSpread = quote.AskSpread(currentOrder.GetAccount(), currentOrder.Symbol);
            }

            // Positions show the order's average price when a quote exists and that price is a
            // number; otherwise a localized not-available text.
            if (currentOrder is IPosition)
            {
                if (currentOrder.HasQuote && !double.IsNaN(currentOrder.AveragePrice))
                {
                    this.marketPriceValue.Text = currentOrder.GetInstrument().formatPrice(currentOrder.AveragePrice, true);
                }
                else
                {
                    this.marketPriceValue.Text = Localizer.GetString("general.trading.priceNotAvailable");
                }
            }
            else
            {
                // A side-10001 order shows the bid spread, and every other order shows the ask
                // spread.
                if (currentOrder.GetSide() == 10001)
                {
                    this.marketPriceValue.Text = this.currentOrder.Symbol.formatPrice(buySpread, true);
                }
                else
                {
                    this.marketPriceValue.Text = this.currentOrder.Symbol.formatPrice(askSpread, true);
                }
            }
        }

        /// <summary>
        /// Initialize the GUI
        /// </summary>
        protected virtual void jbInit()
        {
            // Everything after this call builds the controls used by AddStaticControls, Populate,
            // UpdateControls and ThemeChanged.
            this.InitializeComponent2();

            this.marketPriceValue = new AdvancedLabel();

            // The three panels share a placeholder size and TabIndex 34. UpdateControls later sets
            // their real height and position.
            this.mainGroupBox = new AdvancedPanel(); // MainParameters
            this.mainGroupBox.AutoSize = false;
            this.mainGroupBox.Location = new System.Drawing.Point(0, 0);
            this.mainGroupBox.Name = "mainGroupBox";
            this.mainGroupBox.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.mainGroupBox.Size = new System.Drawing.Size(342, 252);
            this.mainGroupBox.TabIndex = 34;
            this.mainGroupBox.Text = "Main parameters";
            this.Controls.Add(this.mainGroupBox);

            this.powerOfAttorneyPanel = new AdvancedPanel(); // PowerOfAttorney
            this.powerOfAttorneyPanel.AutoSize = false;
            this.powerOfAttorneyPanel.Location = new System.Drawing.Point(0, 0);
            this.powerOfAttorneyPanel.Name = "powerOfAttorneyPanel";
            this.powerOfAttorneyPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.powerOfAttorneyPanel.Size = new System.Drawing.Size(342, 252);
            this.powerOfAttorneyPanel.TabIndex = 34;
            this.powerOfAttorneyPanel.Text = "powerOfAttorney";
            this.Controls.Add(this.powerOfAttorneyPanel);

            this.receivedByPanel = new AdvancedPanel(); // ReceivedBy
            this.receivedByPanel.AutoSize = false;
            this.receivedByPanel.Location = new System.Drawing.Point(0, 0);
            this.receivedByPanel.Name = "receivedByPanel";
            this.receivedByPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.receivedByPanel.Size = new System.Drawing.Size(342, 252);
            this.receivedByPanel.TabIndex = 34;
            this.receivedByPanel.Text = "receivedBy";
            this.Controls.Add(this.receivedByPanel);

            // 
            // marketPriceLabel
            // 
            this.marketPriceLabel = new AdvancedLabel();
            this.marketPriceLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.marketPriceLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.marketPriceLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.marketPriceLabel.Location = new System.Drawing.Point(3, 110);
            this.marketPriceLabel.Name = "marketPriceLabel";
            this.marketPriceLabel.ShowToolTip = false;
            this.marketPriceLabel.Size = new System.Drawing.Size(100, 22);
            this.marketPriceLabel.TabIndex = 9;
            this.marketPriceLabel.Text = "NameMarketPrice";
            this.marketPriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.marketPriceLabel.TextAlignment = StringAlignment.Near;
            this.marketPriceLabel.TextLineAlignment = StringAlignment.Center;

            //
            // routeLabel
            //
            this.routeLabel = new AdvancedLabel();
            this.routeLabel.ShowToolTip = false;
            this.routeLabel.Size = new System.Drawing.Size(100, 22);
            this.routeLabel.Text = "routeName";
            this.routeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.routeLabel.TextAlignment = StringAlignment.Near;
            this.routeLabel.TextLineAlignment = StringAlignment.Center;

            // orderNumberValue
            this.orderNumberValue = new AdvancedLabel();
            this.orderNumberValue.Name = "orderNumberValue";
            this.orderNumberValue.ShowToolTip = false;
            this.orderNumberValue.Size = new System.Drawing.Size(220, 22);
            this.orderNumberValue.Text = "<Instrument>";
            this.orderNumberValue.TextAlign = ContentAlignment.MiddleLeft;
            this.orderNumberValue.TextAlignment = StringAlignment.Near;
            this.orderNumberValue.TextLineAlignment = StringAlignment.Center;

            // orderNumberLabel
            // 
            this.orderNumberLabel = new AdvancedLabel();
            this.orderNumberLabel.Name = "orderNumberLabel";
            this.orderNumberLabel.ShowToolTip = false;
            this.orderNumberLabel.Size = new System.Drawing.Size(100, 22);
            this.orderNumberLabel.Text = "Order number";
            this.orderNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.orderNumberLabel.TextAlignment = StringAlignment.Near;
            this.orderNumberLabel.TextLineAlignment = StringAlignment.Center;

            // 
            // operationLabel
            // 
            this.operationLabel = new AdvancedLabel();
            this.operationLabel.Name = "operationLabel";
            this.operationLabel.ShowToolTip = false;
            this.operationLabel.Size = new System.Drawing.Size(100, 22);
            this.operationLabel.Text = "NameOperation";
            this.operationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.operationLabel.TextAlignment = StringAlignment.Near;
            this.operationLabel.TextLineAlignment = StringAlignment.Center;

            // 
            // productTypeValue
            this.productTypeValue = new AdvancedLabel();
            this.productTypeValue.CustomBackColor = System.Drawing.Color.Empty;
            this.productTypeValue.CustomForeColor = System.Drawing.Color.Empty;
            this.productTypeValue.CustomShadowColor = System.Drawing.Color.Empty;
            this.productTypeValue.Location = new System.Drawing.Point(119, 44);
            this.productTypeValue.Name = "productTypeValue";
            this.productTypeValue.ShowToolTip = false;
            this.productTypeValue.Size = new System.Drawing.Size(200, 22);
            this.productTypeValue.TabIndex = 30;
            this.productTypeValue.Text = "productTypeValue";
            this.productTypeValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.productTypeValue.TextAlignment = StringAlignment.Near;
            this.productTypeValue.TextLineAlignment = StringAlignment.Center;

            #region Labels Values

            // These value labels get their text only in Populate, and their colours only in
            // ThemeChanged.
            this.instrumentValue = new AdvancedLabel();
            this.instrumentValue.WordWrap = false;
            this.instrumentValue.Width = 200;

            this.routeValue = new AdvancedLabel();
            this.routeValue.WordWrap = false;

            this.operationValue = new AdvancedLabel();
            this.amountValue = new AdvancedLabel();
            #endregion

            #region TPSL Controls

            // Creates sltpPanel, which most of the SL/TP code above and below relies on.
            this.InitializeSLTPControl();

            #endregion
        }

        /// <summary>
        /// Add all static controls
        /// </summary>
        protected virtual void AddStaticControls()
        {
            this.mainGroupBox.Controls.Add(this.instrumentLabel);
            this.mainGroupBox.Controls.Add(this.instrumentValue);
            this.fieldPositions.Add(FieldId.Instrument, 0);

            // The route row is left out when the symbol hides its route.
            if (!this.currentOrder.Symbol.IsHideRouteMode)
            {
                this.mainGroupBox.Controls.Add(this.routeValue);
                this.mainGroupBox.Controls.Add(this.routeLabel);
                this.fieldPositions.Add(FieldId.Route, 0);
            }

            this.mainGroupBox.Controls.Add(this.operationLabel);
            this.mainGroupBox.Controls.Add(this.operationValue);
            this.fieldPositions.Add(FieldId.Operation, 0);

            this.mainGroupBox.Controls.Add(this.orderNumberLabel);
            this.mainGroupBox.Controls.Add(this.orderNumberValue);
            this.fieldPositions.Add(FieldId.OrderNumber, 0);

            this.mainGroupBox.Controls.Add(this.amountLabel);
            this.fieldPositions.Add(FieldId.Amount, 0);

            // The disclosed quantity gets a row only when its text key is not hidden;
            // CanConfirmModify checks the same key.
            if (!Localizer.IsHidden("screen.modifyOrder.disclosedQty"))
            {
                this.mainGroupBox.Controls.Add(this.disclosedQuantityLabel);
                this.fieldPositions.Add(FieldId.DisclosedQuantity, 0);
            }

            // The product-type row is left out for orders whose product type is none.
            if (this.currentOrder.ProductType != ProductType.none)
            {
                this.mainGroupBox.Controls.Add(this.productTypeLabel);
                this.mainGroupBox.Controls.Add(this.productTypeValue);
                this.fieldPositions.Add(FieldId.ProductType, 0);
            }
        }

        /// <summary>
        /// Built fresh on each read from the order and the current amountInUnits and counterparty,
        /// so it reflects Populate's results. Offsets are always in ticks, and the request is
        /// always marked as not new.
        /// </summary>
        protected override AdvancedOrderParams OrderTypeAdvancedParams
        {
            get
            {
                return new AdvancedOrderParams
                {
                    Instrument = currentOrder.GetInstrument(),
                    Account = currentOrder.GetAccount(),
                    Side = currentOrder.GetSide(),
                    Quantity = amountInUnits,
                    IsNewOrder = false,
                    OffsetKind = SlTpOffsetKind.Ticks,
                    Counterparty = counterparty,
                    SlTpOffsetMode = SlTpOffsetMode
                };
            }
        }

        /// <summary>
        /// Uses the orderAmount field rather than its parameter. When amounts are not in lots, it
        /// converts lots to units by the instrument lot size: 2 lots with a lot size of 1000 give
        /// 2000. The data cache formats the result when it exists; otherwise the plain number is
        /// returned.
        /// </summary>
        private string FormatAmount(double OrderAllAmount, SessionSettings settings)
        {
            double final_amount = 0;
            // conversion based on user preferences
            if (!settings.IsAmountInLots)
            {
                final_amount = (double)(decimal)(this.orderAmount * this.currentOrder.GetInstrument().LotSize);
            }
            else
            {
                final_amount = this.orderAmount;
            }

            if (currentOrder != null && currentOrder.DataCache != null)
            {
                return currentOrder.DataCache.FormatAmount(currentOrder.Symbol, final_amount, settings.IsAmountInLots, currentOrder.ProductType);
            }

            return final_amount.ToString();
        }

        /// <summary>
        /// Does nothing before the window handle exists; from other threads it reruns itself on the
        /// UI thread and waits for it. Blocking disables the main box and the SL/TP panel so that
        /// values cannot change while a send is in flight.
        /// </summary>
        private void SetBlocked(bool block)
        {
            if (!this.IsHandleCreated)
                return;

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    SetBlocked(block);
                }));
                return;
            }

            this.isBlocked = block;

            this.mainGroupBox.Enabled = !block;
            sltpPanel.Enabled = !block;
        }

        /// <summary>
        /// Runs after every send, even a failed one, so the form is always unblocked before
        /// CloseFormHandler fires.
        /// </summary>
        protected void OnModifyFinished()
        {
            this.SetBlocked(false);
            if (this.CloseFormHandler != null)
                this.CloseFormHandler();
        }

        /// <summary>
        /// Change the current control theme colors
        /// </summary>
        public virtual void ThemeChanged()
        {
            this.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            // Separator colours change only while SL/TP entry is enabled.
            if (OrderEntryEnabled)
            {
                this.mainGroupBox.Separator.SetBottomColor(ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor);
                this.mainGroupBox.Separator.TopColor = ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor;
            }

            this.marketPriceValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
            this.orderNumberValue.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            this.orderNumberValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
            this.amountValue.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            this.amountValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
            this.productTypeValue.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            this.productTypeValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;

            this.productTypeLabel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.productTypeValue.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;

            if (this.currentOrder != null)
            {
                if (this.currentOrder.GetSide() == 10000)
                    this.operationValue.CustomForeColor = ThemeManager.Current2().ThemePalette.BuyColor;
                else if (this.currentOrder.GetSide() == 10001)
                    this.operationValue.CustomForeColor = ThemeManager.Current2().ThemePalette.SellColor;
            }
            this.operationValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
            this.instrumentValue.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            this.instrumentValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;
            this.routeValue.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
            this.routeValue.CustomShadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColor;

            this.orderNumberValue.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.orderNumberLabel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.instrumentLabel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.instrumentValue.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.routeLabel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.routeValue.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.operationLabel.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            this.operationValue.BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;

            if (this.sltpPanel != null)
                this.sltpPanel.ThemeChanged();

            this.Refresh();
        }

        /// <summary>
        /// Eventhandler to close the form if the order does not exists.
        /// </summary>
        /// <param name="sender">data cache</param>
        /// <param name="order">Order</param>
        protected void OnOrderChanged(DataCache sender, Order order)
        {
            if (this.InvokeRequired)
            {
                modifySemaphore.Wait();
            }
            else if (!modifySemaphore.Wait(0))
            {
                // The retry task runs off the UI thread, so its call takes the blocking Wait and
                // then the BeginInvoke path.
                Task.Run(() =>
                {
                    modifySemaphore.Wait();
                    modifySemaphore.Release();
                    OnOrderChanged(sender, order);
                });
                return;
            }
            modifySemaphore.Release();

            // Matches the exact instance, so a different object for the same order does not close
            // the form.
            if (ReferenceEquals(order, this.currentOrder) && !isSlTpOnly)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new OrderEventHandler(OnOrderChanged), new Object[] { sender, order });
                    return;
                }

                // Positions always get the removed message. Orders get canceled when their status
                // says so, and filled in every other case.
                if (this.isPosition)
                {
                    AdvancedMessageBox.ShowError(Localizer.GetString("screen.modifyOrder.positionWasRemovedMessage"), Localizer.GetString("screen.modifyOrder.modifyingPosition"));
                }
                else if (order.GetStatus() == OrderStatus.Canceled)
                {
                    AdvancedMessageBox.ShowError(Localizer.GetString("screen.modifyOrder.orderWasCanceledMessage"), Localizer.GetString("screen.modifyOrder.modifyingOrder"));
                }
                else
                {
                    AdvancedMessageBox.ShowError(Localizer.GetString("screen.modifyOrder.orderWasFilledMessage"), Localizer.GetString("screen.modifyOrder.modifyingOrder"));
                }

                if (this.CloseFormHandler != null)
                    this.CloseFormHandler();
            }
        }

        /// <summary>
        /// Autotest function to modify the order
        /// </summary>
        /// <param name="hash"></param>
        public virtual void ModifyOrderAutotest(Hashtable hash)
        {
            // Each key is optional and applied in order. The values are unboxed with exact casts,
            // so a value of another boxed type throws InvalidCastException. The volume is
            // converted to lots for the symbol before it is set.
            if (hash.ContainsKey("lVolume"))
            {
                AdvancedNumeric.SetNumericValue(this.amountInput.NumericBox, IOrderProcessor.ToLotAmount((double)hash["lVolume"], currentOrder.Symbol));
            }

            if (hash.ContainsKey("dPrice"))
            {
                this.SetPriceProperty((decimal)hash["dPrice"]);
            }

            if (hash.ContainsKey("dStopPrice"))
            {
                this.SetStopPriceProperty((decimal)hash["dStopPrice"]);
            }

            if (hash.ContainsKey("trailingStop"))
            {
                sltpPanel.TrailingStopEnabled = (bool)hash["trailingStop"];
            }

            // A slPrice or tpPrice above 0 switches that leg on before LoadParams fills in the
            // values.
            if (hash.ContainsKey("slPrice") && (double)hash["slPrice"] > 0)
            {
                sltpPanel.SlEnabled = true;
            }

            if (hash.ContainsKey("tpPrice") && (double)hash["tpPrice"] > 0)
            {
                sltpPanel.TpEnabled = true;
            }

            // Always runs, even for an empty table, and uses the order's average price as the
            // base.
            sltpPanel.LoadParams(hash, (decimal)currentOrder.AveragePrice);
        }
    }
}
