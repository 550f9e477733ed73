/*
 * PaperOrder models a hypothetical order, or wraps an existing open position, so that option
 * analytics can be shown for it. Order parameters live in private fields, but while a Position is
 * attached most getters read from the position instead. Property setters go through ApplyChanges,
 * which takes _syncRoot and then, in order, rewrites the order type, recomputes spread use,
 * reprices from the latest quote, recalculates expiry days and Greeks, and notifies PositionCache.
 * Quote callbacks arrive through newQuote and go into the same pricing path. There are three
 * constructors: one with an explicit instrument, one whose instrument is resolved from an option
 * trader on a background task, and one that wraps a position and refreshes whenever the position
 * raises Changed.
 */
using System;
using System.Threading.Tasks;
using ap;
using at;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using dz;
using ef;

namespace Trading.Orders
{
    using OptionTrader = PricingLibrary.OptionTrader;
    using OpenPosition = OrderTypes.Position2;
    using ProtectiveOrder = OrderTypes.ProtectiveOrder;
    using OrderRequest = HistoryRequests2.OrderTriggerState;
    public partial class PaperOrder : IOrderTicket, IDisposable, IQuoteListener
    {
        /// <summary>
        /// Book that receives RaisePaperChanged and RaisePaperUpdated. The position constructor
        /// assigns it; otherwise the caller sets it, and until then the null-conditional calls skip
        /// notifications, except in UpdateGreeks, which calls it directly.
        /// </summary>
        public OptionPaperBook PositionCache;

        private OpenPosition _position;
        /// <summary>
        /// While this is non-null, Instrument, Price, Amount, BuySell, PutCall, StrikePrice and
        /// ProductType read from the position, and OrderType, StopPrice and TIF report -1, 0 and 0.
        /// </summary>
        public OpenPosition Position
        {
            get => _position;
            set => _position = value;
        }

        /// <summary>
        /// Holds "paper_" plus a counter for new orders, or the position id when wrapping a
        /// position.
        /// </summary>
        public readonly string tradeId; //custom id
        /// <summary>
        /// Shared by all instances, so successive orders get "paper_0", "paper_1" and so on for the
        /// life of the process.
        /// </summary>
        private static int _paperCounter = 0;

        /// <summary>
        /// Guards against re-entry. UpdatePriceFromQuote assigns Price, whose setter calls
        /// ApplyChanges, which calls UpdatePriceFromQuote again; this flag ends that loop after one
        /// level.
        /// </summary>
        private bool _updatingPrice = false;

        /// <summary>
        /// Locked by ApplyChanges and by the background constructor task. Because C# locks are
        /// re-entrant on the same thread, a nested ApplyChanges from a setter does not deadlock.
        /// </summary>
        private readonly object _syncRoot = new object();

        #region BOG 31 Order On Quote

        /// <summary>
        /// Set by UpdateUsesSpread: it is false for order types 10031, 10033 and 10034, and true
        /// for every other type. UpdatePriceFromQuote uses PriceBasis only when this is true.
        /// </summary>
        private bool _usesSpread;
        public bool UsesSpread => _usesSpread;
        #endregion

        #region product type

        protected ProductType productType;

        /// <summary>
        /// Returns the attached position's category in place of the stored value; the setter only
        /// affects orders that have no position.
        /// </summary>
        public virtual ProductType ProductType
        {
            get
            {
                if (Position != null)
                    return Position.ProductCategory;
                return productType;
            }
            set => productType = value;
        }

        #endregion

        private OptionTrader _optionTrader;

        private Trading.Orders.IInstrument _instrument;

        /// <summary>
        /// Underlying instrument. It supplies UnderlyingPrice for the Greeks, it is preferred for
        /// the default product type, and option lookup in ResolveRealInstrument requires it.
        /// </summary>
        private Trading.Orders.IInstrument _forwardBaseInstrument;

        private int _putCall;
        private double _strikePrice;
        private double _stopPrice;
        private int _timeInForce;
        protected int buySell;
        private double _amount;

        /// <summary>
        /// Число дней до экспирации
        /// </summary>
        private int _daysToExpire;

        /// <summary>
        /// день экспирации
        /// </summary>
        private DateTime _expireDate;
        /// <summary>
        /// Passed to CalculatePrice together with the quote, both for order type 10034 in
        /// EffectivePrice and for the PriceBasis-driven price.
        /// </summary>
        private double _priceAdjustment;

