/*
 * Position2 holds one open trading position. It takes its data from the constructor or from a
 * position message, follows quotes to set the current price (AveragePrice), and caches the open
 * value, market value, risk base and total value in both instrument and account currency. Opening
 * data flows through ApplyOpenValues, then RecalculateValues, then RecalculateRiskBase. These
 * raise Changed when a cached figure moves. The NaN-initialised totals stay NaN until that first
 * recalculation. The constructor attaches a cross-rate handler, and Dispose must run to detach it.
 */
using NumberFormatter = Trading.Orders.CachedInstrument;
using TradeDirection = Trading.Orders.OptionStyleKind;
using System;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.util;

namespace OrderTypes
{
	public partial class Position2 : PositionBase
	{
		/// <summary>
		/// Set to true once a quote, trade or last price has set AveragePrice; HasQuote reports it.
		/// </summary>
		public bool quoteUpdated;

		/// <summary>
		/// The level-one quote last consumed. RefreshQuoteValues compares the instrument's
		/// LastQuote to it by reference so it can skip a quote it has already handled.
		/// </summary>
		private com.TalnoNor.Trading.message.Quote1Message processedQuote;

		private string superPositionId;

		private DateTime openTime;

		private string openOrderId;

		private string expiryPrimary;

		private string expirySecondary;

		/// <summary>
		/// Null means no swaps have been reported. GetSwaps returns the stored figure unchanged for
		/// account currency and divides it by the account cross price otherwise.
		/// </summary>
		private double? swapsValue = default(double?);

		private double? commissionValue = default(double?);

		private double realizedPl;

		/// <summary>
		/// The part of Amount held by working sell orders, set through SetAmountForSellOrders.
		/// </summary>
		private double amountInSellOrders;

		private com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus? exerciseStatus = default(com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus?);

		private com.TalnoNor.Trading.cache.Positions.CorporateActionType? corporateAction = default(com.TalnoNor.Trading.cache.Positions.CorporateActionType?);

		private double? startOfDayAmount = default(double?);

		private ProtectiveOrder stopLossOrder;

		private ProtectiveOrder takeProfitOrder;

		/// <summary>
		/// Written by RecalculateValues from PositionCalculator.CalculateProfit, or by
		/// RefreshQuoteValues from the latest quote.
		/// </summary>
		private decimal openValue;

		private decimal openValueAccount;

		private decimal? valueAccount = default(decimal?);

		private decimal? value = default(decimal?);

		/// <summary>
		/// LotNotional with a sign: positive when Operation is 10000 and negative otherwise.
		/// RecalculateRiskBase uses only its absolute value.
		/// </summary>
		private double signedAmount;

		/// <summary>
		/// Copied from the message in UpdateFromMessage, next to the Amount property.
		/// </summary>
		public double amount;

		/// <summary>
		/// Zero means not yet fetched. RefreshQuoteValues loads it once from the cross-rate cache
		/// and then reuses it.
		/// </summary>
		private double cachedCrossPrice;

		private double referencePrice;

		private double maintenanceMargin;

		/// <summary>
		/// Zero means no opening cross price is known, so RecalculateRiskBase falls back to the
		/// current cross rate.
		/// </summary>
		public double openCrossPrice = 0.0;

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

		public bool IsSuperPositionSelf => PositionId == SuperPositionId;

