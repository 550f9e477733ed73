/*
 * Builds the screen that edits one working protective order. Populate fills the order type,
 * duration, bind choices, quantity limits and starting quantities from the order and the account's
 * lot limits, and ModifyOrder reads the controls back into an OrderModifyRequest that it passes to
 * SendModifyOrderAsync. jbInit creates the panel's extra controls and wires their handlers,
 * AddStaticControls puts them in the main group box and registers their rows in rowTops, and
 * UpdateControls moves each present row to the top stored for it. Quantity edits flow from
 * lotsInput into StopLossValue and the disclosed box, whose own changes land in TakeProfitValue,
 * and ModifyOrder sends those two values rather than reading the boxes. The constructor subscribes
 * to the trading cache's OrderRemoved event and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using QuantityEnums;
using Resources;
using TableItems;
using LorbeVik.Cache.Instruments;
using Utils = com.TalnoNor.Trading.util.Utils;
using OrderParams = OrderTypes.OrderTypeBase;
using DataEventHandler = TradeHistory.OrderEventHandler;
// The order book's bind candidates (the account's other working orders and positions on the instrument).
using IOrderBinder = TradeHistory.IOrderBinder;

namespace OrderEntry
{
    public partial class ModifyOrderPanel2 : ModifyOrderPanel
    {
        /// <summary>
        /// Codes compared with GetOrderType and with the selected duration value; they must equal
        /// the codes the order objects and the duration combo items return, or the trailing-stop,
        /// stop, care and disclosed-quantity branches below are skipped.
        /// </summary>
        private const int OrderTypeLimit = 10031;
        private const int OrderTypeStop = 10033;
        private const int OrderTypeTrailingStop = 10034;
        private const int OrderTypeCare = 10077;
        private const int TifGoodTillCancel = 10011;

        public override OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.MODIFY;

        /// <summary>
        /// The null check covers a Position that is not set, since the cast in _modifyOrder then
        /// yields null; the box shows only for care orders on symbols that allow comments.
        /// </summary>
        protected override bool IsCareCommentVisible => _modifyOrder != null && _modifyOrder.GetOrderType() == OrderTypeCare && SelectedSymbol.IsCommentEnabled;
        /// <summary>
        /// The order under edit is the base panel's Position cast to ProtectiveOrder; the cast
        /// throws if Position holds another type.
        /// </summary>
        private OrderTypes.ProtectiveOrder _modifyOrder => (OrderTypes.ProtectiveOrder)Position;

        public ModifyOrderPanel2(OrderTypes.ProtectiveOrder order, CancelRequest cancelRequestObject, bool isByGroup) : base(order, cancelRequestObject, isByGroup)
        {
            // The screen hears when its order leaves the working orders (filled or cancelled). Dispose removes the handler.
            global::Charting.UserSession.Current.GetTradingCache().OrderRemoved += new DataEventHandler(OnOrderChanged);
            // The quantity box is locked out of percent mode before UpdateMaxQuantity recomputes
            // its upper bound.
            lotsInput.LockPercent = QuantityMode.Locked;
            lotsInput.UpdateMaxQuantity();
        }

        /// <summary>
        /// Does nothing unless applyControlsParams is true, so a call with only
        /// updateToDefaultValue set leaves the controls as they are; when true, the parameter table
        /// for the current account, instrument, order type and product type is applied.
        /// </summary>
        protected override void UpdateQuantityStyle(DefaultValueUpdate updateToDefaultValue = DefaultValueUpdate.NONE, bool applyControlsParams = false)
        {
            if(applyControlsParams)
            {
                ApplyControlsParamsTable(CreateParamSettings(OrderEntryState.AccountName, OrderEntryState.Instrument, OrderEntryState.OrderType, OrderEntryState.ProductType), updateToDefaultValue);
            }
        }

        /// <summary>
        /// While a cancel request is still active this only flags ModifyRequested on it and returns
        /// without building a request. Otherwise every value is taken from the controls, the order
        /// or the stored quantity fields, and any exception while building the request is shown in
        /// an error dialog instead of propagating.
        /// </summary>
        public override void ModifyOrder(bool showConfirm = true)
        {
            if(CancelRequestObject != null && CancelRequestObject.IsActive())
            {
                CancelRequestObject.ModifyRequested = true;
                return;
            }

            try
            {
                var modifyParam = new OrderModifyRequest(_modifyOrder, PlacedFrom);
                // Populate stores the raw order type code in the label's Tag; the unboxing cast
                // throws if Tag is null or not an int, and the catch below reports it.
                modifyParam.SetOrderType((int)orderTypeValueLabel.Tag);
                modifyParam.SetByGroup(IsByGroup);
                // Open price and trigger type are copied from the existing order, not read from
                // the controls.
                modifyParam.SetOpenPrice(_modifyOrder.GetOpenPrice());
                modifyParam.Trigger = _modifyOrder.TriggerType;
                // With no advanced order type selected the advanced value is 0.
                modifyParam.SetAdvancedValue(advancedOrderType?.GetPriceValue(OrderTypeAdvancedParams) ?? 0d);
                // For trailing stops the request's own trailing distance is converted to ticks for
                // the selected symbol, account and operation and stored in TrailingStop.
                if(modifyParam.GetOrderType() == OrderTypeTrailingStop)
                {
                    modifyParam.TrailingStop = (double)Utils.TicksFromRoundedOffset(SelectedSymbol, SelectedAccount, Operation, (decimal)modifyParam.GetTrailingDistance(), true);
                }
                // The stop price is looked up in the advanced parameter list by the property name
                // StopPrice.
                modifyParam.SetStopPrice(global::OrderTypes.OrderTypeBase.GetPropertyValue(advancedParamList, "StopPrice"));
                // StopLossValue holds the quantity from lotsInput; Populate and
                // LotsInput_ValueChanged store it there.
                decimal orderQty = StopLossValue;
                // The disclosed quantity sent is the smaller of two values: the entered quantity
                // minus the order's filled quantity (what is left to work), and the disclosed
                // field. For example, entered 10 with 4 filled gives 6; with a disclosed field of
                // 8, 6 is sent.
                // The filled quantity is in lots, so it is taken in units when quantities are shown
                // in units.
                int lotSize = Trading.Orders.LotLimits.GetLotSize(_modifyOrder.Symbol);
                decimal newQty = orderQty - (decimal)_modifyOrder.GetFilledQuantity() * (Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? 1 : lotSize);
                decimal minQty = newQty < TakeProfitValue ? newQty : TakeProfitValue;
                // The request takes quantities in lots, so in unit mode both values are divided by
                // the lot size; with a lot size of 100, an entered 600 and a capped disclosed 200
                // become 6 and 2 lots.
                if(!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                {
                    orderQty = orderQty / lotSize;
                    minQty = minQty / lotSize;
                }
                modifyParam.SetQuantity((double)orderQty);
                modifyParam.SetDisclosedQuantity((double)minQty);
                // Falls back to the order's own duration when no duration item is selected.
                int tif = tiffButtonList.SelectedItem != null ? (int)(tiffButtonList.SelectedItem as Utils.ComboItem).value : _modifyOrder.GetTimeInForce();
                modifyParam.TimeInForce = tif;
                string bindTo;
                // The localized none entry, compared after ToUpper on both sides, is sent as -1;
                // any other entry has every # removed, so #17 is sent as 17.
                bindTo = bindToComboBox.SelectedItem != null ? bindToComboBox.SelectedItem.ToString() : Charting.Localization2.Translate("screen.modifyOrder.[none]");
                if (bindTo.ToUpper() == Charting.Localization2.Translate("screen.modifyOrder.[none]").ToUpper())
                {
                    bindTo = "-1";
                }
                else
                {
                    bindTo = bindTo.Replace("#", "");
                }

                modifyParam.SetBindTo(bindTo);
                modifyParam.SetComment(careCommentTextBox.Text);
                modifyParam.SetOvernight(_modifyOrder.IsOvernight());
                SendModifyOrderAsync(modifyParam, showConfirm);
            }
            catch (Exception ex)
            {
                AdvancedMessageBox.ShowErrorDialog(ex.Message, Charting.Localization2.Translate("screen.modifyOrder.modifyingOrder"));
            }
        }

        /// <summary>
        /// Fills the controls from the order after base.Populate. It rebuilds the bind list from
        /// scratch and resets both quantity boxes each time it runs, and Localize calls it, so a
        /// relocalization discards quantities typed but not sent.
        /// </summary>
        public override void Populate()
        {
            base.Populate();

            orderTypeValueLabel.Text = OrderTypes.OrderTypeMapper.GetOrderTypeName(_modifyOrder.GetOrderType(), null);
            // The Tag keeps the raw type code that ModifyOrder unboxes and sends; the text is only
            // the display name.
            orderTypeValueLabel.Tag = _modifyOrder.GetOrderType();
            PopulateTifs(_modifyOrder.GetOrderType(), _modifyOrder.GetInstrument(), _modifyOrder.GetAccount().ToString(), _modifyOrder.GetTimeInForce(), false);
            tiffButtonList.Enabled = allowModifyTif;
            setMarketPriceButton.Enabled = allowModifyPrice;
            AdvancedOrderEntry.PopulatePowerOfAttorneyCombo(powerOfAttorneyList, SelectedAccount);

            // With connection rules present, the bind label and combo are enabled only when the
            // account may use bound orders and bind modification is not disabled; without rules
            // they keep their earlier state, and the branch below can still disable the combo.
            if (_modifyOrder != null && _modifyOrder.GetConnection() != null && _modifyOrder.GetConnection().Rules != null)
            {
                var permissions = _modifyOrder.GetConnection().Rules;
                bool bindEnabled = permissions.IsAllowed("FUNCTION_BINDEDORDERS", _modifyOrder.GetAccount()) && !permissions.IsAllowed("FUNCTION_DISABLE_BINDORDER_MODIFY");
                bindToLabel.Enabled = bindToComboBox.Enabled = bindEnabled;
            }

            // Index 0 is always the localized none entry, which ModifyOrder turns into -1.
            bindToComboBox.Items.Clear();
            bindToComboBox.Items.Add(Charting.Localization2.Translate("screen.modifyOrder.[none]"));
            // Bind choices come from one of three sources, tried in order: a position the order is
            // already bound to, the OCO group ids of the account's open orders when advanced OCO
            // mode is allowed for the user, or the order book's bind candidates.
            if (TradeHistory.TradeAllowance.IsBindSupported(_modifyOrder.GetInstrument(), _modifyOrder.GetAccount()) && _modifyOrder.GetOwnerCache().OpenOrdersCache.HasBoundOrder(_modifyOrder))
            {
                OrderTypes.Position2 boundOrder = _modifyOrder.GetBoundPosition();
                if (boundOrder != null)
                {
                    bindToComboBox.Items.Add(boundOrder.PositionId);
                    bindToComboBox.SelectedItem = boundOrder.PositionId;
                    // The combo is locked on the existing binding; if GetBoundPosition returns
                    // null the list holds only the none entry and nothing is selected.
                    bindToComboBox.Enabled = false;
                }
            }
            else if (global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_ADVANCED_OCO_MODE"))
            {
                // The set drops duplicate group ids, so orders sharing a group add one entry, and
                // empty ids are skipped below; the order's own group id is collected too, which
                // lets it be selected afterwards.
                var existingLinkedOrderIds = new HashSet<string>();

                foreach (OrderTypes.ProtectiveOrder order in _modifyOrder.GetConnection().OpenOrdersCache.GetOrders())
                {
                    if (order.GetAccount() == _modifyOrder.GetAccount())
                    {
                        existingLinkedOrderIds.Add(order.GetOcoGroupId());
                    }
                }

                foreach (string orderId in existingLinkedOrderIds)
                {
                    if (!string.IsNullOrEmpty(orderId))
                    {
                        bindToComboBox.Items.Add(orderId);
                    }
                }
                // An order with no group id selects the none entry, otherwise its own group id
                // from the list built above.
                if (string.IsNullOrEmpty(_modifyOrder.GetOcoGroupId()))
                {
                    bindToComboBox.SelectedIndex = 0;
                }
                else
                {
                    bindToComboBox.SelectedItem = _modifyOrder.GetOcoGroupId();
                }
            }
            else
            {
                // The open orders cache is cast to IOrderBinder, and the cast throws if the cache
                // does not implement it.
                foreach (string customId in ((IOrderBinder)_modifyOrder.GetConnection().OpenOrdersCache).GetBindCandidates(_modifyOrder, true))
                {
                    bindToComboBox.Items.Add(customId);
                }
                // -1 is the order's marker for no binding, the same value ModifyOrder sends for
                // the none entry.
                if (_modifyOrder.GetBindToId() == "-1")
                {
                    bindToComboBox.SelectedIndex = 0;
                }
                else
                {
                    bindToComboBox.SelectedItem = _modifyOrder.GetBindToId().ToString();
                }
            }

            // Only IsQuantityInLots is read from these settings.
            var offsetMode = Charting.AppContext.Instance.GetSettings();
            int lotSize = Trading.Orders.LotLimits.GetLotSize(_modifyOrder.Symbol);
            // LotLimits returns lots; minAmountInLots keeps the raw minimum, before the filled
            // floor and unit scaling, for the preset lookup below.
            decimal minAmount = (decimal)Trading.Orders.LotLimits.GetMinOrderLots(_modifyOrder.Symbol, _modifyOrder.GetAccount(), _modifyOrder.ProductCategory);
            decimal disclosedMinAmount = (decimal)Trading.Orders.LotLimits.GetMinOrderLots(_modifyOrder.Symbol, _modifyOrder.GetAccount(), _modifyOrder.ProductCategory);
            decimal maxAmount = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(_modifyOrder.Symbol, _modifyOrder.GetAccount(), _modifyOrder.ProductCategory);
            decimal disclosedMaxAmount = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(_modifyOrder.Symbol, _modifyOrder.GetAccount(), _modifyOrder.ProductCategory);
            decimal minAmountInLots = minAmount;
            decimal stepAmount = (decimal)Trading.Orders.LotLimits.GetLotStep(_modifyOrder.GetAccount(), _modifyOrder.Symbol, _modifyOrder.ProductCategory);
            // Both quantity boxes get these decimal places, which depend on whether quantities are
            // shown in lots.
            int digits = Trading.Orders.LotLimits.GetRoundedLotAmount(_modifyOrder.Symbol, offsetMode.IsQuantityInLots, _modifyOrder.ProductCategory, _modifyOrder.GetAccount());

            // The minimum quantity is never below the quantity already filled on the order. For
            // example, with a minimum lot of 1 and 3 filled, the minimum is 3.
            minAmount = Math.Max((decimal)_modifyOrder.GetFilledQuantity(), minAmount);

            // In unit mode the minimum, maximum and step are scaled by the lot size; a minimum of
            // 3 lots and a step of 0.5 with a lot size of 100 become 300 and 50.
            if (!offsetMode.IsQuantityInLots)
            {
                minAmount *= lotSize;
                maxAmount *= lotSize;
                stepAmount *= lotSize;
            }

            lotsInput.SelectedInstrument = Position?.GetInstrument();
            lotsInput.DecimalPlaces = digits;
            lotsInput.Step = stepAmount;
            lotsInput.MaxAllowed = maxAmount;
            lotsInput.MinAllowed = minAmount;
            // The boxes check their range always and compare with no amount of their own (no
            // compared-amount or limit switch in this version's numeric box).

            if (_modifyOrder != null && _modifyOrder.GetInstrument() != null)
            {
                var instr = _modifyOrder.GetInstrument();
                var subInstrumementsList = Charting.AppContext.Instance.GetSettings().GetInstrumentDefaults()
                                  .GetInstrumentSettings(instr);

                // The starting quantity is the smallest preset row in the instrument defaults that
                // is selected and at least the raw minimum lot, or that minimum when no row
                // qualifies; selected presets 0.5, 2 and 5 with a minimum of 1 give 2. Without
                // instrument settings it stays at minAmount, already floored by the filled
                // quantity.
                double idealQty = (double)minAmount;
                if (subInstrumementsList != null)
                {
                    idealQty = subInstrumementsList.GetRows()
                        .Where(l => l.Selected && l.Lots >= (double)minAmountInLots)
                        .Select(l => l.Lots)
                        .DefaultIfEmpty((double)minAmountInLots)
                        .Min();
                }
                // Then rounded to the lot step through AdvancedNumeric.RoundTo.
                idealQty = AdvancedNumeric.RoundTo(idealQty, (double)stepAmount);
                // For accounts that are not tradable the rounded value is scaled by the lot size
                // before InitializeAmount.
                if (!IsAccountTradable)
                {
                    idealQty *= lotSize;
                }
                lotsInput.InitializeAmount(_modifyOrder.GetInstrument(), (decimal)idealQty);
            }

            // The disclosed box shares the quantity box's decimal places and step but takes its
            // own minimum and maximum.
            disclosedQtyNumeric.SetDecimalPlaces(digits);
            disclosedQtyNumeric.SetIncrement(stepAmount);
            disclosedQtyNumeric.SetMaximum(disclosedMaxAmount);
            disclosedQtyNumeric.SetMinimum(disclosedMinAmount);

            // The shown values then come from _minAmount and _disclosedQty, held in lots and
            // scaled by the lot size in unit mode; this replaces the amount InitializeAmount set.
            if (!offsetMode.IsQuantityInLots)
            {
                AdvancedNumeric.SetNumericValue(lotsInput.GetNumeric(), _minAmount * lotSize);
                AdvancedNumeric.SetNumericValue(disclosedQtyNumeric.InnerNumeric, _disclosedQty * lotSize);
            }
            else
            {
                AdvancedNumeric.SetNumericValue(lotsInput.GetNumeric(), _minAmount);
                AdvancedNumeric.SetNumericValue(disclosedQtyNumeric.InnerNumeric, _disclosedQty);
            }

            // Copies the shown values into the fields ModifyOrder reads, so a modify sent without
            // any edit uses them.
            StopLossValue = lotsInput.Quantity;
            TakeProfitValue = disclosedQtyNumeric.GetValue();

            lotsInput.Enabled = allowModifyAmount;
            // The disclosed-quantity rule (018's TradeAllowance.IsDurationAllowed): market or limit orders with a GTC
            // duration, not on options, futures or CFDs outside MCX.
            disclosedQtyNumeric.Enabled = allowModifyAmount && _modifyOrder != null && TradeHistory.TradeAllowance.IsDurationAllowed(_modifyOrder.GetOrderType(), Duration, _modifyOrder.GetInstrument());
            // An order without a comment gives an empty box.
            careCommentTextBox.Text = _modifyOrder?.GetComment() ?? string.Empty;
        }

        /// <summary>
        /// Creates the panel-specific controls and wires their handlers. AddStaticControls later
        /// adds them to the group box and UpdateControls moves them to their rows, so the locations
        /// set here are only starting values.
        /// </summary>
        protected override void jbInit()
        {
            base.jbInit();
            
            // The paint handler fills the header band behind the order number.
            mainGroupBox.Paint += modifyPanel_Paint;

            // BindTo Order
            bindToLabel = new AdvancedLabel();
            bindToLabel.CustomBackColor = Color.Empty;
            bindToLabel.CustomForeColor = Color.Empty;
            bindToLabel.CustomShadowColor = Color.Empty;
            bindToLabel.Location = new Point(3, 198);
            bindToLabel.Name = "bindToLabel";
            bindToLabel.ShowToolTip = false;
            bindToLabel.Size = new Size(100, 22);
            bindToLabel.TabIndex = 17;
            bindToLabel.Text = "NameBindTo";
            bindToLabel.TextAlign = ContentAlignment.MiddleLeft;
            bindToLabel.TextAlignment = StringAlignment.Near;
            bindToLabel.TextLineAlignment = StringAlignment.Center;

            bindToComboBox = new AdvancedComboBox();
            bindToComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            bindToComboBox.DroppedDown = false;
            bindToComboBox.Location = new Point(119, 201);
            bindToComboBox.MaxDisplayedItems = 10;
            bindToComboBox.MaxDropDownWidth = 400;
            bindToComboBox.MinDropDownWidth = 20;
            bindToComboBox.Name = "bindToNumeric";
            bindToComboBox.SelectedIndex = -1;
            bindToComboBox.SelectedItem = null;
            bindToComboBox.Size = new Size(200, 21);
            bindToComboBox.TabIndex = 0;

            orderTypeValueLabel = new AdvancedLabel();
            orderTypeValueLabel.CustomBackColor = Color.Empty;
            orderTypeValueLabel.CustomForeColor = Color.Empty;
            orderTypeValueLabel.CustomShadowColor = Color.Empty;
            orderTypeValueLabel.Location = new Point(119, 44);
            orderTypeValueLabel.Name = "OrderTypeInfo";
            orderTypeValueLabel.ShowToolTip = false;
            orderTypeValueLabel.AutoSize = true;
            orderTypeValueLabel.MinimumSize = new Size(0, 22);
            orderTypeValueLabel.TabIndex = 30;
            orderTypeValueLabel.Text = "OrderType";
            orderTypeValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            orderTypeValueLabel.TextAlignment = StringAlignment.Near;
            orderTypeValueLabel.TextLineAlignment = StringAlignment.Center;

            overnightPictureBox = new AdvancedPictureBox();
            overnightPictureBox.Name = "overnightPictureBox";
            overnightPictureBox.Size = new Size(22, 22);
            overnightPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

            // Holds the market price text and the button that copies it into the order's price
            // field; AddStaticControls adds both to it again.
            marketPricePanel = new Panel();
            marketPricePanel.Controls.Add(marketPriceValue);
            marketPricePanel.Controls.Add(setMarketPriceButton);
            marketPricePanel.Location = new Point(116, 112);
            marketPricePanel.Margin = new Padding(0, 2, 3, 2);
            marketPricePanel.Name = "panel1";
            marketPricePanel.Size = new Size(200, 22);
            marketPricePanel.TabIndex = 35;

            marketPriceValue.Location = new Point(25, 0);
            marketPriceValue.Name = "marketPriceValue";
            marketPriceValue.ShowToolTip = false;
            marketPriceValue.Size = new Size(177, 22);
            marketPriceValue.Text = "";
            marketPriceValue.TextAlign = ContentAlignment.MiddleLeft;
            marketPriceValue.TextAlignment = StringAlignment.Near;
            marketPriceValue.TextLineAlignment = StringAlignment.Center;

            setMarketPriceButton = new AdvancedButton();
            setMarketPriceButton.AccessibleRole = AccessibleRole.PushButton;
            setMarketPriceButton.Checked = false;
            setMarketPriceButton.Cursor = Cursors.Default;
            setMarketPriceButton.DialogResult = DialogResult.None;
            setMarketPriceButton.Group = null;
            setMarketPriceButton.ImageAlign = ContentAlignment.MiddleLeft;
            setMarketPriceButton.ImageCheked = null;
            setMarketPriceButton.Location = new Point(0, 0);
            setMarketPriceButton.MinimumDropDownSize = new Size(0, 0);
            setMarketPriceButton.Name = "SetMarketPriceButton";
            setMarketPriceButton.Size = new Size(22, 21);
            setMarketPriceButton.TabIndex = 11;
            setMarketPriceButton.Tooltip = null;
            setMarketPriceButton.TooltipSubButton = null;
            setMarketPriceButton.Style = AdvancedButtonStyle.Buy;
            // The click copies the market price into the price parameter that fits the order type.
            setMarketPriceButton.Click += SetMarketPriceButton_Click;

            // These handlers keep StopLossValue and TakeProfitValue in step with the two boxes;
            // ModifyOrder sends those values, not the boxes' contents.
            lotsInput.InputValidated += LotsInput_ValueChanged;
            disclosedQtyNumeric.ValueChangedHandler += OnDisclosedQtyChanged;
        }

        /// <summary>
        /// Adds the controls to the main group box and registers each row key in rowTops with a top
        /// of 0. UpdateControls lays out only rows whose keys are present, so a row skipped here
        /// stays out of the layout. The market price and duration rows are always added.
        /// </summary>
        protected override void AddStaticControls()
        {
            base.AddStaticControls();

            mainGroupBox.Controls.Add(marketPriceText);
            mainGroupBox.Controls.Add(marketPricePanel);
            marketPricePanel.Controls.Add(marketPriceValue);
            marketPricePanel.Controls.Add(setMarketPriceButton);
            rowTops.Add(OrderPanelRow.MarketPrice, 0);

            mainGroupBox.Controls.Add(tifLabel);
            mainGroupBox.Controls.Add(tiffButtonList);
            rowTops.Add(OrderPanelRow.Duration, 0);

            // The bind row is added only when binding is permitted for the account, the order is
            // not a group order (HasGroup: it carries a group id) and the localizer has no "bind_to" key.
            if(_modifyOrder.GetConnection().Rules.IsAllowed("FUNCTION_BINDEDORDERS", _modifyOrder.GetAccount()) && !_modifyOrder.HasGroupId() && !Localizer.HasKey("screen.modifyOrder.bind_to"))
            {
                mainGroupBox.Controls.Add(bindToLabel);
                mainGroupBox.Controls.Add(bindToComboBox);
                rowTops.Add(OrderPanelRow.BindTo, 0);
            }

            mainGroupBox.Controls.Add(orderTypeLabel);
            mainGroupBox.Controls.Add(orderTypeValueLabel);
            mainGroupBox.Controls.Add(overnightPictureBox);
            rowTops.Add(OrderPanelRow.OrderType, 0);

            // When amount changes are not allowed only the read-only amount value is added;
            // otherwise the editable quantity, plus the disclosed box when the localizer has no
            // disclosedQty key.
            if (!allowModifyAmount)
            {
                mainGroupBox.Controls.Add(orderAmountValue);
            }
            else
            {
                mainGroupBox.Controls.Add(lotsInput);
                if (!Localizer.HasKey("screen.modifyOrder.disclosedQty"))
                {
                    mainGroupBox.Controls.Add(disclosedQtyNumeric);
                }
            }

            // The power of attorney row is added only when the service reports the feature
            // enabled.
            if (global::OrderTypes.PowerOfAttorneyService.IsPowerOfAttorneyEnabled())
            {
                mainGroupBox.Controls.Add(powerOfAttorneyLabel);
                mainGroupBox.Controls.Add(powerOfAttorneyList);
                rowTops.Add(OrderPanelRow.PowerOfAttorney, 0);
            }
            mainGroupBox.Controls.Add(advancedControlsPanel);
        }

        /// <summary>
        /// Sets the labels and tooltips, then calls Populate, so every relocalization also
        /// refreshes the values from the order.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            // Group modifies label the number as a group id instead of an order number.
            orderNumberLabel.Text = Charting.Localization2.Translate(IsByGroup ? "screen.modifyOrder.MAM Group ID" : "screen.modifyOrder.orderNumber");
            tifLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.duration");
            bindToLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.bind_to");
            orderTypeLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.ordertype");

            TooltipTypes.ToolTipR.Instance().SetToolTip(lotsInput.GetNumeric(), Charting.Localization2.Translate("screen.modifyOrder.AmountNumeric.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(tiffButtonList, Charting.Localization2.Translate("screen.modifyOrder.durationNumeric.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(bindToComboBox, Charting.Localization2.Translate("screen.modifyOrder.bindToNumeric.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(setMarketPriceButton, Charting.Localization2.Translate("screen.modifyOrder.setMarketPriceTooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(disclosedQtyNumeric, Charting.Localization2.Translate("screen.modifyOrder.DisclosedQtyNumeric.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(orderTypeComboBox, Charting.Localization2.Translate("panel.newOrderEntry.typePanel.descr"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(tiffButtonList, Charting.Localization2.Translate("panel.newOrderEntry.tifPanel.descr"), false, false);

            Populate();
        }

        /// <summary>
        /// Reapplies theme colors and the overnight and market price icons; inside
        /// advancedControlsPanel, each non-null control that implements IThemeable is themed and
        /// other controls are left as they are.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            mainGroupBox.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;

            lotsInput.ThemeChanged();
            disclosedQtyNumeric.ThemeChanged();

            orderTypeValueLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
            orderTypeValueLabel.CustomShadowColor = AppContext2.Instance.ThemeColors.Colors.ContentShadowColor;
            orderTypeLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            orderTypeValueLabel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;
            overnightPictureBox.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_InfoAreaColor;

            overnightPictureBox.Image = (Image)AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.chart_quantity_bar_overnight_button_default.png", false);
            setMarketPriceButton.Image = (Image)AppContext2.Instance.ThemeColors.GetBitmap("components.sl_tp.12x12_breakeven_arrow.png", false);

            if (advancedControlsPanel != null)
            {
                for (int i = 0; i < advancedControlsPanel.GetControls().Count; i++)
                {
                    if (advancedControlsPanel.GetControls()[i] != null && advancedControlsPanel.GetControls()[i] is IThemeable)
                    {
                        ((IThemeable)advancedControlsPanel.GetControls()[i]).ThemeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// After base.UpdateControls, places each present row at its stored top, with value
        /// controls at x 120 and labels at x 9; quantity, duration and power of attorney inputs are
        /// 200 pixels wide.
        /// </summary>
        public override void UpdateControls()
        {
            base.UpdateControls();

            int left = 120;

            if(rowTops.ContainsKey(OrderPanelRow.PowerOfAttorney))
            {
                powerOfAttorneyList.Width = 200;
                powerOfAttorneyList.Location = new Point(left, rowTops[OrderPanelRow.PowerOfAttorney]);
                powerOfAttorneyLabel.Location = new Point(9, rowTops[OrderPanelRow.PowerOfAttorney]);
                powerOfAttorneyLabel.Height = 22;
                powerOfAttorneyLabel.Visible = powerOfAttorneyList.Visible = true;
            }

            // The editable quantity stands in the amount row (AddStaticControls adds it instead of the amount value label).
            if(rowTops.ContainsKey(OrderPanelRow.Amount))
            {
                lotsInput.Bounds = new Rectangle(left, rowTops[OrderPanelRow.Amount], 200, 25);
                // Its numeric fills the row, as the order entries lay it out (the row's label is the panel's own).
                lotsInput.LayoutControls(true, 0, 0, 0, 200, 25, 0);
            }
            // The disclosed row's visibility follows the box's enabled state, which Populate and
            // the duration handler set, so a duration change can hide or show the row.
            if(rowTops.ContainsKey(OrderPanelRow.DisclosedQuantity) && disclosedQtyNumeric.Enabled && !IsPositionOpen)
            {
                disclosedLabel.Visible = disclosedQtyNumeric.Visible = true;
                disclosedQtyNumeric.Location = new Point(left, rowTops[OrderPanelRow.DisclosedQuantity]);
                disclosedQtyNumeric.Width = 200;
            }
            else
            {
                disclosedLabel.Visible = disclosedQtyNumeric.Visible = false;
            }

            if(rowTops.ContainsKey(OrderPanelRow.OrderType))
            {
                orderTypeValueLabel.Location = new Point(left, rowTops[OrderPanelRow.OrderType]);
                orderTypeLabel.Location = new Point(9, rowTops[OrderPanelRow.OrderType]);
                orderTypeLabel.Height = 22;
                // The overnight icon sits right after the auto-sized type label, so it moves with
                // the label's text width; a null IsOvernight hides it.
                overnightPictureBox.Location = new Point(orderTypeValueLabel.Right, orderTypeValueLabel.Top);
                overnightPictureBox.Visible = _modifyOrder.IsOvernight() ?? false;
            }
            else
            {
                overnightPictureBox.Visible = false;
            }

            if(rowTops.ContainsKey(OrderPanelRow.MarketPrice))
            {
                marketPriceText.Location = new Point(9, rowTops[OrderPanelRow.MarketPrice]);
                marketPricePanel.Location = new Point(left, rowTops[OrderPanelRow.MarketPrice]);
                marketPriceText.Height = 22;
            }
            if(rowTops.ContainsKey(OrderPanelRow.Duration))
            {
                tiffButtonList.Width = 200;
                tiffButtonList.Location = new Point(left, rowTops[OrderPanelRow.Duration]);
                tifLabel.Location = new Point(9, rowTops[OrderPanelRow.Duration]);
                tifLabel.Height = 22;
            }
            if(rowTops.ContainsKey(OrderPanelRow.BindTo))
            {
                bindToComboBox.Location = new Point(left, rowTops[OrderPanelRow.BindTo]);
                bindToLabel.Location = new Point(9, rowTops[OrderPanelRow.BindTo]);
                bindToLabel.Height = 22;
            }
        }

        /// <summary>
        /// Removing a new delegate detaches the constructor's handler, because delegate removal
        /// matches on target and method; without it the trading cache would keep a reference to
        /// this panel and call OnOrderChanged after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            global::Charting.UserSession.Current.GetTradingCache().OrderRemoved -= new DataEventHandler(OnOrderChanged);
        }

        /// <summary>
        /// Recomputes whether the disclosed quantity may be edited for the newly selected duration,
        /// then relays out so the disclosed row appears or hides at once.
        /// </summary>
        protected override void tiffButtonList_SelectedIndexChanged(object sender, EventArgs e)
        {
            base.tiffButtonList_SelectedIndexChanged(sender, e);

            // Falls back to the order's own duration when nothing is selected, as ModifyOrder
            // does.
            int TIFValue = tiffButtonList.SelectedItem != null ? (int)(tiffButtonList.SelectedItem as Utils.ComboItem).value : _modifyOrder.GetTimeInForce();
            // The disclosed quantity is editable only for limit types (Limit, Care) with a
            // good-till-cancel duration, and not for DEAL, FX or CFD instruments.
            disclosedQtyNumeric.Enabled = allowModifyAmount && _modifyOrder != null &&
                                     (_modifyOrder.GetOrderType() == OrderTypeLimit ||
                                      global::OrderTypes.OrderStatusMapper.IsLimitOrderType(_modifyOrder.GetOrderType())) &&
                                     TIFValue == TifGoodTillCancel &&
                                     _modifyOrder.GetInstrument().InstrType != InstrumentTypeEnum.DEAL &&
                                     _modifyOrder.GetInstrument().InstrType != InstrumentTypeEnum.FOREX &&
                                     !_modifyOrder.GetInstrument().IsCfd;
            UpdateControls();
        }

        /// <summary>
        /// Fills a band from the top of the group box down to 7 pixels below the order number
        /// value, across the panel's width, with the info area brush; the group box's children draw
        /// over it.
        /// </summary>
        private void modifyPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int drawTo = (Position.GetTriggerPrice().HasValue ? orderNumberValue.Bottom : orderNumberValue.Bottom) + 7;
            int drawFrom = Width;
            g.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowInfoAreaBrush, 0, 0, drawFrom, drawTo);
        }

        /// <summary>
        /// Runs when lotsInput validates input: stores the quantity in StopLossValue, resets the
        /// disclosed box from it and, when a form field manager exists, passes the quantity on and
        /// refreshes its view.
        /// </summary>
        private void LotsInput_ValueChanged(object sender, EventArgs e)
        {
            StopLossValue = lotsInput.Quantity;
            decimal quantityCondition = IsAccountTradable ? (decimal)_modifyOrder.GetFilledQuantity() : (decimal)_modifyOrder.GetFilledQuantity() * (decimal)_modifyOrder.GetInstrument().LotSize;
            // The disclosed quantity follows the entered quantity minus the filled quantity,
            // converted to units for non-tradable accounts. For example, 2 filled with a lot
            // size of 100 and 500 entered gives 300.
            AdvancedNumeric.SetNumericValue(disclosedQtyNumeric.InnerNumeric, StopLossValue - quantityCondition);
            if(_formFieldMngr != null)
            {
                _formFieldMngr.Quantity = lotsInput.Quantity;
                _formFieldMngr.UpdateView();
            }
        }

        /// <summary>
        /// Keeps TakeProfitValue, which ModifyOrder sends as the disclosed cap, equal to the
        /// disclosed box.
        /// </summary>
        private void OnDisclosedQtyChanged(object sender, EventArgs e)
        {
            TakeProfitValue = disclosedQtyNumeric.GetValue();
        }

        /// <summary>
        /// Copies a market price into the price parameter that fits the order type. Trailing stops
        /// get a price computed by Utils.CalculateSLTP in Tr. Stop Price. Stop orders get the shown
        /// market price in Price when the stop is activated as a limit, otherwise in StopPrice.
        /// Other types use Price, or StopPrice when the list has no Price. Text that does not parse
        /// as a double leaves the parameter unchanged.
        /// </summary>
        private void SetMarketPriceButton_Click(object sender, EventArgs e)
        {
            PropertyItem f = null;
            if (_modifyOrder.GetOrderType() == OrderTypeTrailingStop)
            {
                // Only the computed bid output is used; the first out value is discarded.
                Utils.CalculateSLTP(_modifyOrder.Symbol, out int _, out decimal bid, _modifyOrder.GetOrderType() == OrderTypeTrailingStop, _modifyOrder.GetTrailingDistance(), _modifyOrder.GetStopLoss(), _modifyOrder.GetTakeProfit(), _modifyOrder.GetStopLossOffset(), _modifyOrder.GetTakeProfitOffset(), _modifyOrder.Operation, default);
                f = PropertyItem.Find(advancedParamList, "Tr. Stop Price");
                f?.Value = (double)bid;
            }
            else if (_modifyOrder.GetOrderType() == OrderTypeStop)
            {
                f = PropertyItem.Find(advancedParamList, _modifyOrder.IsActivatedLimit ? "Price" : "StopPrice");
                if (f != null && !string.IsNullOrEmpty(marketPriceValue.Text) && double.TryParse(marketPriceValue.Text, out double stopPrice))
                {
                    f.Value = stopPrice;
                }
            }
            else
            {
                f = PropertyItem.Find(advancedParamList, "Price");
                if (f != null && !string.IsNullOrEmpty(marketPriceValue.Text))
                {
                    if (double.TryParse(marketPriceValue.Text, out double price))
                    {
                        f.Value = price;
                    }
                }

                // StopPrice is tried only when no Price parameter exists, not when Price exists
                // but the text fails to parse.
                if (f == null)
                {
                    f = PropertyItem.Find(advancedParamList, "StopPrice");
                    if (f != null && !string.IsNullOrEmpty(marketPriceValue.Text))
                    {
                        if (double.TryParse(marketPriceValue.Text, out double stopPrice))
                        {
                            f.Value = stopPrice;
                        }
                    }
                }
            }
            // Pushes the parameter's value into its control so the screen shows the copied price.
            AdvancedLayoutHelper.SetMainControlValue(f, FindControlForParam(f));
        }
    }
}