        private int _calendarDays;


        /// <summary>
        /// Holds "-1" when no instrument is given. ResolveRealInstrument uses it with the route id
        /// to look up the tradable instrument.
        /// </summary>
        private string _tradableId;

        #region  Quote/Volatility variables

        /// <summary>
        /// After ApplySide, the Greek fields below hold totals scaled by side and ScaledAmount, not
        /// per-unit values.
        /// </summary>
        public double ImpliedVolatility;


        /// <summary>
        /// Delta
        /// </summary>
        public double Delta;

        /// <summary>
        /// gamma
        /// </summary>
        public double Gamma;

        /// <summary>
        /// vega
        /// </summary>
        public double Vega;

        /// <summary>
        /// theta
        /// </summary>
        public double Theta;

        /// <summary>
        /// rho
        /// </summary>
        public double Rho;

        /// <summary>
        /// последняя цена на рынке.
        /// </summary>
        private double _underlyingPrice;

        private double _marketPrice;

        #endregion

        #region Instrument

        /// <summary>
        /// Инструмент
        /// </summary>
        public Trading.Orders.IInstrument Instrument
        {
            // With a position attached, the setter still writes _instrument, but the change is not
            // visible until the position is cleared.
            get => Position != null ? Position.Instrument : _instrument;
            set => _instrument = value;
        }

        /// <summary>
        /// Инструмент в разрезе, которого производится торговля
        /// </summary>
        private Trading.Orders.IInstrument _realInstrument;

        /// <summary>
        /// Инструмент, в разрезе которого производится торговля
        /// </summary>
        public Trading.Orders.IInstrument RealInstrument
        {
            // Checked in this order: the position's instrument, then Instrument when it is not an
            // option symbol, then the value found by ResolveRealInstrument.
            get
            {
                if (Position != null)
                    return Position.Instrument;
                if (Instrument != null && !Instrument.isOptionSymbol())
                    return Instrument;
                return _realInstrument;
            }
            private set
            {
                _realInstrument = value;
                // Each assignment notifies the book, even when the value is unchanged.
                PositionCache?.RaisePaperChanged(this);
            }
        }

        private bool _instrumentAsRealInstrument;

        /// <summary>
        /// Uses the instrument itself when there is no instrument, no underlying, no option symbol,
        /// or when the flag asks for it. Otherwise it looks the option up by tradable id and route.
        /// If the route is null or -1, or the tradable id is empty, no lookup happens and the
        /// previous value stays; exceptions are swallowed for the same effect.
        /// </summary>
        private void ResolveRealInstrument()
        {
            if (_instrument == null || _forwardBaseInstrument == null || (!_instrument.isOptionSymbol()) || _instrumentAsRealInstrument)
            {
                RealInstrument = _instrument;
            }
            else
            {
                try
                {
                    var routeId = Instrument?.RouteId;
                    if (routeId != null && routeId != -1 && !string.IsNullOrEmpty(_tradableId))
                        RealInstrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(_tradableId, (int)routeId);
                }
                catch { }
            }
        }

        public Trading.Orders.IInstrument ForwardBaseInstrument
        {
            get => _forwardBaseInstrument;
            set => _forwardBaseInstrument = value;
        }
        #endregion

        /// <summary>
        /// Null when no book is set. It is passed as the account argument to the Level1 and spread
        /// quote calls.
        /// </summary>
        public virtual Account Account => PositionCache?.TradingAccount;


        #region move to Position

        /// <summary>
        /// The pricing calls receive PutCall == 0 as their boolean flag, so only the value 0
        /// selects the true branch.
        /// </summary>
        public int PutCall => Position?.putCall ?? _putCall;

        private string _strikeSuffix = string.Empty;

        /// <summary>
        /// версия страйка для биржи
        /// </summary>
        public string StrikeSuffix
        {
            get => Position != null ? Position.Instrument.StrikeVersion : _strikeSuffix;
            set
            {
                _strikeSuffix = value;
                // Any strike change reprices and notifies through ApplyChanges.
                ApplyChanges(true);
            }
        }