		public bool HasSuperPosition
		{
			get
			{
				// Null, empty and "-1" all mean no super position. With SuperPositionId "A" and
				// PositionId "B" this is true; when the two ids are equal the position is its own
				// super position and this is false.
				if (!string.IsNullOrEmpty(SuperPositionId) && !SuperPositionId.Equals("-1"))
				{
					return SuperPositionId != PositionId;
				}
				return false;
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

		public void SetClosePrice(double closePrice)
		{
			// Once closeQuotePrice is not NaN, RefreshQuoteValues stops following quotes and
			// returns the cached openValue.
			closeQuotePrice = closePrice;
			RecalculateValues();
		}

		public string ExpiryPrimary
		{
			get
			{
				return expiryPrimary;
			}
			private set
			{
				expiryPrimary = value;
			}
		}

		public string ExpirySecondary
		{
			get
			{
				return expirySecondary;
			}
			private set
			{
				expirySecondary = value;
			}
		}

		public double? SetSwaps(double? swaps)
		{
			return swapsValue = swaps;
		}

		public double? GetSwaps(bool useAccCurrency)
		{
			// With no account there is nothing to convert by, so the stored figure is returned
			// either way.
			if (useAccCurrency || Account == null)
			{
				return swapsValue;
			}
			double? swaps = swapsValue;
			if (!swaps.HasValue)
			{
				return null;
			}
			double swapsAmount = swaps.GetValueOrDefault();
			double crossPrice = Account.getCrossPrice();
			// For example, swaps of 20 with an account cross price of 1.25 give 16.
			return (swapsAmount / crossPrice);
		}

        public void SetCommission(double? commission)
        {
            commissionValue = commission;
        }

        public double? GetCommission(bool useAccCurrency)
        {
            // Same conversion as GetSwaps. A stored commission of 10 with cross price 2 gives 5
            // outside account currency.
            if (useAccCurrency || Account == null)
            {
                return commissionValue;
            }
            double? commission = commissionValue;
            if (!commission.HasValue)
            {
                return null;
            }
            double commissionAmount = commission.GetValueOrDefault();
            double crossPrice = Account.getCrossPrice();
            return (commissionAmount / crossPrice);
        }

        public double? GetCommissionConverted(bool useAccCurrency)
        {
            if (useAccCurrency || Account == null)
            {
                return commissionValue;
            }
            double? commission = commissionValue;
            if (!commission.HasValue)
            {
                return null;
            }
            double commissionAmount = commission.GetValueOrDefault();
            double crossPrice = Account.getCrossPrice();
            return (commissionAmount / crossPrice);
        }

        public double GetTotalCost(bool useAccCurrency)
		{
			// The result stays 0 when no commission is known, even if a risk base exists.
			double totalCost = 0.0;
			double? commission = GetCommission(useAccCurrency);
			if (commission.HasValue)
			{
				totalCost = Utils.ValueOrDefault(GetRiskBase(useAccCurrency), 0.0) + commission.Value;
			}
			return totalCost;
		}

		public bool HasAmount => Amount != 0.0;

		public double RealizedPl
		{
			get
			{
				return realizedPl;
			}
			private set
			{
				realizedPl = value;
			}
		}

		public void SetAmountForSellOrders(double amountForSellOrders)
		{
			amountInSellOrders = amountForSellOrders;
		}

		/// <summary>
		/// Example: Amount 10 with 4 in sell orders leaves 6.
		/// </summary>
		public double AmountAfterSellOrders => (double)Amount - amountInSellOrders;

		/// <summary>
		/// lotSize is taken from the instrument in the constructor and defaults to 1. For example,
		/// 3 lots with lot size 100 give 300.
		/// </summary>
		public double LotNotional => (double)Amount * lotSize;

		public com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus? ExerciseStatus
		{
			get
			{
				return exerciseStatus;
			}
			private set
			{
				exerciseStatus = value;
			}
		}

		public com.TalnoNor.Trading.cache.Positions.CorporateActionType? CorporateAction
		{
			get
			{
				return corporateAction;
			}
			private set
			{
				corporateAction = value;
			}
		}

		public bool IsLargeOption()
		{
			if (Instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS)
			{
				return ExpiryYear > 2000;
			}
			return false;
		}

		public bool IsFuturesInstrument()
		{
			// Without an instrument the type cannot be known, so the answer is false.
			if (this.instrument == null)
			{
				return false;
			}
			if (this.instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES)
			{
				return true;
			}
			return false;
		}

		public bool IsForwardInstrument()
		{
			if (this.instrument == null)
			{
				return false;
			}
			if (this.instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD)
			{
				return true;
			}
			return false;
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

		public void ApplyExtendedData(com.TalnoNor.Trading.message.PositionMessage posMsg)
		{
			// Product category and corporate action are overwritten only when the message carries
			// them.
			if (posMsg.ProductType.HasValue)
			{
				ProductCategory = posMsg.ProductType.Value;
			}
			if (posMsg.CorporateActionType.HasValue)
			{
				CorporateAction = posMsg.CorporateActionType;
			}
			// Exercise status and start-of-day amount are always copied, so a message without them
			// clears them.
			ExerciseStatus = posMsg.OptionExerciseStatus;
			StartOfDayAmount = posMsg.StartOfDayAmount;
		}


        public void UpdateFromMessage(com.TalnoNor.Trading.message.PositionMessage posMsg)
        {
            // On the TradeManager connection the instrument is looked up again without
            // resubscribing, and no quote refresh happens here. On other connections a different
            // instrument replaces the current one between Unsubscribe and Subscribe.
            if (this.dataCache != null && this.dataCache.TradeConnection == TradeHistory.TradeApplication.TradePanel.TradeManager)
            {
                if (TradableId != posMsg.TradableId && RouteId != posMsg.RouteId)
                {
                    this.instrument = this.dataCache.Instruments.GetInstrumentByTradableRoute(posMsg.TradableId, posMsg.RouteId);
                }
            }
            else
            {
                IInstrument instrument = this.dataCache?.Instruments.GetInstrumentByTradableRoute(posMsg.TradableId, posMsg.RouteId);
                if (instrument != null && this.instrument != null && this.instrument.TradableId != instrument.TradableId && this.instrument.RouteId != instrument.RouteId)
                {
                    Unsubscribe();
                    this.instrument = instrument;
                    Subscribe();
                }

                // Only reached on connections other than TradeManager.
                UpdateQuote();
            }
            if (posMsg.Amount.HasValue)
            {
                Amount = posMsg.Amount.Value;
            }
            if (posMsg.OpenPrice.HasValue)
            {
                Price = posMsg.OpenPrice.Value;
            }
            if (posMsg.OperationType.HasValue)
            {
                Operation = posMsg.OperationType.Value;
            }
            if (posMsg.ProductType.HasValue)
            {
                ProductCategory = posMsg.ProductType.Value;
            }
            // Stop-loss and take-profit prices change only when the order exists and the message
            // limit is positive; a 0 limit leaves the current price.
            if (StopLoss2 != null && posMsg.StopLossLimit > 0.0)
            {
                StopLoss2.SetPrice(posMsg.StopLossLimit);
            }
            if (TakeProfit2 != null && posMsg.TakeProfitLimit > 0.0)
            {
                TakeProfit2.SetPrice(posMsg.TakeProfitLimit);
            }
            // Assigned without a check, so a message without a super position id clears it.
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
                UpdatedAt = posMsg.CloseTime.Value;
            }
            if (posMsg.Amount.HasValue)
            {
                amount = posMsg.Amount.Value;
            }
            OpenOrderId = posMsg.OpenOrderId;
            if (posMsg.Amount.HasValue)
            {
                Amount = posMsg.Amount.Value;
            }

            // this.instrument must be set here; it is dereferenced without a null check.
            com.TalnoNor.Trading.message.Quote1Message quote = this.instrument.GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.Last);

            if (quote != null)
            {
                newQuote(quote);
            }
            // Session-quoted instruments also take their last trade, which newQuote turns into a
            // last-price update.
            if (ProtectiveOrder.ShouldUseSessionQuotes(this.instrument))
            {
                com.TalnoNor.Trading.message.Quote3Message lastTrade = this.dataCache.TradeConnection.ActiveCache.GetLastTrade(this.instrument?.InstrumentDescription);
                if (lastTrade != null)
                {
                    newQuote(lastTrade);
                }
            }
            ExpiryPrimary = this.instrument.Exp1;
            ExpirySecondary = this.instrument.Exp2;
            // Computed after Amount is updated, so LotNotional reflects the new amount.
            signedAmount = (Operation == 10000) ? LotNotional : (-LotNotional);
            TradableId = posMsg.TradableId;
            RealizedPl = posMsg.RealizedPL;
            if (posMsg.Swaps.HasValue)
            {
                SetSwaps(posMsg.Swaps.Value);
            }
            if (posMsg.Commission.HasValue)
            {
                commissionValue = posMsg.Commission.Value;
            }
            if (!string.IsNullOrEmpty(posMsg.Comment))
            {
                Comment = posMsg.Comment;
            }
            if (posMsg.InitMargin.HasValue)
            {
                Profit = posMsg.InitMargin.Value;
            }
            if (posMsg.MaintMargin.HasValue)
            {
                maintenanceMargin = posMsg.MaintMargin.Value;
            }
            // Recomputes the cached values from the new Price and signed amount, raising Changed
            // if any of them moved.
            ApplyOpenValues(Price, signedAmount);
        }

		// The members below are the names the order cache (PositionOrderCache) gives the figures
		// and steps of this position.

		public ProtectiveOrder StopLossOrder
		{
			get { return StopLoss2; }
			set { StopLoss2 = value; }
		}

		public ProtectiveOrder TakeProfitOrder
		{
			get { return TakeProfit2; }
			set { TakeProfit2 = value; }
		}

		public double OpenCrossPrice
		{
			get { return openCrossPrice; }
			set { openCrossPrice = value; }
		}

		public com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus? OptionExerciseStatus => ExerciseStatus;

		/// <summary>
		/// Not a holding of its own: a leg of a super position, kept apart from the positions and
		/// left out of the totals (the exposure view skips it too).
		/// </summary>
		public bool isVirtual() => HasSuperPosition;

		/// <summary>
		/// The user may close the position: it holds an amount and is not a trade of a super
		/// position (those are closed through the super position).
		/// </summary>
		public bool IsClosable => HasAmount && !HasSuperPosition;

		public bool HasQuote => quoteUpdated;

		/// <summary>
		/// A plain auto-property; nothing in this class reads or writes it.
		/// </summary>
		public double InitialAmount { get; set; }

		public DateTime ClosedAt { get; set; }

		/// <summary>
		/// The profit after swaps and commissions.
		/// </summary>
		public double ApplyFees(double profit) => profit + Utils.ValueOrDefault(GetSwaps(true), 0.0) - Utils.ValueOrDefault(GetCommission(true), 0.0);

		/// <summary>
		/// The total value: the risk base plus the open value when Operation is 10000, minus it
		/// otherwise.
		/// </summary>
		public double GetPositionValue(bool useAccountCurr) => GetTotalValue(useAccountCurr);

		/// <summary>The profit after swaps and commissions (ApplyFees of GetProfit).</summary>
		public double GetNetProfit(bool useAccountCurr) => ApplyFees(GetOpenValue(useAccountCurr));

		// The getters the position panels call (IPosition is this class; the ones both kinds share
		// are on PositionBase).
		public string GetPositionId() => PositionId;

		public double GetAveragePrice() => AveragePrice;

		public double GetRealizedProfit() => RealizedPl;

		public double GetPosAmount() => (double)Amount;

		/// <summary>The position's quantity in lots (its amount; LotNotional is the same in units).</summary>
		public double GetLots() => (double)Amount;

		/// <summary>The part of the quantity held by the position's working sell orders (SetAmountForSellOrders).</summary>
		public double? GetLockedQuantity() => amountInSellOrders;

		/// <summary>The instrument keeps one net position an account (netting), not one a trade.</summary>
		public bool IsNetPosition() => Instrument != null && Instrument.TradingPositionType == com.TalnoNor.Trading.cache.TradingPositionType.OnePosition;

		public ProtectiveOrder GetStopLossOrder() => StopLossOrder;

		public ProtectiveOrder GetTakeProfitOrder() => TakeProfitOrder;

		public ProtectiveOrder GetStopLoss() => StopLossOrder;

		public ProtectiveOrder GetTakeProfit() => TakeProfitOrder;

		public ProtectiveOrder GetStopOrder() => StopLossOrder;

		public ProtectiveOrder GetLimitOrder() => TakeProfitOrder;

		public ProtectiveOrder GetSLOrder() => StopLossOrder;

		public ProtectiveOrder GetTPOrder() => TakeProfitOrder;

		public ProtectiveOrder GetTakeOrder() => TakeProfitOrder;

		// The traded instrument, under the names the panels' filters and menus use.
		public IInstrument Security() => Instrument;

		public IInstrument Tradable => Instrument;

		public ProtectiveOrder StopLoss2
		{
			get
			{
				return stopLossOrder;
			}
			set
			{
				stopLossOrder = value;
			}
		}

		public ProtectiveOrder TakeProfit2
		{
			get
			{
				return takeProfitOrder;
			}
			set
			{
				takeProfitOrder = value;
			}
		}

		public override bool HasSL => StopLoss2 != null;

		public override bool HasSlTrailingStop
		{
			get
			{
				if (StopLoss2 != null)
				{
					return StopLoss2.OrderType == 10034;
				}
				return false;
			}
		}

		public override bool HasTP => TakeProfit2 != null;

		public override bool HasStopLossLimit
		{
			get
			{
				if (HasSL)
				{
					return StopLoss2.OrderType == 10033;
				}
				return false;
			}
		}

		/// <summary>
		/// Defers to the stop-loss order and is false when there is no stop loss.
		/// </summary>
		public override bool IsActivatedLimit
		{
			get
			{
				if (HasSL)
				{
					return StopLoss2.IsActivatedLimit;
				}
				return false;
			}
		}

		/// <summary>
		/// Assigned only in the constructor, from the instrument's LotSize.
		/// </summary>
		private readonly int lotSize = 1;

		/// <summary>
		/// NaN means no close price has been set through SetClosePrice.
		/// </summary>
		private double closeQuotePrice = double.NaN;

		/// <summary>
		/// These stay NaN until RecalculateRiskBase or RecalculateValues first fills them.
		/// </summary>
		private double riskBase = double.NaN;

		private double riskBaseAccount = double.NaN;

		private double totalValueAccount = double.NaN;

		private double totalValue = double.NaN;

		public Position2(TradeHistory.DataCache2 dataCache, string id, string superPositionId, string tradableId, double amount, double openPrice, int operation, DateTime created, string openOrderId, DateTime closeTime, int routeId, com.TalnoNor.Trading.cache.Account acc, double realizedPL)
			: base(dataCache, dataCache.QuoteController, id, tradableId, routeId, acc, amount, openPrice, operation, created)
        {
            // The subscription starts before the last quote is read below.
            Subscribe();
            SuperPositionId = superPositionId;
			OpenTime = created;
			UpdatedAt = closeTime;
			ClosedAt = closeTime;
			OpenOrderId = openOrderId;
			// TryParse leaves tag at 0 when the order id is not an integer.
			int.TryParse(openOrderId, out int tag);
			Tag = tag;
			if (this.instrument != null)
			{
				// Must be set before LotNotional is used for openAmount below, or the default lot
				// size of 1 would be used.
				lotSize = this.instrument.LotSize;
				com.TalnoNor.Trading.message.Quote1Message quote = this.instrument.GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.Last);
				// Falls back to asking the trade connection when the instrument has no cached last
				// quote.
				if (quote == null && this.instrument.DataCache.TradeConnection != null)
				{
					quote = this.instrument.DataCache.TradeConnection.GetInstrumentLastQuote(this.instrument);
				}
				// Forward instruments and the TradeManager connection skip applying this quote.
				if (quote != null && this.instrument.InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD && this.dataCache.TradeConnection != TradeHistory.TradeApplication.TradePanel.TradeManager)
				{
					newQuote(quote);
				}
				if (this.dataCache.TradeConnection != null && ProtectiveOrder.ShouldUseSessionQuotes(this.instrument))
				{
					com.TalnoNor.Trading.message.Quote3Message lastTrade = this.dataCache.TradeConnection.ActiveCache.GetLastTrade(this.instrument?.InstrumentDescription);
					if (lastTrade != null)
					{
						newQuote(lastTrade);
					}
				}
			}
			// Every cross-rate update raises Changed; Dispose removes this handler.
			dataCache.crossRatesCache.Updated += RaiseChanged;
			double openAmount = (operation == 10000) ? LotNotional : (-LotNotional);
			if (this.instrument != null)
			{
				ExpiryPrimary = this.instrument.Exp1;
				ExpirySecondary = this.instrument.Exp2;
				// Without an instrument the open values are never computed, so the NaN totals
				// remain.
				ApplyOpenValues(openPrice, openAmount);
			}
			RealizedPl = realizedPL;
		}

