/*
 * Builds the numeric settings for the quantity, price, stop price and disclosed-quantity boxes. It
 * also lays out the advanced parameter panel and decides whether an order may be placed.
 * CheckOrderAllowed runs its checks in a chain: each step runs only while the result so far is
 * allowed, and the final result reaches the place-order button through ApplyAllowedState.
 * CacheOrderTypeParams stores the non-hidden parameters under an order type id, and
 * RefreshPropertyValues later copies their values by name onto a new parameter list. Tick applies
 * the latest pending quote, refreshes the SL/TP and position-size state, revalidates the disclosed
 * quantity and rebuilds the order types when they are flagged dirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using InstrumentLimits;
using Instruments2;
using Interfaces;
using Resources;
using TableItems;
using App.Shared;
using AccountFilter = TradeHistory.AccountFilter;
using OrderParams = OrderTypes.OrderTypeBase;

namespace OrderEntry
{
    using InstrumentDefaults = global::InstrumentDefaults.InstrumentTypeDefaults;

    /// <summary> Order entry form</summary>
    [ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : UserControl, IQuoteListener, UpdatablePanel, IInstrumentSettable, IAccountSettable, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost, IPropertyProvider, CellBase, ChartSymbol
    {

        /// <summary>
        /// Initializes quantity, price and stop price controls
        /// </summary>
        protected Dictionary<string, ControlParameter> CreateParamSettings(string Account, Trading.Orders.IInstrument Instrument, int OrderType, ProductType productType)
        {
            // All four keys are always added, so callers can index any of them even when OrderType
            // is not positive or Instrument is null; in those cases the matching settings are left
            // as ControlParameter was constructed.
            Dictionary<string, ControlParameter> numericConfig = new Dictionary<string, ControlParameter>();
            numericConfig.Add("Quantity", new ControlParameter());
            numericConfig.Add("Price", new ControlParameter());
            numericConfig.Add("StopPrice", new ControlParameter());
            numericConfig.Add("DisclosedQty", new ControlParameter());

            // Visibility is assigned only for a positive order type; otherwise no entry's visible
            // flag is touched here.
            if (OrderType > 0)
            {
                numericConfig["Quantity"].visible = true;

                // The price shows for every type that carries one (018's rule: all but 10070,
                // 10076 and the unset type); the stop price for the types flagged as stop orders.
                // (The other version also showed the price of a 10034 order pegged to a price
                // limit; no type is pegged so in this version.)
                numericConfig["Price"].visible = global::Trading.Orders.LotLimits.IsPriceMustBeVisible(OrderType);
                numericConfig["StopPrice"].visible = global::Charting.ActiveTradeManager.HasStopFlag(OrderType);
                // Disclosed quantity: market or limit orders with a GTC duration, not options, futures or CFDs
                // outside MCX (TradeAllowance.IsDurationAllowed).
                numericConfig["DisclosedQty"].visible = TradeHistory.TradeAllowance.IsDurationAllowed(OrderType, Duration, Instrument);

            }
            // Without an instrument only visibility is configured; precision, increments, limits
            // and the noQoute values are not set.
            if (Instrument != null)
            {
                InstrumentDefaults instrumentLimits = Charting.AppContext.Instance.GetSession().AlertSettings.GetInstrumentSettings(Instrument);
                Account account = commandCache.DCache.FindAccount(Account);

                // The cast to int drops any fractional part of the lot size before it is used to
                // scale quantities below.
                int lotsize = (int)Instrument.LotSize;
                // Order type 10070 takes CachedInstrument.DefaultPrecision instead of the
                // instrument's own precision; GetParamDescriptor also gives that type's price a
                // different descriptor.
                int precision = OrderType != 10070 ? Instrument.getPrecision() : CachedInstrument.DefaultPrecision;
                decimal decimalInc = (decimal)Instrument.MinDelta;
                // The price increment coefficient comes from the user's per-instrument settings
                // when they exist, otherwise from the instrument type settings.
                decimal priceInc = instrumentLimits == null ? Instrument.getInstrumentTypeSettings().PriceIncKoef : (decimal)instrumentLimits.PriceIncrementTicks;
                if (OrderType == 10034)
                {
                    // For order type 10034 both precision and decimalInc are overwritten by this
                    // call, replacing the values computed just above.
                    Utils.GetPrecisionAndIncrement(Instrument, out precision, out decimalInc, OrderType == 10034, -1, -1, -1, -1, -1, -1, null);
                }
                var instumtn = Instrument.getInstrumentTypeSettings();

                double spread = 0;
                // With no last quote the spread stays 0 and the time of the missing quote is
                // recorded in noQuoteTimestamp.
                var lastQuote = Instrument.GetLastQuote(OrderType);
                if (lastQuote != null)
                {

                    spread = lastQuote.BidSpread(account, Instrument, true);

                }
                else
                {
                    noQuoteTimestamp = DateTime.UtcNow;
                }

                // A NaN spread is reset to zero before it is cast to decimal below, because
                // casting NaN to decimal throws OverflowException.
                if (double.IsNaN(spread))
                {
                    spread = 0;
                }

                // noQuote is set whenever the spread is zero, whether the quote was missing, NaN
                // or genuinely zero.
                noQuote = spread == 0;


                decimal min = (decimal)Trading.Orders.LotLimits.GetMinOrderLots(Instrument, account, productType);
                decimal max = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(Instrument, account, productType);
                int decimalPlace = Trading.Orders.LotLimits.GetRoundedLotAmount(Instrument, IsAccountTradable, productType, account);

                // Despite its name, price holds the default order quantity in lots, starting at
                // the minimum.
                double price = (double)min;

                if (instrumentLimits != null)
                {
                    // Picks the smallest selected default lot that is not below min, or min when
                    // none qualify; e.g. min 1 with selected lots 0.5, 2 and 5 gives 2.
                    price = instrumentLimits.DefaultLots.Where(l => l.Selected && l.Lots >= (double)min).Select(l => l.Lots).DefaultIfEmpty((double)min).Min();
                }

                decimal qtyInc = Trading.Orders.LotLimits.GetLotStep(SelectedAccount, Instrument, productType);
                // The lot step read on the previous line is only kept when user limits exist,
                // where it is scaled by UserQuantityCoef (step 0.1 with coefficient 5 gives 0.5);
                // otherwise it is replaced by the double lot step times the type's QtyInc, or
                // times 1 when there are no type settings.
                qtyInc = instrumentLimits == null ? (decimal)Trading.Orders.LotLimits.GetLotStepDouble(Instrument, productType, SelectedAccount) * (Instrument.getInstrumentTypeSettings() != null ? Instrument.getInstrumentTypeSettings().QtyInc : 1) : (decimal)instrumentLimits.UserQuantityCoef * qtyInc;

                // The default quantity is snapped to the quantity step; if that lands below min
                // (e.g. min 1.1 with step 0.5 giving 1.0), min is used instead.
                price = AdvancedNumeric.RoundTo(price, (double)qtyInc);
                if (price < (double)min)
                {
                    price = (double)min;
                }

                // When IsAccountTradable is false, min, max, default quantity and step are all
                // multiplied by the integer lot size, so 2 with a lot size of 100 becomes 200; all
                // four must be scaled together to stay consistent.
                if (!IsAccountTradable)
                {
                    min = min * lotsize;
                    max = max * lotsize;

                    price = price * lotsize;
                    qtyInc = qtyInc * lotsize;
                }

                numericConfig["Price"].precision = precision;
                numericConfig["StopPrice"].precision = precision;
                numericConfig["Quantity"].precision = decimalPlace;
                numericConfig["Price"].maxIncrement = decimalInc;
                numericConfig["StopPrice"].maxIncrement = decimalInc;

                numericConfig["Price"].priceIncKoef = priceInc;
                numericConfig["StopPrice"].priceIncKoef = priceInc;

                numericConfig["Quantity"].maxIncrement = qtyInc;
                numericConfig["Quantity"].minAmount = min;
                numericConfig["Quantity"].maxAmount = max;
                // noQoute carries the spread for the two price boxes but the default quantity for
                // the quantity box.
                numericConfig["Price"].noQoute = (decimal)spread;
                numericConfig["StopPrice"].noQoute = (decimal)spread;

                numericConfig["Quantity"].noQoute = (decimal)price;
            }
            return numericConfig;
        }

        /// <summary>
        /// Places the advanced parameter section and sets the widths of its controls.
        /// </summary>
        /// <param name="leftControlWidth">width of property naming</param>
        /// <param name="rightControlWidth">width of property value</param>
        /// <param name="controlHeight"></param>
        /// <param name="HSeparator">padding between controls</param>
        /// <param name="leftBorder">border from left</param>
        /// <param name="curY">Y position of last control in account prop section</param>
        protected void ArrangeParamControls(int leftControlWidth, int rightControlWidth,
                int controlHeight, int HSeparator, int leftBorder, ref int curY)
        {
            /*  Calcs the size of the section */
            if (advancedParamList != null && advancedParamList.Count > 0 && global::OrderTypes.OrderTypeBase.CountVisibleProperties(advancedParamList) > 0)
            {
                // Height gives one row per visible property, so hidden ones take no space; e.g. 3
                // visible rows of height 20 with separator 4 give 72.
                int layHeight = global::OrderTypes.OrderTypeBase.CountVisibleProperties(advancedParamList) * (controlHeight + HSeparator);
                ((Control)advancedControlsPanel).Bounds = new Rectangle(leftBorder, curY, leftControlWidth + rightControlWidth,
                    layHeight);

                // Labels take the name column width, buttons span the whole panel and every other
                // control takes the value column width.
                foreach (Control control in advancedControlsPanel.GetControls())
                {
                    if (control is AdvancedLabel)
                    {
                        control.Width = leftControlWidth;
                    }
                    else if (control is AdvancedButton)
                    {
                        control.Width = ((Control)advancedControlsPanel).Width;
                    }
                    else
                    {
                        control.Width = rightControlWidth;
                    }
                }

                /* in order not to overlap the dynamically added sections */
                curY += layHeight;

                ((Control)advancedControlsPanel).Visible = true;
            }
            else
                ((Control)advancedControlsPanel).Visible = false;
        }

        /// <summary>
        /// Validates data, that user is inputed.
        /// </summary>
        protected TradeHistory.TradeAccessResult CheckOrderAllowed(Trading.Orders.IInstrument symb, List<Account> accs)
        {
            // Later checks run only while the result is still allowed, so the first failing
            // check's message is the one kept, with one exception noted below.
            TradeHistory.TradeAccessResult isAllowedResponce = TradeHistory.TradeAllowance.CheckSubscription(accs);

            // An order cannot be placed before an order type object exists.
            if (isAllowedResponce.IsAllowed && advancedOrderType == null)
            {
                isAllowedResponce = TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("NoAllowedResponse.NotSelectedOrderType"));
            }

            if (isAllowedResponce.IsAllowed)
            {
                var value = ReceivedBy;
                if (value.HasValue)
                {
                    isAllowedResponce = TradeHistory.TradeAllowance.CheckReceivedBy(value.Value);
                }
            }

            // The counterparty property is checked only while the quantity is locked, and only if
            // the parameter list contains it.
            if (isAllowedResponce.IsAllowed && IsQuantityLocked)
            {
                var prop = PropertyItem.Find(advancedParamList, "panel.newOrderEntry.Counterparty");
                if (prop != null)
                {
                    isAllowedResponce = TradeHistory.TradeAllowance.CheckCounterparty(prop.Value?.ToString(), prop.IsRequired);
                }
            }

            if (isAllowedResponce.IsAllowed)
            {
                int orderTypeId = OrderEntryState.OrderType;
                AccountFilter info = new AccountFilter(accs, symb, orderTypeId, OrderEntryState.ProductType);
                info.SetTIFRules(Duration);
                info.SetStopLossEnabled(IsStopLossEnabled);
                info.SetTrailingStopEnabled(IsTrailingStopEnabled);
                info.SetBasket(orderBasket);
                info.SetTakeProfitEnabled(IsTakeProfitEnabled);
                // Evaluate replaces the result outright; the SL/TP check that follows then
                // overrides it whenever it reports an error, so its message wins even when
                // Evaluate also failed.
                isAllowedResponce = TradeHistory.TradeAllowance.Evaluate(info);
                string tpslErrorMessage = _slTpPanel.CheckSLTPOrderParams();
                if (!string.IsNullOrEmpty(tpslErrorMessage))
                {
                    isAllowedResponce = TradeHistory.TradeAccessResult.Create(tpslErrorMessage);
                }
            }

            if (isAllowedResponce.IsAllowed && lotsInput != null && lotsInput.IsCalculatorEnabled)
            {
                // The calculated position size is validated only while the lots box has its
                // calculator enabled.
                double actualQuantity = GetPositionSize();
                isAllowedResponce = lotsInput.ValidateQuantity(actualQuantity);
            }

            if (isAllowedResponce.IsAllowed)
            {
                var comment = PropertyItem.Find(advancedParamList, "controls.Manual.Comment");
                if (comment != null)
                {
                    AdvancedTextBox commentCtrl = FindControlForParam(comment) as AdvancedTextBox;
                    if (commentCtrl != null && commentCtrl.State == AdvancedTextBoxState.Error)
                    {
                        // A comment box already in its error state blocks the order, using that
                        // box's own error label as the message.
                        isAllowedResponce = TradeHistory.TradeAccessResult.Create(commentCtrl.ErrorStateLabel);
                    }
                }
            }

            // The result is applied on every path, including success, so the place-order button is
            // re-enabled once all checks pass.
            ApplyAllowedState(isAllowedResponce);
            return isAllowedResponce;
        }

        protected void ApplyAllowedState(TradeHistory.TradeAccessResult isAllowedResponce)
        {
            // A null result leaves the button and the SL/TP error display unchanged.
            if (isAllowedResponce == null)
                return;

            placeOrderButton.SetEnabilityByIsAllowed(isAllowedResponce.IsAllowed, isAllowedResponce.Message);

            _slTpPanel?.ProcessCustomErrors();
        }

        /// <summary>
        /// Creates (if not exists)list, that contains properties regarding to specified order type. 
        /// </summary>
        /// <param name="orderType"></param>
        protected void CacheOrderTypeParams(int orderType)
        {
            // Nothing is stored while there is no parameter list, and any earlier entry for this
            // order type is kept.
            if (advancedParamList == null)
                return;

            // An existing list for the type is cleared and reused rather than replaced.
            if (storedOrderTypeProperties.ContainsKey(orderType))
                storedOrderTypeProperties[orderType].Clear();
            else
                storedOrderTypeProperties[orderType] = new ArrayList();

            /* remember */
            for (int i = 0; i < advancedParamList.Count; i++)
            {
                // Hidden parameters are not remembered, so they are never restored. Every item
                // must be a PropertyItem, because the as-cast result is dereferenced without a
                // null check.
                if ((advancedParamList[i] as PropertyItem).mode != ParamMode.Hide)
                    storedOrderTypeProperties[orderType].Add(advancedParamList[i]);
            }
        }

        protected void RefreshPropertyValues(int orderType, ArrayList actualProps)
        {
            // When the account or symbol differs from the latest one, multi-instrument parameters
            // are not restored.
            bool onlyMultiInstrumentProps = LatestAccount != SelectedAccount || LatestSymb != SelectedSymbol;
            if (advancedParamList == null || storedOrderTypeProperties == null ||
                    !storedOrderTypeProperties.ContainsKey(orderType) ||
                (storedOrderTypeProperties[orderType] == null))
                return;

            // Account-related parameters are skipped only while account properties are being
            // processed and a custom, non-standard layout label is set.
            bool processAccountPros = IsProcessAccountProps && customSaveLayoutLabel != Utils.StandardLayoutLabel;
            ArrayList storedProps = storedOrderTypeProperties[orderType];
            for (int i = 0; i < storedProps.Count; i++)
            {
                PropertyItem storedProp = storedProps[i] as PropertyItem;

                if ((storedProp.mode.HasFlag(ParamMode.MultiInstrument) && onlyMultiInstrumentProps) || (storedProp.mode.HasFlag(ParamMode.AccountProps) && processAccountPros))
                    continue;

                // Stored values are matched to the new list by name; names missing from it are
                // ignored, and each matched value is pushed into its control.
                PropertyItem actualProp = PropertyItem.Find(actualProps, storedProp.Name);
                if (actualProp != null)
                {
                    actualProp.Value = storedProp.Value;
                    AdvancedLayoutHelper.SetMainControlValue(actualProp, FindControlForParam(actualProp));
                }
            }
        }

        protected void RaiseUpdateOrderParams()
        {
            OnUpdateOrderParams?.Invoke();
        }

        protected void ApplyOperation()
        {
            // Keeps the SL/TP panel's buy/sell side in step with the entry's current operation.
            if (_slTpPanel != null)
                _slTpPanel.Operation = Operation;
        }

        protected void SetLoadingState(bool isLoading)
        {
            // The layout reads the flag (the submit row waits while loading); this entry has no
            // loading overlay of its own to show or hide.
            this.isLoading = isLoading;
        }

        protected void RefreshAccountSymbolState()
        {
            // The balances are recomputed before the recalculation request so that it and the
            // SL/TP and lots boxes see the new account and symbol.
            operationAssetBalance = GetAssetBalanceForOperation(SelectedAccount, SelectedSymbol, Operation);
            accountAssetBalance = GetAssetBalanceForAccount(SelectedAccount, SelectedSymbol);
            RequestRecalculation(true);

            // Any open editor is committed before the SL/TP panel is handed the new account and
            // instrument.
            CommitAndHideEditor();
            if (_slTpPanel != null)
            {
                _slTpPanel.AssetBalance = operationAssetBalance;
                // The SL/TP rows take the account and instrument, as the modify panel hands them its order's:
                // their steps, decimals and limits are the instrument's.
                _slTpPanel.Account = SelectedAccount;
                _slTpPanel.CurrentOrder = SelectedSymbol;
            }
            if (lotsInput != null)
                lotsInput.AssetBalance = operationAssetBalance;
        }

        protected Control FindControlForParam(PropertyItem prop)
        {
            if (prop == null)
                return null;

            // Controls are searched in order for one whose Tag is an AutoRowLayout with the
            // parameter's name; the first match is returned, and null if none matches.
            for (int i = 0; i < advancedControlsPanel.GetControls().Count; i++)
            {
                if (advancedControlsPanel.GetControls()[i].Tag is AutoRowLayout &&
                   ((AutoRowLayout)advancedControlsPanel.GetControls()[i].Tag).panelData.Name == prop.Name)
                {
                    return advancedControlsPanel.GetControls()[i];
                }
            }
            return null;
        }

        protected ParamDescriptor GetParamDescriptor(string parameter, int orderTypeId)
        {
            // Only StopPrice, Price and "Tr. Stop Price" have descriptors; any other name returns
            // null, which callers must handle.
            switch (parameter)
            {
                case "StopPrice":
                    return new ParamDescriptor("STP", 32, 2);

                case "Price":

                    // Price gets the "MNL" descriptor for order type 10070 and "LMT" for every
                    // other type.
                    if (orderTypeId == 10070)
                        return new ParamDescriptor("MNL", 35, 2);
                    else
                        return new ParamDescriptor("LMT", 32, 2);

                case "Tr. Stop Price":
                    return new ParamDescriptor("Offset", 45, 2);

                default:
                    return null;
            }
        }

        protected void UpdateDependentParams(PropertyItem prop)
        {
            OrderParams fisher = advancedOrderType;
            // Without an order type nothing happens, including the ApplyPropertyValue call at the
            // end.
            if (fisher == null)
                return;

            ArrayList layoutProps = null;
            // The order type returns the properties changed by this one; each is written back into
            // its control before the triggering property itself is applied.
            layoutProps = fisher.RaisePropsProcess(prop, advancedParamList, OrderTypeAdvancedParams);

            for (int i = 0; i < layoutProps.Count; i++)
            {
                AdvancedLayoutHelper.SetMainControlValue((PropertyItem)layoutProps[i], FindControlForParam((PropertyItem)layoutProps[i]));
            }

            ApplyPropertyValue(prop);
        }

        /// <summary>
        /// Checks the disclosed value and updates the error state and tooltip of its box.
        /// </summary>
        protected void UpdateDisclosedValidation()
        {
            // The instrument type's minimum disclosed-quantity coefficient (CachedInstrument.GetDisclosedQuantityMin).
            decimal? minRatio = CachedInstrument.GetDisclosedQuantityMin(SelectedSymbol);
            string message = null;
            // TakeProfitValue is compared with the minimum ratio times StopLossValue; the minimum
            // shown is rounded up to the box's increment, e.g. ratio 0.1, StopLossValue 1050 and
            // increment 25 give 105 / 25 = 4.2, rounded up to 5, so 125.
            if (minRatio.HasValue && TakeProfitValue < minRatio.Value * StopLossValue)
            {
                decimal increment = disclosedQtyNumeric.Increment;
                double minValue = 0;
                // A zero increment leaves the shown minimum at 0 and avoids dividing a decimal by
                // zero, which would throw.
                if (increment != 0)
                    minValue = Math.Ceiling((double)(minRatio.Value * StopLossValue / increment)) * (double)increment;
                message = Localizer.GetString("panel.newOrderEntry.disclosedPanel.ValueLess", new string[] { minValue.ToString() }, null);
            }
            else if (TakeProfitValue > StopLossValue)
            {
                message = Localizer.GetString("panel.newOrderEntry.disclosedPanel.ValueMore", new string[] { StopLossValue.ToString() }, null);
            }

            if (message != null)
            {
                disclosedQtyNumeric.InnerNumeric.SetCustomError(message);
                if (lotsInput.Visible)
                    lotsInput.Refresh();
            }
            else
            {
                // With no error the descriptive text becomes the tooltip; the box is not repainted
                // while the user is editing it.
                message = Charting.Localization2.Translate("panel.newOrderEntry.disclosedPanel.descr");
                disclosedQtyNumeric.InnerNumeric.RemoveCustomError();
                if (!disclosedQtyNumeric.IsEditing())
                    ((Control)disclosedQtyNumeric).Refresh();
            }
            // The tooltip is always replaced, with either the error message or the description.
            TooltipTypes.ToolTipR.Instance().SetToolTip((Control)disclosedQtyNumeric, message, false, false);
        }

        public virtual void Populate()
        {
            // Nothing is populated until the user session is ready, so a restored symbol waits for
            // a later call.
            if (!global::Charting.UserSession.Current.IsReady)
                return;

            // Loading ends before accounts are filled, so the layout's submit row no longer waits.
            SetLoadingState(false);
            PopulateAccounts();
            PopulatePowerOfAttorneyCombo(powerOfAttorneyList, SelectedAccount);
            // The symbol the saved workspace named (callBack) is set once the data has loaded, and then forgotten.
            if (restoredSymbol != null)
            {
                // The instrument change is started without awaiting it; clearing the field right
                // away ensures the restored symbol is applied only once.
                _ = ChangeInstrumentAsync(restoredSymbol);
                restoredSymbol = null;
            }
        }

        public virtual void Reinitilize()
        {
        }

        public virtual void Tick()
        {
            // Only the latest quote stored since the last tick is applied. It is taken and cleared
            // in one step, so it is not applied twice and a quote stored meanwhile is kept.
            var quote = System.Threading.Interlocked.Exchange(ref pendingQuote, null);
            if (quote != null)
            {
                newQuoteAction(quote);
            }
            if (_slTpPanel != null)
                _slTpPanel.Tick();
            // Position size is recalculated each tick only while the lots calculator is enabled.
            if (lotsInput != null && lotsInput.IsCalculatorEnabled)
                RecalculatePositionSize();
            UpdateDisclosedValidation();
            ProcessIsTrading();
            if (orderTypesDirty)
            {
                // The flag is cleared before the refresh, so a refresh that throws is logged once
                // and not retried on every tick.
                orderTypesDirty = false;
                try
                {
                    RefreshOrderTypes();
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
                // Trading state is evaluated again so it reflects the refreshed order types.
                ProcessIsTrading();
            }
        }

        public virtual void UpdateGraphics()
        {
            // Nothing of this entry repaints on a graphics change (the other rendering's
            // instrument info strip, which did, is not part of it).
        }

        public virtual void UpdateLots(bool showLots)
        {
            // IsProcessAccountProps is true only for the duration of these calls;
            // RefreshPropertyValues reads it together with customSaveLayoutLabel to decide whether
            // to skip account properties.
            IsProcessAccountProps = true;
            UpdateControls();
            InitializeMarginInfoControlState();
            UpdateInterface(DefaultValueUpdate.All);
            Localize();
            IsProcessAccountProps = false;
            // Resetting the label to the standard one keeps account properties from being skipped
            // on later refreshes until a custom label is set again.
            customSaveLayoutLabel = Utils.StandardLayoutLabel;
        }
    }
}