        /// <summary>
        /// Цена страйка для данного инструмента
        /// </summary>
        public double StrikePrice
        {
            get => Position?.StrikePrice ?? _strikePrice;
            set
            {
                _strikePrice = value;
                ApplyChanges(true);
            }
        }

        public string FormattedPrice
        {
            get
            {
                // Without an instrument, the strike falls back to double.ToString under the
                // current culture. A suffix "A" yields "<strike> (A)", and an empty suffix adds
                // nothing.
                string strike = Instrument != null ? Instrument.formatPrice(StrikePrice, true) : StrikePrice.ToString();
                string suffix = string.IsNullOrEmpty(StrikeSuffix) ? "" : " (" + StrikeSuffix + ")";
                return strike + suffix;
            }
        }

        public PaperOrder(Trading.Orders.IInstrument instrument, Trading.Orders.IInstrument forwardBaseInstrument, int putCall, int orderType, string strikeVersion,
                    double strikePrice, double price, double stopPrice, int tif,
                    int buySell, double amount, DateTime expDate,
                    DateTime gtdExpireTime = default(DateTime), OptionTrader optionTrader = null, bool instrumentAsRealInstrument = false,
                    short? leverage = null, double? cashQty = null, OrderRequest slTpHolder = null)
        {
            tradeId = "paper_" + (_paperCounter++);

            _instrument = instrument;
            _tradableId = instrument != null ? instrument.TradableId : "-1";
            ForwardBaseInstrument = forwardBaseInstrument;
            _putCall = putCall;
            // The setter's ApplyChanges runs here with side, amount and prices still at their
            // defaults and no book, so it raises no event; the calls at the end of the constructor
            // recompute with full values.
            OrderType = orderType; // через него формируется поле _usesSpread
            _strikeSuffix = strikeVersion;
            _strikePrice = strikePrice;
            this.buySell = buySell;
            _amount = amount;
            // The readonly default settings object is replaced only when the caller supplies one.
            if (slTpHolder != null)
            {
                SlTpSettings = slTpHolder;
            }
            _instrumentAsRealInstrument = instrumentAsRealInstrument;
            _price = price;
            _stopPrice = stopPrice;
            _timeInForce = tif;

            _optionTrader = optionTrader;
            _expireDate = expDate;
            // The GTD time is kept only for TIF 11003; for any other TIF it stays default.
            if (tif == 11003)
                _gtdExpireTime = gtdExpireTime;

            // The underlying takes priority over the instrument when choosing the default product
            // type.
            ProductType = CachedInstrument.GetDefaultProductType(forwardBaseInstrument ?? instrument, null);

            Leverage = leverage;
            CashQuantity = cashQty;
            Analyze = true;
            IsReady = true;

            // RealInstrument must be resolved first, because RefreshDerivedValues (through
            // ScaledAmount and the 10034 branch) and SubscribeToQuotes both read it.
            ResolveRealInstrument();
            RefreshDerivedValues();

            // A zero amount never subscribes to quotes, but Dispose still attempts to unsubscribe.
            if (amount != 0)
                SubscribeToQuotes();

            // Must run before UpdatePriceFromQuote, which branches on _usesSpread.
            UpdateUsesSpread(orderType);
            UpdatePriceFromQuote();
        }