		public double GetOpenValue(bool useAccountCurr)
		{
			if (!useAccountCurr)
			{
				return (double)openValue;
			}
			return (double)openValueAccount;
		}

		/// <summary>
		/// Returns null until CalculateProfit or RefreshQuoteValues has provided a value.
		/// </summary>
		public double? GetValueNullable(bool useAccountCurr)
		{
			decimal result;
			if (!useAccountCurr)
			{
				decimal? instrumentValue = value;
				if (!instrumentValue.HasValue)
				{
					return null;
				}
				result = instrumentValue.GetValueOrDefault();
				return (double)result;
			}
			decimal? accountValue = valueAccount;
			if (!accountValue.HasValue)
			{
				return null;
			}
			result = accountValue.GetValueOrDefault();
			return (double)result;
		}

		public com.TalnoNor.Trading.cache.Asset PositionAsset
		{
			get
			{
				// Multi-asset accounts use the asset named by the instrument's Exp2 in the
				// application-wide cache. Other accounts use the asset balance for this instrument
				// and side, then the account's default balance, and return null if neither exists.
				if (Account.AccountType == com.TalnoNor.Trading.cache.AccountType.MultiAsset)
				{
					if (Instrument != null && TradeHistory.TradeApplication.Instance.TradeManager.DCache != null)
					{
						return TradeHistory.TradeApplication.Instance.TradeManager.DCache.FindAssetByName(Instrument.Exp2);
					}
					return null;
				}
				com.TalnoNor.Trading.cache.AssetBalance assetBalance = Account.GetAssetBalanceCorrect(this.instrument, Operation == 10000);
				if (assetBalance == null)
				{
					assetBalance = Account.assetBalanceDefault;
				}
				if (assetBalance == null)
				{
					return null;
				}
				return assetBalance.Asset;
			}
		}

