/*
 * Builds the advanced order-type controls of the order entry panel, computes the stop-loss and
 * take-profit price and risk texts, validates the entered values and reacts to instrument, data
 * and group changes. UpdateOrderTypeInfo sets currentOrderType, which PopulateAdvancedControls
 * reads to build advancedProperties; ValidateOrderInput and RefreshDependentProperties later read
 * that same list, so the order type must be settled before the controls are populated.
 * HandleInstrumentUpdate only raises the instrumentUpdatePending flag, and ProcessPendingUpdate
 * later consumes it. CalculateSlTpRisk and IsTrailingStopAllowed are static and get all their
 * state through parameters and the current session, and CalculateSlTpRisk calls itself once per
 * OCO leg.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountLookup;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Localization;
using OrderEntry;
using Ui2;
using Ui3;

namespace OrderEntry2
{
    [ControlName("AdvancedOE")]
    public partial class NewStyleOrderEntryPanel2 : Panels.OrderEntryBase, IQuoteListener
    {
        /// <summary>
        /// Puts the position amount into the amount field and focuses it.
        /// </summary>
        public void FillAmountAndFocus()
        {
            double bestPrice = GetPositionAmount();
            // Only a positive position amount is applied; zero or a negative amount leaves the
            // field value and focus unchanged.
            if (bestPrice > 0)
            {
                OnVolumeChanged(this, EventArgs.Empty);
                // The double-to-decimal conversion throws OverflowException for values outside the
                // decimal range.
                amountNumeric.Value = (decimal) bestPrice;
                amountNumeric.Focus();
            }
        }

        /// <summary>
        /// Passes the lookup data provider to the instrument lookup.
        /// </summary>
        /// <param name="lookupDataProvider"></param>
        public void SetLookupDataProvider(InstrumentProvider lookupDataProvider)
        {
            instrumentLookup.InitAmountAndText(lookupDataProvider);
        }

        /// <summary>
        /// Consumes the flag set by HandleInstrumentUpdate, so several instrument updates arriving
        /// between two calls lead to a single refresh.
        /// </summary>
        private void ProcessPendingUpdate()
        {
            if (!instrumentUpdatePending)
            {
                return;
            }
            // The flag is cleared before the work starts, so a refresh that throws is not retried
            // until a new update for the selected instrument arrives.
            instrumentUpdatePending = false;
            try
            {
                RefreshOrderState();
                ProcessIsTrading(SelectedSymbol, SelectedAccounts);
            }
            catch (Exception oE)
            {
                // Exceptions go to the common handler instead of propagating to the caller.
                Utils.NotifyExceptionHandler(oE);
            }
        }

        /// <summary>
        /// Handles changed data and refreshes the controls.
        /// </summary>
        public void HandleDataChanged(object sender, AppContext2.DataChangedEventArgs e)
        {
            // Runs on the thread that raised the event, before any UI work is marshalled.
            IsAllowableTS_ForSL();
            // Invoke needs a window handle and would throw before one exists; Invoke is
            // synchronous, so the raising thread waits until UpdateControls has finished on the UI
            // thread.
            if (IsHandleCreated)
            {
                Invoke(new Action(UpdateControls));
            }
        }

        /// <summary>
        /// Marks an update of the selected instrument as pending.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="instr"></param>
        public void HandleInstrumentUpdate(DataCache sender, Instrument2 instr)
        {
            // Updates for any instrument other than the selected one are ignored.
            if (SelectedSymbol != instr)
            {
                return;
            }
            // No refresh happens here; the work is deferred until ProcessPendingUpdate runs.
            instrumentUpdatePending = true;
        }

        /// <summary>
        /// Group names are shown in both combo boxes wrapped in brackets, for example "Desk"
        /// becomes "[Desk]", so that exact form is what gets removed and looked up.
        /// </summary>
        private void UpdateGroupItems(List<string> removedGroups, List<string> addedGroups)
        {
            foreach (string group in removedGroups)
            {
                string item = "[" + group + "]";
                groupFilterComboBox.Items.Remove(item);
                groupSelectComboBox.Items.Remove(item);
            }
            // Sorting happens after removals but before additions, so newly added groups sit at
            // the end of the list until the next sort.
            groupFilterComboBox.SortItems();
            groupSelectComboBox.SortItems();
            foreach (string group in addedGroups)
            {
                string item = "[" + group + "]";
                // Contains skips duplicates; each group that is added is also selected, so after
                // the loop the last new group is the selection in each box.
                if (!groupFilterComboBox.Items.Contains(item))
                {
                    groupFilterComboBox.Items.Add(item);
                    groupFilterComboBox.SelectedItem = item;
                }
                if (!groupSelectComboBox.Items.Contains(item))
                {
                    groupSelectComboBox.Items.Add(item);
                    groupSelectComboBox.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Checks whether trailing stop orders are allowed for the instrument and account.
        /// </summary>
        public static bool IsTrailingStopAllowed(Instrument2 instrument, Account account, ProductType productType)
        {
            // Becomes true when the instrument's route allows at least one of the child
            // time-in-force values for the trailing stop order type.
            bool isThereAllowableRouteTimeConditions = false;
            // A null instrument, or a route name missing from the cache, leaves the flag false.
            Route route = instrument != null ? AppContext2.AppContext.CurrentUser().Session.DCache.GetRouteCache().Find(instrument.RouteName) : null;
            if (route != null)
            {
                for (int i = 0; i < TimeInForce.LoadChooserInt_TIF_Children.Length; i++)
                {
                    int num = TimeInForce.LoadChooserInt_TIF_Children[i];
                    // The loop stops at the first allowed time-in-force value.
                    if (route.IsAllowableTif(num, 10034))
                    {
                        isThereAllowableRouteTimeConditions = true;
                        break;
                    }
                }
            }
            if (account != null)
            {
                // Because && binds tighter than ||, this passes when the route flag and the
                // service validation both hold, or when the account has the route-override
                // function on its own; in either case the final answer is the trailing-stop
                // permission.
                if (isThereAllowableRouteTimeConditions
                  && AppContext2.OrderService.Validate(new List<Account> { account }, instrument, 10034, productType, -1, -1, -1, false, false, false, true, null, true, true).IsCommandAllowed
                  || account.DataCache.getAccessManager().IsAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", account))
                {
                    return account.DataCache.getAccessManager().IsAllowed("FUNCTION_TRAILING_STOP", account);
                }
                return false;
            }
            // Without an account the result is true when both the route flag and the validation
            // hold, and otherwise it falls back to the session-wide route-override permission; the
            // trailing-stop permission is not checked on this path.
            if (isThereAllowableRouteTimeConditions
              && AppContext2.OrderService.Validate(new List<Account> { account }, instrument, 10034, productType, -1, -1, -1, false, false, false, true, null, true, true).IsCommandAllowed)
            {
                return true;
            }
            return
                AppContext2.AppContext.CurrentUser().Session.
                              IsFunctionAllowed("FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER", null);
        }

        /// <summary>
        /// Calculates the price and risk texts of stop loss and take profit.
        /// </summary>
        public static void CalculateSlTpRisk(
            bool updateSL, bool updateTP,
            int OrderType,
            bool isBuy,
            bool slNumericInOffset, bool tpNumericInOffset,
            decimal stopLossNumericValue, decimal takeProfitNumericValue,
            Instrument2 lastInstrument,
            Account account, AssetBalance SelectedAssetBalance,
            decimal priceNumericValue, decimal stopPriceNumericValue, decimal volume,
            ProductType productType,                
            out string slPriceRisk_priceText, out string slPriceRisk_riskText,
            out string tpPriceRisk_priceText, out string tpPriceRisk_riskText,
            decimal? positionOpenPriceSlOffset = null, decimal? positionOpenPriceTpOffset = null,
            decimal optionsPipsSize = -1,
            decimal currentPrice = decimal.MinusOne,
            bool isViewRelativeSlTp = false,
            SLTPOrderPrice out_SLTPOrderPrice = null,
            double openCrossPrice = -1,
            bool addCurrencyForkRiskText = true,
            ArrayList orderTypeAdvancedParams = null)
        {
            // Eight decimals is the fallback precision, used only to format prices when no
            // instrument is given.
            int precision = lastInstrument != null ? lastInstrument.getPrecision() : 8;
            // OCO (OrderType = 10076), we perform two iterations: one for "StopLimit" and one for "Stop"
            if (OrderType == 10076 && lastInstrument != null)
            {
                // Percents are currently not supported for OCO
                isViewRelativeSlTp = false;
                // Getting SL offsets for OCO orders
                decimal stopLossNumericOffset_StopLimit = Utils.GetTicksFromOrderBeforeSubmit(true, stopLossNumericValue, lastInstrument, account, 10030, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
                if (stopLossNumericValue < 0)
                {
                    // Fix for inverted offset
                    stopLossNumericOffset_StopLimit = -stopLossNumericOffset_StopLimit;
                }
                // Unlike the stop-loss offset above, the take-profit offset gets no sign
                // correction.
                decimal takeProfitNumericOffset_StopLimit = Utils.GetTicksFromOrderBeforeSubmit(false, takeProfitNumericValue, lastInstrument, account, 10030, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);

                // Calculating prices for Stop limit part of the OCO
                CalculateSlTpRisk(updateSL, updateTP, 10030, isBuy, true, true, stopLossNumericOffset_StopLimit, takeProfitNumericOffset_StopLimit, lastInstrument, account, SelectedAssetBalance,
                    priceNumericValue, stopPriceNumericValue, volume, productType,
                    out string slPriceRisk_priceText_StopLimit, out string slPriceRisk_riskText_StopLimit, out string tpPriceRisk_priceText_StopLimit, out string tpPriceRisk_riskText_StopLimit,
                    positionOpenPriceSlOffset, positionOpenPriceTpOffset, optionsPipsSize, currentPrice, isViewRelativeSlTp, out_SLTPOrderPrice, openCrossPrice, true, orderTypeAdvancedParams);

                // The second leg converts the same raw values again, this time against the Stop
                // type (10073) instead of Limit (10030). Both recursive calls pass true for the
                // offset flags because the values are already ticks, and since neither passes
                // 10076 the recursion stops after one level.
                decimal stopLossNumericOffset_Stop = Utils.GetTicksFromOrderBeforeSubmit(true, stopLossNumericValue, lastInstrument, account, 10073, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
                if (stopLossNumericValue < 0)
                {
                    // Fix for inverted offset
                    stopLossNumericOffset_Stop = -stopLossNumericOffset_Stop;
                }
                decimal takeProfitNumericOffset_Stop = Utils.GetTicksFromOrderBeforeSubmit(false, takeProfitNumericValue, lastInstrument, account, 10073, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);

                // Calculating prices for Stop part of the OCO
                CalculateSlTpRisk(updateSL, updateTP, 10073, isBuy, true, true, stopLossNumericOffset_Stop, takeProfitNumericOffset_Stop, lastInstrument, account, SelectedAssetBalance,
                    priceNumericValue, stopPriceNumericValue, volume, productType,
                    out string slPriceRisk_priceText_Stop, out string slPriceRisk_riskText_Stop, out string tpPriceRisk_priceText_Stop, out string tpPriceRisk_riskText_Stop,
                    positionOpenPriceSlOffset, positionOpenPriceTpOffset, optionsPipsSize, currentPrice, isViewRelativeSlTp, out_SLTPOrderPrice, openCrossPrice, true, orderTypeAdvancedParams);

                // For OCO no prices are shown, only the risks of both parts
                slPriceRisk_priceText = "---";
                tpPriceRisk_priceText = "---";

                // Each risk text joins the limit leg and the stop leg with a slash, for example
                // "12.50/15.00"; the recursive calls force addCurrencyForkRiskText to true, so
                // each part carries its currency formatting.
                slPriceRisk_riskText = $"{slPriceRisk_riskText_StopLimit}/{slPriceRisk_riskText_Stop}";
                tpPriceRisk_riskText = $"{tpPriceRisk_riskText_StopLimit}/{tpPriceRisk_riskText_Stop}";
                // Returning here skips the single-order path; an OCO order without an instrument
                // falls through to it instead.
                return;
            }

            // Stop Loss
            // updateSL is false when no SL field is being edited by user
            if (updateSL && account != null)
            {
                try
                {
                    // decimal.MinusOne is the value handed to out_SLTPOrderPrice when no price is
                    // computed.
                    decimal positionSLFromOrderBeforeSubmit = decimal.MinusOne;
                    // A currentPrice of decimal.MinusOne means none was supplied, so the risk is
                    // based on the price field instead.
                    var priceToCalculate = currentPrice == decimal.MinusOne ? priceNumericValue : currentPrice;
                    // Only reached when lastInstrument is null, because OCO orders with an
                    // instrument returned above.
                    if (OrderType == 10076)
                    {
                        slPriceRisk_priceText = "---";
                    }
                    else if (slNumericInOffset)
                    {                       
                        // In offset mode the entered value is turned into an absolute stop-loss
                        // price, so the label shows the price that matches the typed offset.
                        positionSLFromOrderBeforeSubmit = Utils.GetSLTPPriceFromOrderBeforeSubmit(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
                        slPriceRisk_priceText = lastInstrument.formatPrice((double)positionSLFromOrderBeforeSubmit, true);                       
                    }
                    else
                    {
                        // In price mode the base price comes from the last valid quote, with bid
                        // or ask picked by GetBasePrice, and falls back to the price field when
                        // there is no quote.
                        var quote = lastInstrument.GetLastValidQuote(OrderType);
                        double price = quote != null
                            ? (double)Utils.GetBasePrice(true, OrderType, isBuy, (decimal)quote.Bid, (decimal)quote.Ask, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams, null)
                            : (double)priceNumericValue;
                        // The tick distance is negated for buys and kept for sells, and the result
                        // is shown through formatOffset, so the label shows the distance that
                        // matches the typed price.
                        positionSLFromOrderBeforeSubmit = CalculateTickOffset(lastInstrument, price
                            , Utils.GetOrderPriceTicksFromOrderBeforeSubmit(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams) * (isBuy ? -1 : 1), false);
                        slPriceRisk_priceText = lastInstrument != null ? lastInstrument.formatOffset(positionSLFromOrderBeforeSubmit, false, false) : Utils.FormatPrice(positionSLFromOrderBeforeSubmit, precision).ToString();
                    }

                    if (out_SLTPOrderPrice != null)
                    {
                        // The holder receives an absolute price in offset mode but a tick offset
                        // in price mode.
                        out_SLTPOrderPrice.SetNewSLPrice(positionSLFromOrderBeforeSubmit);
                    }

                    // A caller-supplied offset takes precedence over recomputing it from the
                    // entered value.
                    decimal positionOpenPriceSlOffsetValue = positionOpenPriceSlOffset != null
                        ? positionOpenPriceSlOffset.Value
                        : Utils.GetOrderPriceTicksFromOrderBeforeSubmit(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);

                    // When this function is granted, the risk is shown in the instrument's Exp2
                    // asset, and the last argument to the risk routine is passed as false.
                    bool usePLInBaseCurrency = AppContext2.AppContext.CurrentUser().Session.IsAllowed("FUNCTION_PL_IN_QUOTE_CURRENCY");
                    // The stop-loss offset is passed positive for a buy and negated for a sell;
                    // the take-profit call below uses the opposite signs.
                    decimal risk = Utils.CalculateRiskBeforeSubmit(
                        lastInstrument, account, SelectedAssetBalance,
                        isBuy ? 10000 : 10001,
                        volume,
                        (double)priceToCalculate,
                        isBuy ? positionOpenPriceSlOffsetValue : -positionOpenPriceSlOffsetValue,
                        productType,
                        openCrossPrice,
                        !usePLInBaseCurrency);
                    if (usePLInBaseCurrency)
                    {
                        // Display risk in base currency of the used quote.
                        var accountAssetBalance = account != null ? account.GetAssetBalanceByName(lastInstrument.Exp2) : null;
                        // If the account has no balance for Exp2, the text falls back to the raw
                        // decimal followed by the Exp2 name.
                        slPriceRisk_riskText = accountAssetBalance != null ? accountAssetBalance.formatTruncatePrice((double)risk) : $"{risk} {lastInstrument.Exp2}";
                    }
                    else
                    {
                        // Display risk in balance currency.
                        slPriceRisk_riskText = addCurrencyForkRiskText ? SelectedAssetBalance.Asset.formatTruncatePrice((double)risk) : risk.ToString();
                    }

                    // The percentage is only appended when a price text was produced. Example:
                    // risk 50, account profit -100 and balance 1100 give funds of 1000, so " (5%)"
                    // is appended; zero funds give 0% instead of dividing by zero.
                    if (slPriceRisk_priceText != "---" & isViewRelativeSlTp)
                    {
                        // SL as a percent
                        double totalFunds = account.Profit + SelectedAssetBalance.Balance;
                        double percentageOfSL = totalFunds != 0 ? (double)risk / totalFunds * 100 : 0;
                        slPriceRisk_riskText += $" ({Math.Round(percentageOfSL, 2)}%)";
                    }
                }
                catch
                {
                    // Any failure blanks both texts instead of propagating; out_SLTPOrderPrice may
                    // already hold the new value by then.
                    slPriceRisk_priceText = "";
                    slPriceRisk_riskText = "";
                }
            }
            else
            {
                // The out parameters must be set on every path; this covers a stop loss that is
                // not being updated and a missing account.
                slPriceRisk_priceText = "";
                slPriceRisk_riskText = "";
            }


            // Take Profit
            // updateTP is false when no TP field is being edited by user
            if (updateTP && account != null)
            {
                try
                {
                    decimal positionTPFromOrderBeforeSubmit = decimal.MinusOne;
                    // As with the stop loss, this is only reached for OCO orders without an
                    // instrument.
                    if (OrderType == 10076)
                    {
                        tpPriceRisk_priceText = "---";
                    }
                    else if (tpNumericInOffset)
                    {
                        // Offset mode again yields an absolute take-profit price for the label.
                        positionTPFromOrderBeforeSubmit = Utils.GetTakeProfitPriceFromOrderBeforeSubmit(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
                        tpPriceRisk_priceText = lastInstrument.formatPrice((double)positionTPFromOrderBeforeSubmit, true);
                    }
                    else
                    {
                        var quote = lastInstrument.GetLastValidQuote(OrderType);
                        double basePrice = quote != null
                            ? (double)Utils.GetBasePrice(false, OrderType, isBuy, (decimal)quote.Bid, (decimal)quote.Ask, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams, null)
                            : (double)priceNumericValue;
                        // The sign is mirrored from the stop loss: ticks are kept for a buy and
                        // negated for a sell, putting the target on the profit side.
                        positionTPFromOrderBeforeSubmit = CalculateTickOffset(lastInstrument, basePrice, Utils.GetTakeProfitPriceTicksFromOrderBeforeSubmit(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams) * (isBuy ? 1 : -1), false);
                        tpPriceRisk_priceText = lastInstrument != null ? lastInstrument.formatOffset(positionTPFromOrderBeforeSubmit, false, false) : Utils.FormatPrice(positionTPFromOrderBeforeSubmit, precision).ToString();
                    }

                    if (out_SLTPOrderPrice != null)
                    {
                        // As with the stop loss, the holder gets a price in offset mode and an
                        // offset in price mode.
                        out_SLTPOrderPrice.SetNewTpPrice(positionTPFromOrderBeforeSubmit);
                    }

                    decimal positionOpenPriceTpOffsetValue = positionOpenPriceTpOffset != null
                        ? positionOpenPriceTpOffset.Value
                        : Utils.GetTakeProfitPriceTicksFromOrderBeforeSubmit(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
                    decimal priceToCalculate = currentPrice == decimal.MinusOne ? priceNumericValue : currentPrice;
                    bool usePLInBaseCurrency = AppContext2.AppContext.CurrentUser().Session.IsAllowed("FUNCTION_PL_IN_QUOTE_CURRENCY");
                    // The reward is computed by the same risk routine, with the take-profit offset
                    // negated for buys and kept for sells.
                    decimal reward = Utils.CalculateRiskBeforeSubmit(
                        lastInstrument, account, SelectedAssetBalance,
                        isBuy ? 10000 : 10001,
                        volume,
                        (double)priceToCalculate,
                        isBuy ? -positionOpenPriceTpOffsetValue : positionOpenPriceTpOffsetValue,
                        productType,
                        openCrossPrice,
                        !usePLInBaseCurrency);

                    if (usePLInBaseCurrency)
                    {
                        // Display reward in base currency of the used quote.
                        var accountAssetBalance = account != null ? account.GetAssetBalanceByName(lastInstrument.Exp2) : null;
                        // Uses the same fallback to the raw number and the Exp2 name as the
                        // stop-loss text.
                        tpPriceRisk_riskText = accountAssetBalance != null ? accountAssetBalance.formatTruncatePrice((double)reward) : $"{reward} {lastInstrument.Exp2}";
                    }
                    else
                    {
                        // Display reward in balance currency.
                        tpPriceRisk_riskText = addCurrencyForkRiskText ? SelectedAssetBalance.Asset.formatTruncatePrice((double)reward) : reward.ToString();
                    }

                    // Same percentage rule as for the stop loss, based on account profit plus
                    // balance.
                    if (tpPriceRisk_priceText != "---" & isViewRelativeSlTp)
                    {
                        // TP as a percent
                        double totalFunds = account.Profit + SelectedAssetBalance.Balance;
                        double percentageOfTP = totalFunds != 0 ? (double)reward / totalFunds * 100 : 0;
                        tpPriceRisk_riskText += $" ({Math.Round(percentageOfTP, 2)}%)";
                    }
                }
                catch
                {
                    // Failures blank the take-profit texts only; stop-loss texts already computed
                    // are kept.
                    tpPriceRisk_priceText = "";
                    tpPriceRisk_riskText = "";
                }
            }
            else
            {
                tpPriceRisk_priceText = "";
                tpPriceRisk_riskText = "";
            }
        }

        /// <summary>
        /// Appends the given date to the date based time-in-force items.
        /// Should be set to "MinValue" to leave them unchanged.
        /// </summary>
        public static void ApplyTifDateText(DateTime dateTime, AdvancedComboBox comboBoxTIF)
        {
            // Any date other than MinValue rewrites the labels of the two date-based items;
            // MinValue leaves every item untouched.
            if (dateTime != DateTime.MinValue)
            {
                for (int i = 0; i < comboBoxTIF.Items.Count; i++)
                {
                    // Entries that are not ComboItem objects are skipped.
                    Utils.ComboItem item = comboBoxTIF.Items[i] as Utils.ComboItem;
                    if (item != null && (int) item.value == 11003)
                    {
                        // The label comes from the parallel code and text arrays by index; the
                        // guard skips the item when the code is missing or the text array is
                        // shorter.
                        List<int> toStatus = new List<int>(TimeInForce.LoadChooserInt_TIF_Children);
                        int childIndex = toStatus.IndexOf(11003);
                        if (childIndex != -1 && childIndex < TimeInForce.LoadChooserStr_TIF_Children.Length)
                        {
                            // The text is rebuilt from the translated base label every time, so
                            // repeated calls replace the date instead of stacking it; this item
                            // gets only the short date, in the current culture.
                            item.Text = $"{Localizer.Translate(TimeInForce.LoadChooserStr_TIF_Children[childIndex])} {dateTime.ToShortDateString()}";
                        }
                    }
                    else if (item != null && (int) item.value == 11005)
                    {
                        List<int> toStatus = new List<int>(TimeInForce.LoadChooserInt_TIF_Children);
                        int childIndex = toStatus.IndexOf(11005);
                        if (childIndex != -1 && childIndex <TimeInForce.LoadChooserStr_TIF_Children.Length)
                        {
                            // This item gets the full date and time from DateTime.ToString, in the
                            // current culture.
                            item.Text = $"{Localizer.Translate(TimeInForce.LoadChooserStr_TIF_Children[childIndex])} {dateTime.ToString()}";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the entered amount, disclosed quantity, prices and SL/TP values.
        /// </summary>
        public bool ValidateOrderInput(bool checkAmount, bool checkDisclosedQty, bool checkPrice, bool checkSLTP)
        {
            // The checks run in a fixed order and only the first failure is shown before returning
            // false. In silent mode every check is skipped, so the method returns true even for
            // invalid values.
            if (checkAmount && !amountNumeric.Editor.CorrectValue && !Utils.IsSilentMode)
            {
                // The editor's own error text is preferred and the generic localized message is
                // used only when it is empty.
                string errorText = amountNumeric.Editor.ErrorText;
                AdvancedMessageBox.ShowError(
                    string.IsNullOrEmpty(errorText)
                        ? Localizer.Translate("panel.OE.IncorrectAmount")
                        : errorText, null);
                return false;
            }
            // The disclosed quantity is checked only when its control is visible.
            if (checkDisclosedQty && !disclosedQtyNumeric.HasCorrectValue() && !Utils.IsSilentMode && disclosedQtyNumeric.Visible)
            {
                string errorText = disclosedQtyNumeric.Numeric.ErrorText;
                AdvancedMessageBox.ShowError(
                    string.IsNullOrEmpty(errorText)
                        ? Localizer.Translate("panel.OE.IncorrectAmount")
                        : errorText, null);
                return false;
            }
            if (checkPrice && !Utils.IsSilentMode)
            {
                OrderType2 instr = currentOrderType;
                List<DynProperty> priceProps = new List<DynProperty>();
                // The order type picks which price properties must be valid: one for Limit, Stop
                // or trailing stop, and two for StopLimit or OCO; any other type checks no price.
                if (instr.OrderTypeIDonChange()==10030)
                {                 
                    priceProps.Add(DynProperty.FindProperty(advancedProperties, "Price"));// Limit                  
                }
                else if (instr.OrderTypeIDonChange() == 10073)
                {
                    priceProps.Add(DynProperty.FindProperty(advancedProperties, "StopPrice"));// Stop
                }
                else if (instr.OrderTypeIDonChange() == 10034)
                {
                    priceProps.Add(DynProperty.FindProperty(advancedProperties, "Tr. Stop Price"));// TS
                }
                else if (instr.OrderTypeIDonChange() == 10033 || instr.OrderTypeIDonChange() == 10076)
                {
                    priceProps.Add(DynProperty.FindProperty(advancedProperties, "Price"));// StopLimit or OCO
                    priceProps.Add(DynProperty.FindProperty(advancedProperties, "StopPrice")); // StopLimit or OCO
                }             
                if (priceProps.Count > 0)
                {
                    foreach (DynProperty priceProp in priceProps)
                    {
                        AdvancedNumeric priceNumeric;
                        // A price control may be a CaptionedLabel wrapping the input, so the
                        // hosted control is unwrapped first.
                        Control priceControl = FindControlForProperty(priceProp);
                        if (priceControl is CaptionedLabel)
                        {
                            priceNumeric = GetNumericControl((priceControl as CaptionedLabel).HostedControl);
                        }
                        else
                        {
                            priceNumeric = GetNumericControl(priceControl);
                        }                      
                        // Properties without a numeric control are skipped and cannot fail the
                        // check.
                        if (priceNumeric != null && !priceNumeric.CorrectValue)
                        {
                            AdvancedMessageBox.ShowError(Localizer.Translate("panel.OE.IncorrectPrice"), null);
                            return false;
                        }
                    }                                                         
                }                
            }
            // Stop loss and take profit are only checked while enabled, so an invalid value in a
            // disabled field passes.
            if (checkSLTP && (((sltpPanel.StopLossEnabled && !sltpPanel.StopLossValid) ||
                               (sltpPanel.TakeProfitEnabled && !sltpPanel.TakeProfitValid)) && !Utils.IsSilentMode))
            {
                AdvancedMessageBox.ShowError(Localizer.Translate("panel.OE.IncorrectSlTP"), null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A NumericInput is unwrapped to its inner numeric; any other control that is not an
        /// AdvancedNumeric yields null.
        /// </summary>
        private static AdvancedNumeric GetNumericControl(Control control)
        {
            if (control is NumericInput)
            {
                return ((NumericInput)control).Numeric;
            }
            return control as AdvancedNumeric;
        }

        /// <summary>
        /// Delegates to the instrument, which must not be null; the stop-loss and take-profit paths
        /// above pass false for ignoreFractionalTicks.
        /// </summary>
        public static decimal CalculateTickOffset(Instrument2 instr, double basicPrice, decimal offset, bool ignoreFractionalTicks = false)
        {
            return instr.CaclulateTicks(basicPrice, offset, ignoreFractionalTicks);
        }

        /// <summary>
        /// OnBeforeSubmitOrder
        /// </summary>
        public event BeforeSubmitOrderHandler OnBeforeSubmitOrder;

        public RefreshCallback TradingHint
        {
            set
            {
            }
        }

        /// <summary>
        /// Sets the handler called when the account changes.
        /// </summary>
        public AccountChangedHandler SetAccountHandler
        {
            set
            {
                accountChangedHandler = value;
            }
        }

        /// <summary>
        /// currentOrderType is reset to the selected type on every call, so a substitution made
        /// earlier does not stick when the plugin is off or the type changes.
        /// </summary>
        private void UpdateOrderTypeInfo()
        {
            if (selectedOrderType == null)
            {
                return;
            }
            currentOrderType = selectedOrderType;
            string infoMessage = null;
            OcoParams operationRevertProductOrder = null;
            // With the margin forex plugin, Stop orders are replaced by StopLimit and OCO orders
            // get OCO parameters; every other type clears both the OCO parameters and the info
            // message.
            if (Utils.PluginMarginForexEnabled)
            {
                switch (selectedOrderType.OrderTypeIDonChange())
                {
                case 10073:
                    // If the list has no StopLimit entry, the Stop type stays in place, but the
                    // tooltip is still set.
                    OrderType2 instrument = FindOrderTypeItem(10033);
                    currentOrderType = instrument ?? selectedOrderType;
                    infoMessage = Localizer.Translate("panel.OrderEntry.StopLimitInsteadStop.Tooltip");
                    break;
                case 10076:
                    // Operation and Duration are copied at this moment, so later changes are not
                    // reflected until this method runs again.
                    operationRevertProductOrder = new OcoParams
                    {
                        OrderTypeOpposite = 10033,
                        FeatureRevert = Utils.PluginRevertOE_providedInvalid_StopQty_10076_StopLimit,
                        Operation = Operation,
                        Duration = Duration,
                        Status = 10030
                    };
                    break;
                }
            }
            // Assigned even when null, which clears OCO parameters left from a previous type.
            orderRequest.OcoParams = operationRevertProductOrder;
            infoPanel.InfoMessage = infoMessage;
        }

        /// <summary>
        /// Steps run in order: cache the recoverable values of the previous type, reset pending
        /// offsets, build and apply each property, overlay saved state, sort, let subclasses
        /// adjust, bind, publish the list, then restore recoverable values for the new type.
        /// </summary>
        protected virtual void PopulateAdvancedControls()
        {
            OrderType2 instrument = currentOrderType;
            ArrayList arrayList = new ArrayList();
            // The cache is keyed by lastOrderTypeId, the type being left, while the restore below
            // uses the new type's id.
            CacheRecoverableProperties(lastOrderTypeId);
            pendingSlOffset = null;
            pendingTpOffset = null;
            if (instrument != null && instrument.AdvancedOEProps.Count > 0)
            {
                AdvancedOrderParams orderTypeAdvancedParams = OrderTypeAdvancedParams;
                AdvancedPanelSettings advancedPanelSettings = GetAdvancedPanelSettings();
                for (int i = 0; i < instrument.AdvancedOEProps.Count; i++)
                {
                    DynProperty dynProperty = instrument.GetDynPropertyCopyByName(((DynProperty) instrument.AdvancedOEProps[i]).Name, orderTypeAdvancedParams);
                    if (advancedPanelSettings.QuantityControls)
                    {
                        // Inner labels are only created when the panel settings enable
                        // QuantityControls, which the default settings do not.
                        dynProperty.InnerLabelConfiguration = CreateInnerLabel(((DynProperty) instrument.AdvancedOEProps[i]).Name, instrument.OrderTypeIDonChange());
                    }
                    arrayList.Add(dynProperty);
                    ApplyPropertyValue(dynProperty);
                }
                // Saved values are reused only when the order type id, the instrument description
                // and the account login all match; only Value, Enabled and Visible are copied
                // across.
                if (savedOrderState != null && savedOrderState.OrderTypeId == instrument.OrderTypeIDonChange() && savedOrderState.Instrument.Description == orderRequest.GetInstrument().Description && savedOrderState.Account.AccountLogin == orderRequest.GetAccountLogin())
                {
                    foreach (DynProperty dynProperty2 in arrayList)
                    {
                        DynProperty propertyByName = DynProperty.FindProperty(savedOrderState.Properties, dynProperty2.Name);
                        if (propertyByName != null)
                        {
                            dynProperty2.Value = propertyByName.Value;
                            dynProperty2.Enabled = propertyByName.Enabled;
                            dynProperty2.Visible = propertyByName.Visible;
                        }
                    }
                }
                // Sorting happens after the saved values are applied and before binding, so
                // PropertyComparer decides the display order.
                arrayList.Sort(new PropertyComparer());
                PostProcessAdvancedControls(arrayList);
                // Binding gets an unbinding delegate for this method and
                // RefreshDependentProperties, which takes a changed property.
                ActionDispatcher.Bind(advancedPanel, arrayList, delegate()
                {
                    ActionDispatcher.Unbind(advancedPanel, PopulateAdvancedControls);
                }, RefreshDependentProperties, false, true, false, 300, advancedPanelSettings, 8, 0);
            }
            else
            {
                // With no advanced properties, the panel returns to its stored location and
                // advancedProperties becomes an empty list.
                advancedPanel.Location = advancedPanelLocation;
            }
            advancedProperties = arrayList;
            if (sltpPanel != null)
            {
                // The SL/TP panel shares this same list, so it sees the properties of the new
                // type.
                sltpPanel.AdvancedProperties = advancedProperties;
            }
            if (instrument != null)
            {
                RestoreRecoverableProperties(instrument.OrderTypeIDonChange(), advancedProperties);
            }
        }

        /// <summary>
        /// Subclass hook that receives the sorted list just before binding; the default does
        /// nothing.
        /// </summary>
        protected virtual void PostProcessAdvancedControls(ArrayList arrayList)
        {
        }

        /// <summary>
        /// Only the three price properties get an inner label; "Price" shows "MNL" for order type
        /// 10070 and "LMT" otherwise, and any other name returns null, meaning no label.
        /// </summary>
        protected InnerLabelConfiguration CreateInnerLabel(string parameter, int orderTypeId)
        {
            switch (parameter)
            {
                case "StopPrice":
                    return new InnerLabelConfiguration("STP", 32, 2);
                case "Price":
                    if (orderTypeId == 10070)
                    {
                        return new InnerLabelConfiguration("MNL", 35, 2);
                    }
                    return new InnerLabelConfiguration("LMT", 32, 2);
                case "Tr. Stop Price":
                    return new InnerLabelConfiguration("Offset", 45, 2);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Override to customize advanced panel appearance (optional).
        /// If no overrides, default settings are used.
        /// </summary>
        protected virtual AdvancedPanelSettings GetAdvancedPanelSettings() 
        {
            // Defaults used when a subclass does not override this; with QuantityControls false,
            // no inner labels are created.
            return new AdvancedPanelSettings()
            {
                ColumnsNumber = 0,
                ControlWidth = 200,
                ControlHeight = 21,
                LabelWidth = 100,
                ValueWidth = 100,
                QuantityControls = false
            };
        }

        /// <summary>
        /// The order type reports which other properties change because of prop, each of those is
        /// pushed to its control, and prop's own value is applied last.
        /// </summary>
        protected void RefreshDependentProperties(DynProperty prop)
        {
            OrderType2 instrument = currentOrderType;
            if (instrument == null)
            {
                return;
            }
            ArrayList changedDynamicProperties = null;
            if (instrument != null)
            {
                changedDynamicProperties = instrument.OnChanges(prop, advancedProperties, OrderTypeAdvancedParams);
            }
            // A null result means no dependent property changed, and only prop itself is applied.
            if (changedDynamicProperties != null)
            {
                for (int i = 0; i < changedDynamicProperties.Count; i++)
                {
                    ActionDispatcher.FixControlValue((DynProperty) changedDynamicProperties[i], FindControlForProperty((DynProperty) changedDynamicProperties[i]));
                }
            }
            ApplyPropertyValue(prop);
        }
    }
}