        /// <summary>
        /// Example: an expiry 2.5 days ahead gives (int)2.5 + 1 = 3 and floor(2.5) + 1 = 3. Half a
        /// day after expiry, the first gives 0 + 1 = 1 because the cast truncates toward zero,
        /// while floor gives -1 + 1 = 0.
        /// </summary>
        public void RefreshDerivedValues()
        {
            TimeSpan timeToExpire = _expireDate.Subtract(Utils.ServerTime);
            _daysToExpire = (int)timeToExpire.TotalDays + 1;
            double fullDays = Math.Floor(_expireDate.Subtract(Utils.ServerTime).TotalDays);
            _calendarDays = (int)(fullDays + 1);

            // Returning here leaves the Greeks at whatever values they held before.
            if (Instrument == null || ForwardBaseInstrument == null)
                return;

            double price = Price;

            // A wrapped position prices the option at its average price instead of Price.
            if (Position != null)
                price = Position.AveragePrice;

            if (!Instrument.isFutureOrOption())
                _daysToExpire = 0;

            // A non-option is treated as the underlying itself. Delta becomes 1 times side and
            // size, so selling 5 regular lots gives -5, and the other Greeks are 0.
            if (!Instrument.isOptionSymbol())
            {
                ResetGreeks();
                ApplySide(true);
                return;
            }

            double underlyingPrice = ForwardBaseInstrument.Level1.getLastPrice(Account, true);
            double optionPrice = price;

            // For order type 10034, Price is an offset from the live ask (side 10000) or bid
            // (other sides). The offset is signed + or - by side and converted to an absolute
            // option price through CalculatePrice.
            if (OrderType == 10034
                && RealInstrument != null)
            {
                double lastQuote = BuySell == 10000 ? RealInstrument.Level1.getAsk(Account) : RealInstrument.Level1.getBid(Account);
                // Without a positive quote, the raw price is used as the option price.
                if (lastQuote > 0)
                {
                    decimal signedPrice = (BuySell == 10000 ? 1 : -1) * (decimal)price;
                    optionPrice = (double)RealInstrument.CalculatePrice(lastQuote, signedPrice, false);
                }
            }

            UnderlyingPrice = underlyingPrice;
            MarketPrice = optionPrice;

            // The Greeks must be recalculated before ApplySide, because ApplySide multiplies the
            // fields in place; applying it twice without recalculating would scale them twice.
            CalculateGreeks();

            ApplySide();
        }

        /// <summary>
        /// Расчет греков с учетом цен спота
        /// </summary>
        public void UpdateGreeks()
        {
            if (!Instrument.isOptionSymbol())
            {
                ResetGreeks();
                ApplySide(true);
                return;
            }

            CalculateGreeks();

            ApplySide();

            PositionCache.RaisePaperUpdated(this, false);
        }

        private void ResetGreeks()
        {
            ImpliedVolatility = 0;
            Delta = 1;
            Gamma = 0;
            Vega = 0;
            Theta = 0;
            Rho = 0;
        }

        /// <summary>
        /// Расчет опциона  c учетом цен спота
        /// </summary>
        private void CalculateGreeks()
        {
            ImpliedVolatility = PricingLibrary.BlackScholes.ImpliedVolatility(PutCall == 0, 0, UnderlyingPrice, StrikePrice, DaysToExpire, MarketPrice, RiskFreeRate);
            Delta = PricingLibrary.BlackScholes.Delta(PutCall == 0, 0, UnderlyingPrice, StrikePrice, DaysToExpire, ImpliedVolatility, RiskFreeRate);
            Gamma = PricingLibrary.BlackScholes.Gamma(0, UnderlyingPrice, StrikePrice, DaysToExpire, ImpliedVolatility, RiskFreeRate);
            Vega = PricingLibrary.BlackScholes.Vega(0, UnderlyingPrice, StrikePrice, DaysToExpire, ImpliedVolatility, RiskFreeRate);
            Theta = PricingLibrary.BlackScholes.Theta(PutCall == 0, 0, UnderlyingPrice, StrikePrice, DaysToExpire, ImpliedVolatility, RiskFreeRate);
            Rho = PricingLibrary.BlackScholes.Rho(PutCall == 0, 0, UnderlyingPrice, StrikePrice, DaysToExpire, ImpliedVolatility, RiskFreeRate);
        }

        /// <summary>
        /// Examples: buying 3 regular lots gives a factor of 3; selling 2 lots with lot size 1000
        /// on a non-regular instrument gives -2000. When isOnlyDelta is true, only Delta is scaled.
        /// </summary>
        private void ApplySide(bool isOnlyDelta = false)
        {
            double sideFactor = (BuySell == 10000 ? 1 : -1) * ScaledAmount;
            Delta *= sideFactor;
            if (isOnlyDelta)
                return;
            Gamma *= sideFactor;
            Vega *= sideFactor;
            Theta *= sideFactor;
            Rho *= sideFactor;
        }

        public double UnderlyingPrice { get => _underlyingPrice;
            private set => _underlyingPrice = value; }
        public double MarketPrice { get => _marketPrice;
            private set => _marketPrice = value; }