		public double GetRiskBase(bool useAccountCurr)
		{
			if (!useAccountCurr)
			{
				return riskBase;
			}
			return riskBaseAccount;
		}

		public double GetTotalValue(bool useAccountCurr)
		{
			if (!useAccountCurr)
			{
				return totalValue;
			}
			return totalValueAccount;
		}

		public double NetValue => (double)global::Trading.Orders.PositionCalculator.OppositeNotional(this);

		public double GrossValue => (double)global::Trading.Orders.PositionCalculator.MarketValue(this);

		private void ApplyOpenValues(double openPrice, double amountExp1)
		{
			Price = openPrice;
			signedAmount = amountExp1;
			RecalculateValues();
		}

		/// <summary>
		/// Reruns the calculation with the current Price and signed amount, for example after cross
		/// rates or quotes change.
		/// </summary>
		public void RefreshOpenPrice()
		{
			ApplyOpenValues(Price, signedAmount);
		}

		public static double GetContractFactor(IInstrument instrument)
		{
			if (instrument == null)
			{
				return 1.0;
			}
			// Example: with QuotingType 0, FuturesTickCoast 12.5, PipsSize 0.25 and
			// ContractMultiplier 1 the factor is 50. In every other case it is just
			// ContractMultiplier, and a null instrument gives 1.
			return (((instrument.QuotingType == 0 && instrument.FuturesTickCoast > 0.0) ? (instrument.FuturesTickCoast / (double)instrument.PipsSize) : 1.0) * instrument.ContractMultiplier);
		}

