/*
 * Builds margin-calculation parameters from the selected account, symbol, quote and order-entry
 * state, and sends them either to a background server calculation or straight to the margin info
 * control. It also rebuilds the order-type combo box and applies the optional stop-limit-to-stop
 * substitution. It maps edited order-type properties onto the two price fields and drives the
 * position-size calculator from the SL/TP panel's stop price. RequestRecalculation only raises
 * pending flags, so nothing is computed when it runs. RequestMarginInfo cancels any earlier
 * request before starting a worker task and marshals cash-mode results back to lotsInput with
 * Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using Bindings2;
using Controls2;
using Core2;
using Instruments2;
using Pricing;
using Interaction;
using OrderEntry2;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using App.Shared;
using MarginCalculationMode = Core2.MarginCalcMode;
using OrderParams = OrderTypes.OrderTypeBase;

namespace OrderEntry
{
    [ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, IPanelStateHolder, ILocalizablePanel, IThemedPanel, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost, IPropertyProvider, CellBase, ChartSymbol
    {
        /// <summary>
        /// Side and Operation values equal to this are treated as buy; any other value takes the
        /// sell branch in the comparisons below.
        /// </summary>
        private const int OperationBuy = 10000;
        /// <summary>
        /// Order type identifiers matched against OrderTypeId and OrderEntryState.OrderType in the
        /// switches and comparisons below.
        /// </summary>
        private const int OrderTypeStop = 10033;
        private const int OrderTypeTrailingLimit = 10034;
        private const int OrderTypeStopLimit = 10073;

        /// <summary>
        /// Reads SelectedAccount and SelectedSymbol once, so every field of the result refers to
        /// the same pair. The symbol must be non-null because LastQuote is dereferenced without a
        /// check, and both callers guard for this.
        /// </summary>
        private MarginParameters BuildMarginParameters()
        {
            // Both spreads stay at -1 when the symbol has no last quote, and -1 is also the
            // fallback passed to ValueOrDefault.
            var ask_gain = -1.0m;
            var bid_gain = -1.0m;
            var account = SelectedAccount;
            var symbol = SelectedSymbol;
            if (symbol.LastQuote != null)
            {
                var rawBidSpread = symbol.LastQuote.BidSpread(account, symbol, true);
                var rawAskSpread = symbol.LastQuote.AskSpread(account, symbol, true);
                ask_gain = (decimal)Utils.ValueOrDefault(rawBidSpread, -1);
                bid_gain = (decimal)Utils.ValueOrDefault(rawAskSpread, -1);
            }

            // ReceivedQuantity holds the order price (ApplyPropertyValue writes Price and Tr. Stop
            // Price into it), and null becomes 0.
            var raw_price = ReceivedQuantity ?? 0;
            // For trailing-limit orders the entered value is an offset in ticks and is converted to
            // its price distance from the current quote before the execution price is derived.
            var _price = OrderEntryState.OrderType == OrderTypeTrailingLimit
                ? Utils.TicksFromRoundedOffset(symbol, account, Operation, raw_price, true, true)
                : raw_price;

            // The expected fill price (018's SL/TP base price: the market side for market and trailing
            // orders, the stop price for stop-limit, else the order price); its first flag is unused.
            var adjusted_exec_price = (double)Utils.CalculatePriceForSlTpUsingRiskAmount(false, OrderEntryState.OrderType, OrderEntryState.Side == OperationBuy, ask_gain, bid_gain, _price, ReceivedPrice ?? 0);

            // Price receives the raw entered value, so for trailing-limit orders it keeps the tick
            // offset while ExecutionPrice gets the derived fill estimate; StopPrice is
            // ReceivedPrice.
            var mp = new MarginParameters();
            mp.SetAccount(account);
            mp.SetInstrument(symbol);
            // When quantities are not entered in lots, the value is divided by the symbol's lot
            // size so the margin engine always gets lots, e.g. 5000 with a lot size of 1000 gives
            // 5.
            mp.SetQuantity((double)(!currentSessionSettings.IsQuantityInLots ? StopLossValue / (decimal)Trading.Orders.LotLimits.GetLotSize(SelectedSymbol) : StopLossValue));
            mp.SetSide(OrderEntryState.Side);
            mp.SetExecutionPrice(adjusted_exec_price);
            mp.SetPrice((double)raw_price);
            mp.SetStopPrice((double)(ReceivedPrice ?? 0));
            mp.SetOrderType(OrderEntryState.OrderType);
            mp.TimeInForce = OrderEntryState.TimeInForce;
            // Without a commission control, a null commission is passed.
            mp.SetCommission(commissionControl?.CommissionValue);
            mp.SetTrailingPercent(TrailingPercent);
            mp.SetOrderGroup(OrderEntryState.GroupName);
            mp.SetExpirationDate(OrderEntryState.ExpireDate);
            return mp;
        }

        /// <summary>
        /// Does nothing until symbol, order state and session settings all exist, so events that
        /// arrive before initialization are dropped rather than queued.
        /// </summary>
        private void RequestRecalculation(bool forceUpdate = false)
        {
            if (SelectedSymbol == null || OrderEntryState == null || currentSessionSettings == null)
                return;

            recalculationPending = true;

            // The forced flag is never cleared here, so a later unforced call keeps an earlier
            // force request.
            if (forceUpdate)
                recalculationForced = true;
        }

        /// <summary>
        /// The server is asked when the info block is visible or when quantity is entered as cash,
        /// because cash mode needs the margin amount to turn cash into a quantity. A hidden block
        /// without cash mode only gets a local refresh with a null server result, and with no info
        /// control and no cash mode nothing happens.
        /// </summary>
        private void UpdateMargin(MarginParameters marginParameters)
        {
            var conversionNotNull = marginInfoControl != null;

            var conversionState = conversionNotNull && marginInfoControl.Visible;

            var isCashMode = lotsInput?.IsCashMode ?? false;

            if (conversionState || isCashMode)
                RequestMarginInfo(marginParameters, isCashMode);
            else if (conversionNotNull && !conversionState)
                ApplyServerMargin(marginParameters, null);
        }

        private void RequestMarginInfo(MarginParameters marginParameters, bool isCashMode)
        {
            // The cash amount is set to NaN on the UI thread while the new value is being
            // calculated.
            if (isCashMode)
                lotsInput.Invoke(new Action(() => lotsInput.CashAmount = double.NaN));

            // Local margin data is shown at once, before the server result arrives.
            marginInfoControl?.UpdateMarginData(marginParameters, operationAssetBalance, accountAssetBalance);

            // Cancelling the previous source makes an earlier, still-running calculation discard
            // its result, so only the latest parameters reach the UI.
            marginRequestCancellation?.Cancel();
            marginRequestCancellation?.Dispose();
            marginRequestCancellation = new CancellationTokenSource();

            var token = marginRequestCancellation.Token;

            // Passing the token to Task.Run also keeps the task from starting at all if it is
            // cancelled before it is scheduled.
            Task.Run(() =>
            {
                // The account must be a DataCacheBusinessObject or the cast throws; a missing
                // DataCache gives a null result, which still reaches ApplyServerMargin.
                var maginValue = ((DataCacheBusinessObject)SelectedAccount).DataCache?.CalculateMargin(new List<MarginParameters> { marginParameters }, MarginCalculationMode.Full);

                // Checked after the blocking call, since the calculation itself is not given the
                // token.
                if (token.IsCancellationRequested)
                    return;

                var amount = maginValue?.GetAmount(OrderEntryState.Side);

                if (isCashMode && amount != null)
                    lotsInput.Invoke(new Action(() =>
                    {
                        // Checked again on the UI thread because the user may have left cash mode
                        // while the calculation ran.
                        if (!lotsInput.IsCashMode)
                            return;
                        lotsInput.CashAmount = amount.Value;
                        _slTpPanel.CashAmount = (decimal)amount.Value;
                        // StopLossValue takes lotsInput's quantity after the cash amount is set,
                        // and the SL/TP panel then redraws with both values.
                        StopLossValue = lotsInput.Quantity;
                        _slTpPanel.RefreshValues();
                    }));

                // Runs on the worker thread; Invoke above is synchronous, so the cash-mode update
                // has already finished.
                ApplyServerMargin(marginParameters, maginValue);
            }, token);
        }

        private void ApplyServerMargin(MarginParameters marginParameters, MarginResult serverMargin)
        {
            marginInfoControl?.SetServerMargin(marginParameters, serverMargin, operationAssetBalance, accountAssetBalance);
        }

        /// <summary>
        /// Rebuilds the parameters from current state and refreshes only the local margin display,
        /// without a server request, behind the same guard as RequestRecalculation.
        /// </summary>
        public void RefreshMargin()
        {
            if (SelectedSymbol == null || OrderEntryState == null || currentSessionSettings == null)
                return;

            var marginParameters = BuildMarginParameters();
            ApplyServerMargin(marginParameters, null);
        }

        /// <summary>
        /// When called off the UI thread it re-posts itself with BeginInvoke, using the combo box
        /// once its handle exists and a shared UI-thread control before that.
        /// </summary>
        private void RefreshOrderTypes()
        {
            Control objInvoke = orderTypeComboBox.Created ? orderTypeComboBox : ComboBoxHelper.UiThreadControl;
            if (objInvoke == null) return;
            if (objInvoke.InvokeRequired)
            {
                objInvoke.BeginInvoke(new RefreshHandler(RefreshOrderTypes));
                return;
            }
            var typesManager = global::Charting.UserSession.Current.OrderTypes;
            if (typesManager == null)
                return;

            // Captured first so the check below can tell whether orderTypesHidden went from true
            // to false while the list was rebuilt.
            var wasHidden = orderTypesHidden;
            orderTypeComboBox.Items.Clear();
            var alowedOrderTypes = GetAvailableOrderTypeIds(SelectedAccount, SelectedSymbol, IsProtectedOrdersMode, isModifyMode, OrderEntryPanelType, IsPositionOpen);

            OrderParams stopParamsDefault = null;
            // Items keep the order of typesManager.GetAll(), and the default stop type is
            // remembered as a fallback selection.
            foreach (var kvp in typesManager.GetAll().Where(kvp => alowedOrderTypes.Contains(kvp.Value.OrderTypeId)))
            {
                orderTypeComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate(kvp.Key), kvp.Value));
                if (kvp.Value.OrderTypeId == Utils.DefaultStopOrderKey)
                {
                    stopParamsDefault = kvp.Value;
                }
            }

            // When UpdateStopLimitTooltip swapped a stop-limit selection for plain stop, the
            // stop-limit item is looked up again so the user's own type is the one checked.
            var typeToSelect = advancedOrderType?.OrderTypeId == OrderTypeStop && stopLimitReplacedByStop 
                ? FindOrderTypeItem(OrderTypeStopLimit) 
                : advancedOrderType;
            // The first item is selected only when neither the wanted type nor the default stop
            // type is already selected.
            if (!ComboBoxHelper.IsSelected(orderTypeComboBox, typeToSelect) && !ComboBoxHelper.IsSelected(orderTypeComboBox, stopParamsDefault) && orderTypeComboBox.Items.Count > 0)
            {
                orderTypeComboBox.SelectedIndex = 0;
            }

            // The advanced controls are rebuilt when the list is empty or order types have just
            // become visible. The advanced type is cleared only in the empty-list case where types
            // were not hidden before.
            if (orderTypeComboBox.Items != null && orderTypeComboBox.Items.Count == 0 || (wasHidden && !orderTypesHidden))
            {
                if (!wasHidden)
                    advancedOrderType = null;

                PopulateAdvancedControls();
                UpdateControls();
            }

            UpdateDependentParams(null);
        }

        /// <summary>
        /// When Utils.useStopLimitInsteadStop is set, a stop-limit selection is replaced by the
        /// plain stop item, with stopLimitReplacedByStop recording the swap and a tooltip
        /// explaining it. Type 10076 instead attaches an OrderExtension describing a stop leg. All
        /// other cases clear the extension and tooltip, because both are written unconditionally at
        /// the end.
        /// </summary>
        private void UpdateStopLimitTooltip()
        {
            if (advancedOrderType == null)
                return;

            stopLimitReplacedByStop = false;
            string stopOsTooltip = null;

            OrderExtension stopLimitInsteadStopParams = null;
            if (Utils.useStopLimitInsteadStop)
            {
                switch (advancedOrderType.OrderTypeId)
                {
                    case OrderTypeStopLimit:
                        stopLimitReplacedByStop = true;
                        // If no plain stop item is listed, the stop-limit type stays selected but
                        // the flag and tooltip are still set.
                        advancedOrderType = FindOrderTypeItem(OrderTypeStop) ?? advancedOrderType;
                        stopOsTooltip = Charting.Localization2.Translate("panel.OrderEntry.StopLimitInsteadStop.Tooltip");
                        break;
                    case 10076:
                        stopLimitInsteadStopParams = new OrderExtension
                        {
                            SideCode = Operation,
                            OrderType = OrderTypeStop,
                            StopLimitOffset = Utils.DefaultConversionMode,
                            StopTif = Duration,
                            MainOrderType = 10030
                        };
                        break;
                }
            }

            OrderEntryState.SetExtension(stopLimitInsteadStopParams);
            orderTypeComboBox.InfoMessage = stopOsTooltip;
        }

        /// <summary>
        /// Linear search of the combo items; entries that are not a ComboItem wrapping OrderParams
        /// are skipped, and null means the type is not listed.
        /// </summary>
        private OrderParams FindOrderTypeItem(int orderType)
        {
            foreach (var item in orderTypeComboBox.Items)
            {
                if (item is Utils.ComboItem comboItem && comboItem.value is OrderParams typeParams && typeParams.OrderTypeId == orderType)
                {
                    return typeParams;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up to three levels above Parent for the hosting Form and sets its DialogResult,
        /// which closes a modal dialog. Parent itself is not checked, and any exception is caught
        /// and ignored.
        /// </summary>
        private void CloseParentDialog(DialogResult dialogResult)
        {
            try
            {
                Form owner = null;
                if (Parent != null)
                {
                    if (Parent.Parent is Form)
                    {
                        owner = (Form)Parent.Parent;
                    }
                    else if (Parent.Parent?.Parent is Form)
                    {
                        owner = (Form)Parent.Parent.Parent;
                    }
                    else if (Parent.Parent?.Parent?.Parent is Form)
                    {
                        owner = (Form)Parent.Parent.Parent.Parent;
                    }

                    if (owner != null)
                    {
                        owner.DialogResult = dialogResult;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// ReceivedQuantity carries the order price and ReceivedPrice the stop price; Price and
        /// StopPrice values that are not doubles are ignored.
        /// </summary>
        private void ApplyPropertyValue(PropertyItem prop)
        {
            if (prop == null)
                return;

            switch (prop.Name)
            {
                case "Price":
                    if (prop.Value is double priceProp)
                        ReceivedQuantity = (decimal)priceProp;
                    break;
                case "StopPrice":
                    if (prop.Value is double stopProp)
                        ReceivedPrice = (decimal)stopProp;
                    break;
                // If the trailing-limit type exists and the advanced params have a Tr. Stop Price
                // leg, that type computes the price from the params. Otherwise the property value
                // is used directly, and it must be a boxed double or the cast throws.
                case "Tr. Stop Price":
                    var trailingLimitDefaults = global::Charting.UserSession.Current.OrderTypes.FindOrderType(OrderTypeTrailingLimit);
                    if (trailingLimitDefaults != null && OrderTypeAdvancedParams.Legs != null && PropertyItem.Find(OrderTypeAdvancedParams.Legs, "Tr. Stop Price") != null)
                    {
                        ReceivedQuantity = (decimal)trailingLimitDefaults.GetPrice(OrderTypeAdvancedParams);
                        break;
                    }

                    ReceivedQuantity = (decimal)(double)prop.Value;
                    break;
                // A commission edit only marks the info control for refresh and leaves the prices
                // unchanged.
                case "controls.Manual.Commission":
                    if (marginInfoControl != null)
                        marginInfoControl.RefreshPending = true;
                    break;

                // Any other property derives both trigger prices again from the current advanced
                // type and its parameters.
                default:

                    if (advancedOrderType != null)
                    {
                        advancedOrderType.GetTriggerPrices(OrderTypeAdvancedParams, out var price, out var stopPrice);
                        ReceivedQuantity = price;
                        ReceivedPrice = stopPrice;
                    }

                    break;
            }

            // Every case, unknown names included, schedules a recalculation and copies the prices
            // into the SL/TP and VWAP panels, with null shown as 0.
            RequestRecalculation();
            if (_slTpPanel != null)
            {
                _slTpPanel.SlValue = ReceivedQuantity.GetValueOrDefault();
                _slTpPanel.TpValue = ReceivedPrice.GetValueOrDefault();
            }
            if (vwapPanel != null)
                vwapPanel.Settings.Price = ReceivedQuantity.GetValueOrDefault();
        }

        /// <summary>
        /// When quantities are entered in lots, the calculator's size is divided by the lot size,
        /// e.g. 25000 with a lot size of 100000 gives 0.25. The result is then rounded by
        /// lotsInput.
        /// </summary>
        private double GetPositionSize()
        {
            var symbol = SelectedSymbol;
            var size = priceCalculator.CalculatePositionSize();
            if (Charting.AppContext.Instance.GetSettings().IsQuantityInLots && symbol != null)
                size /= symbol.LotSize;

            if (lotsInput != null)
                size = lotsInput.RoundQuantity(size);

            return size;
        }

        /// <summary>
        /// The calculator's current type is the one preselected.
        /// </summary>
        private void InitializeCalculationTypes()
        {
            var list = new Dictionary<string, object>();
            var fixedStr = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.Type.Fixed");
            var percStr = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.Type.Percentage");
            var selectedTypeString = priceCalculator.GetCalculationType() == PriceCalculator.CalculationType.Fixed ? fixedStr : percStr;
            list.Add(fixedStr, PriceCalculator.CalculationType.Fixed);
            list.Add(percStr, PriceCalculator.CalculationType.Percentage);
            positionSizingRiskNumeric.SetItems(list, selectedTypeString);
        }

        /// <summary>
        /// Fixed risk uses the account asset's precision and minimum change, with one step as the
        /// minimum and no upper limit. Percentage risk allows 0.01 to 100 in steps of 0.01. The
        /// value for the new type is read from the calculator before the type is switched.
        /// </summary>
        private void OnCalculationTypeChanged(PriceCalculator.CalculationType newType)
        {
            positionSizingRiskNumeric.GetNumeric().RemoveCustomError();
            double value;

            if (newType == PriceCalculator.CalculationType.Fixed)
            {
                var assetBalance = operationAssetBalance ?? SelectedAccount?.assetBalanceDefault;
                value = priceCalculator.GetCashRisk();
                // When no asset balance is available, 2 decimals and a step of 0.01 are used.
                positionSizingRiskNumeric.SetDecimalPlaces(assetBalance?.Asset?.Point ?? 2);
                var minChange = (decimal)(assetBalance?.Asset?.MinChange ?? 0.01d);
                positionSizingRiskNumeric.SetStep(minChange);
                positionSizingRiskNumeric.SetIncrement(minChange);
                positionSizingRiskNumeric.SetMinimum(minChange);
                positionSizingRiskNumeric.SetMaximum(decimal.MaxValue);
                positionSizingRiskNumeric.GetUnitLabel().Font = AppContext2.Instance.GetFonts().GetDefaultFont();
                positionSizingRiskNumeric.GetUnitLabel().Text = assetBalance?.ToString();
                // The label names the other quantity because riskResultLabel shows the derived
                // percentage in fixed mode and the derived cash amount in percentage mode.
                riskTypeLabel.Text = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.PercentageRisk");
            }
            else
            {
                value = priceCalculator.GetPercentRisk();
                positionSizingRiskNumeric.SetDecimalPlaces(2);
                positionSizingRiskNumeric.SetIncrement(0.01m);
                positionSizingRiskNumeric.SetMaximum(new decimal(100));
                positionSizingRiskNumeric.SetMinimum(new decimal(0.01));
                positionSizingRiskNumeric.SetStep(new decimal(0.01));
                positionSizingRiskNumeric.GetUnitLabel().Font = AppContext2.Instance.GetTheme().GetSymbolFont();
                positionSizingRiskNumeric.GetUnitLabel().Text = "%";
                riskTypeLabel.Text = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.CashRisk");
            }
            priceCalculator.SetCalculationType(newType);
            AdvancedNumeric.SetNumericValue(positionSizingRiskNumeric.GetNumeric(), value);
        }

        /// <summary>
        /// Returns early when the symbol, account or asset balance is missing or the SL/TP panel
        /// has no prices, so the previous quantity stays.
        /// </summary>
        private void RecalculatePositionSize()
        {
            var symbol = SelectedSymbol;
            var account = SelectedAccount;
            var assetBalance = operationAssetBalance ?? SelectedAccount?.assetBalanceDefault;
            var slTpHolder = _slTpPanel.GetSlTpHolder();
            if (symbol == null || account == null || assetBalance == null || slTpHolder.HasNoPrices)
                return;

            priceCalculator.SetAssetPrecision(assetBalance.Asset.Point);
            priceCalculator.SetContractSize(OrderTypes.Position2.GetContractSize(symbol));
            priceCalculator.SetBalance(Utils.GetAssetValue(AssetField.Balance, account, assetBalance, null));
            // A rate of 1 is used when there is no data cache or no cross price between the
            // balance asset and the symbol's Exp2.
            priceCalculator.SetCrossRate(((DataCacheBusinessObject)account).DataCache?.CrossRates.GetCrossPrice(assetBalance.Asset.Name, symbol.Exp2) ?? 1);
            priceCalculator.SetOperation(Operation);
            // Order type 10031 prices from the live ask for buys and the bid for sells; stop-limit
            // uses the stop price, and every other type uses the order price.
            if (OrderEntryState.OrderType == 10031)
                priceCalculator.SetPrice(Operation == OperationBuy ? symbol.Level1.getAsk(account) : symbol.Level1.getBid(account));
            else if (OrderEntryState.OrderType == OrderTypeStopLimit)
                priceCalculator.SetPrice((double)ReceivedPrice.GetValueOrDefault());
            else
                priceCalculator.SetPrice((double)ReceivedQuantity.GetValueOrDefault());
            // The stop distance is an offset unless the stop is given as an absolute price, in
            // which case the price distance from the entry price is used.
            var value = slTpHolder.StopTriggerType != App.Alerts.OffsetType.Price ? PriceCalculator.GetOffsetDistance(symbol, Operation == OperationBuy, true, priceCalculator.GetPrice(), slTpHolder.StopPrice, slTpHolder.StopTriggerType) : PriceCalculator.GetPriceDistance(symbol, Operation == OperationBuy, priceCalculator.GetPrice(), slTpHolder.StopPrice, slTpHolder.StopPrice, slTpHolder.StopTriggerType);
            priceCalculator.SetStopLossDistance(value);
            // In fixed mode the cash input is checked against the calculator's maximum cash risk;
            // in percentage mode it is capped at 100.
            if (priceCalculator.GetCalculationType() == PriceCalculator.CalculationType.Fixed)
            {
                riskResultLabel.Text = $"{priceCalculator.GetPercentRisk()}%";
                if (priceCalculator.GetRiskInput() > priceCalculator.GetMaxCashRisk())
                    positionSizingRiskNumeric.GetNumeric().SetCustomError(Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueGreaterMax") + priceCalculator.GetMaxCashRisk());
                else
                    positionSizingRiskNumeric.GetNumeric().RemoveCustomError();

            }
            else
            {
                riskResultLabel.Text = assetBalance.formatPrice(priceCalculator.GetCashRisk());
                if (priceCalculator.GetRiskInput() > 100)
                    positionSizingRiskNumeric.GetNumeric().SetCustomError(Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueGreaterMax") + " 100");
                else
                    positionSizingRiskNumeric.GetNumeric().RemoveCustomError();
            }

            var size = GetPositionSize();
            // An infinite size is not written, so the quantity keeps its last value.
            if (!double.IsInfinity(size))
            {
                lotsInput.Quantity = (decimal)Utils.ValueOrDefault(size, 0);
            }
        }

        /// <summary>
        /// The price-label tags match the property names handled in ApplyPropertyValue. Those
        /// labels are highlighted while lotsInput's calculator is enabled and reset to the default
        /// color otherwise.
        /// </summary>
        private void UpdatePriceLabelColors()
        {
            lotsInput?.UpdateLabelColor();

            var foreColor = lotsInput != null && lotsInput.IsCalculatorEnabled ? AppContext2.Instance.ThemeColors.Colors.TableTotalForeColor : System.Drawing.Color.Empty;
            accountRiskLabel.CustomForeColor = riskTypeLabel.CustomForeColor = foreColor;

            string priceLabelTag;
            switch (OrderEntryState.OrderType)
            {
                case OrderTypeTrailingLimit:
                    priceLabelTag = "Tr. Stop Price";
                    break;
                case OrderTypeStopLimit:
                    priceLabelTag = "StopPrice";
                    break;
                default:
                    priceLabelTag = "Price";
                    break;
            }

            advancedControlsPanel.GetControls()
                .OfType<AdvancedLabel>()
                .Where(label => label.Tag?.ToString() == priceLabelTag)
                .ToList()
                .ForEach(label => label.CustomForeColor = foreColor);

            if (_slTpPanel != null)
                _slTpPanel.SlLabelForeColor = _slTpPanel.SlPriceRiskForeColor = _slTpPanel.SlLimitForeColor = foreColor;
        }

        /// <summary>
        /// The info block is shown permanently only when this key resolves to the literal "true" in
        /// the English resources.
        /// </summary>
        protected virtual void InitializeMarginInfoControlState()
        {
            if (marginInfoControl != null && Charting.Localization2.TranslateIn("panel.newOrderEntry.menu.view.InfoBlockModeShowAllTime", "en") == "true")
                infoBlockMenuItem.Checked = marginInfoControl.IsShown = true;
        }

        /// <summary>
        /// Realtime mode copies the radio button's state when the panel is created, and the panel's
        /// update requests call UpdateControls.
        /// </summary>
        protected virtual void InitializeMarketDataControl()
        {
            vwapPanel = new VwapPanel(OrderEntryState);
            vwapPanel.UpdateRequested = UpdateControls;
            vwapPanel.Settings.IsRealtime = realtimeRadioButton.Checked;
            this.Controls.Add(vwapPanel);
        }

        /// <summary>
        /// Refresh requests from the info control go through RequestRecalculation, so they are
        /// deferred and subject to its guard.
        /// </summary>
        protected virtual void InitializeMarginInfoControl()
        {
            marginInfoControl = new MarginInfoControl(currentSessionSettings, OrderEntryState);
            marginInfoControl.RefreshRequested += RequestRecalculation;
            this.Controls.Add(marginInfoControl);
        }
    }
}