        /// <summary>
        /// The stop-loss and take-profit getters below use this as their reference price. A
        /// position's price wins; otherwise the order type picks the live quote, the adjusted
        /// quote, the stop price, or the limit Price.
        /// </summary>
        public double EffectivePrice
        {
            get
            {
                if (Position != null)
                    return Position.Price;
                switch (OrderType)
                {
                    case 10031:
                        return QuotePrice;
                    case 10034:
                        // Applies PriceAdjustment to the current side quote, which matches the
                        // offset meaning of Price in RefreshDerivedValues.
                        return (double)Instrument.CalculatePrice(QuotePrice, (decimal)PriceAdjustment, true);
                    case 10073:
                        return StopPrice;
                    default:
                        return Price;
                }
            }
        }

        /// <summary>
        /// Non-null only while UpdateOrderTypeConversion has rewritten 10073 as 10033.
        /// </summary>
        private int? _originalOrderType;

        /// <summary>
        /// Тип заявки
        /// Если тип бездействующей заявки, то в последующем хранится исполняющий тип заявки .
        /// </summary>
        public int? OriginalOrderType
        {
            get => _originalOrderType;
            private set => _originalOrderType = value;
        }

        private int _orderType = -1;
        public int OrderType
        {
            // Wrapped positions report -1, so EffectivePrice and the type checks fall back to
            // their defaults.
            get => Position != null ? -1 : _orderType;
            set
            {
                _orderType = value;
                // Clearing this before the conversion runs makes the new type count as chosen by
                // the caller, so it is not undone as an earlier rewrite.
                OriginalOrderType = null;
                ApplyChanges(true, false, true);
            }
        }

        /// <summary>
        /// Stays NaN until assigned, so unpriced orders propagate NaN into EffectivePrice and the
        /// Greeks.
        /// </summary>
        private double _price = double.NaN;
        /// <summary>
        /// Цена заявки
        /// </summary>
        public double Price
        {
            get => Position?.Price ?? _price;
            set
            {
                // Skipping equal values stops quote updates that do not change the price from
                // re-running ApplyChanges. Because NaN != NaN, assigning NaN always triggers.
                if (_price != value)
                {
                    _price = value;
                    ApplyChanges(true);
                }
            }
        }

        /// <summary>
        /// Цена активации - для Stop и StoplLimit заявок
        /// </summary>
        public double StopPrice
        {
            get => Position != null ? 0 : _stopPrice;
            set
            {
                _stopPrice = value;
                ApplyChanges(true);
            }
        }

        /// <summary>
        /// Время действия заявки (11003 - Good Till Date)
        /// </summary>
        public int TIF
        {
            get => Position != null ? 0 : _timeInForce;
            set
            {
                _timeInForce = value;
                // Passes the conversion flag because ModifiedOrder copies TIF and BuySell.
                ApplyChanges(true, false, true);
            }
        }

        private DateTime _gtdExpireTime;
        /// <summary>
        /// Время действия заявки, для TIF = 11003
        /// </summary>
        public DateTime GtdExpireTime
        {
            get => _gtdExpireTime;
            set
            {
                _gtdExpireTime = value;
                ApplyChanges(true);
            }
        }

        /// <summary>
        /// Сторона заявки, Buy or Sell
        /// </summary>
        public virtual int BuySell
        {
            get => Position?.Operation ?? buySell;
            set
            {
                buySell = value;
                ApplyChanges(true, false, true);
            }
        }

        /// <summary>
        /// Кол-во лотов
        /// </summary>
        public virtual double Amount
        {
            get => Position?.Amount ?? _amount;
            set
            {
                _amount = value;
                ApplyChanges(true);
            }
        }
        /// <summary>
        /// количество для FOREX
        /// </summary>
        public double ScaledAmount => RealInstrument?.QuotingType != QuotingType.REGULAR ? Amount * (RealInstrument?.LotSize ?? 1.0) : Amount;

        public double PriceAdjustment
        {
            get => _priceAdjustment;
            set => _priceAdjustment = value;
        }

        #endregion

        /// <summary>
        /// Reads _instrument rather than RealInstrument. It returns 0 without a valid quote, the
        /// ask spread for side 10000, and the bid spread otherwise.
        /// </summary>
        public double QuotePrice
        {
            get
            {
                var quote = _instrument.GetLastQuote(QuoteValid.Valid);
                if (quote != null)
                    return BuySell != 10000 ? quote.BidSpread(Account, Instrument, true) : quote.AskSpread(Account, Instrument, true);
                return 0;
            }
        }