		public double GetMarkupAmount()
		{
			double crossPrice = DataCache.crossRatesCache.GetCrossPrice(this.instrument.Exp2, Account.Currency);
			// Multi-asset accounts use a cross price of 1, overriding the looked-up rate.
			if (Account.AccountType == com.TalnoNor.Trading.cache.AccountType.MultiAsset)
			{
				crossPrice = 1.0;
			}
			double result = 0.0;
			// Without a crossrates plan the markup is 0.
			if (Account != null && Account.CrossratesPlan != null)
			{
				result = Account.CrossratesPlan.GetMarkup(this.instrument.Exp2, Account.Currency, crossPrice, this.instrument, Operation == 10000, out _);
			}
			return result;
		}

		public void RecalculateValues()
		{
			// With no current price yet, only the risk base can be computed.
			if (double.IsNaN(AveragePrice))
			{
				if (RecalculateRiskBase())
				{
					RaiseChanged();
				}
				return;
			}
			// The previous figures are kept so that Changed fires only when one of them moves. On
			// the first run the NaN totals compare unequal, so Changed is raised.
			decimal previousOpenValue = openValue;
			decimal previousOpenValueAccount = openValueAccount;
			decimal? previousValue = value;
			decimal? previousValueAccount = valueAccount;
			double previousTotalValue = totalValue;
			double previousTotalValueAccount = totalValueAccount;
			(decimal, decimal, decimal?, decimal?) tuple = global::Trading.Orders.PositionCalculator.CalculateProfit(this);
			openValue = tuple.Item1;
			openValueAccount = tuple.Item2;
			value = tuple.Item3;
			valueAccount = tuple.Item4;
			// Example: with a risk base of 1000 and an open value of 50, the total is 1050 when
			// Operation is 10000 and 950 otherwise.
			totalValue = riskBase + ((Operation == 10000) ? 1 : (-1)) * (double)openValue;
			totalValueAccount = riskBaseAccount + ((Operation == 10000) ? 1 : (-1)) * (double)openValueAccount;
			bool riskBaseChanged = RecalculateRiskBase();
			if (riskBaseChanged || previousOpenValue != openValue || previousOpenValueAccount != openValueAccount || previousValue != value || previousValueAccount != valueAccount || previousTotalValue != totalValue || previousTotalValueAccount != totalValueAccount)
			{
				RaiseChanged();
			}
		}

