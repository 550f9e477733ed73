/*
 * Checks the values of an order-entry form and gathers localized error and warning messages about
 * them. Callers set the properties, then call GetValidationErrors. It reads the current quote, may
 * rewrite Price for some order types, and runs quantity, order-sum, account, price-versus-quote,
 * lot-limit and permission checks. It then appends the output of GetTriggerErrors, which covers
 * stop-loss and take-profit values. All messages come from Charting.Localization2 and go, one per
 * line, into a single StringBuilder, so several problems are reported at once; an empty string
 * means none were found, and null means no instrument was set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OrderTypes;
using TradeHistory;
using OrderGuard;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core.Enums;
using com.TalnoNor.Trading.commons;


namespace App.Localization
{
    using InstrumentLimits = global::Trading.Orders.LotLimits;

    internal partial class OrderEntryValidator
    {
        /// <summary>
        /// Each field backs the public property of the same name. GetValidationErrors reads them
        /// all as input and may overwrite Price before its later checks compare it with the quote.
        /// </summary>
        private IInstrument instrument;
        private ProductType? productType;
        private Account account;
        private int operation;
        private int orderType;
        private double limitPrice;
        private TriggerPrice? tpTriggerPrice;
        private double stopPrice;
        private double? stopLossAmount;
        private TriggerPrice? slTriggerPrice;
        private bool isSltpEnabled;
        private bool isModifyOrder;
        private bool isStopLossEnabled;
        private bool isTakeProfitEnabled;
        private double? takeProfitLevel;
        private double? stopLossLevel;
        private bool? isTrailingStop;
        private double quantity;
        private double price;
        private double secondaryPrice;
        /// <summary>
        /// Defaults to -1.0; nothing in this class reads it apart from its property.
        /// </summary>
        private double emptyValue = -1.0;
        private bool isStopAtMarket;

        public IInstrument Instrument { get => this.instrument; set => this.instrument = value; }

        public ProductType? ProductType { get => this.productType; set => this.productType = value; }

        public Account Account { get => this.account; set => this.account = value; }

        public int Operation { get => this.operation; set => this.operation = value; }

        public int OrderType { get => this.orderType; set => this.orderType = value; }

        public double LimitPrice { get => this.limitPrice; set => this.limitPrice = value; }

        public TriggerPrice? TpTriggerPrice { get => this.tpTriggerPrice; set => this.tpTriggerPrice = value; }

        public double StopPrice { get => this.stopPrice; set => this.stopPrice = value; }

        public double? StopLossAmount { get => this.stopLossAmount; set => this.stopLossAmount = value; }

        public TriggerPrice? SlTriggerPrice { get => this.slTriggerPrice; set => this.slTriggerPrice = value; }

        public bool IsSltpEnabled { get => this.isSltpEnabled; set => this.isSltpEnabled = value; }

        public bool IsModifyOrder { get => this.isModifyOrder; set => this.isModifyOrder = value; }

        public bool IsStopLossEnabled { get => this.isStopLossEnabled; set => this.isStopLossEnabled = value; }

        public bool IsTakeProfitEnabled { get => this.isTakeProfitEnabled; set => this.isTakeProfitEnabled = value; }

        public double? TakeProfitLevel { get => this.takeProfitLevel; set => this.takeProfitLevel = value; }

        public double? StopLossLevel { get => this.stopLossLevel; set => this.stopLossLevel = value; }

        public bool? IsTrailingStop { get => this.isTrailingStop; set => this.isTrailingStop = value; }

        public double Quantity { get => this.quantity; set => this.quantity = value; }

        public double Price { get => this.price; set => this.price = value; }

        public double SecondaryPrice { get => this.secondaryPrice; set => this.secondaryPrice = value; }

        public double EmptyValue { get => this.emptyValue; set => this.emptyValue = value; }

        public bool IsStopAtMarket { get => this.isStopAtMarket; set => this.isStopAtMarket = value; }

        public string GetTriggerErrors()
        {
            // The order-type registry entry decides which stop-loss and take-profit messages are
            // written; when the lookup yields null, the Append helpers fall back to generic
            // messages chosen by operation.
            OrderTypeBase orderAdvType = TradeApplication.Instance.TradeManager.OrderTypeRegistry.FindOrderType(this.OrderType);
            StringBuilder stringBuilder = new StringBuilder();
            if (this.IsSltpEnabled)
            {
                // A stop-loss is rejected by the trading session only when neither stop-loss nor
                // protective orders are allowed and some stop value is actually set (a StopPrice
                // or a StopLossLevel other than zero); the take-profit check below follows the
                // same pattern.
                if (IsStopLossEnabled && !Utils.IsStopLossAllowed(Instrument, Account) && !TradeAllowance.IsProtectiveOrderAllowed(Instrument, Account) && (StopPrice != 0 || (StopLossLevel.HasValue && StopLossLevel.Value != 0)))
                    stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.Stop.NotAllowed.ByTradingSession"));
                if (IsTakeProfitEnabled && !Utils.IsTakeProfitAllowed(Instrument, Account) && !TradeAllowance.IsProtectiveOrderAllowed(Instrument, Account) && (LimitPrice != 0 || (TakeProfitLevel.HasValue && TakeProfitLevel.Value != 0)))
                    stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.Limit.NotAllowed.ByTradingSession"));
            }
            // Stop-loss price checks run only when HasValidQuote passes. For a modified order, a
            // StopPrice of zero or below is an error unless the stop is at market.
            if (this.IsStopLossEnabled && HasValidQuote(this.Operation, this.Instrument, this.Account))
            {
                if (this.IsModifyOrder)
                {
                    if (this.StopPrice <= 0.0)
                    {
                        if (!IsStopAtMarket)
                        {
                            AppendStopLossErrors(this.Operation, this.SlTriggerPrice, orderAdvType, stringBuilder);
                        }
                    }
                }
                else if (this.StopPrice < 0.0 || (StopLossLevel.HasValue && (StopLossLevel.Value < 0.0 || (StopLossLevel.Value == 0.0 && IsTrailingStop.HasValue && !IsTrailingStop.Value))))
                    AppendStopLossErrors(this.Operation, this.SlTriggerPrice, orderAdvType, stringBuilder);
            }
            if (this.IsTakeProfitEnabled && HasValidQuote(this.Operation, this.Instrument, this.Account))
            {
                if (this.IsModifyOrder)
                {
                    if (this.LimitPrice <= 0.0)
                        AppendTakeProfitErrors(this.Operation, this.TpTriggerPrice, orderAdvType, stringBuilder);
                }
                else if (this.LimitPrice < 0.0 || (TakeProfitLevel.HasValue && TakeProfitLevel.Value <= 0.0))
                    AppendTakeProfitErrors(this.Operation, this.TpTriggerPrice, orderAdvType, stringBuilder);
            }
            // Each message ends with a line break and the text is not trimmed here, because
            // GetValidationErrors appends it to its own output and trims the whole result.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns true, so the checks run, when the positions-admin function is off or the named
        /// locale key is hidden. Otherwise it returns true only if the quote side that is read is
        /// not NaN: the bid for operation 10000 and the ask for any other operation.
        /// </summary>
        public static bool HasValidQuote(int operation, IInstrument instr, Account acc)
        {
            return !IsPositionsAdminEnabled || global::Charting.Localization2.IsHiddenLocale("general.trading.PositionAdmin.SLTPPriceValidationDisabled") || !double.IsNaN(operation == 10000 ? instr.Level1.getBid(acc) : instr.Level1.getAsk(acc));
        }

        internal string GetValidationErrors(bool OnlyAdvancedModeArrors, global::Trading.Orders.OrderTemplate OCOParams = null, ArrayList advancedOrderTypeParameters = null)
        {
            // With no instrument the method returns null instead of an empty string, so callers
            // must handle both.
            if (this.Instrument == null)
                return null;
            // The quantity is converted to decimal once; the lot-limit checks multiply it by the
            // lot size in decimal.
            decimal orderQuantity = (decimal)this.Quantity;
            StringBuilder stringBuilder = new StringBuilder();
            Quote1Message quote = this.Instrument == null ? null : this.Instrument.LastQuote;
            // Falls back to the trade manager's cached last quote when the instrument carries
            // none.
            if (quote == null && this.Instrument != null)
                quote = TradeApplication.Instance.TradeManager.GetInstrumentLastQuote(this.Instrument);
            bool hasQuote = quote != null;
            if (quote != null)
            {
                // Prefers the instrument's own last quote with the account's spread applied,
                // rounded to the instrument precision; only without it are the fallback quote's
                // raw bid and ask used.
                double bid = this.Instrument.LastQuote != null ? Math.Round(this.Instrument.LastQuote.BidSpread(this.Account, this.Instrument), this.Instrument.getPrecision()) : quote.Bid;
                double ask = this.Instrument.LastQuote != null ? Math.Round(this.Instrument.LastQuote.AskSpread(this.Account, this.Instrument), this.Instrument.getPrecision()) : quote.Ask;
                // This rewrites Price as a side effect. For type 10034, Price holds an offset:
                // with operation 10000, an ask of 1.2050 and an offset of 0.0010, Price becomes
                // 1.2060. For any other operation, the offset is subtracted from the bid.
                if (this.OrderType == 10034)
                    this.Price = this.Operation == 10000 ? ask + this.Price : bid - this.Price;
                else if (this.OrderType == 10031)
                    this.Price = this.Operation == 10000 ? ask : bid;
                else if (advancedOrderTypeParameters != null && !Enumerable.Contains<int>(global::Charting.ActiveTradeManager.ExchangeOrderKinds, this.OrderType) && this.OrderType != 10070 && this.OrderType != 0)
                    this.Price = (double)Utils.CalculatePriceForSlTpUsingRiskAmount(false, this.OrderType, this.Operation == 10000, (decimal)bid, (decimal)ask, (decimal)this.Price, (decimal)this.SecondaryPrice);
            }
            // Passing true for OnlyAdvancedModeArrors skips the quantity, order-sum and account
            // warnings only; every later check still runs.
            if (!OnlyAdvancedModeArrors)
            {
                // When the session is not enabled, both figures in the message are shown in units:
                // with quantity 3, lot size 100 and a limit of 2, the message shows 300 and 200.
                if (Utils.IsWidthOverridden && (double)orderQuantity > Utils.DefaultHeight)
                {
                    string quantityText = TradeApplication.Instance.Session.IsEnabled ? orderQuantity.ToString() : (orderQuantity * this.Instrument.LotSize).ToString();
                    string limitText = Utils.DefaultHeight.ToString();
                    if (!TradeApplication.Instance.Session.IsEnabled)
                    {
                        double limit = Utils.DefaultHeight;
                        double lotSize = this.Instrument.LotSize;
                        limitText = (limit * lotSize).ToString();
                    }
                    stringBuilder.AppendLine(global::Charting.Localization2.TranslateWithParams("general.trading.quantityExceed", new string[2]
                    {
                        quantityText,
                        limitText
                    }, null));
                }
                if (Utils.IsHeightOverridden)
                {
                    // The sum uses SecondaryPrice for type 10073, or for 10076 with OCO parameters
                    // when the secondary price is higher, and Price otherwise. For example, price
                    // 50 × quantity 2 × lot size 10 gives 1000. A sum equal to the limit already
                    // triggers the message.
                    double orderSum = (this.OrderType == 10076 && OCOParams != null && this.SecondaryPrice > this.Price || this.OrderType == 10073 ? this.SecondaryPrice : this.Price) * (double)orderQuantity * this.Instrument.LotSize;
                    if (orderSum >= Utils.MinimumWidth)
                    {
                        string sumText = orderSum.ToString("N2");
                        string limitText = Utils.MinimumWidth.ToString("N2");
                        stringBuilder.AppendLine(global::Charting.Localization2.TranslateWithParams("general.trading.sumExceed", new string[2]
                        {
                            sumText,
                            limitText
                        }, null));
                    }
                }
                Account currentAccount = this.Account;
                if (currentAccount != null)
                {
                    if (Utils.IsPrintable)
                    {
                        double volumeLimit = Utils.DefaultWidth;
                        // Today's volume comes from the asset balance for the side given by
                        // operation 10000. The warning needs a value to be present; a missing
                        // value counts as no volume and never warns.
                        double? todayVolume = currentAccount.GetAssetBalanceCorrect(this.Instrument, this.Operation == 10000).TodayVolume;
                        double todayVolumeValue = todayVolume.GetValueOrDefault();
                        if (volumeLimit < todayVolumeValue & todayVolume.HasValue)
                        {
                            stringBuilder.AppendLine(global::Charting.Localization2.TranslateWithParams("panel.OrderEntry.WarnIfTodayVolumeExeed", new string[2]
                            {
                                currentAccount.GetAssetBalanceCorrect(this.Instrument, this.Operation == 10000).TodayVolume.ToString(),
                                Utils.DefaultWidth.ToString()
                            }, null));
                        }
                    }
                    // With the account-currency function allowed, gross is TodayGrossPNL plus
                    // Profit. Otherwise it is the cross-price gross plus Profit divided by the
                    // account cross price.
                    double todayGross = TradeApplication.Instance.TradeManager.IsFunctionAllowed(global::com.TalnoNor.Trading.RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) ? currentAccount.TodayGrossPNL + currentAccount.Profit : currentAccount.TodayGrossPNLCrossPrice + currentAccount.Profit / currentAccount.getCrossPrice();
                    // Warns when Utils.MaximumWidth is above today's gross. The gross is formatted
                    // through the base-currency account only when the account-currency function is
                    // off and such an account exists.
                    if (Utils.IsMinimumWidthSet && Utils.MaximumWidth > todayGross)
                        stringBuilder.AppendLine(global::Charting.Localization2.TranslateWithParams("panel.OrderEntry.WarnIfTodayGrossLess", new string[2]
                        {
                            TradeApplication.Instance.TradeManager.IsFunctionAllowed(global::com.TalnoNor.Trading.RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) || TradeApplication.Instance.TradeManager.DCache.GetBaseCurrencyAccount() == null ? currentAccount.formatTruncatePrice(todayGross) : TradeApplication.Instance.TradeManager.DCache.GetBaseCurrencyAccount().formatTruncatePrice(todayGross),
                            currentAccount.formatTruncatePrice(Utils.MaximumWidth)
                        }, null));
                    // Warns when the available margin is below Utils.MinimumHeight.
                    if (Utils.IsMaximumWidthSet && Utils.MinimumHeight > currentAccount.MarginAvailable)
                        stringBuilder.AppendLine(global::Charting.Localization2.TranslateWithParams("panel.OrderEntry.WarnIfAvailibleFundsLess", new string[2]
                        {
                            currentAccount.formatTruncatePrice(currentAccount.MarginAvailable),
                            Utils.MinimumHeight.ToString()
                        }, null));
                }
            }
            // A manual price for type 10070 must lie within Utils.Opacity percent of the market
            // price. For example, with a market price of 200 and an Opacity of 5, the allowed band
            // is 190 to 210, and anything outside it adds a warning.
            if (this.OrderType == 10070 && IsPositionsAdminEnabled && (Utils.IsColumnCountSet && quote != null))
            {
                double bid = this.Instrument.LastQuote != null ? Math.Round(this.Instrument.LastQuote.BidSpread(this.Account, this.Instrument), this.Instrument.getPrecision()) : quote.Bid;
                double ask = this.Instrument.LastQuote != null ? Math.Round(this.Instrument.LastQuote.AskSpread(this.Account, this.Instrument), this.Instrument.getPrecision()) : quote.Ask;
                double marketPrice = this.Operation == 10000 ? ask : bid;
                double allowedDeviation = marketPrice * Utils.Opacity / 100.0;
                if (this.Price < marketPrice - allowedDeviation || this.Price > marketPrice + allowedDeviation)
                    stringBuilder.AppendLine(global::Charting.Localization2.TranslateWithParams("general.trading.YourManualPriceDiffersFromMarketPrice", new string[2]
                    {
                        this.Price.ToString("0.##########"),
                        this.Instrument.formatPrice(marketPrice, true)
                    }, null));
            }
            // For type 10031, Price was set from the quote above; the extra check runs only if
            // that price is not positive or the instrument has no last quote of its own.
            if (this.OrderType == 10031)
            {
                if (this.Price <= 0.0 || this.Instrument.LastQuote == null)
                {
                    Quote1Message lastQuote = this.Instrument.GetLastQuote(QuoteValid.Last);
                    bool hasMarketPrice = false;
                    // For operation 10001 a usable market price means a non-NaN bid; for any other
                    // operation it means a non-NaN ask.
                    if (lastQuote != null)
                        hasMarketPrice = this.Operation == 10001 ? !double.IsNaN(lastQuote.Bid) : !double.IsNaN(lastQuote.Ask);
                    if (this.Price <= 0.0 || !hasMarketPrice)
                        stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.noPriceForMarketOrder"));
                }
            }
            // Side checks against the quote are skipped while Utils.IsBusy is set or when no quote
            // was found at all; they use the quote with the account's spread.
            if (!Utils.IsBusy && hasQuote)
            {
                if (this.OrderType == 10073)
                {
                    if (this.Operation == 10000)
                    {
                        // Under operation 10000, a secondary price that is equal to the ask also
                        // fails.
                        if (this.SecondaryPrice <= quote.AskSpread(this.Account, this.Instrument))
                            stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.stopBuyMoreAsk"));
                    }
                    else if (this.Operation == 10001 && this.SecondaryPrice >= quote.BidSpread(this.Account, this.Instrument))
                        stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.stopSellLessBid"));
                }
                if (this.OrderType == 10030)
                {
                    if (this.Operation == 10001)
                    {
                        // As with the stop check, a limit price equal to the spread-adjusted quote
                        // counts as an error.
                        if (this.Price <= quote.BidSpread(this.Account, this.Instrument))
                            stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.limitSellMoreBid"));
                    }
                    else if (this.Operation == 10000 && this.Price >= quote.AskSpread(this.Account, this.Instrument))
                        stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.limitBuyLessAsk"));
                }
                // Types 10076 and 10060 are checked as two legs. Leg 0 takes the main operation
                // and price, with type FourthIndex from the OCO parameters or 10030 by default.
                // Leg 1 takes the secondary price, with operation SecondIndex and type ThirdIndex
                // from the OCO parameters, or else the main operation and type 10073.
                if (this.OrderType == 10076 || this.OrderType == 10060)
                {
                    int legOperation = 0;
                    double legPrice = 0.0;
                    int legOrderType = 0;
                    for (int index = 0; index < 2; ++index)
                    {
                        if (index == 0)
                        {
                            legOperation = this.Operation;
                            legPrice = this.Price;
                            legOrderType = OCOParams == null ? 10030 : OCOParams.FourthIndex;
                        }
                        if (index == 1)
                        {
                            legPrice = this.SecondaryPrice;
                            if (OCOParams == null)
                            {
                                legOperation = this.Operation;
                                legOrderType = 10073;
                            }
                            else
                            {
                                legOperation = OCOParams.SecondIndex;
                                legOrderType = OCOParams.ThirdIndex;
                            }
                        }
                        if (legOperation == 10001)
                        {
                            string str = "";
                            // Here the comparisons are strict, so a leg priced exactly at the
                            // quote passes. If both conditions hold, the two texts are joined into
                            // one line.
                            if (legOrderType == 10030 && legPrice < quote.BidSpread(this.Account, this.Instrument))
                                str = global::Charting.Localization2.Translate("general.trading.limitSellMoreBid");
                            if (legOrderType == 10073 && legPrice > quote.BidSpread(this.Account, this.Instrument))
                                str += global::Charting.Localization2.Translate("general.trading.stopSellLessBid");
                            if (!string.IsNullOrEmpty(str))
                                stringBuilder.AppendLine(str);
                        }
                        if (legOperation == 10000)
                        {
                            string str = "";
                            if (legOrderType == 10030 && legPrice > quote.AskSpread(this.Account, this.Instrument))
                                str = global::Charting.Localization2.Translate("general.trading.limitBuyLessAsk");
                            if (legOrderType == 10073 && legPrice < quote.AskSpread(this.Account, this.Instrument))
                                str += global::Charting.Localization2.Translate("general.trading.stopBuyMoreAsk");
                            if (!string.IsNullOrEmpty(str))
                                stringBuilder.AppendLine(str);
                        }
                    }
                }
                if (this.OrderType == 10033)
                {
                    if (this.Operation == 10001)
                    {
                        string str = "";
                        // Type 10033 checks its secondary price against the quote unless the stop
                        // is at market.
                        if (!this.IsStopAtMarket && this.SecondaryPrice > quote.BidSpread(this.Account, this.Instrument))
                            str = global::Charting.Localization2.Translate("general.trading.stopSellLessBid") + "\n";
                        if (!string.IsNullOrEmpty(str))
                            stringBuilder.AppendLine(str);
                    }
                    else if (this.Operation == 10000)
                    {
                        string str = "";
                        if (!this.IsStopAtMarket && this.SecondaryPrice < quote.AskSpread(this.Account, this.Instrument))
                            str = global::Charting.Localization2.Translate("general.trading.stopBuyMoreAsk") + "\n";
                        if (!string.IsNullOrEmpty(str))
                            stringBuilder.AppendLine(str);
                    }
                }
                if (this.OrderType == 10034)
                {
                    if (this.Operation == 10001)
                    {
                        string str = "";
                        // Type 10034 compares the Price already shifted by the offset above, not
                        // the offset the caller set.
                        if (this.Price > quote.BidSpread(this.Account, this.Instrument))
                            str = global::Charting.Localization2.Translate("general.trading.trStopSellLessBid");
                        if (!string.IsNullOrEmpty(str))
                            stringBuilder.AppendLine(str);
                    }
                    else if (this.Operation == 10000)
                    {
                        string str = "";
                        if (this.Price < quote.AskSpread(this.Account, this.Instrument))
                            str = global::Charting.Localization2.Translate("general.trading.tr.StopBuyMoreAsk");
                        if (!string.IsNullOrEmpty(str))
                            stringBuilder.AppendLine(str);
                    }
                }
            }
            if (this.ProductType.HasValue)
            {
                string quantityError = string.Empty;
                // A limit of -1 means the limit is not applied. The quantity is compared in units:
                // 2 lots with a lot size of 1000 gives 2000.
                decimal maxQuantity = (decimal)InstrumentLimits.GetMaxOrderLots(this.Instrument, this.Account, this.ProductType.Value);
                decimal minQuantity = (decimal)InstrumentLimits.GetMinOrderLots(this.Instrument, this.Account, this.ProductType.Value);
                decimal totalQuantity = orderQuantity * this.Instrument.LotSize;
                if (maxQuantity != -1M && totalQuantity > maxQuantity)
                    quantityError = global::Charting.Localization2.Translate("general.trading.qtyMoreMaxQty");
                // If the quantity breaks both limits, the minimum-quantity message replaces the
                // maximum one, so only one quantity line is added.
                if (minQuantity != -1M && totalQuantity < minQuantity)
                    quantityError = global::Charting.Localization2.Translate("general.trading.qtyLessMinQty");
                if (!string.IsNullOrEmpty(quantityError))
                    stringBuilder.AppendLine(quantityError);
                // Reports when close-only mode blocks this product type, with the single current
                // account passed as a list.
                if (TradeAllowance.IsPositionCloseOnlyBlocked(this.Instrument, this.ProductType.Value, new List<Account>()
          {
            this.Account
          }))
                    stringBuilder.AppendLine(global::Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedPositionCloseOnly"));
            }
            // The trigger text carries its own line breaks, so Append is used instead of
            // AppendLine.
            stringBuilder.Append(this.GetTriggerErrors());
            // Type 10031 is also rejected when the instrument's trading mode is anything other
            // than FullyOpen.
            if (this.OrderType == 10031 && this.Instrument.TradingMode != TradingMode.FullyOpen)
                stringBuilder.AppendLine(global::Charting.Localization2.Translate("general.trading.instrument.not.tradable"));
            // The repeat guard gets the whole validator, so the properties must be final before
            // this call.
            if (!OrderRepeatGuard.CheckOrderAllowed(this))
                stringBuilder.AppendLine(OrderRepeatGuard.SameOrderMessage);
            // Pretrade risk rules apply only to type 10030 and only when the instrument has any
            // risk infos.
            if (this.Instrument.PretradeRiskInfos.Count > 0 && this.OrderType == 10030)
            {
                string riskByPretradeRisk = PretradeRiskInfo.GetErrorByPretradeRisk(this.Instrument, this.Account, this.Operation, this.Price);
                if (!string.IsNullOrEmpty(riskByPretradeRisk))
                    stringBuilder.AppendLine(riskByPretradeRisk);
            }
            // Trimming removes the trailing line break left by the last AppendLine, so no errors
            // yields an empty string.
            return stringBuilder.ToString().Trim();
        }

        /// <summary>
        /// Evaluated afresh on every access, so a change to the function's permission takes effect
        /// on the next validation.
        /// </summary>
        private static bool IsPositionsAdminEnabled => TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITIONSADMIN");

        private static void AppendTakeProfitErrors(
          int Operation,
          TriggerPrice? TpTriggerPrice,
          OrderTypeBase orderAdvType,
          StringBuilder allErrorMessages)
        {
            // The registry's order type writes its own take-profit messages using the trigger
            // price. Without it, operation 10001 gets the less-than-open-price text and any other
            // operation the more-than-open-price text.
            if (orderAdvType != null)
            {
                orderAdvType.AppendTpErrors(allErrorMessages, Operation, TpTriggerPrice);
            }
            else
            {
                string str = Operation == 10001 ? global::Charting.Localization2.Translate("general.trading.tpLessOpenPrice") : global::Charting.Localization2.Translate("general.trading.tpMoreOpenPrice");
                allErrorMessages.AppendLine(str);
            }
        }

        private static void AppendStopLossErrors(
          int Operation,
          TriggerPrice? SlTriggerPrice,
          OrderTypeBase orderAdvType,
          StringBuilder allErrorMessages)
        {
            // Mirrors the take-profit helper, with the message sides swapped: operation 10001 gets
            // the more-than-open-price text.
            if (orderAdvType != null)
            {
                orderAdvType.AppendSlErrors(allErrorMessages, Operation, SlTriggerPrice);
            }
            else
            {
                string str = Operation == 10001 ? global::Charting.Localization2.Translate("general.trading.slMoreOpenPrice") : global::Charting.Localization2.Translate("general.trading.slLessOpenPrice");
                allErrorMessages.AppendLine(str);
            }
        }
    }
}