        /// <summary>
        /// Для опционов - дата истечения
        /// </summary>
        public DateTime ExpireDate => _expireDate;

        public int DaysToExpire => _daysToExpire;

        public int CalendarDays => _calendarDays;

        /// <summary>
        /// Without an option trader the Greeks use a risk-free rate of 0.
        /// </summary>
        public double RiskFreeRate => _optionTrader == null ? 0 : _optionTrader.RiskFreeRate;

        /// <summary>
        /// Readonly, but the constructors may replace it with the caller's or the position's
        /// settings.
        /// </summary>
        public readonly OrderRequest SlTpSettings = new OrderRequest();
        /// <summary>
        /// Captures server time at construction and is not refreshed afterwards.
        /// </summary>
        public DateTime MinimumDate = Utils.ServerTime;

        private PriceSource _priceBasis;
        public PriceSource PriceBasis
        {
            get => _priceBasis;
            // Reprices immediately. If the price changes, the Price setter then runs ApplyChanges
            // and notifies.
            set
            {
                _priceBasis = value;
                UpdatePriceFromQuote();
            }
        }

        public enum PriceSource
        {
            None,
            Bid,
            Ask,
            Last
        }

        public bool IsMarked { get; set; }

        public virtual bool Analyze { get; set; }

        public bool IsReady { get; set; }

        /// <summary>
        /// Filled only for type 10076 while the stop-limit flag is on; cleared on every conversion
        /// pass.
        /// </summary>
        public OrderTemplate ModifiedOrder { get; private set; }

        private short? _leverage;

        /// <summary>
        /// плечо бумаги, передаваемое при создании заявки
        /// </summary>
        public short? Leverage
        {
            get => _leverage;
            set => _leverage = value;
        }


        private double? _cashQuantity;

        ///<summary>
        ///Объем денег в валюте ТЗ, выделяемый на заявку - используется для CSH и CMB заявок.
        ///</summary>
        public double? CashQuantity
        {
            get => _cashQuantity;
            set => _cashQuantity = value;
        }

        public double StopLossPrice
        {
            get
            {
                var settings = SlTpSettings;
                // Each of these getters returns NaN while its value is unset in SlTpSettings.
                // Otherwise it combines EffectivePrice, side and the setting's trigger type
                // through OffsetModeCalculator.
                return settings.IsStopPriceUnset ?  double.NaN : OffsetModeCalculator.aefh(Instrument, BuySell == 10000, true, EffectivePrice, settings.StopPrice, settings.StopTriggerType);
            }
        }

        public double TakeProfitPrice
        {
            get
            {
                var settings = SlTpSettings;
                return settings.IsLimitPriceUnset ?  double.NaN : OffsetModeCalculator.aefi(Instrument, BuySell == 10000, EffectivePrice, settings.StopPrice, settings.LimitPrice, settings.StopTriggerType);
            }
        }
        public double SecondStopLossPrice
        {
            get
            {
                var settings = SlTpSettings;
                // The second stop uses the trailing price and the limit trigger type instead of
                // the stop fields.
                return settings.IsTrailingPriceUnset ?  double.NaN : OffsetModeCalculator.aefh(Instrument, BuySell == 10000, false, EffectivePrice, settings.TrailingPrice, settings.LimitTriggerType);
            }
        }

        public double StopLossAmount
        {
            get
            {
                var settings = SlTpSettings;
                return settings.IsStopPriceUnset ?  double.NaN : OffsetModeCalculator.aefj(Instrument, EffectivePrice, settings.StopPrice, settings.StopTriggerType);
            }
        }

        public double TakeProfitAmount
        {
            get
            {
                var settings = SlTpSettings;
                // Unlike the others, this one does not take EffectivePrice; it works from the stop
                // and limit settings alone.
                return settings.IsLimitPriceUnset ? double.NaN : OffsetModeCalculator.aefk(Instrument, settings.StopPrice, settings.LimitPrice, settings.StopTriggerType);
            }
        }

        public double SecondStopLossAmount
        {
            get
            {
                var settings = SlTpSettings;
                return settings.IsTrailingPriceUnset ? double.NaN : OffsetModeCalculator.aefj(Instrument, EffectivePrice, settings.TrailingPrice, settings.LimitTriggerType);
            }
        }