		private bool RecalculateRiskBase()
		{
			double previousRiskBase = riskBase;
			double previousRiskBaseAccount = riskBaseAccount;
			double contractFactor = GetContractFactor(this.instrument);
			double accountCrossPrice;
			double instrumentCrossPrice;
			// The current cross rate is used when the risk plan says open and close share one
			// rate, or when no opening cross price is known. Otherwise the stored openCrossPrice
			// is used.
			if (com.TalnoNor.Trading.cache.RiskPlan.GetUseSameCrossPriceForOpenClose(Account, this.instrument, ProductCategory) || openCrossPrice == 0.0)
			{
				double crossPrice = this.dataCache.crossRatesCache.GetCrossPrice(this.instrument.Exp2, Account.Currency);
				if (Account.AccountType == com.TalnoNor.Trading.cache.AccountType.MultiAsset)
				{
					crossPrice = 1.0;
				}
				accountCrossPrice = crossPrice;
			}
			else
			{
				accountCrossPrice = openCrossPrice;
			}
			instrumentCrossPrice = this.dataCache.crossRatesCache.GetCrossPrice(this.instrument);
			// Example: signedAmount -300, Price 1.2, cross price 0.9 and factor 1 give a risk base
			// of 324.
			riskBase = Math.Abs(signedAmount) * Price * instrumentCrossPrice * contractFactor;
			riskBaseAccount = Math.Abs(signedAmount) * Price * accountCrossPrice * contractFactor;
			// Starting from NaN, the first call always reports a change.
			return previousRiskBase != riskBase || previousRiskBaseAccount != riskBaseAccount;
		}

