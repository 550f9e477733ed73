/*
 * Tracks one open trading position and keeps its profit, base value and margin figures current as
 * position messages, quotes and cross rates arrive. The constructor and UpdateFromMessage load
 * state, replay the instrument's last quote and last trade through newQuote, then call
 * Recalculate, which stores price and signed amount and runs UpdateValues. UpdateValues takes
 * profit figures from PositionCalculator and notional values from UpdateBaseValues, and raises
 * OnUpdate and NotifyChanged only when one of them changed. newQuote picks the current price from
 * bid, ask or the last price and forwards each message to the stop-loss and take-profit orders.
 * The constructor subscribes OnUpdate to cross-rate updates and Dispose removes that handler.
 */
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
    /// <summary>
    /// Several fields below start as double.NaN, meaning "not computed yet"; NaN compares unequal
    /// to every value, itself included, so any change check against a NaN old value reports a
    /// change.
    /// </summary>
    public class OpenPosition : OrderPosition
    {
        /// <summary>
        /// Set to true by newQuote and GetCurrentValue once they have taken a current price from a
        /// quote, trade or last price.
        /// </summary>
        public bool HasQuote;
        /// <summary>
        /// The quote last used for pricing; GetCurrentValue compares it by reference with the
        /// instrument's last quote to skip repricing when no new quote object has arrived.
        /// </summary>
        private Quote1Message processedQuote;
        private string superPositionId;
        private DateTime openTime;
        private string openOrderId;
        private string exp1;
        private string exp2;
        private double? swaps;
        private double? commission;
        private double realizedPL;
        /// <summary>
        /// Amount reserved by sell orders; FreeAmount subtracts it from amount.
        /// </summary>
        private double amountForSellOrders;
        private OptionExerciseStatus? optionExerciseStatus;
        private CorporateActionType? corporateActionType;
        private double? startOfDayAmount;
        private ProtectiveOrder stopLoss;
        private ProtectiveOrder takeProfit;
        private decimal profit;
        private decimal profitInAccountCurrency;
        private decimal? netProfitInAccountCurrency;
        private decimal? netProfit;
        /// <summary>
        /// AmountValue with a sign: positive for operation type 10000, negative otherwise;
        /// UpdateBaseValues uses only its absolute value.
        /// </summary>
        private double signedAmount;
        /// <summary>
        /// Public copy of the amount, set by the constructor and UpdateFromMessage alongside the
        /// inherited amount; HasAmount reads this one.
        /// </summary>
        public double Amount;
        /// <summary>
        /// Cross price filled lazily by GetCurrentValue while it is 0.0 and reused afterwards.
        /// </summary>
        private double crossPrice;
        private bool disposed;
        private double pendingAmount;
        private double maintenanceMargin;
        /// <summary>
        /// Cross price at opening; when it is nonzero and the risk plan does not demand the same
        /// cross price for open and close, UpdateBaseValues uses it instead of the current rate.
        /// </summary>
        public double openCrossPrice;

        public string SuperPositionId
        {
            get
            {
                return superPositionId;
            }
            protected set
            {
                superPositionId = value;
            }
        }

        public bool IsRootSuperPosition
        {
            get
            {
                // True when the position's own id equals its super position id.
                return positionId == SuperPositionId;
            }
        }

        public bool HasSuperPosition
        {
            get
            {
                // "-1", null and empty all mean no super position, as does an id equal to the
                // position's own, so a root super position reports false here.
                return !string.IsNullOrEmpty(SuperPositionId) && !SuperPositionId.Equals("-1") && SuperPositionId != positionId;
            }
        }

        public override at.OrderRequest SlTpHolder
        {
            get
            {
                // Builds a new request on each read from the current stop-loss and take-profit;
                // with neither set the request keeps its defaults.
                var request = new at.OrderRequest();
                if (StopLoss != null)
                {
                    // Order types 10034 and 10075 send the trailing offset as an offset-priced
                    // stop; every other type is sent with absolute prices.
                    if (StopLoss.OrderType == 10034 || StopLoss.OrderType == 10075)
                    {
                        request.SlPriceType = ap.PriceType.Offset;
                        request.SlPrice = StopLoss.TrailingOffset;
                    }
                    else
                    {
                        request.SlPriceType = ap.PriceType.Absolute;
                        // For order type 10033 the stop-limit value goes into SlPrice and the
                        // order price into SlLimitPrice, the other way round from how
                        // ProtectiveOrder names them.
                        if (StopLoss.OrderType == 10033)
                        {
                            request.SlPrice = StopLoss.StopLimit;
                            request.SlLimitPrice = StopLoss.Price;
                        }
                        else
                        {
                            request.SlPrice = StopLoss.Price;
                        }
                    }

                    request.SlTriggerPrice = StopLoss.SlTpTriggerPrice;
                }

                if (TakeProfit != null)
                {
                    request.TpPriceType = ap.PriceType.Absolute;
                    request.TpPrice = TakeProfit.Price;
                    request.TpTriggerPrice = TakeProfit.SlTpTriggerPrice;
                }

                return request;
            }
        }

        public DateTime OpenTime
        {
            get
            {
                return openTime;
            }
            private set
            {
                openTime = value;
            }
        }

        public string OpenOrderId
        {
            get
            {
                return openOrderId;
            }
            private set
            {
                openOrderId = value;
            }
        }

        /// <summary>
        /// Stores the close price and recomputes at once; a non-NaN close price also makes
        /// GetCurrentValue return the stored profit without repricing.
        /// </summary>
        public void SetClosePrice(double closePrice)
        {
            this.closePrice = closePrice;
            UpdateValues();
        }

        public string Exp1
        {
            get
            {
                return exp1;
            }
            private set
            {
                exp1 = value;
            }
        }

        public string Exp2
        {
            get
            {
                return exp2;
            }
            private set
            {
                exp2 = value;
            }
        }

        /// <summary>
        /// Returns the value just assigned, so callers can chain it.
        /// </summary>
        public double? SetSwaps(double? swaps)
        {
            return this.swaps = swaps;
        }

        /// <summary>
        /// With the flag set, or with no account, the stored swaps come back unchanged; otherwise
        /// they are divided by the account cross price, so swaps 12 at cross price 1.2 give 10. A
        /// missing value stays null either way.
        /// </summary>
        public double? GetSwaps(bool useAccCurrency)
        {
            if (useAccCurrency || account == null)
            {
                return swaps;
            }

            if (!swaps.HasValue)
            {
                return null;
            }

            return swaps.Value / account.getCrossPrice();
        }

        public void SetCommission(double? commission)
        {
            this.commission = commission;
        }

        /// <summary>
        /// Same conversion as GetSwaps, applied to the stored commission.
        /// </summary>
        public double? GetCommission(bool useAccCurrency)
        {
            if (useAccCurrency || account == null)
            {
                return commission;
            }

            if (!commission.HasValue)
            {
                return null;
            }

            return commission.Value / account.getCrossPrice();
        }

        /// <summary>
        /// Identical in body to GetCommission.
        /// </summary>
        public double? GetCommissionAccount(bool useAccCurrency)
        {
            if (useAccCurrency || account == null)
            {
                return commission;
            }

            if (!commission.HasValue)
            {
                return null;
            }

            return commission.Value / account.getCrossPrice();
        }

        /// <summary>
        /// Returns 0.0 whenever commission is null, even if a base value exists; otherwise the base
        /// value plus commission, so base 1000 and commission -5 give 995. The flag picks the
        /// account-currency base value but the unconverted commission.
        /// </summary>
        public double GetProfitLoss(bool useAccCurrency)
        {
            var result = 0.0;
            var commissionAmount = GetCommission(useAccCurrency);
            if (commissionAmount.HasValue)
            {
                result = Utils.ValueOrDefault(GetBaseValue(useAccCurrency), 0.0) + commissionAmount.Value;
            }

            return result;
        }

        public bool HasAmount
        {
            get
            {
                return Amount != 0.0;
            }
        }

        public double RealizedPL
        {
            get
            {
                return realizedPL;
            }
            private set
            {
                realizedPL = value;
            }
        }

        public void SetAmountForSellOrders(double amountForSellOrders)
        {
            this.amountForSellOrders = amountForSellOrders;
        }

        /// <summary>
        /// Position amount not reserved by sell orders, e.g. amount 10 with 4 reserved leaves 6.
        /// </summary>
        public double FreeAmount
        {
            get
            {
                return amount - amountForSellOrders;
            }
        }

        /// <summary>
        /// lotSize stays 1 unless the constructor found an instrument and copied its lot size.
        /// </summary>
        public double AmountValue
        {
            get
            {
                return amount * lotSize;
            }
        }

        public OptionExerciseStatus? OptionExerciseStatus
        {
            get
            {
                return optionExerciseStatus;
            }
            private set
            {
                optionExerciseStatus = value;
            }
        }

        public CorporateActionType? CorporateActionType
        {
            get
            {
                return corporateActionType;
            }
            private set
            {
                corporateActionType = value;
            }
        }

        public bool IsOptionPosition()
        {
            // Needs both the options instrument type and typeCode above 2000; unlike the futures
            // and forward checks it reads Instrument without a null check.
            return Instrument.InstrType == InstrumentTypeEnum.OPTIONS && typeCode > 2000;
        }

        public bool IsFuturesPosition()
        {
            // Null-conditional access makes this false when there is no instrument.
            return instrument?.InstrType == InstrumentTypeEnum.FUTURES;
        }

        public bool IsForwardPosition()
        {
            return instrument?.InstrType == InstrumentTypeEnum.FORWARD;
        }

        public double? StartOfDayAmount
        {
            get
            {
                return startOfDayAmount;
            }
            private set
            {
                startOfDayAmount = value;
            }
        }

        /// <summary>
        /// Product type and corporate action are copied only when present; exercise status,
        /// start-of-day amount, leverage, strategy and accrued interest are overwritten even with
        /// null or default values. Nothing is recalculated here.
        /// </summary>
        public void ApplyPositionInfo(PositionMessage posMsg)
        {
            if (posMsg.ProductType.HasValue)
            {
                productType = posMsg.ProductType.Value;
            }

            if (posMsg.CorporateActionType.HasValue)
            {
                CorporateActionType = posMsg.CorporateActionType;
            }

            OptionExerciseStatus = posMsg.OptionExerciseStatus;
            StartOfDayAmount = posMsg.StartOfDayAmount;
            leverage = posMsg.Leverage;
            strategyId = posMsg.StrategyId;
            accruedInterest = posMsg.AccruedInterest;
        }

        /// <summary>
        /// Applies a full position update: may switch the instrument, copies prices, amounts,
        /// protective limits, times and costs, replays the last quote and trade, then recalculates
        /// everything with the new values.
        /// </summary>
        public void UpdateFromMessage(PositionMessage posMsg)
        {
            // On the backup connection the instrument is replaced without unsubscribing or
            // resubscribing.
            if (cache != null && object.ReferenceEquals(cache.Connection, hv.AppContext.BackupConnection.Value))
            {
                if (tradableId != posMsg.TradableId && routeId != posMsg.RouteId)
                {
                    instrument = cache.Instruments.GetInstrumentByTradableIdRouteId(posMsg.TradableId, posMsg.RouteId);
                }
            }
            else
            {
                var newInstrument = cache?.Instruments.GetInstrumentByTradableIdRouteId(posMsg.TradableId, posMsg.RouteId);
                // Outside the backup connection the subscription is moved only when a new
                // instrument is found and both its tradable id and route id differ from the
                // current one; RefreshSubscription runs in every case.
                if (newInstrument != null && instrument != null && instrument.TradableId != newInstrument.TradableId && instrument.RouteId != newInstrument.RouteId)
                {
                    Unsubscribe();
                    instrument = newInstrument;
                    Subscribe();
                }

                RefreshSubscription();
            }

            if (posMsg.Amount.HasValue)
            {
                amount = posMsg.Amount.Value;
            }

            if (posMsg.OpenPrice.HasValue)
            {
                Price = posMsg.OpenPrice.Value;
            }

            if (posMsg.OperationType.HasValue)
            {
                operationType = posMsg.OperationType.Value;
            }

            if (posMsg.ProductType.HasValue)
            {
                productType = posMsg.ProductType.Value;
            }

            // Protective prices move only for positive limits, so a 0.0 limit in the message
            // leaves the existing stop-loss or take-profit price alone.
            if (StopLoss != null && posMsg.StopLossLimit > 0.0)
            {
                StopLoss.ApplyNewPrice(posMsg.StopLossLimit);
            }

            if (TakeProfit != null && posMsg.TakeProfitLimit > 0.0)
            {
                TakeProfit.ApplyNewPrice(posMsg.TakeProfitLimit);
            }

            // Overwritten unconditionally, so a message without a super position id clears it.
            SuperPositionId = posMsg.SuperPositionId;
            if (posMsg.OpenCrossPrice.HasValue)
            {
                openCrossPrice = posMsg.OpenCrossPrice.Value;
            }

            if (posMsg.OpenTime.HasValue)
            {
                OpenTime = posMsg.OpenTime.Value;
            }

            if (posMsg.CloseTime.HasValue)
            {
                closeTime = posMsg.CloseTime.Value;
            }

            if (posMsg.Amount.HasValue)
            {
                Amount = posMsg.Amount.Value;
            }

            OpenOrderId = posMsg.OpenOrderId;
            if (posMsg.Amount.HasValue)
            {
                amount = posMsg.Amount.Value;
            }

            // From here on instrument must be non-null. Replaying the last quote and, for live
            // price sources, the last trade sets currentPrice for the possibly new instrument
            // before the final recalculation.
            var lastQuote = instrument.GetLastQuote(QuoteValid.Last);
            if (lastQuote != null)
            {
                newQuote(lastQuote);
            }

            if (ProtectiveOrder.IsLivePriceSource(instrument))
            {
                var lastTrade = cache.Connection.TradeHistory.GetLastTrade(instrument?.InstrumentDescription);
                if (lastTrade != null)
                {
                    newQuote(lastTrade);
                }
            }

            Exp1 = instrument.Exp1;
            Exp2 = instrument.Exp2;
            // Recomputed after amount and operation type are applied so the sign and size match
            // the message; Recalculate below consumes it.
            signedAmount = (operationType == 10000) ? AmountValue : (-AmountValue);
            tradableId = posMsg.TradableId;
            RealizedPL = posMsg.RealizedPL;
            if (posMsg.Swaps.HasValue)
            {
                SetSwaps(posMsg.Swaps.Value);
            }

            if (posMsg.Commission.HasValue)
            {
                commission = posMsg.Commission.Value;
            }

            if (!string.IsNullOrEmpty(posMsg.Comment))
            {
                comment = posMsg.Comment;
            }

            if (posMsg.InitMargin.HasValue)
            {
                initMargin = posMsg.InitMargin.Value;
            }

            if (posMsg.MaintMargin.HasValue)
            {
                maintenanceMargin = posMsg.MaintMargin.Value;
            }

            // Like the super position id, these are overwritten even when the message leaves them
            // unset.
            strategyId = posMsg.StrategyId;
            accruedInterest = posMsg.AccruedInterest;
            // Runs last so profit and base values use the new price, amount, cross price and
            // current price together.
            Recalculate(Price, signedAmount);
        }

        public ProtectiveOrder StopLoss
        {
            get
            {
                return stopLoss;
            }
            set
            {
                stopLoss = value;
            }
        }

        public ProtectiveOrder TakeProfit
        {
            get
            {
                return takeProfit;
            }
            set
            {
                takeProfit = value;
            }
        }

        public override bool HasSL
        {
            get
            {
                return StopLoss != null;
            }
        }

        public override bool HasSlTrailingStop
        {
            get
            {
                // Only order type 10034 counts here, whereas SlTpHolder also sends order type
                // 10075 as an offset.
                return StopLoss?.OrderType == 10034;
            }
        }

        public override bool HasTP
        {
            get
            {
                return TakeProfit != null;
            }
        }

        public override bool HasStopLossLimit
        {
            get
            {
                // HasSL is checked first so a missing stop-loss gives false instead of a null
                // dereference.
                return HasSL && StopLoss.OrderType == 10033;
            }
        }

        public override bool IsActivatedLimit
        {
            get
            {
                return HasSL && StopLoss.IsActivatedLimit;
            }
        }

        /// <summary>
        /// readonly, so only the constructor can change it from 1.
        /// </summary>
        private readonly int lotSize = 1;
        /// <summary>
        /// Stays NaN while the position is open; SetClosePrice gives it a value.
        /// </summary>
        private double closePrice = double.NaN;
        private double baseValue = double.NaN;
        private double baseValueInAccountCurrency = double.NaN;
        private double marginBaseInAccountCurrency = double.NaN;
        private double marginBase = double.NaN;

        /// <summary>
        /// Subscribes first, loads identifiers and times, seeds the current price from the
        /// instrument's last quote or trade, hooks cross-rate updates, then computes values;
        /// without an instrument no quote is taken and the computed values stay NaN.
        /// </summary>
        public OpenPosition(hv.DataCache2 dataCache, string id, string superPositionId, string tradableId, double amount, double openPrice, int operation, DateTime created, string openOrderId, DateTime? closeTime, int routeId, Account acc, double realizedPL) : base(dataCache, dataCache.Owner, id, tradableId, routeId, acc, amount, openPrice, operation, created)
        {
            Subscribe();
            SuperPositionId = superPositionId;
            OpenTime = created;
            if (closeTime.HasValue)
            {
                this.closeTime = closeTime.Value;
            }

            OpenOrderId = openOrderId;
            // TryParse leaves 0 on failure, so a null or non-numeric open order id gives order
            // number 0.
            int.TryParse(openOrderId, out var parsedOrderId);
            orderNumber = parsedOrderId;
            if (instrument != null)
            {
                lotSize = instrument.LotSize;
                var quote = instrument.GetLastQuote(QuoteValid.Last);
                // With no cached quote the last quote is requested from the instrument's
                // connection.
                if (quote == null && instrument.DataCache?.Connection != null)
                {
                    quote = instrument.DataCache.Connection.RequestLastQuote(instrument);
                }

                // Forward instruments and positions on the backup connection skip the initial
                // quote, leaving currentPrice untouched here.
                if (quote != null && instrument.InstrType != InstrumentTypeEnum.FORWARD && !object.ReferenceEquals(cache.Connection, hv.AppContext.BackupConnection.Value))
                {
                    newQuote(quote);
                }

                if (cache.Connection != null && ProtectiveOrder.IsLivePriceSource(instrument))
                {
                    var lastTrade = cache.Connection.TradeHistory.GetLastTrade(instrument?.InstrumentDescription);
                    if (lastTrade != null)
                    {
                        newQuote(lastTrade);
                    }
                }
            }

            // Each cross-rate update raises OnUpdate; Dispose removes this handler.
            dataCache.CrossRates.Updated += OnUpdate;
            // Operation type 10000 gives a positive signed value, any other a negative one, e.g.
            // amount 3 with lot size 100 gives 300 or -300.
            var signedValue = (operation == 10000) ? AmountValue : (-AmountValue);
            if (instrument != null)
            {
                Exp1 = instrument.Exp1;
                Exp2 = instrument.Exp2;
                Recalculate(openPrice, signedValue);
            }

            // Set after Recalculate, so it does not take part in the first calculation.
            RealizedPL = realizedPL;
            Amount = amount;
        }

        /// <summary>
        /// Returns profit, not amount, converted from the stored decimal.
        /// </summary>
        public double GetAmountValueByAccount(bool useAccountCurr)
        {
            if (!useAccountCurr)
            {
                return (double)profit;
            }

            return (double)profitInAccountCurrency;
        }

        /// <summary>
        /// Returns net profit, which is null until PositionCalculator has supplied it.
        /// </summary>
        public double? GetMarginValue(bool useAccountCurr)
        {
            return useAccountCurr ? (double?)netProfitInAccountCurrency : (double?)netProfit;
        }

        /// <summary>
        /// Multi-asset accounts look the asset up by the instrument's Exp2 in the main connection's
        /// cache; other accounts use the asset balance for the position's side, then the account's
        /// default balance, and give null when both are missing.
        /// </summary>
        public Asset Asset
        {
            get
            {
                if (account.AccountType == AccountType.MultiAsset)
                {
                    if (Instrument == null || hv.AppContext.MainConnection.Value.DCache == null)
                    {
                        return null;
                    }

                    return hv.AppContext.MainConnection.Value.DCache.GetAsset(Instrument.Exp2);
                }

                var assetBalanceCorrect = account.GetAssetBalanceCorrect(instrument, operationType == 10000);
                if (assetBalanceCorrect == null)
                {
                    assetBalanceCorrect = account.assetBalanceDefault;
                }

                if (assetBalanceCorrect == null)
                {
                    return null;
                }

                return assetBalanceCorrect.Asset;
            }
        }

        public double GetBaseValue(bool useAccountCurr)
        {
            if (!useAccountCurr)
            {
                return baseValue;
            }

            return baseValueInAccountCurrency;
        }

        public double GetMarginBase(bool useAccountCurr)
        {
            if (!useAccountCurr)
            {
                return marginBase;
            }

            return marginBaseInAccountCurrency;
        }

        public double CommissionValue
        {
            get
            {
                return (double)PositionCalculator.OppositeNotional(this);
            }
        }

        public double MarginValue
        {
            get
            {
                return (double)PositionCalculator.MarketValue(this);
            }
        }

        /// <summary>
        /// Stores the price and signed amount, then recomputes every derived value.
        /// </summary>
        private void Recalculate(double openPrice, double amountExp1)
        {
            Price = openPrice;
            signedAmount = amountExp1;
            UpdateValues();
        }

        /// <summary>
        /// Recomputes with the stored price and signed amount, e.g. after cross rates or quotes
        /// changed.
        /// </summary>
        public void Recalculate()
        {
            Recalculate(Price, signedAmount);
        }

        /// <summary>
        /// Value of one contract: price-quoted instruments with a positive tick cost use tick cost
        /// over pips size, otherwise 1.0, times the contract multiplier; tick cost 12.5, pips size
        /// 0.25 and multiplier 2 give 100. A null instrument gives 1.0.
        /// </summary>
        public static double GetContractValue(InstrumentBase instrument)
        {
            if (instrument == null)
            {
                return 1.0;
            }

            return ((instrument.QuotingType == QuotingTypeEnum.PRICE && instrument.FuturesTickCoast > 0.0) ? (instrument.FuturesTickCoast / (double)instrument.PipsSize) : 1.0) * instrument.ContractMultiplier;
        }

        public double GetMarkupValue()
        {
            // The cross price is fetched before the multi-asset override, which then replaces it
            // with 1.0.
            double positionCrossPrice = cache.CrossRates.GetCrossPriceForPositionType(instrument, account, operationType);
            if (account.AccountType == AccountType.MultiAsset)
            {
                positionCrossPrice = 1.0;
            }

            var markup = 0.0;
            // Without a crossrates plan the markup is 0.0.
            if (account != null && account.CrossratesPlan != null)
            {
                markup = account.CrossratesPlan.GetMarkup(instrument.Exp2, account.BaseCurrency, positionCrossPrice, instrument, operationType == 10000, out MarkupFormula _);
            }

            return markup;
        }

        /// <summary>
        /// Refreshes profit, net profit and margin bases from PositionCalculator, then base values,
        /// and notifies only on a change; with no current price yet only base values are refreshed
        /// and only OnUpdate is raised.
        /// </summary>
        public void UpdateValues()
        {
            if (double.IsNaN(currentPrice))
            {
                if (UpdateBaseValues())
                {
                    OnUpdate();
                }

                return;
            }

            var oldProfit = profit;
            var oldProfitInAccountCurrency = profitInAccountCurrency;
            var oldNetProfit = netProfit;
            var oldNetProfitInAccountCurrency = netProfitInAccountCurrency;
            var oldMarginBase = marginBase;
            var oldMarginBaseInAccountCurrency = marginBaseInAccountCurrency;
            var values = PositionCalculator.CalculateProfit(this);
            profit = values.Item1;
            profitInAccountCurrency = values.Item2;
            netProfit = values.Item3;
            netProfitInAccountCurrency = values.Item4;
            // Operation type 10000 adds profit to the base value and any other type subtracts it:
            // base 1000 with profit 50 gives 1050 or 950. The base value used here is the one from
            // before UpdateBaseValues runs below.
            marginBase = baseValue + ((operationType == 10000) ? 1 : (-1)) * (double)profit;
            marginBaseInAccountCurrency = baseValueInAccountCurrency + ((operationType == 10000) ? 1 : (-1)) * (double)profitInAccountCurrency;
            // UpdateBaseValues is the first operand, so it runs on every call before the other
            // comparisons short-circuit.
            if (UpdateBaseValues() || oldProfit != profit || oldProfitInAccountCurrency != profitInAccountCurrency || oldNetProfit != netProfit || oldNetProfitInAccountCurrency != netProfitInAccountCurrency || oldMarginBase != marginBase || oldMarginBaseInAccountCurrency != marginBaseInAccountCurrency)
            {
                OnUpdate();
                NotifyChanged();
            }
        }

        /// <summary>
        /// Recomputes notional values in instrument and account currency and reports whether either
        /// changed; NaN old values always count as changed.
        /// </summary>
        private bool UpdateBaseValues()
        {
            var oldBaseValue = baseValue;
            var oldBaseValueInAccountCurrency = baseValueInAccountCurrency;
            var contractValue = GetContractValue(instrument);
            double accountCrossPrice;
            // The current cross rate is used when the risk plan requires the same cross price for
            // open and close or no open cross price is known; multi-asset accounts then use 1.0.
            if (RiskPlan.GetUseSameCrossPriceForOpenClose(account, instrument, productType) || openCrossPrice == 0.0)
            {
                accountCrossPrice = cache.CrossRates.GetCrossPriceForPositionType(instrument, account, operationType);
                if (account.AccountType == AccountType.MultiAsset)
                {
                    accountCrossPrice = 1.0;
                }
            }
            else
            {
                accountCrossPrice = openCrossPrice;
            }

            var instrumentCrossPrice = cache.CrossRates.GetCrossPrice(instrument, operationType);
            // Notional = |signed amount| × price × cross price × contract value, then scaled by
            // the face value multiplier: 2 × 100 × 1.1 × 10 × 1 gives 2200.
            baseValue = System.Math.Abs(signedAmount) * Price * instrumentCrossPrice * contractValue;
            baseValueInAccountCurrency = System.Math.Abs(signedAmount) * Price * accountCrossPrice * contractValue;
            var faceValueMultiplier = instrument.FaceValueMultiplier;
            baseValue *= faceValueMultiplier;
            baseValueInAccountCurrency *= faceValueMultiplier;
            return oldBaseValue != baseValue || oldBaseValueInAccountCurrency != baseValueInAccountCurrency;
        }

        /// <summary>
        /// Takes a new price from a quote message: types 32 and 4 fall back to the instrument's
        /// last level-1 quote, type 1 is used directly, and for live price sources the level-1 last
        /// price or a type 4 trade price is taken instead of bid or ask.
        /// </summary>
        public override void newQuote(QuoteMessage mess)
        {
            Quote1Message lastQuote = null;
            if (mess.Type == 32 || mess.Type == 4)
            {
                lastQuote = instrument.GetLastQuote(QuoteValid.Last);
            }

            if (mess.Type == 1 || lastQuote != null)
            {
                var quote = (mess.Type == 1) ? ((Quote1Message)mess) : lastQuote;
                var lastPrice = instrument.Level1.getLastPrice(account, true);
                if (!ProtectiveOrder.IsLivePriceSource(instrument) && quote != null)
                {
                    // Operation type 10000 prices from the bid, any other from the ask, both with
                    // and without spread; a NaN bid or ask falls back to the level-1 last price.
                    if (operationType == 10000)
                    {
                        if (double.IsNaN(quote.Bid))
                        {
                            currentPrice = (currentPriceWithoutSpread = lastPrice);
                        }
                        else
                        {
                            currentPrice = quote.BidSpread(account, instrument, true);
                            currentPriceWithoutSpread = quote.BidSpread(account, instrument, false);
                        }
                    }
                    else if (double.IsNaN(quote.Ask))
                    {
                        currentPrice = (currentPriceWithoutSpread = lastPrice);
                    }
                    else
                    {
                        currentPrice = quote.AskSpread(account, instrument, true);
                        currentPriceWithoutSpread = quote.AskSpread(account, instrument, false);
                    }

                    HasQuote = true;
                    // Spread pricing can still yield NaN, in which case the last price is used.
                    if (double.IsNaN(currentPrice))
                    {
                        currentPrice = lastPrice;
                    }
                }
                else if (!double.IsNaN(lastPrice))
                {
                    currentPrice = lastPrice;
                    HasQuote = true;
                }

                processedQuote = quote;
                // Protective orders receive the original message, not the substituted last quote.
                StopLoss?.newQuote(mess);
                TakeProfit?.newQuote(mess);
                OnUpdate();
            }

            // In day-bar update mode or for type 32, live sources may take the day-bar price; the
            // early return means type 4 messages are not handled below in this mode.
            if (instrument != null && (instrument.InstrumentDayBarMessageUpdateMode || mess.Type == 32))
            {
                if (ProtectiveOrder.IsLivePriceSource(instrument))
                {
                    var dayBarPrice = instrument.Level1.getLastPrice(account, true);
                    if (!double.IsNaN(dayBarPrice) && dayBarPrice != currentPrice)
                    {
                        currentPrice = dayBarPrice;
                        HasQuote = true;
                    }
                }

                return;
            }

            if (mess.Type == 4)
            {
                // The cast assumes type 4 messages are Quote3Message instances.
                var quote3Message = (Quote3Message)mess;
                if (ProtectiveOrder.IsLivePriceSource(instrument))
                {
                    currentPrice = quote3Message.Price;
                    HasQuote = true;
                }
            }
        }

        /// <summary>
        /// Reprices from the instrument's newest quote and returns profit; closed positions and
        /// non-live sources without a new quote object return the stored profit unchanged.
        /// </summary>
        public double GetCurrentValue()
        {
            if (!double.IsNaN(closePrice))
            {
                return (double)profit;
            }

            var lastQuote = instrument.LastQuote;
            if (ProtectiveOrder.IsLivePriceSource(instrument))
            {
                var lastPrice = instrument.Level1.getLastPrice(account, true);
                if (!double.IsNaN(lastPrice))
                {
                    currentPrice = lastPrice;
                }
            }
            else
            {
                if (lastQuote == null || object.ReferenceEquals(lastQuote, processedQuote))
                {
                    return (double)profit;
                }

                // Operation type 10000 prices from the bid, any other from the ask, without
                // spread.
                currentPrice = (operationType == 10000) ? lastQuote.Bid : lastQuote.Ask;
            }

            var openingValue = PositionCalculator.OpeningValue(this);
            var marketValue = PositionCalculator.MarketValue(this);
            // Decimal rounding to two places, e.g. opening value -1000 plus market value 1012.347
            // gives 12.35.
            var total = System.Math.Round(openingValue + marketValue, 2);
            if (crossPrice == 0.0)
            {
                crossPrice = cache.CrossRates.GetCrossPrice(instrument, operationType);
            }

            marginBaseInAccountCurrency = (marginBase = System.Math.Abs((double)marketValue) * crossPrice);
            // Profit is the rounded total times the cross price, so 12.35 at cross price 2 gives
            // 24.70; account-currency, net and plain profit all take this same value.
            profitInAccountCurrency = (profit = total * (decimal)crossPrice);
            netProfitInAccountCurrency = (netProfit = profit);
            processedQuote = lastQuote;
            HasQuote = true;
            return (double)profit;
        }

        /// <summary>
        /// The flag makes repeated calls return early; cached profits are zeroed and the cross-rate
        /// handler removed before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            cachedProfit = 0.0;
            cachedProfitInAccountCurrency = 0.0;
            if (cache != null && cache.CrossRates != null)
            {
                cache.CrossRates.Updated -= OnUpdate;
            }

            base.Dispose(disposing);
            disposed = true;
        }

        public double PendingAmount
        {
            get
            {
                return pendingAmount;
            }
            // Negative values clamp to 0.0 without notifying; OnUpdate runs only on the step from
            // 0.0 to a positive amount, so 0 to 5 notifies and 5 to 3 does not.
            set
            {
                if (value < 0.0)
                {
                    pendingAmount = 0.0;
                    return;
                }

                var becamePending = pendingAmount == 0.0 && value > 0.0;
                pendingAmount = value;
                if (becamePending)
                {
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// Shares its field with GetMaintenanceMargin and the margin taken from position messages.
        /// </summary>
        internal double OpenMargin
        {
            get
            {
                return maintenanceMargin;
            }
            set
            {
                maintenanceMargin = value;
            }
        }

        /// <summary>
        /// Converts by dividing by the account cross price only when the flag is false and an
        /// account exists.
        /// </summary>
        public double GetMaintenanceMargin(bool useAccountCurr)
        {
            if (useAccountCurr || account == null)
            {
                return maintenanceMargin;
            }

            return maintenanceMargin / account.getCrossPrice();
        }

        /// <summary>
        /// Builds an order for the full position amount on the position's own side, with order type
        /// 50000, price 0.0 and order id 0, linked to the position; time in force and expiration
        /// come from the instrument's default expiration.
        /// </summary>
        internal hr.LimitOrderMessage CreateOrderRequest(PlacedFrom Placed_from)
        {
            var orderMessage = new hr.LimitOrderMessage
            {
                Instrument = Instrument,
                InstrumentName = Instrument.InstrumentDescription,
                Quantity = amount,
                OrderId = 0L,
                PositionId = positionId,
                Account = account,
                Side = operationType,
                OrderType = 50000,
                Price = 0.0,
                PlacedFrom = Placed_from
            };
            var expiration = dl.PendingExpire.GetDefaultExpiration(instrument);
            orderMessage.TimeInForce = expiration.Item1;
            orderMessage.ExpirationDate = expiration.Item2;
            orderMessage.TradeMode = Utils.GetTradeMode(account, Instrument);
            return orderMessage;
        }

        /// <summary>
        /// The amount parameter hides the position's amount field, so the request carries the
        /// caller's value.
        /// </summary>
        internal ae.ChangePositionDialogModel CreateCloseRequest(ProductType newProductType, double amount)
        {
            return new ae.ChangePositionDialogModel
            {
                PositionId = positionId,
                ProductType = newProductType,
                Amount = amount,
                AccountId = account.AccountId
            };
        }

        /// <summary>
        /// Adds the localized corporate action name: hide-route instruments and cached instruments
        /// with a language alias give "DisplayName (action)", others "ShortName
        /// (action):RouteName".
        /// </summary>
        internal static string GetDisplayName(OpenPosition position)
        {
            var instrument = position.Instrument;
            var displayName = instrument.DisplayName;
            if (position.CorporateActionType.HasValue)
            {
                var value = bq.Localizer.Translate(fz.EnumLocalizer.GetKey<CorporateActionType>(position.CorporateActionType.Value));
                if (instrument.IsHideRouteMode || (instrument is CachedInstrument cachedInstrument && cachedInstrument.HasLanguageAlias))
                {
                    return displayName + " (" + value + ")";
                }

                return instrument.ShortName + " (" + value + "):" + instrument.RouteName;
            }

            return displayName;
        }

        /// <summary>
        /// A null description counts as empty; with a corporate action an empty description yields
        /// just "(action)".
        /// </summary>
        internal static string GetDescription(OpenPosition position)
        {
            var text = position.Instrument.Description ?? string.Empty;
            if (position.CorporateActionType.HasValue)
            {
                var value = bq.Localizer.Translate(fz.EnumLocalizer.GetKey<CorporateActionType>(position.CorporateActionType.Value));
                if (string.IsNullOrEmpty(text))
                {
                    return "(" + value + ")";
                }

                return text + " (" + value + ")";
            }

            return text;
        }

        /// <summary>
        /// Truncation follows the position's asset; without one the value passes through unchanged.
        /// </summary>
        public double TruncateValue(double value)
        {
            var asset = Asset;
            if (asset != null)
            {
                return asset.TruncatePrice(value);
            }

            return value;
        }

        /// <summary>
        /// A null value gives 0.0 before any truncation.
        /// </summary>
        public double TruncateNullableValue(double? value)
        {
            if (!value.HasValue)
            {
                return 0.0;
            }

            return TruncateValue(value.Value);
        }
    }
}