        /// <summary>
        /// Признак, разрешена ли торговля инструментом с СЛ при его торговле для ДМ
        /// </summary>
        public bool? IsAllowOTHTrading { get; set; }


        /// <summary>
        /// The option instrument is not known yet; it is taken from the trader on a background
        /// task. Until that task runs, _instrument and RealInstrument are null, so pricing and
        /// Greeks stay unset.
        /// </summary>
        public PaperOrder(Trading.Orders.IInstrument optionTicker, OptionTrader optionTrader, int putCall, int orderType, string strikeVersion,
            double strikePrice, double price, double stopPrice, int tif,
            int buySell, double amount, DateTime expDate,
            DateTime gtdExpireTime = default(DateTime))
        {

            tradeId = "paper_" + (_paperCounter++);

            ForwardBaseInstrument = optionTrader?.GetUnderlier();
            _putCall = putCall;
            _tradableId = optionTicker != null ? optionTicker.TradableId : "-1";
            // _instrument is still null here, so this ApplyChanges only computes expiry days and
            // does no pricing.
            OrderType = orderType;
            _strikeSuffix = strikeVersion;
            _strikePrice = strikePrice;
            this.buySell = buySell;
            _amount = amount;

            _instrumentAsRealInstrument = false;

            _price = price;
            _stopPrice = stopPrice;
            _timeInForce = tif;
            _optionTrader = optionTrader;
            _expireDate = expDate;
            if (tif == 11003)
                _gtdExpireTime = gtdExpireTime;

            // _instrument is null at this point, so only the trader's underlier can set the
            // product type.
            ProductType = CachedInstrument.GetDefaultProductType(_forwardBaseInstrument ?? _instrument, null);

            Analyze = true;
            IsReady = true;

            // Runs under _syncRoot so that it cannot interleave with ApplyChanges. Unlike the
            // first constructor, it computes derived values before resolving the tradable
            // instrument; the closing ApplyChanges(false) recomputes without raising an event.
            Task.Factory.StartNew(() =>
            {
                lock (_syncRoot)
                {
                    var defTicker = optionTrader.ayto;
                    _instrument = defTicker;
                    RefreshDerivedValues();
                    ResolveRealInstrument();
                    if (amount != 0)
                        SubscribeToQuotes();

                    ApplyChanges(false);
                }
            });
        }

        private void SubscribeToQuotes()
        {
            // Does nothing when no tradable instrument is resolved. Quotes then arrive through
            // newQuote.
            RealInstrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Quotes, TradeHistory.SubscriptionSource.Default, true);
        }

        /// <summary>
        /// For paper position
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="paperPositionCache"></param>
        /// <param name="forwardBaseInstrument"> for stock is spot baseinstrument </param>
        /// <param name="optionTrader"></param>
        public PaperOrder(OpenPosition pos, OptionPaperBook paperPositionCache, Trading.Orders.IInstrument forwardBaseInstrument, OptionTrader optionTrader)
        {
            // Position mode takes its id from the position. It does not subscribe to quotes; it
            // refreshes on the position's Changed event instead.
            tradeId = pos.PositionId;
            _optionTrader = optionTrader;
            PositionCache = paperPositionCache;
            Position = pos;
            SlTpSettings = pos.ProtectionSettings;
            // Years at or below 2000 mark a missing expiry. DateTime.MinValue then makes
            // DaysToExpire strongly negative.
            if (pos.ExpiryYear > 2000)
            {
                _expireDate = new DateTime(pos.ExpiryYear, pos.ExpiryMonth, pos.ExpiryDay);
            }
            else
            {
                _expireDate = DateTime.MinValue;
            }
            Analyze = true;
            IsReady = true;

            Position.Changed += OnPositionChanged;
            ForwardBaseInstrument = forwardBaseInstrument;
            RefreshDerivedValues();
        }

        #region CleanUp and stts

        private void OnPositionChanged(object sender, EventArgs e)
        {
            RefreshDerivedValues();
        }