		/// <summary>
		/// Sets AveragePrice from the message but does not recalculate the cached values;
		/// RecalculateValues or RefreshOpenPrice must follow. Messages of type 32 or 4 stand in the
		/// instrument's last level-one quote, and type 1 uses the message itself.
		/// </summary>
		public override void newQuote(com.TalnoNor.Trading.message.QuoteMessage mess)
		{
			com.TalnoNor.Trading.message.Quote1Message sessionQuote = null;
			if (mess.Type == 32 || mess.Type == 4)
			{
				sessionQuote = this.instrument.GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.Last);
			}
			if (mess.Type == 1 || sessionQuote != null)
			{
				com.TalnoNor.Trading.message.Quote1Message quote = (mess.Type != 1) ? sessionQuote : ((com.TalnoNor.Trading.message.Quote1Message)mess);
				double lastPrice = this.instrument.Level1.getLastPrice(Account);
				// For instruments not on session quotes, the price is the spread-adjusted bid when
				// Operation is 10000 and the ask otherwise. The last price is used when that side
				// is NaN, and again if the adjusted result is NaN.
				if (!ProtectiveOrder.ShouldUseSessionQuotes(this.instrument) && quote != null)
				{
					if (Operation == 10000)
					{
						AveragePrice = (double.IsNaN(quote.Bid) ? lastPrice : quote.BidSpread(Account, this.instrument));
					}
					else
					{
						AveragePrice = (double.IsNaN(quote.Ask) ? lastPrice : quote.AskSpread(Account, this.instrument));
					}
					quoteUpdated = true;
					if (double.IsNaN(AveragePrice))
					{
						AveragePrice = lastPrice;
					}
				}
				else if (!double.IsNaN(lastPrice))
				{
					AveragePrice = lastPrice;
					quoteUpdated = true;
				}
				processedQuote = quote;
				// The protective orders receive the original message, not the substituted quote.
				if (StopLoss2 != null)
				{
					StopLoss2.newQuote(mess);
				}
				if (TakeProfit2 != null)
				{
					TakeProfit2.newQuote(mess);
				}
				RaiseChanged();
			}
			// A second stage. Session-quoted instruments in day-bar mode, or on a type 32 message,
			// take the Level1 last price if it differs. Type 4 trade messages for session-quoted
			// instruments take the trade price.
			if (this.instrument != null && (this.instrument.InstrumentDayBarMessageUpdateMode || mess.Type == 32) && ProtectiveOrder.ShouldUseSessionQuotes(this.instrument))
			{
				double sessionLastPrice = this.instrument.Level1.getLastPrice(Account);
				if (!double.IsNaN(sessionLastPrice) && sessionLastPrice != AveragePrice)
				{
					AveragePrice = sessionLastPrice;
					quoteUpdated = true;
				}
			}
			else if (mess.Type == 4)
			{
				com.TalnoNor.Trading.message.Quote3Message trade = (com.TalnoNor.Trading.message.Quote3Message)mess;
				if (ProtectiveOrder.ShouldUseSessionQuotes(this.instrument))
				{
					AveragePrice = trade.Price;
					quoteUpdated = true;
				}
			}
		}

		/// <summary>
		/// Updates AveragePrice from the latest quote and rebuilds the cached figures directly,
		/// without PositionCalculator.CalculateProfit. It returns the cached openValue early when a
		/// close price is fixed, or when a non-session instrument has no new quote.
		/// </summary>
		public double RefreshQuoteValues()
		{
			if (!double.IsNaN(closeQuotePrice))
			{
				return (double)openValue;
			}
			com.TalnoNor.Trading.message.Quote1Message lastQuote = this.instrument.LastQuote;
			if (ProtectiveOrder.ShouldUseSessionQuotes(this.instrument))
			{
				double lastPrice = this.instrument.Level1.getLastPrice(Account);
				if (!double.IsNaN(lastPrice))
				{
					AveragePrice = lastPrice;
				}
			}
			else
			{
				if (lastQuote == null || lastQuote == processedQuote)
				{
					return (double)openValue;
				}
				// Uses the raw bid or ask, without the spread adjustment that newQuote applies.
				AveragePrice = ((Operation == 10000) ? lastQuote.Bid : lastQuote.Ask);
			}
			decimal baseValue = global::Trading.Orders.PositionCalculator.OpeningValue(this);
			decimal grossValue = global::Trading.Orders.PositionCalculator.MarketValue(this);
			// Example: an opening value of 10.123 and a market value of 5.001 sum and round to
			// 15.12; with a cross price of 1.1 the open value becomes 16.632.
			decimal total = Math.Round(baseValue + grossValue, 2);
			if (cachedCrossPrice == 0.0)
			{
				cachedCrossPrice = this.dataCache.crossRatesCache.GetCrossPrice(this.instrument);
			}
			// The instrument and account fields receive the same converted figure.
			totalValueAccount = (totalValue = Math.Abs((double)grossValue) * cachedCrossPrice);
			openValueAccount = (openValue = total * (decimal)cachedCrossPrice);
			valueAccount = (value = openValue);
			processedQuote = lastQuote;
			quoteUpdated = true;
			return (double)openValue;
		}

		public override void Dispose()
		{
			// Clears the base class stop-loss and take-profit values before the cross-rate handler
			// is detached.
			StopLoss = 0.0;
			TakeProfit = 0.0;
			if (this.dataCache != null && this.dataCache.crossRatesCache != null)
			{
				this.dataCache.crossRatesCache.Updated -= RaiseChanged;
			}
			base.Dispose();
		}

		public double ReferencePrice
		{
			get
			{
				return referencePrice;
			}
			set
			{
				// Negative values are stored as 0 without raising Changed.
				if (value < 0.0)
				{
					referencePrice = 0.0;
					return;
				}
				// Changed fires only when the price goes from 0 to positive. For example, 0 to 5
				// raises it, but 5 to 6 does not.
				bool becamePositive = referencePrice == 0.0 && value > 0.0;
				referencePrice = value;
				if (becamePositive)
				{
					RaiseChanged();
				}
			}
		}

		internal double MaintenanceMargin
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

		public double GetMaintenanceMargin(bool useAccountCurr)
		{
			// Returned as stored for account currency or when there is no account; otherwise
			// divided by the account cross price.
			if (useAccountCurr || Account == null)
			{
				return maintenanceMargin;
			}
			return maintenanceMargin / Account.getCrossPrice();
		}

