/*
 * Shows an existing order or Position2 for modification, with read-only details, an SL/TP editor
 * and optional product-type and power-of-attorney panels, and submits the edited request. The
 * constructor stores the order in mOrder and sets isStopLoss when it is a Position2. It reads the
 * editable-parameter flags, builds the controls in jbInit, and registers the visible rows in
 * controlVerticalPositions through AddStaticControls. Populate then attaches the order-type
 * handler, fills labels and amounts, and seeds SL/TP offsets; UpdateControls stacks the registered
 * rows and sizes the form. ModifyOrderAsync moves the editor state onto an OrderRequest and
 * executes it while holding a one-slot semaphore, which OnOrderStatusChanged also waits on before
 * it reports a cancel or fill and raises CloseForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Orders;
using AccountDetails2;
using av;
using Globals;
using IOrderEntry;
using Orders2;
using PanelNameAttribute;
using Session;
using SlTpModel;
using SlTpPanels;
using UserSettings;

namespace OrderEntry
{
    public partial class ModifyOrderForm : AdvancedOrderEntry
    {
        /// <summary>
        /// Exposes the cancel object passed to the constructor. ModifyOrderAsync copies it onto
        /// every request it executes, so replacing it here affects later submits only.
        /// </summary>
        protected override CancelRequestBase CancelRequestObject
        {
            get
            {
                return cancelRequestObject;
            }
            set
            {
                cancelRequestObject = value;
            }
        }

        /// <summary>
        /// Read-only and taken from mOrder on every access, so it always reflects the order being
        /// modified and never a user choice. InitializeSLTPControl and UpdateSLTPOffsets read it.
        /// </summary>
        public override int Operation
        {
            get {
                return mOrder.GetOperation();
            }
        }

        /// <summary>
        /// Derived from mOrder through DurationHelper on each read. The setter discards any
        /// assigned value, so the order's validity cannot be changed through this property.
        /// </summary>
        public override int Duration
        {
            get {
                return DurationHelper.GetDuration(mOrder);
            }
            set {}
        }

        /// <summary>
        /// Both the symbol and the account come from mOrder, so the base class sees the order's own
        /// instrument and account with no selection step.
        /// </summary>
        public override Instrument2 SelectedSymbol
        {
            get { return mOrder.GetInstrument(); }
        }

        public override com.TalnoNor.Trading.cache.Account SelectedAccount
        { 
            get { return mOrder.GetAccount(); }
        }

        /// <summary>
        /// Backed by ExpireTimeDateTime, which holds local time. Populate fills it from the order
        /// after converting from server time, and ModifyOrderAsync converts it back.
        /// DateTime.MinValue and Utils.NullDateTime are passed through unconverted in both
        /// directions.
        /// </summary>
        public override DateTime ExpireTime
        {
            get { return ExpireTimeDateTime; }
            set { ExpireTimeDateTime = value; }
        }

        #region Event CloseFormHandlerEvent
        /// <summary>
        /// Raised through RaiseCloseForm, both after a submit finishes in UnblockForm and after
        /// OnOrderStatusChanged reports a cancel or fill for mOrder.
        /// </summary>
        public event CloseFormHandlerEvent CloseForm;
        #endregion

        /// <summary>
        /// Proxies the check state of modifyProductTypeControl. CanSubmit demands that control's
        /// Correct flag only while this is checked and the Position2's product settings allow a
        /// product change.
        /// </summary>
        public bool ModifyProductChecked
        {
            get { return modifyProductTypeControl.IsModifyChecked; }
            set { modifyProductTypeControl.IsModifyChecked = value; }
        }
        /// <summary>
        /// Both values are read live from modifyProductTypeControl, so they give the user's current
        /// choice in that control rather than mOrder.ProductType.
        /// </summary>
        protected ProductType ProductType { get => modifyProductTypeControl.ProductType; }
        protected double ProductTypeValue { get => modifyProductTypeControl.Size; }

        /// <summary>
        /// Initializes a new instance of the ModifyOrderForm class.
        /// </summary>
        public ModifyOrderForm(Position3 baseOrderPosition, CancelRequestBase CancelRequestObject, bool isByGroup = false)
        {
            // These fields must exist before jbInit and AddStaticControls run, because
            // AddStaticControls adds rows to controlVerticalPositions and reads mOrder. The
            // semaphore has one slot, so only one request Execute runs at a time.
            controlVerticalPositions = new Dictionary<ControlRow, int>();
            quickParams = new QuickSlTpParams();
            ExpireTimeDateTime = DateTime.MinValue;
            semaphore = new SemaphoreSlim(1);
            terminal = AppContext.GetCurrent().Terminal;
            cancelRequestObject = CancelRequestObject;
            mOrder = baseOrderPosition;
            isStopLoss = mOrder is Position2;
            _isByGroup = isByGroup;
            // Runs after mOrder and _isByGroup are assigned because GetEditableParams reads both.
            // It fills the four allowModify flags before any control is built.
            CheckEditingAllows();

            DoubleBuffered = true;
            IsSltpAllowed = false;
           
            // jbInit creates the panels and labels, and ends by creating the SL/TP editor.
            // AddStaticControls must come after it because it adds those label instances to
            // mainGroupBox.
            jbInit();

            AddStaticControls();

            // This is only a starting size. UpdateControls later sets Height from the laid-out
            // rows.
            ClientSize = new System.Drawing.Size(346, 637);
            IsMultiLegOrder = false;
            IsEntryMode = true;
            IsShowMaxVisibleLocal = false;
        }

        /// <summary>
        /// Virtual submit entry point. ApplyQuickSLTP calls it with showConfirm false after it
        /// changes quick SL/TP values.
        /// </summary>
        public virtual void ModifyOrder(bool showConfirm = true)
        {
  
        }

        /// <summary>
        /// Runs from jbInit before Populate. For an Order2 whose instrument and account use
        /// artificial SL/TP, it builds an ArtificialSlTpControl in LimitOco mode when the order
        /// cache allows OCO for this order, otherwise in LimitNotOco mode. A Position2 always goes
        /// to the base implementation. The early return stops the base from creating a second SL/TP
        /// control.
        /// </summary>
        protected override void InitializeSLTPControl() 
        {
            Order2 order = mOrder as Order2;
            if (order != null &&
                OrderValidator.IsArtificialSlTp(mOrder.GetInstrument(), mOrder.GetAccount()))
            {
                SlTpMode sltpMode = order.Terminal.GetOrders().IsOcoAllowed(order)
                                         ? SlTpMode.LimitOco
                                         : SlTpMode.LimitNotOco;
                sltpControl_artificial = new ArtificialSlTpControl(sltpMode);
                sltpControl_artificial.SL_ShowActivatingButton = false;
                sltpControl_artificial.Operation = Operation;
                // NeedSetPrice requests an order-parameter refresh. UpdateUISizes points at
                // UpdateControls, so the form re-stacks its rows whenever the editor changes its
                // own size.
                sltpControl_artificial.NeedSetPrice += RaiseUpdateOrderParams;
                sltpControl_artificial.UpdateUISizes = UpdateControls;
                Controls.Add(sltpControl_artificial);
                return;
            }
            
            base.InitializeSLTPControl();
        }

        /// <summary>
        /// Copies the SL/TP editor state, expiry, power of attorney and advanced params onto data,
        /// then executes it. sltpControl_artificial must exist, because every branch reads it. SL
        /// is resolved by one of four paths and TP by one of three: disabled, replace order (SL
        /// only), relative ticks, or absolute price. Execute is awaited while holding the
        /// semaphore. The finally block releases it, then UnblockForm re-enables the form and
        /// raises CloseForm, so the form closes even when Execute throws.
        /// </summary>
        protected async Task ModifyOrderAsync(OrderRequest data, bool showConfirm = true)
        {
            SlTpStatus sltpStatus = sltpControl_artificial.GetSlTpStatus();
            data.SetReplaceOrder(sltpStatus.IsReplaceOrder);
            // A Position2 uses the fixed type 10030, while an Order2 uses its own type. This value
            // decides which handler price the tick conversions use, and it is passed to
            // Utils.CalculateSlPrice and Utils.CalculateTpPrice.
            int orderType = isStopLoss ? 10030 : ((Order2)mOrder).GetOrderType();

            // When SL is disabled, SL and SLL are both cleared, so a stop-limit leg cannot stay
            // behind on the request.
            if (!sltpControl_artificial.SlEnabled)
            {
                data.SetSl(null);
                data.SetSll(null);
            }
            else if (sltpStatus.IsReplaceOrder)
            {
                // In the replace-order path the holder's SL and SLL win, and sltpStatus is the
                // fallback when there is no holder. For a Position2 the order price is also
                // rebuilt from the trigger price shifted by the SL value, negated for operation
                // 10000. For example, SL 5 on operation 10000 calls CalculatePrice(trigger, -5,
                // true), while operation 10001 passes +5.
                ISlTpHolder slTpHolder = sltpControl_artificial.GetSlTpHolder();
                if (slTpHolder != null)
                {
                    data.SetSl(slTpHolder.SL);
                    data.SetSll(slTpHolder.SLL);
                    if (isStopLoss)
                    {
                        data.SetPrice((double)mOrder.Symbol.CalculatePrice(mOrder.GetTriggerPrice(),
                            (decimal)slTpHolder.SL * (mOrder.GetOperation() == 10000 ? -1 : 1), true));
                    }
                }
                else
                {
                    data.SetSl(sltpStatus.SL);
                    data.SetSll(sltpStatus.SLL);
                }
            }
            else if (sltpControl_artificial.IsRelativeMode)
            {
                decimal price;
                decimal? secondPrice;
                // In relative mode the SL offset is sent as ticks measured from the handler's
                // price. For type 10033 it uses the second price instead, and a missing second
                // price becomes 0 through GetValueOrDefault.
                orderTypeHandler.GetPrices(OrderTypeAdvancedParams, out price, out secondPrice);
                data.SetSlTicks(SelectedSymbol.CaclulateTicks(orderType != 10033 ? (double)price : (double)secondPrice.GetValueOrDefault(),
                    (decimal)sltpStatus.SL, false));
            }
            else
            {
                // In absolute mode an explicit SlPrice from the editor wins. Otherwise the price
                // is computed from the SL offset, the order type, the operation and both request
                // prices. SLL is set only when the editor gives a price or a non-NaN offset;
                // otherwise data keeps whatever SLL it already had.
                data.SetSl(sltpStatus.SlPrice.HasValue
                    ? sltpStatus.SlPrice.Value
                    : (double)Utils.CalculateSlPrice(orderType, mOrder.GetOperation() == 10000, true, (decimal)sltpStatus.SL,
                        mOrder.GetInstrument(), mOrder.GetAccount(), (decimal)data.GetPrice(), (decimal)data.GetPrice2(), advancedParams));
                if (sltpStatus.SllPrice.HasValue)
                {
                    data.SetSll(sltpStatus.SllPrice.Value);
                }
                else if (!double.IsNaN(sltpStatus.SLL))
                {
                    data.SetSll((double)Utils.CalculateSlPrice(orderType, mOrder.GetOperation() == 10000, true, (decimal)sltpStatus.SLL,
                        mOrder.GetInstrument(), mOrder.GetAccount(), (decimal)data.GetPrice(), (decimal)data.GetPrice2(), advancedParams));
                }
            }

            // TP follows the SL pattern without a limit leg: disabled clears it, relative mode
            // sends ticks from the same handler price, and absolute mode prefers TpPrice over a
            // value computed from the TP offset.
            if (!sltpControl_artificial.TpEnabled)
            {
                data.SetTp(null);
            }
            else if (sltpControl_artificial.IsRelativeMode)
            {
                decimal price;
                decimal? secondPrice;
                orderTypeHandler.GetPrices(OrderTypeAdvancedParams, out price, out secondPrice);
                data.SetTpTicks(SelectedSymbol.CaclulateTicks(orderType != 10033 ? (double)price : (double)secondPrice.GetValueOrDefault(),
                    (decimal)sltpStatus.TP, false));
            }
            else
            {
                data.SetTp(sltpStatus.TpPrice.HasValue
                    ? sltpStatus.TpPrice.Value
                    : (double)Utils.CalculateTpPrice(orderType, mOrder.GetOperation() == 10000, true, (decimal)sltpStatus.TP,
                        mOrder.GetInstrument(), mOrder.GetAccount(), (decimal)data.GetPrice(), (decimal)data.GetPrice2(), advancedParams));
            }

            data.SetShowConfirm(showConfirm);
            // The request calls OrderWillBeFilled to block or unblock the form's inputs while it
            // is in progress. quickParams carries any quick SL/TP selection along with the
            // request.
            data.BlockHandler = OrderWillBeFilled;
            data.SetQuickParams(quickParams);
            data.CancelRequestObject = CancelRequestObject;
            // Expiry goes to the server in server time, mirroring the ToLocalTime conversion in
            // Populate. The two sentinel values are sent unchanged.
            data.SetExpireTime(ExpireTime != Utils.NullDateTime && ExpireTime != DateTime.MinValue ?
                AppContext.GetCurrent().GetSettings().ToServerTime(ExpireTime,
                                                                   AppContext.GetCurrent().Terminal.DCache,
                                                                   false) :
                ExpireTime);
            data.AdvancedParams = advancedParams;
            // Sends the selected combo item's value as the power-of-attorney account. "-1" is sent
            // when the combobox is missing or has no items.
            data.SetPowerOfAttorneyAccount(comboboxPowerOfAttorney != null && comboboxPowerOfAttorney.Items.Count > 0 ?
                (string)((Utils.ComboItem)comboboxPowerOfAttorney.SelectedItem).value : "-1");
            // ReceivedBy comes from the "panel.newOrderEntry.ReceivedBy" advanced parameter only
            // when that value is boxed as an int. A missing entry or a non-int value falls back to
            // 8.
            if (OrderTypeAdvancedParams.DisplayPowerOfAttorney())
            {
                OrderParam item = OrderParam.Find(advancedParams, "panel.newOrderEntry.ReceivedBy");
                int? val = null;
                if (item != null)
                {
                    object itemTagObj = item.GetValue();
                    if (itemTagObj is int)
                    {
                        val = (int)itemTagObj;
                    }
                }
                data.SetReceivedBy(val != null ? val : 8);
            }
            // The SL/TP holder is attached only when the request's order is not a Position2.
            if (!(data.GetOrder() is Position2))
            {
                data.SetSlTpHolder(sltpControl_artificial.GetSlTpHolder());
            }
            data.DoEngage = sltpStatus.DoEngage;
            data.DoRevoke = sltpStatus.DoRevoke;
            // Waiting here lets OnOrderStatusChanged detect a submit in flight through Wait(0) and
            // defer its message until Execute completes.
            await semaphore.WaitAsync();
            try
            {
                await data.Execute();
            }
            finally
            {
                semaphore.Release();
                
                UnblockForm();
            }
        }

        /// <summary>
        /// Fills the form from mOrder. For a Position2, order is null and isStopLoss keeps it from
        /// being dereferenced, with the fixed type 10031 chosen instead. The handler for that type
        /// is attached and given a context flagged with _isByGroup, then selection state is
        /// refreshed and subscriptions are made. advancedParams is cleared before the last valid
        /// quote fills the price label.
        /// </summary>
        public override void Populate()
        {
            Order2 order = mOrder as Order2;
            int orderType = isStopLoss ? 10031 : order.GetOrderType();
            orderTypeHandler = AppContext.GetCurrent().Terminal.Rules.GetRule(orderType).GetHandler();
            if (orderTypeHandler != null)
            {
                orderTypeHandler.Attach(mOrder);
                orderTypeHandler.Push(mOrder, new OrderContext { IsByGroup = _isByGroup });
            }

            RefreshSelectedState();

            Subscribe();

            advancedParams = null;
            updateQuotesFromData(mOrder.GetInstrument().GetLastValidQuote(orderType));
            if (order != null)
            {
                // Server expiry is converted to local time only when it is a real value. A
                // sentinel becomes DateTime.MinValue, which ModifyOrderAsync passes back
                // unconverted.
                ExpireTimeDateTime = order.GetExpireTime() != Utils.NullDateTime &&
                    order.GetExpireTime() != DateTime.MinValue
                    ? AppContext.GetCurrent().GetSettings().ToLocalTime(order.GetExpireTime(),
                        AppContext.GetCurrent().Terminal.DCache)
                    : DateTime.MinValue;
            }

            InstrumentValueLabel.Text = NumberFormatter.FormatDisplayName(mOrder.Symbol.DisplayName);
            string OrderNumberValue = mOrder.GetIdString();

            // In group mode the number label shows the group id instead of the order id.
            if (_isByGroup)
            {
                OrderNumberValue = mOrder.GetGroupId().ToString();
            }

            OrderNumberValueLabel.Text = OrderNumberValue;
            RouteNameValueLabel.Text = mOrder.Symbol.RouteName;
            ProductTypeValueLabel.Text = NumberFormatter.FormatProductType(mOrder.GetInstrument(), mOrder.ProductType);
            OperationValueLabel.Text = mOrder.GetOperationName(false, isStopLoss, null);

            // Operation 10000 is drawn in BuyColor and 10001 in SellColor. Any other code keeps
            // the label's current color.
            if (mOrder.GetOperation() == 10000)
            {
                OperationValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.BuyColor;
            }
            else if (mOrder.GetOperation() == 10001)
            {
                OperationValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.SellColor;
            }

            if (mOrder.GetLeverage().HasValue)
            {
                LeverageValueLabel.Text = string.Format(Localization.GetString("controls.LeverageListControl.LeverageFormat"), mOrder.GetLeverage().Value);
            }
            else
            {
                LeverageValueLabel.Text = Localization.GetString("general.N_A");
            }

            // Group members are loaded only when the order has group orders. A Position2 uses the
            // group's stop orders, and other orders use the group orders still in progress. The
            // list is read only in group mode below.
            List<Position3> OrdersToGetAmount = new List<Position3>();
            if (mOrder.HasGroupOrders())
            {
                if (isStopLoss)
                {
                    OrdersToGetAmount.AddRange(AppContext.GetCurrent().Terminal.GetOrders().GetStopOrdersByGroup(mOrder.GetGroupId()));
                }
                else
                {
                    OrdersToGetAmount.AddRange(AppContext.GetCurrent().Terminal.GetOrders().GetGroupOrdersInProgress(mOrder.GetGroupId()));
                }
            }

            int lotSize = PriceFormatter.GetLotSize(mOrder.Symbol);

            // Disclosed amount is the Order2's disclosed volume when non-zero, otherwise the
            // leaves volume, then capped by the remaining volume. For example, leaves 100,
            // disclosed 0 and remaining 80 give 100 then min(80, 100) = 80. For a Position2 both
            // steps use leaves volume.
            orderAmount = mOrder.GetVolumeLeaves();
            disclosedAmount = order != null && order.GetDisclosedVolume() != 0d ? order.GetDisclosedVolume() : mOrder.GetVolumeLeaves();
            disclosedAmount = Math.Min(order != null ? order.GetRemainingVolume() : mOrder.GetVolumeLeaves(), disclosedAmount);

            // Group mode replaces both totals with sums over the group: leaves volume from every
            // member and disclosed volume from Order2 members only, with no cap. With no group
            // orders the list is empty and both totals are 0.
            if (_isByGroup)
            {
                orderAmount = 0;
                disclosedAmount = 0;
                for (int i = 0; i < OrdersToGetAmount.Count; i++)
                {
                    orderAmount += OrdersToGetAmount[i].GetVolumeLeaves();
                    Order2 groupOrder = OrdersToGetAmount[i] as Order2;

                    if (groupOrder != null)
                    {
                        disclosedAmount += groupOrder.GetDisclosedVolume();
                    }
                }
            }
            AmountValueLabel.Text = GetAmountStringWithProductType(orderAmount, AppContext.GetCurrent().GetSettings());
            // Unless settings operate by final quantity, lots are turned into units by multiplying
            // by lotSize. For example, 3 lots with lotSize 100 give 300.
            AmountValue = (decimal)(AppContext.GetCurrent().GetSettings().IsOperateByFinalQty() ? orderAmount : orderAmount * lotSize);
            AmountValue = (decimal)(AppContext.GetCurrent().GetSettings().IsOperateByFinalQty() ? disclosedAmount : disclosedAmount * lotSize);

            PopulateAdvancedControls();

            // These permission flags feed UpdateControls, which passes them to the editor, and
            // ValidateSLTPParams, which skips validation when none is set.
            sltpAllowed = Utils.IsSltpAllowed(mOrder.Symbol, mOrder.GetAccount());
            sltpRelativeAllowed = Utils.IsSltpRelativeAllowed(mOrder.Symbol, mOrder.GetAccount());
            UseSltpFunction = AppContext.GetCurrent().Terminal.IsAllowedForMyUser("FUNCTION_SLTP",
                mOrder != null && mOrder.GetAccount() != null ? mOrder.GetAccount() : null);

            // Copies the order context into the SL/TP editor. For a Position2 the type is first
            // set to 0 and then to 10031, and the trigger price and breakeven are added.
            if (sltpControl_artificial != null)
            {
                sltpControl_artificial.Account = mOrder.GetAccount();
                sltpControl_artificial.Instrument = mOrder.GetInstrument();
                sltpControl_artificial.OrderType = !isStopLoss ? order.GetOrderType() : 0;
                sltpControl_artificial.Amount = (decimal)mOrder.GetVolumeLeaves();
                sltpControl_artificial.Order = mOrder;
                if (isStopLoss)
                {
                    sltpControl_artificial.OrderType = 10031;
                    sltpControl_artificial.TriggerPrice = (decimal)Utils.FormatToTickSize(mOrder.GetPrice(), 0d);
                    sltpControl_artificial.ShowBreakeven = !Localization.IsHidden("panel.newOrderEntry.breakeven");
                    sltpControl_artificial.BreakevenPrice = Utils.GetBreakevenPrice((Position2)mOrder);
                }
                // Absolute values are present for any Position2, for any non-NaN SL or TP stored
                // in Absolute state, or under artificial SL/TP. isStopLoss is tested first, so
                // order, which is null for a Position2, is not dereferenced.
                sltpControl_artificial.HasAbsoluteValues = isStopLoss ||
                    !double.IsNaN(order.GetSlValue()) && order.GetSlState() == AccountState.Absolute ||
                    !double.IsNaN(order.GetTpValue()) && order.GetTpState() == AccountState.Absolute ||
                    OrderValidator.IsArtificialSlTp(mOrder.GetInstrument(), mOrder.GetAccount());
                sltpControl_artificial.HasRelativeValues = order != null &&
                    (!double.IsNaN(order.GetSlValue()) && order.GetSlState() == AccountState.Relative ||
                     !double.IsNaN(order.GetTpValue()) && order.GetTpState() == AccountState.Relative);
                sltpControl_artificial.SlEnabled = mOrder.HasSL;
                sltpControl_artificial.TpEnabled = mOrder.HasTP;
                sltpControl_artificial.SlTrailingStop = mOrder.HasSlTrailingStop;
            }

            // Seeds the editor's default offsets with no quick selection and a zero offset, so
            // existing stop and take-profit orders or the symbol defaults decide the values.
            UpdateSLTPOffsets(false, false, 0);

            // A Position2's operation is flipped before the test, so its price label is colored as
            // for the opposite operation. For example, a Position2 with operation 10000 is tested
            // as 10001 and gets BuyColor, and anything else gets SellColor.
            if (((mOrder is Position2 ?
                    (mOrder.GetOperation() == 10000 ? 10001 : 10000) :
                    mOrder.GetOperation()) == 10001))
            {
                OrderPriceValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.BuyColor;
            }
            else
            {
                OrderPriceValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.SellColor;
            }
        }


        /// <summary>
        /// Shifts the base settings' lastPriorityIndex up by 9 and keeps null as null. For example,
        /// 3 becomes 12. advancedPanelSettings1 refers to the same object, so the returned settings
        /// carry the change.
        /// </summary>
        protected override AdvancedPanelSettings GetAdvancedPanelSettings()
        {
            AdvancedPanelSettings advancedPanelSettings = base.GetAdvancedPanelSettings();
            int? lastPriorityIndex = advancedPanelSettings.lastPriorityIndex;
            AdvancedPanelSettings advancedPanelSettings1 = advancedPanelSettings;
            int? nullable;
            if (!lastPriorityIndex.HasValue)
            {
                int? nullable1 = null;
                nullable = nullable1;
            }
            else
            {
                nullable = new int?(lastPriorityIndex.GetValueOrDefault() + 9);
            }
            advancedPanelSettings1.lastPriorityIndex = nullable;
            return advancedPanelSettings;
        }

        /// <summary>
        /// Lets the base handle the quote first. Only Quote1Message updates go further: they set
        /// isNewDataQuote for the next Tick and, once the window handle exists, update the price
        /// label synchronously on the UI thread. Before the handle exists only the flag is set.
        /// </summary>
        public override void newQuote(QuoteMessage message)
        {
            base.newQuote(message);

            if (message == null)
            {
                return;
            }

            if (!(message is Quote1Message))
            {
                return;
            }
            isNewDataQuote = true;
            if (this.Created)
            {
                this.Invoke(new Action<QuoteMessage>(updateQuotesFromData), new object[] { message });
            }
        }


        /// <summary>
        /// Applies only to a Position2 with an SL/TP editor. It refreshes the editor's trigger
        /// price from mOrder's current price, formatted to tick size. Tick calls it once per
        /// received quote.
        /// </summary>
        private void updateQuoteAndPriceOffsetTicks()
        {
            if (sltpControl_artificial == null)
            {
                return;
            }
            if (!isStopLoss)
            {
                return;
            }
            sltpControl_artificial.TriggerPrice =
                (decimal)Utils.FormatToTickSize(mOrder.GetPrice(), 0d);
         }
         
        /// <summary>
        /// Builds the control-parameter table from the account text, instrument, order type (0 when
        /// mOrder is not an Order2) and product type. It applies the table on
        /// ControlUtils.MainThread, invoking synchronously from other threads. Any exception is
        /// logged and swallowed, so callers never see a failure.
        /// </summary>
        protected override void UpdateInterface(ApplyControlsParametersTableMethod updateToDefaultValue)
        {
            try
            {
                int orderType = (mOrder as Order2)?.GetOrderType() ?? 0;

                if (ControlUtils.MainThread.InvokeRequired)
                {
                    ControlUtils.MainThread.Invoke(new Action(
                        () => ApplyControlsParamsTable(BuildControlsParams(
                                                                            mOrder.GetAccount().ToString(),
                                                                            mOrder.GetInstrument(),
                                                                            orderType,
                                                                            mOrder.ProductType), updateToDefaultValue)));
                    return;
                }
                ApplyControlsParamsTable(BuildControlsParams(mOrder.GetAccount().ToString(),
                                                             mOrder.GetInstrument(),
                                                             orderType,
                                                             mOrder.ProductType), updateToDefaultValue);
            }
            catch (Exception ex)
            {
                Utils.LogError("OrderEntryBase::UpdateInterface() erro: " + ex.Message);
            }
        }

        /// <summary>
        /// Updates all control values.
        /// </summary>
        public override void UpdateControls()
        {
            mOrder.GetAccount().DataCache.GetPermissions().isAllowedForMyUser("FUNCTION_POSITIONSADMIN");

            // A Position2 uses wider label columns and tighter spacing (177 and 28) than an Order2
            // (123 or 120 and 31).
            int secondColumnLoc = isStopLoss ? 177 : 123;
            int valuesColumnOffset = isStopLoss ? 177 : 120;
            int yPosition = 11;
            int spacing = isStopLoss ? 28 : 31;

            if (controlVerticalPositions.ContainsKey(ControlRow.OrderNumber))
            {
                OrderNumberValueLabel.Location = new System.Drawing.Point(valuesColumnOffset, yPosition);
                OrderNumberLabel.Location = new System.Drawing.Point(9, yPosition);
                OrderNumberLabel.Height = 22;
                yPosition += 28;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Instrument))
            {
                InstrumentValueLabel.Location = new System.Drawing.Point(valuesColumnOffset, yPosition);
                InstrumentLabel.Location = new System.Drawing.Point(9, yPosition);
                InstrumentLabel.Height = 22;
                yPosition += 28;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Route))
            {
                RouteNameValueLabel.Location = new System.Drawing.Point(valuesColumnOffset, yPosition);
                RouteLabel.Location = new System.Drawing.Point(9, yPosition);
                RouteLabel.Height = 22;
                yPosition += 28;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Account))
            {
                controlVerticalPositions[ControlRow.Account] = yPosition;
                yPosition += 28;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.ProductType))
            {
                ProductTypeValueLabel.Location = new System.Drawing.Point(valuesColumnOffset, yPosition);
                ProductTypeLabel.Location = new System.Drawing.Point(9, yPosition);
                ProductTypeLabel.Height = 22;
                yPosition += 28;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Operation))
            {
                OperationValueLabel.Location = new System.Drawing.Point(valuesColumnOffset, yPosition);
                OperationLabel.Location = new System.Drawing.Point(9, yPosition);
                OperationLabel.Height = 22;
                // When Leverage follows, Operation adds 28. Otherwise it adds spacing, plus 8 for
                // non-Position2 orders. For example, an Order2 without leverage adds 31 + 8 = 39.
                if (controlVerticalPositions.ContainsKey(ControlRow.Leverage))
                {
                    yPosition += 28;
                }
                else
                {
                    yPosition += isStopLoss ? spacing : spacing + 8;
                }
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Leverage))
            {
                LeverageValueLabel.Location = new System.Drawing.Point(valuesColumnOffset, yPosition);
                LeverageLabel.Location = new System.Drawing.Point(9, yPosition);
                LeverageLabel.Height = 22;
                yPosition += spacing;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.PowerOfAttorney))
            {
                comboboxPowerOfAttorney.Location = new System.Drawing.Point(secondColumnLoc, yPosition);
                PowerOfAttorneyLabel.Location = new System.Drawing.Point(9, yPosition);
                PowerOfAttorneyLabel.Height = 22;
                controlVerticalPositions[ControlRow.PowerOfAttorney] = yPosition;
                yPosition += spacing;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Amount))
            {
                AmountValueLabel.Location = new System.Drawing.Point(secondColumnLoc, yPosition);
                AmountLabel.Location = new System.Drawing.Point(9, yPosition);
                AmountLabel.Height = 22;
                controlVerticalPositions[ControlRow.Amount] = yPosition;
                yPosition += spacing;
            }
            // The disclosed row needs both registration and an enabled MaxVisibleValue. Otherwise
            // the checkbox and its value are hidden and take no space.
            if (controlVerticalPositions.ContainsKey(ControlRow.DisclosedVolume) && MaxVisibleValue.Enabled)
            {
                MaxVisibleCheckbox.Visible = MaxVisibleValue.Visible = true;
                MaxVisibleCheckbox.Location = new System.Drawing.Point(9, yPosition);
                MaxVisibleCheckbox.Height = 22;
                controlVerticalPositions[ControlRow.DisclosedVolume] = yPosition;
                yPosition += spacing;
            }
            else
            {
                MaxVisibleCheckbox.Visible = MaxVisibleValue.Visible = false;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.TriggerPrice))
            {
                controlVerticalPositions[ControlRow.TriggerPrice] = yPosition;
                yPosition += spacing;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Limit))
            {
                controlVerticalPositions[ControlRow.Limit] = yPosition;
                yPosition += spacing;

            }
            // The SL/TP panel sits before the Validity row in this form, but after the Slider row
            // when the instance is a ModifyOrderWindow, as the later branch shows.
            if (!(this is ModifyOrderWindow))
            {
                LayoutSlTpPanel(secondColumnLoc - 9 - 3, 200, 25, 8, 9, ref yPosition);
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Validity))
            {
                controlVerticalPositions[ControlRow.Validity] = yPosition;
                yPosition += spacing;
            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Price))
            {
                controlVerticalPositions[ControlRow.Price] = yPosition;
                yPosition += spacing + 2;

            }
            if (controlVerticalPositions.ContainsKey(ControlRow.Slider))
            {
                controlVerticalPositions[ControlRow.Slider] = yPosition;
                yPosition += spacing + 6;
            }

            if (this is ModifyOrderWindow)
            {
                LayoutSlTpPanel(secondColumnLoc - 9 - 3, 200, 25, 8, 9, ref yPosition);
            }

            // The group box is sized to its content. y then restarts 6 pixels below it for the
            // panels that sit outside the box.
            mainGroupBox.Height = yPosition + 2;
            yPosition = mainGroupBox.Bottom + 6;

            // The product-type control is shown only in a ModifyOrderWindow whose order's product
            // settings allow a product change. Otherwise it is hidden and takes no height.
            if (this is ModifyOrderWindow && OrderValidator.GetProductSettings(mOrder as Position2).AllowProductChange)
            {
                modifyProductTypeControl.Bounds = new Rectangle(0, yPosition, Width, spacing);
                modifyProductTypeControl.SettingsForErm(9, secondColumnLoc - 9 - 3, secondColumnLoc - 3, 200, 25, 8);
                modifyProductTypeControl.Visible = true;
                yPosition += modifyProductTypeControl.Height;
            }
            else
            {
                modifyProductTypeControl.Visible = false;
            }
            if (PowerOfAttorneyOptions.IsDisplayed() && this is ModifyOrderWindow)
            {
                // The power-of-attorney label and combobox are moved to y = 0 here. This overrides
                // any position the PowerOfAttorney row set inside the group box earlier in this
                // method.
                powerOfAttorneyPanel.Bounds = new Rectangle(0, yPosition, Width, spacing);
                powerOfAttorneyPanel.Visible = true;
                PowerOfAttorneyLabel.Location = new System.Drawing.Point(9, 0);
                PowerOfAttorneyLabel.Height = 22;
                PowerOfAttorneyLabel.Width = 98;
                comboboxPowerOfAttorney.Location = new System.Drawing.Point(valuesColumnOffset - 3, 0);
                comboboxPowerOfAttorney.Width = 200;
                yPosition += spacing + 5;
            }
            else
            {
                powerOfAttorneyPanel.Visible = false;
            }

            if (sltpControl_artificial != null)
            {
                // The editor starts with zero height. After its own UpdateControls lays it out,
                // its Height is added to the running total.
                sltpControl_artificial.Bounds = new System.Drawing.Rectangle(0, yPosition, Width, 0);
                sltpControl_artificial.UpdateControls(sltpFunctionAllowed, UseSltpFunction, sltpAllowed, sltpRelativeAllowed, 9, secondColumnLoc - 9 - 3, secondColumnLoc - 3, 200, 25, 8);
                yPosition += sltpControl_artificial.Height;
            }
        

            // The form's height ends up as the total of every visible block, and mainForm_resize
            // is given the same size.
            Height = yPosition;

            mainForm_resize(new Size(Width, yPosition));
        }

        /// <summary>
        /// Updates all controls languages
        /// </summary>
        public override void Localize()
        {
            InstrumentLabel.Text = Localization.GetString("screen.modifyOrder.instrument");
            RouteLabel.Text = Localization.GetString("screen.modifyOrder.route");
            OperationLabel.Text = Localization.GetString("screen.modifyOrder.operation");
            LeverageLabel.Text = Localization.GetString("screen.modifyOrder.leverage");
            AmountLabel.Text = Localization.GetString("screen.modifyOrder.amount");
            MaxVisibleCheckbox.Text = Localization.GetString("screen.modifyOrder.disclosedQty");
            NameMarketPrice.Text = Localization.GetString("screen.modifyOrder.market_price");
            mainGroupBox.Text = Localization.GetString("screen.modifyOrder.Main parameters");
            // The power-of-attorney caption gets a trailing colon except in a ModifyOrderWindow.
            PowerOfAttorneyLabel.Text = Localization.GetString("panel.newOrderEntry.PowerOfAttorney") + (this is ModifyOrderWindow ? "" : ":");
            if (sltpControl_artificial != null)
            {
                sltpControl_artificial.Localize();
            }
            modifyProductTypeControl?.Localize();
            ToolTipManager.GetInstance().SetToolTip(comboboxPowerOfAttorney, Localization.GetString("panel.newOrderEntry.PowerOfAttorney.descr"), false, false);
        }

        /// <summary>
        /// Runs on every timer tick. The trigger price refresh happens only once after each
        /// received Quote1Message, because the flag set in newQuote is cleared here.
        /// </summary>
        public override void Tick()
        {
            if (sltpControl_artificial != null)
            {
                sltpControl_artificial.Tick();
            }

            if (isNewDataQuote)
            {
                updateQuoteAndPriceOffsetTicks();

                isNewDataQuote = false;
            }

            modifyProductTypeControl?.Tick();
        }

        /// <summary>
        /// Returns the editor's CheckSLTPOrderParams result when an editor exists and at least one
        /// of the three SL/TP permissions is set. Otherwise it returns null.
        /// </summary>
        public string ValidateSLTPParams()
        {
            if (sltpControl_artificial != null)
            {
                if (sltpAllowed || sltpRelativeAllowed || sltpFunctionAllowed)
                {
                    return sltpControl_artificial.CheckSLTPOrderParams();
                }
            }

            return null;
        }

        /// <summary>
        /// The disclosed amount is validated on the UI thread only when its row is not hidden and
        /// its input is enabled. Submission then requires a valid price, a valid disclosed value
        /// when that check ran, and a valid product type when a product change is checked and
        /// allowed. It also requires a correct SL when SL is enabled and a correct TP when TP is
        /// enabled. With no editor, only the first three checks count.
        /// </summary>
        public bool CanSubmit()
        {
            bool res = !Localization.IsHidden("screen.modifyOrder.disclosedQty") && MaxVisibleValue.Enabled;
            if (res)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(ValidateDisclosedValue));
                }
                else
                {
                    ValidateDisclosedValue();
                }
            }
            bool correctParameters = _priceConfigurationControl.PriceControl.CorrectValue && (MaxVisibleValue.IsValueValid() || !res);
            Position2 position = mOrder as Position2;
            if (position != null && ModifyProductChecked && OrderValidator.GetProductSettings(position).AllowProductChange)
            {
                correctParameters = correctParameters && modifyProductTypeControl.Correct;
            }

            if (sltpControl_artificial == null)
            {
                return correctParameters;
            }
            if (correctParameters)
            {
                if (!sltpControl_artificial.SlEnabled || sltpControl_artificial.SlCorrect)
                {
                    return !sltpControl_artificial.TpEnabled || sltpControl_artificial.TpCorrect;
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputes offsets before toggling the legs, so a leg being enabled already holds its
        /// new value. A zero tickOffset disables each selected leg; for example, selecting TP with
        /// offset 0 turns TP off. ModifyOrder runs only when at least one leg was selected.
        /// </summary>
        public void ApplyQuickSLTP(QuickSlTpParams isQuickSLTPParams, int tickOffset)
        {
            bool slSelected = isQuickSLTPParams.IsSlSelected();
            bool tpSelected = isQuickSLTPParams.IsTpSelected();
            UpdateSLTPOffsets(slSelected, tpSelected, tickOffset);
            if (slSelected)
            {
                sltpControl_artificial.SlEnabled = tickOffset != 0;
            }
            if (tpSelected)
            {
                sltpControl_artificial.TpEnabled = tickOffset != 0;
            }
            if (slSelected || tpSelected)
            {
                ModifyOrder(false);
            }
        }

        /// <summary>
        /// Builds the editor's default-offset table and an SL/TP holder. Offsets start from the
        /// symbol's settings, then the quick tickOffset or the existing stop and take-profit orders
        /// of a Position2 replace them. When there are no symbol settings the table stays empty,
        /// and only the holder is applied.
        /// </summary>
        protected void UpdateSLTPOffsets(bool slSelected, bool tpSelected, int tickOffset)
        {
            Dictionary<string, ParameterHolder> RelativeDescriptions =
                new Dictionary<string, ParameterHolder>();

            SymbolSettings settingsTableData = AppContext.GetCurrent().GetSettings().
                                                       GetUserSettings().GetSymbolSettings(
                                                       mOrder.GetInstrument());

            Order2 limitOrderPosition = mOrder as Order2;
            Position2 sl_orderPosition = mOrder as Position2;

            ISlTpHolder slTpHolder;
            if (settingsTableData != null)
            {
                RelativeDescriptions.Add("SL_DEFAULT_OFFSET_TICKS", new ParameterHolder());
                RelativeDescriptions.Add("TP_DEFAULT_OFFSET_TICKS", new ParameterHolder());
                RelativeDescriptions.Add("Price", new ParameterHolder());

                decimal slOffTicks = settingsTableData.GetSlDefaultOffsetTicks();
                decimal? sllOffTicks = null;
                decimal tpOffTicks = settingsTableData.GetTpDefaultOffsetTicks();

                // For a Position2 the operation is flipped, so the price context is built from the
                // opposite operation's spread.
                int operationType = Operation;
                if (sl_orderPosition != null)
                {
                    operationType = Operation == 10000 ? 10001 : 10000;
                }

                Quote1Message quote1 = mOrder.Symbol.LastQuote;

                decimal defaultPriceDepthInTicks = 0;
                // Default price depth uses the order's second price, except for type 10073, which
                // uses its main price.
                if (limitOrderPosition != null)
                {
                    defaultPriceDepthInTicks = limitOrderPosition.GetOrderType() != 10073 ?
                            (decimal)limitOrderPosition.GetPrice2()
                            : (decimal)limitOrderPosition.GetPrice();
                }

                // Missing quotes give zero bid and ask offsets. For type 10034 the order price in
                // this context is the negotiated stop-loss price rather than the raw price.
                OrderContext old_values = new OrderContext
                {
                    IsBuy = operationType == 10000,
                    BidOffset = quote1 != null ? (decimal)Utils.FormatToTickSize(quote1.BidSpread(
                        mOrder.GetAccount(), mOrder.GetInstrument(), true), 0d) : decimal.Zero,
                    AskOffset = quote1 != null ? (decimal)Utils.FormatToTickSize(quote1.AskSpread(
                        mOrder.GetAccount(), mOrder.GetInstrument(), true), 0d) : decimal.Zero,
                    OrderPrice = limitOrderPosition != null && limitOrderPosition.GetOrderType() == 10034 ?
                        Utils.NegotiatedPriceForStopLoss(
                            limitOrderPosition.GetInstrument(),
                            limitOrderPosition.GetAccount(),
                            limitOrderPosition.GetOperation(),
                            limitOrderPosition.GetPrice())
                            : (decimal)mOrder.GetPrice(),
                    DefaultPriceDepth = defaultPriceDepthInTicks,
                    AdvancedParams = null
                };

                // Starts from the order's own price. It is replaced by the rule's calculated price
                // when a rule exists for the order type, which is 0 for a Position2.
                decimal orderPrice = (decimal)mOrder.GetPrice();
                IInstrumentRule rule = AppContext.GetCurrent().Terminal.Rules.GetRule(limitOrderPosition?.GetOrderType() ?? 0);
                if (rule != null)
                {
                    orderPrice = rule.CalculatePrice(old_values);
                }

                // This is the reference price that offsets from existing stop and take-profit
                // orders are measured from. A Position2 uses its own price, type 10033 uses the
                // second price, and other orders use orderPrice.
                decimal relativeFieldDataPrice;
                if (isStopLoss)
                {
                    relativeFieldDataPrice = (decimal)Utils.FormatToTickSize(sl_orderPosition.GetPrice(), 0d);
                }
                else
                {
                    relativeFieldDataPrice = limitOrderPosition != null && limitOrderPosition.GetOrderType() == 10033 ?
                        (decimal)Utils.FormatToTickSize(limitOrderPosition.GetPrice2(), 0d) : orderPrice;
                }

                // A quick SL selection sets the SL offset directly. The stop-limit offset becomes
                // tickOffset plus Utils.SlllDefaultOffsetTicks when the order has a stop-loss
                // limit or SLL is always visible. For example, an offset of 10 and a default of 5
                // give 15.
                if (slSelected)
                {
                    slOffTicks = tickOffset;
                    if (mOrder.HasStopLossLimit || Utils.SlllAlwaysVisible)
                    {
                        sllOffTicks = (decimal)(tickOffset + Utils.SlllDefaultOffsetTicks);
                    }
                }
                else if (sl_orderPosition?.GetStopLossOrder() != null)
                {
                    // A trailing stop measures from its trigger price instead of the position
                    // price. The reference is rounded to the instrument's point size before any
                    // ticks are counted.
                    decimal reverseSL = relativeFieldDataPrice;
                    if (sl_orderPosition.HasSlTrailingStop)
                    {
                        reverseSL = (decimal)Utils.FormatToTickSize(sl_orderPosition.GetTriggerPrice(), 0d);
                    }
                    reverseSL = sl_orderPosition.GetInstrument().RoundPriceToNearestPointSize((double)reverseSL);
                    if (sl_orderPosition.HasStopLossLimit)
                    {
                        // For a stop-limit order, SL ticks span from the reference to the stop's
                        // second price, and SLL ticks span from that second price to the stop's
                        // main price. SLL is negated when the main price lies above the second
                        // price for operation 10000, or below it for 10001.
                        decimal oldstoploss = (decimal)sl_orderPosition.GetStopLossOrder().GetPrice2();
                        decimal oldstopprice = (decimal)sl_orderPosition.GetStopLossOrder().GetPrice();
                        slOffTicks = sl_orderPosition.GetInstrument().CaclulateTicks((double)reverseSL, oldstoploss - reverseSL, true);
                        sllOffTicks = sl_orderPosition.GetInstrument().CaclulateTicks((double)oldstoploss, oldstopprice - oldstoploss, true);

                        if (sl_orderPosition.GetOperation() == 10000 && oldstopprice > oldstoploss)
                        {
                            sllOffTicks = -sllOffTicks;
                        }
                        else if (sl_orderPosition.GetOperation() == 10001 && oldstopprice < oldstoploss)
                        {
                            sllOffTicks = -sllOffTicks;
                        }
                    }
                    else
                    {
                        // Without a limit leg, SL ticks come from the stop price minus the
                        // reference. The result is negated for a positive difference on operation
                        // 10000 and a negative difference on 10001.
                        decimal previousStopSellPrice = (decimal)sl_orderPosition.GetStopLossOrder().GetPrice() - reverseSL;
                        slOffTicks = sl_orderPosition.GetInstrument().CaclulateTicks((double)reverseSL, previousStopSellPrice, true);
                        if (sl_orderPosition.GetOperation() == 10000 && previousStopSellPrice > decimal.Zero)
                        {
                            slOffTicks = -slOffTicks;
                        }
                        else if (sl_orderPosition.GetOperation() == 10001 && previousStopSellPrice < decimal.Zero)
                        {
                            slOffTicks = -slOffTicks;
                        }
                    }
                }

                if (tpSelected)
                {
                    tpOffTicks = tickOffset;
                }
                else if (sl_orderPosition?.GetTakeProfitOrder() != null)
                {
                    // The take-profit offset uses the same rule as SL with the signs reversed. A
                    // negative difference is negated for operation 10000, and a positive one for
                    // 10001.
                    decimal takeProfitDifference = (decimal)sl_orderPosition.GetTakeProfitOrder().GetPrice() - relativeFieldDataPrice;
                    tpOffTicks = mOrder.GetInstrument().CaclulateTicks((double)relativeFieldDataPrice, takeProfitDifference, true);
                    if (sl_orderPosition.GetOperation() == 10000 && takeProfitDifference < decimal.Zero)
                    {
                        tpOffTicks = -tpOffTicks;
                    }
                    else if (sl_orderPosition.GetOperation() == 10001 && takeProfitDifference > decimal.Zero)
                    {
                        tpOffTicks = -tpOffTicks;
                    }
                }

                RelativeDescriptions["SL_DEFAULT_OFFSET_TICKS"].Value = slOffTicks;
                RelativeDescriptions["TP_DEFAULT_OFFSET_TICKS"].Value = tpOffTicks;
                // A Position2 stores its formatted position price and other orders store
                // orderPrice. The SLL entry is added only when a stop-limit offset was derived.
                RelativeDescriptions["Price"].Value = isStopLoss ?
                    (decimal)Utils.FormatToTickSize(sl_orderPosition.GetPrice(), 0d) : orderPrice;
                if (sllOffTicks.HasValue)
                {
                    RelativeDescriptions.Add("SLL_DEFAULT_OFFSET_TICKS", new ParameterHolder());
                    RelativeDescriptions["SLL_DEFAULT_OFFSET_TICKS"].Value = sllOffTicks.Value;
                }
            }

            // The holder stays null for a Position2. For other orders it snapshots the current SL,
            // SLL and TP values with their states, and quick mode may overwrite them.
            slTpHolder = null;
            if (!isStopLoss)
            {
                slTpHolder = new ISlTpHolder
                {
                    SL = limitOrderPosition.GetSlValue(),
                    SLL = limitOrderPosition.GetSllValue(),
                    SlState = limitOrderPosition.GetSlState(),
                    TP = limitOrderPosition.GetTpValue(),
                    TpState = limitOrderPosition.GetTpState()
                };

                if (quickParams.IsQuickMode())
                {
                    // Quick values are written in relative ticks when relative SL is stored and
                    // enabled, when the holder is forced, or for type 10034. Otherwise they become
                    // absolute prices.
                    bool all = slTpHolder.HasRelativeSl() && Utils.IsRelativeSltpEnabled() ||
                        slTpHolder.IsForced() ||
                        limitOrderPosition.GetOrderType() == 10034;
                    if (tpSelected)
                    {
                        if (all)
                        {
                            slTpHolder.TP = tickOffset;
                            slTpHolder.TpState = AccountState.Relative;
                        }
                        else
                        {
                            // The absolute TP is the order price plus the tick offset for
                            // operation 10000 and minus it otherwise; the SL below uses the
                            // opposite sign. For example, offset 20 on 10000 gives TP at
                            // CalculatePrice(price, 20) and SL at CalculatePrice(price, -20).
                            slTpHolder.TP = (double)mOrder.Symbol
                                        .CalculatePrice(mOrder.GetPrice(), (decimal)(tickOffset *
                                            (mOrder.GetOperation() == 10000 ? 1 : -1)), true);
                            slTpHolder.TpState = AccountState.Absolute;
                        }
                    }

                    if (slSelected)
                    {
                        if (all)
                        {
                            slTpHolder.SL = tickOffset;
                            slTpHolder.SlState = AccountState.Relative;

                            if (mOrder.HasStopLossLimit || Utils.SlllAlwaysVisible)
                            {
                                slTpHolder.SLL = Utils.SlllDefaultOffsetTicks;
                            }
                        }
                        else
                        {
                            slTpHolder.SL = (double)mOrder.Symbol
                                        .CalculatePrice(mOrder.GetPrice(), (decimal)(tickOffset *
                                            (mOrder.GetOperation() == 10000 ? -1 : 1)), true);
                            slTpHolder.SlState = AccountState.Absolute;
                            if (mOrder.HasStopLossLimit || Utils.SlllAlwaysVisible)
                            {
                                // The absolute stop-limit price is the new SL shifted by
                                // Utils.SlllDefaultOffsetTicks.
                                slTpHolder.SLL = (double)mOrder.Symbol
                                    .CalculatePrice(slTpHolder.SL,
                                        (decimal)Utils.SlllDefaultOffsetTicks, true);
                            }
                        }
                    }
                }
            }

            // The editor receives the table before ApplySlTpDefaults runs, so its relative fields
            // and the applied defaults come from the same values.
            if (sltpControl_artificial != null)
            {
                sltpControl_artificial.SetRelativeDescriptions(RelativeDescriptions);
            }
            ApplySlTpDefaults(
                RelativeDescriptions,
                mOrder.GetInstrument(),
                ApplyControlsParametersTableMethod.RelativeControlsValueChanged,
                slTpHolder
            );
        }

        /// <summary>
        /// Copies the four editability flags from the validator's result. Each key must be present,
        /// or the dictionary indexer throws KeyNotFoundException during construction.
        /// </summary>
        private void CheckEditingAllows()
        {
            Dictionary<string, bool> allowingData = 
                    OrderValidator.GetEditableParams(mOrder, _isByGroup);

            allowModifyOrderType = allowingData["allowModifyOrderType"];
            allowModifyAmount = allowingData["allowModifyAmount"];
            allowModifyPrice = allowingData["allowModifyPrice"];
            allowModifyTif = allowingData["allowModifyTif"];
        }

        /// <summary>
        /// Fills the price label. Populate calls it with the last valid quote, and newQuote calls
        /// it on the UI thread. A Position2 shows its trigger price only when activated and not
        /// NaN, and shows N/A otherwise. Other orders show the bid for operation 10001 and the ask
        /// for all others. Non-Quote1 messages leave both spreads at 0.
        /// </summary>
        private void updateQuotesFromData(QuoteMessage message)
        {
            if (message == null)
            {
                return;
            }

            double BidSpread = 0, OfferSpread = 0;

            if (message.Code == MessageCode.Quote1)
            {
                Quote1Message quote1Message = (Quote1Message)message;

                BidSpread = quote1Message.BidSpread(mOrder.GetAccount(), mOrder.Symbol, true);
                OfferSpread = quote1Message.AskSpread(mOrder.GetAccount(), mOrder.Symbol, true);
            }

            Position2 position = mOrder as Position2;
            if (position != null)
            {
                if (position.IsActivated && !double.IsNaN(position.GetTriggerPrice()))
                {
                    OrderPriceValueLabel.Text = position.GetInstrument().formatPrice(position.GetTriggerPrice(), true); 
                    return;
                }
                OrderPriceValueLabel.Text = Localization.GetString("general.N_A");
                return;
            }
            if (mOrder.GetOperation() == 10001)
            {
                OrderPriceValueLabel.Text = mOrder.Symbol.formatPrice(BidSpread, true);
                return;
            }
            OrderPriceValueLabel.Text = mOrder.Symbol.formatPrice(OfferSpread, true);
        }

        protected virtual void jbInit()
        {
            // The base controls are initialized first. The SL/TP editor is created last, so it is
            // added to Controls after the three panels.
            InitializeBase();
            OrderPriceValueLabel = new AdvancedLabel();
            
            //  
            // mainGroupBox
            //  
            mainGroupBox = new BorderedPanel();
            mainGroupBox.AutoSize = false;
            mainGroupBox.Location = new System.Drawing.Point(0, 0);
            mainGroupBox.Name = "mainGroupBox";
            mainGroupBox.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            mainGroupBox.Size = new System.Drawing.Size(342, 252);
            mainGroupBox.TabIndex = 34;
            // This caption is a placeholder that Localize replaces.
            mainGroupBox.Text = "Main parameters";
            this.Controls.Add(mainGroupBox);
            // 
            // modifyProductTypeControl
            //
            modifyProductTypeControl = new ProductTypeControl();
            modifyProductTypeControl.AutoSize = false;
            modifyProductTypeControl.Name = "modifyProductTypeControl";
            modifyProductTypeControl.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            modifyProductTypeControl.TabIndex = 34;
            modifyProductTypeControl.Text = "modifyProductType";
            this.Controls.Add(modifyProductTypeControl);
            // 
            // powerOfAttorneyPanel
            //  
            powerOfAttorneyPanel = new BorderedPanel();
            powerOfAttorneyPanel.AutoSize = false;
            powerOfAttorneyPanel.Location = new System.Drawing.Point(0, 0);
            powerOfAttorneyPanel.Name = "powerOfAttorneyPanel";
            powerOfAttorneyPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            powerOfAttorneyPanel.Size = new System.Drawing.Size(342, 252);
            powerOfAttorneyPanel.TabIndex = 34;
            powerOfAttorneyPanel.Text = "powerOfAttorney";
            this.Controls.Add(powerOfAttorneyPanel);
            // 
            // NameMarketPrice
            // 
            NameMarketPrice = new AdvancedLabel();
            NameMarketPrice.CustomBackColor = System.Drawing.Color.Empty;
            NameMarketPrice.CustomForeColor = System.Drawing.Color.Empty;
            NameMarketPrice.CustomShadowColor = System.Drawing.Color.Empty;
            NameMarketPrice.Location = new System.Drawing.Point(3, 110);
            NameMarketPrice.Name = "marketPriceLabel";
            NameMarketPrice.ShowToolTip = false;
            NameMarketPrice.Size = new System.Drawing.Size(100, 25);
            NameMarketPrice.TabIndex = 9;
            NameMarketPrice.Text = "NameMarketPrice";
            NameMarketPrice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            NameMarketPrice.TextAlignment = System.Drawing.StringAlignment.Near;
            NameMarketPrice.TextLineAlignment = System.Drawing.StringAlignment.Center;

            // 
            // RouteLabel
            // 
            RouteLabel = new AdvancedLabel();
            RouteLabel.ShowToolTip = false;
            RouteLabel.Size = new System.Drawing.Size(100, 25);
            RouteLabel.Text = "routeName";
            RouteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            RouteLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            RouteLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;

            // 
            // OrderNumberValueLabel
            // 
            OrderNumberValueLabel = new AdvancedLabel();
            OrderNumberValueLabel.Name = "orderNumberValue";
            OrderNumberValueLabel.ShowToolTip = false;
            OrderNumberValueLabel.Size = new System.Drawing.Size(220, 25);
            OrderNumberValueLabel.Text = "<Instrument>";
            OrderNumberValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            OrderNumberValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            OrderNumberValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // OrderNumberLabel
            //
            OrderNumberLabel = new AdvancedLabel();
            OrderNumberLabel.Name = "orderNumberLabel";
            OrderNumberLabel.ShowToolTip = false;
            OrderNumberLabel.Size = new System.Drawing.Size(100, 25);
            OrderNumberLabel.Text = "Order number";
            OrderNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            OrderNumberLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            OrderNumberLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // OperationLabel
            // 
            OperationLabel = new AdvancedLabel();
            OperationLabel.Name = "operationLabel";
            OperationLabel.ShowToolTip = false;
            OperationLabel.Size = new System.Drawing.Size(100, 25);
            OperationLabel.Text = "NameOperation";
            OperationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            OperationLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            OperationLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // LeverageLabel
            // 
            LeverageLabel = new AdvancedLabel();
            LeverageLabel.Name = "leverageLabel";
            LeverageLabel.ShowToolTip = false;
            LeverageLabel.Size = new System.Drawing.Size(100, 25);
            LeverageLabel.Text = "Leverage";
            LeverageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LeverageLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            LeverageLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // productTypeValueLabel
            // 
            ProductTypeValueLabel = new AdvancedLabel();
            ProductTypeValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            ProductTypeValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            ProductTypeValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ProductTypeValueLabel.Location = new System.Drawing.Point(119, 44);
            ProductTypeValueLabel.Name = "productTypeValue";
            ProductTypeValueLabel.ShowToolTip = false;
            ProductTypeValueLabel.Size = new System.Drawing.Size(200, 25);
            ProductTypeValueLabel.TabIndex = 30;
            ProductTypeValueLabel.Text = "productTypeValue";
            ProductTypeValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            ProductTypeValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            ProductTypeValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            //
            // InstrumentValueLabel
            //
            
            InstrumentValueLabel = new AdvancedLabel();

            // Several value labels are created without position or size. UpdateControls places
            // them, and Populate sets their text.
            InstrumentValueLabel.WordWrap = false;
            InstrumentValueLabel.Width = 200;
            //
            // RouteNameValueLabel
            //
            
                RouteNameValueLabel = new AdvancedLabel();
            
            RouteNameValueLabel.WordWrap = false;
            //
            // OperationValueLabel
            //
            
                OperationValueLabel = new AdvancedLabel();
            
            //
            // LeverageValueLabel
            //
            
                LeverageValueLabel = new AdvancedLabel();
            //
            // AmountValueLabel
            //
            
                AmountValueLabel = new AdvancedLabel();
            this.InitializeSLTPControl();
        }

        /// <summary>
        /// Registers each visible row with a placeholder y of 0. The order of these Add calls does
        /// not decide vertical order; UpdateControls walks rows in its own fixed sequence.
        /// Dictionary.Add throws on a duplicate key, so this must run only once per instance. Route
        /// is skipped in hide-route mode, Leverage when the order has none, the disclosed row when
        /// its localization key is hidden, and Product type for ProductType.NONE.
        /// </summary>
        protected virtual void AddStaticControls()
        {

            mainGroupBox.Controls.Add(InstrumentLabel);
            mainGroupBox.Controls.Add(InstrumentValueLabel);
            controlVerticalPositions.Add(ControlRow.Instrument, 0);

            if (!mOrder.Symbol.IsHideRouteMode)
            {
                mainGroupBox.Controls.Add(RouteNameValueLabel);
                mainGroupBox.Controls.Add(RouteLabel);
                controlVerticalPositions.Add(ControlRow.Route, 0);
            }

            mainGroupBox.Controls.Add(OperationLabel);
            mainGroupBox.Controls.Add(OperationValueLabel);
            controlVerticalPositions.Add(ControlRow.Operation, 0);

            if (mOrder.GetLeverage().HasValue)
            {
                this.mainGroupBox.Controls.Add(this.LeverageLabel);
                this.mainGroupBox.Controls.Add(this.LeverageValueLabel);
                controlVerticalPositions.Add(ControlRow.Leverage, 0);
            }

            mainGroupBox.Controls.Add(OrderNumberLabel);
            mainGroupBox.Controls.Add(OrderNumberValueLabel);
            controlVerticalPositions.Add(ControlRow.OrderNumber, 0);

            mainGroupBox.Controls.Add(AmountLabel);
            mainGroupBox.Controls.Add(AmountValueLabel);
            controlVerticalPositions.Add(ControlRow.Amount, 0);

            if (!Localization.IsHidden("screen.modifyOrder.disclosedQty"))
            {
                mainGroupBox.Controls.Add(MaxVisibleCheckbox);
                controlVerticalPositions.Add(ControlRow.DisclosedVolume, 0);
            }

            if (mOrder.ProductType != ProductType.NONE)
            {
                mainGroupBox.Controls.Add(ProductTypeLabel);
                mainGroupBox.Controls.Add(ProductTypeValueLabel);
                controlVerticalPositions.Add(ControlRow.ProductType, 0);
            }
        }

        /// <summary>
        /// Each read builds a new context from mOrder, advancedParams and the current permission
        /// flags. It reads sltpControl_artificial.IsRelativeMode, so the editor must exist before
        /// this property is used.
        /// </summary>
        protected override OrderContext OrderTypeAdvancedParams
        {
            get
            {
                OrderContext orderContext = new OrderContext
                {
                    MainSymbol = mOrder.GetInstrument(),
                    MainAccount = mOrder.GetAccount(),
                    Operation = mOrder.GetOperation(),
                    IsQuickEntry = false,
                    AdvancedParams = advancedParams,
                    IsRelativeSltp = sltpControl_artificial.IsRelativeMode
                };
                orderContext.SetSltpAllowed(IsSltpAllowed);
                orderContext.SetUsePlusMinus(UsePlusMinus);
                orderContext.SetVisiblePlusMinus(VisiblePlusMinus);
                orderContext.SetSltpRelativeAllowed(IsSltpRelativeAllowed);
                orderContext.SetUseSltpFunction(UseSltpFunction);
                orderContext.SetPanelType(OrderEntryPanelType);
                return orderContext;
            }
        }


        /// <summary>
        /// Computes from the orderAmount field. Lots are multiplied by the instrument's LotSize
        /// unless settings operate by final quantity, with the product rounded through decimal; for
        /// example, 2.5 lots at LotSize 1000 give 2500. PriceFormatter formats the amount when
        /// symbol info exists; otherwise the raw number is returned.
        /// </summary>
        private string GetAmountStringWithProductType(double OrderAllAmount, SessionSettings settings)
        {
            double amount = 0;
            if (!settings.IsOperateByFinalQty())  
            {
                amount = (double)(decimal)(orderAmount * mOrder.GetInstrument().LotSize);
            }
            else
            {
                amount = orderAmount;
            }

            if (mOrder != null && mOrder.GetSymbolInfo() != null)
            {
                return PriceFormatter.FormatVolume(mOrder.Symbol, amount, settings.IsOperateByFinalQty(), mOrder.ProductType);
            }
            else
            {
                return amount.ToString();
            }
        }

        /// <summary>
        /// Does nothing before the window handle exists and re-invokes itself synchronously from
        /// other threads. While block is true, the main group and the SL/TP editor are disabled and
        /// isAttemptStarted records the attempt.
        /// </summary>
        private void OrderWillBeFilled(bool block)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    OrderWillBeFilled(block);
                });
                return;
            }
            isAttemptStarted = block;

            mainGroupBox.Enabled = !block;
            sltpControl_artificial.Enabled = !block;
        }
        /// <summary>
        /// Re-enables the inputs and then raises CloseForm, so every completed or failed
        /// ModifyOrderAsync closes the form.
        /// </summary>
        protected void UnblockForm()
        {
           OrderWillBeFilled(false);
            RaiseCloseForm();
        }

        /// <summary>
        /// Reapplies every themed color. The operation color is reset only for 10000 and 10001, and
        /// Refresh repaints the form immediately.
        /// </summary>
        public virtual void ThemeChanged()
        {
            this.BackColor = AppStyle.GetInstance().Settings.Colors.Window_BackgroundColor;
            OrderPriceValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            OrderNumberValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.ContentColor;
            OrderNumberValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            AmountValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.ContentColor;
            AmountValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            ProductTypeValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.ContentColor;
            ProductTypeValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            ProductTypeLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            ProductTypeValueLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            if (mOrder != null)
            {
                if (mOrder.GetOperation() == 10000)
                {
                    OperationValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.BuyColor;
                }
                else if (mOrder.GetOperation() == 10001)
                {
                    OperationValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.SellColor;
                }
            }
            OperationValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            InstrumentValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.ContentColor;
            InstrumentValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            RouteNameValueLabel.CustomForeColor = AppStyle.GetInstance().Settings.Colors.ContentColor;
            RouteNameValueLabel.CustomShadowColor = AppStyle.GetInstance().Settings.Colors.ContentShadowColor;
            OrderNumberValueLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            OrderNumberLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            InstrumentLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            InstrumentValueLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            RouteLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            RouteNameValueLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            OperationLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            OperationValueLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            LeverageLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            LeverageValueLabel.BackColor = AppStyle.GetInstance().Settings.Colors.Window_InfoAreaColor;
            if (sltpControl_artificial != null)
            {
                sltpControl_artificial.ThemeChanged();
            }
            modifyProductTypeControl?.ThemeChanged();
            this.Refresh();
        }

        /// <summary>
        /// Handling is deferred to a worker until any in-flight submit has released the
        /// semaphore, so a status change is not shown mid-submit. Quick-mode edits close silently.
        /// Any other status change is reported as cancelled or, for every non-cancelled status, as
        /// filled, and the form then closes.
        /// </summary>
        protected void OnOrderStatusChanged(IDataCache sender, Order2 order)
        {
            // Wait(0) tests the semaphore without blocking. When a submit holds it, a worker
            // blocks until Execute finishes, releases the slot at once and reruns this method.
            if (!semaphore.Wait(0))
            {
                Task.Run(() =>
                {
                    semaphore.Wait();
                    semaphore.Release();
                    OnOrderStatusChanged(sender, order);
                });
                return;
            }
            semaphore.Release();
            // Only the exact order instance shown in this form counts, compared by reference.
            // After BeginInvoke, the call on the UI thread repeats the semaphore check before
            // showing anything.
            if ((order == mOrder) && !quickParams.IsQuickMode())
            {
                if (this.InvokeRequired)
                {
                    BeginInvoke(new OrderStatusChangedHandler(OnOrderStatusChanged), sender, order);
                    return;
                }

                if (order.GetStatus() == OrderStatus.CANCELLED)
                {
                    AccountDetails2.MessageBox.Show(
                        Localization.GetString("screen.modifyOrder.orderWasCanceledMessage"), 
                        Localization.GetString("screen.modifyOrder.modifyingOrder"));
                }
                else
                {
                    AccountDetails2.MessageBox.Show(
                        Localization.GetString("screen.modifyOrder.orderWasFilledMessage"),
                        Localization.GetString("screen.modifyOrder.modifyingOrder"));
                }
                RaiseCloseForm();
            }
        }
        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        protected void RaiseCloseForm()
        {
            CloseForm?.Invoke();
        }
    }
}