        /// <summary>
        /// Detaches from the position when one is attached. Otherwise it unsubscribes from quotes,
        /// but only when RealInstrument is a CachedInstrument.
        /// </summary>
        public void Dispose()
        {
            if (Position != null)
            {
                Position.Changed -= OnPositionChanged;
                // After this, every getter falls back to the order's own private fields.
                Position = null;
            }
            else
            {
                if (RealInstrument is CachedInstrument)
                    RealInstrument.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Quotes, TradeHistory.SubscriptionSource.Default);
            }
        }

        #endregion  
        /// <summary>
        /// Exceptions are swallowed so that a bad quote does not reach the feed. If the price
        /// changes, the Price setter raises the update with byQuote false.
        /// </summary>
        public void newQuote(QuoteMessage quote)
        {
            try
            {
                UpdatePriceFromQuote();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The order matters: the type rewrite must come before UpdateUsesSpread, and the price
        /// must be updated before RefreshDerivedValues reads it.
        /// </summary>
        public void ApplyChanges(bool raiseEvent = true, bool byQuote = false, bool updateStopLimitInsteadStop = false)
        {
            lock (_syncRoot)
            {
                if (updateStopLimitInsteadStop)
                    UpdateOrderTypeConversion();
                UpdateUsesSpread(_orderType);
                UpdatePriceFromQuote();
                RefreshDerivedValues();
                if (raiseEvent) PositionCache?.RaisePaperUpdated(this,byQuote);
            }
        }

        /// <summary>
        /// When the flag is on, order type 10073 is rewritten as 10033 and the original type is
        /// kept. Type 10076 keeps its type but gets a follow-up template. A type converted before
        /// is set back to 10073 and both results are cleared first, so leaving those types drops them.
        /// </summary>
        private void UpdateOrderTypeConversion()
        {
            if (_orderType == 10033 && OriginalOrderType == 10073)
                _orderType = 10073;
            OriginalOrderType = null;
            ModifiedOrder = null;
            if (Utils.useStopLimitInsteadStop)
            {
                switch (_orderType)
                {
                    case 10073:
                        _orderType = 10033;
                        OriginalOrderType = 10073;
                        break;
                    case 10076:
                        // Copies the side and TIF current at conversion time, which is why the TIF
                        // and BuySell setters re-run the conversion.
                        ModifiedOrder = new OrderTemplate
                        {
                            SecondIndex = BuySell,
                            ThirdIndex = 10033,
                            Tolerance = Utils.SelectedIndex,
                            FirstIndex = TIF,
                            FourthIndex = 10030
                        };
                        break;
                }
            }
        }

        /// <summary>
        /// Returns 0 for plain orders and for positions that have no quote.
        /// </summary>
        public double PositionPrice => Position?.HasQuote == true ? Position.AveragePrice : 0;

    /// <summary>
    /// Examples: 10031 and 10033 give false, 10034 gives false through the default branch, and any
    /// other type gives true.
    /// </summary>
    private void UpdateUsesSpread(int orderType)
    {
      switch (orderType)
      {
        case 10031:
        case 10033:
          _usesSpread = false;
          break;
        default:
          _usesSpread = orderType != 10034;
          break;
      }
    }

    /// <summary>
    /// Установка цены котирования заявки BOG
    /// </summary>
    public void UpdatePriceFromQuote()
    {
      var instrument = RealInstrument;
      if (instrument == null)
        return;
      // The flag is cleared on every exit, so an exception here does not skip later updates.
      if (_updatingPrice) return;
      _updatingPrice = true;
      try
      {
      var lastQuote = instrument.LastQuote;
      if (lastQuote != null)
      {
        // исполняемые котирования
        if (PriceBasis != PriceSource.None && _usesSpread)
        {
          switch (PriceBasis)
          {
            case PriceSource.Bid:
              Price = (double) instrument.CalculatePrice(lastQuote.BidSpread(Account, instrument, true), (decimal) PriceAdjustment, false);
              break;
            case PriceSource.Ask:
              Price = (double) instrument.CalculatePrice(lastQuote.AskSpread(Account, instrument, true), (decimal) PriceAdjustment, false);
              break;
            case PriceSource.Last:
              Price = (double) instrument.CalculatePrice(instrument.Level1.getLastPrice(Account, true), (decimal) PriceAdjustment, false);
              break;
          }
        }
        // bid - ask
        else if (_orderType == 10031)
        {
          switch (BuySell)
          {
            case 10000:
              Price = lastQuote.Ask;
              break;
            case 10001:
              Price = lastQuote.Bid;
              break;
          }
        }
      }
      }
      finally
      {
        _updatingPrice = false;
      }
    }
    }
}