		public double GetOptionPremium()
		{
			double premium = 0.0;
			// Only options with trading style bdce or bdcg have a premium; every other case
			// returns 0.
			if (Account != null && (Instrument?.OptionTradingStyle == TradeDirection.bdce || Instrument?.OptionTradingStyle == TradeDirection.bdcg))
			{
				double signedLots = ((Operation == 10000) ? 1 : (-1)) * Amount;
				double crossPrice = DataCache.crossRatesCache.GetCrossPrice(Account.assetBalanceDefault.Asset.Name);
				// bdcg uses the current AveragePrice and bdce the open Price. Example: 2 lots with
				// Operation other than 10000, lot size 100, factor 1, price 3 and cross 1 give
				// -600.
				premium = ((Instrument.OptionTradingStyle == TradeDirection.bdcg) ? AveragePrice : Price) * signedLots * Instrument.LotSize * GetContractFactor(Instrument) * crossPrice;
			}
			return premium;
		}

		internal App.Messages.OrderDetailsMessage CreateOrderRequest(Charting.ActiveTradeManager.PlacedFrom Placed_from)
		{
			App.Messages.OrderDetailsMessage request = new App.Messages.OrderDetailsMessage();
            request.Contract = Instrument;
            request.Instrument = Instrument.InstrumentDescription;
            request.Price = Amount;
            request.BatchId = 0L;
            request.Comment = PositionId;
            request.Account = Account;
            request.DisplayQuantity = Operation;
            request.Quantity = 50000;
            request.StopPrice = 0.0;
            request.Origin = Placed_from;
            com.TalnoNor.Trading.cache.Route route = TradeHistory.TradeApplication.Instance.TradeManager.DCache.RouteCache.FindRouteByName(RouteName);
            // Time in force is chosen by trying four values against the route in a fixed order and
            // taking the first one allowed. It stays unset when the route is not found or none is
            // allowed.
            if (route != null)
            {
                if (route.IsAllowableTif(10011, 10031))
                {
                    request.TimeInForce = 10011;
                }
                else if (route.IsAllowableTif(10010, 10031))
                {
                    request.TimeInForce = 10010;
                }
                else if (route.IsAllowableTif(10008, 10031))
                {
                    request.TimeInForce = 10008;
                }
                else if (route.IsAllowableTif(11003, 10031))
                {
                    request.TimeInForce = 11003;
                    // Only this last choice also sets ValidFrom, one year after server time.
                    request.ValidFrom = Utils.ServerTime.AddYears(1);
                }
            }

            return request;
		}

		internal Connections.ProductOrder CreateProductChangeRequest(com.TalnoNor.Trading.cache.ProductType newProductType, double amount)
		{
			// Only builds the request object; sending it is left to the caller.
			return new Connections.ProductOrder
			{
				Symbol = PositionId,
				ProductKind = newProductType,
				Price = amount,
				azez = Account.AccountId
			};
		}

		internal static string GetDisplayName(Position2 position)
		{
			IInstrument instrument = position.Instrument;
			string text = instrument.DisplayName;
            // Without a corporate action the instrument's DisplayName is returned unchanged.
            if (position.CorporateAction.HasValue)
            {
                string value = Charting.Localization2.Translate(Core.Enums.EnumDescriptionExtensions.GetDescription(position.CorporateAction.Value));
                if (instrument.IsHideRouteMode)
                {
                    return text + " (" + value + ")";
                }
                // Instruments in hide-route mode, or a NumberFormatter with baqc set, get
                // "DisplayName (action)"; all others get "ShortName (action):RouteName".
                if (instrument is NumberFormatter && ((NumberFormatter)(object)instrument).baqc)
                {
                    return text + " (" + value + ")";
                }
                return instrument.ShortName + " (" + value + "):" + instrument.RouteName;
            }
			return text;
		}

		internal static string GetDescription(Position2 position)
		{
			// A null description is treated as empty, so the result is then just "(action)" or an
			// empty string.
			string text = position.Instrument.Description ?? string.Empty;
            if (position.CorporateAction.HasValue)
            {
                string actionText = Charting.Localization2.Translate(Core.Enums.EnumDescriptionExtensions.GetDescription(position.CorporateAction.Value));
                if (string.IsNullOrEmpty(text))
                {
                    return "(" + actionText + ")";
                }
                return text + " (" + actionText + ")";
            }
			return text;
		}

		public double TruncateToAssetPrecision(double value)
		{
			// The value is returned unchanged when the position has no asset.
			return PositionAsset?.TruncatePrice(value) ?? value;
		}

		public double TruncateToAssetPrecision(double? value)
		{
			// A missing value counts as 0.
			if (!value.HasValue)
			{
				return 0.0;
			}
			return TruncateToAssetPrecision(value.Value);
		}
	}
}
