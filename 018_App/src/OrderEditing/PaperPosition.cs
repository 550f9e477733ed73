/*
 * Models one order-editing leg, which either mirrors a live position object (cxk) or holds its own
 * order fields, and keeps its price, stop-loss/take-profit levels and option Greeks consistent.
 * Getters read from the attached Position when there is one and from private fields otherwise.
 * Most setters write the field and call Recalculate, which, under syncRoot, refreshes the pending
 * stop order, the spread flag, the price and the valuation, then notifies Cache. Quote callbacks
 * and PriceSource changes go through UpdatePrice, which derives Price from the latest quote and
 * reconciles tick offsets with absolute prices through the static UpdateOffsets. Greeks are
 * computed from the underlying last price and the option price, then scaled by side and size, and
 * Dispose detaches either the position event or the quote listener.
 */
using fl;
using be;
using System;
using am;
using aa;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;


namespace OrderEditing
{
    /// <summary>
    /// With a Position attached, order getters read the position's member, or a fixed 0 or -1 for
    /// StopPrice, TIF and OrderType. Setters still write the private field, so those edits stay
    /// invisible until Dispose drops the Position.
    /// </summary>
    public class PaperPosition : TQAB, IDisposable, chg
    {





        /// <summary>
        /// Only the position-based constructor assigns this. While it is null, Recalculate raises
        /// no notification, Account is null so UpdatePrice skips offset work, and RealInstrument
        /// changes are not reported.
        /// </summary>
        public qgAB Cache;
        private cxk position;
        public cxk Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        /// <summary>
        /// Read-only view of spreadApplied, which UpdateApplySpread sets false for order types
        /// 10031, 10033 and 10034 and true for every other type.
        /// </summary>
        public bool ApplySpread
        {
            get
            {
                return spreadApplied;
            }
        }

        /// <summary>
        /// The quote argument is not read; each callback re-derives Price from
        /// RealInstrument.LastQuote through UpdatePrice. Any exception is dropped, so a failing
        /// update never propagates back into the quote source.
        /// </summary>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage quote)
        {
            try
            {

                UpdatePrice();
            }
            catch
            {

            }
        }



        /// <summary>
        /// Taken from pos.baxt for position-backed instances; otherwise generated as "paper_" plus
        /// a running counter.
        /// </summary>
        public readonly string paperId;
        /// <summary>
        /// Shared by all instances; because of the post-increment, the first generated id is
        /// paper_0 and the next is paper_1.
        /// </summary>
        private static int paperCounter;

        /// <summary>
        /// Registers the bde.l1price / bdg.KO_PXquote pair that Dispose later removes. It does
        /// nothing while RealInstrument is null, so it has to run after ResolveRealInstrument.
        /// </summary>
        private void SubscribeQuotes()
        {
            RealInstrument?.SubscribeListener(this, bde.l1price, bdg.KO_PXquote);
        }



        /// <summary>
        /// Re-entrancy guard for UpdatePrice. Assigning Price inside UpdatePrice calls Recalculate,
        /// which calls UpdatePrice again, and this flag makes that nested call return at once.
        /// </summary>
        private bool updatingPrice = false;
        private bool spreadApplied = false;
        /// <summary>
        /// Serialises Recalculate with the background setup of the option-ticker constructor.
        /// Monitor locks are reentrant, so that task can call Recalculate while it already holds
        /// the lock.
        /// </summary>
        private readonly object syncRoot = new object();
        protected com.TalnoNor.Trading.cache.ProductType productType;

        /// <summary>
        /// An attached Position's anpe takes precedence; the setter only affects instances without
        /// a Position.
        /// </summary>
        public virtual com.TalnoNor.Trading.cache.ProductType ProductType
        {
            get
            {
                if (Position == null)
                {
                    return productType;
                }
                return Position.anpe;
            }
            set
            {
                productType = value;
            }
        }

        private fl.bui optionTrader;



        private Instrument instrument;
        private Instrument forwardBaseInstrument;
        private Instrument realInstrument;

        /// <summary>
        /// Instrument as entered, or Position.anou when a Position is attached. It may be an option
        /// symbol, in which case RealInstrument resolves the tradable instrument separately.
        /// </summary>
        public Instrument Instrument
        {
            get
            {
                if (Position == null)
                {
                    return instrument;
                }
                return Position.anou;
            }
            set
            {
                instrument = value;
            }
        }



        /// <summary>
        /// Resolution order is Position.baxr first, then Instrument itself when it is not an option
        /// symbol, then the realInstrument field filled by ResolveRealInstrument. For example, a
        /// non-option Instrument with no Position returns Instrument even if the field holds
        /// something else.
        /// </summary>
        public Instrument RealInstrument
        {
            get
            {
                if (Position != null)
                {
                    return Position.baxr;
                }
                if (Instrument != null && !Instrument.isOptionSymbol())
                {
                    return Instrument;
                }
                return realInstrument;
            }
            // Each assignment reports this instance to Cache.aqqi when a cache is present.
            private set
            {
                realInstrument = value;
                Cache?.aqqi(this);
            }
        }

        /// <summary>
        /// Null whenever Cache is null. In that case UpdatePrice skips offset recalculation, and
        /// every Level1 and quote lookup receives a null account.
        /// </summary>
        public virtual com.TalnoNor.Trading.cache.Account Account
        {
            get
            {
                if (Cache == null)
                {
                    return null;
                }
                return Cache.bblx;
            }
        }


        private int putCall;
        private double strikePrice;
        /// <summary>
        /// Starts as NaN. Since NaN never equals any value, the first assignment through the Price
        /// setter always recalculates.
        /// </summary>
        private double price = double.NaN;



        private double stopPrice;
        private int tif;

        protected int buySell;
        private double amount;



        /// <summary>
        /// -1 marks "no order type"; the OrderType getter also reports -1 whenever a Position is
        /// attached.
        /// </summary>
        private int orderType = -1;
        private int expireDay;
        private int expireMonth;
        private int expireYear;
        /// <summary>
        /// Holds the original type while UpdatePendingStopOrder has rewritten orderType.
        /// </summary>
        private System.Nullable<int> pendingOrderType;
        /// <summary>
        /// UpdateValuation truncates this toward zero and forces it to 0 for instruments that are
        /// neither futures nor options. expiryDayCount uses Floor instead, so the two differ for
        /// negative fractional spans: -0.5 days gives 1 here and 0 there.
        /// </summary>
        private int daysToExpire;


        private DateTime expireDate;
        private double spreadOffset;
        private int expiryDayCount;
        private string optionTradableId;
        private System.Nullable<short> leverage;
        private vAIB pendingStopOrder;
        public bwm Snapshot = new bwm();
        public DateTime epochDate = com.TalnoNor.Trading.util.Utils.aytq;

        /// <summary>
        /// For an option symbol with a forward base, looks the tradable up by optionTradableId on
        /// the same route as Instrument. In every other case (no instrument, no forward base, not
        /// an option, or instrumentAsRealInstrument set) instrument itself is used.
        /// </summary>
        private void ResolveRealInstrument()
        {
            if (instrument == null || forwardBaseInstrument == null || !instrument.isOptionSymbol() || instrumentAsRealInstrument)
            {
                RealInstrument = instrument;
                return;
            }
            try
            {
                // A route id of -1, an empty tradable id or a thrown lookup all leave
                // realInstrument as it was.
                var underlyingRouteId = Instrument != null ? Instrument.RouteId : -1;
                if (underlyingRouteId != -1 && !string.IsNullOrEmpty(optionTradableId))
                {
                    RealInstrument = be.ServiceHub.Context.udb.axsq.GetInstrumentByTradableIdRouteId(optionTradableId, underlyingRouteId);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Overwritten by ResetGreeks or CalculateGreeks and then scaled in place by
        /// ApplyPositionSize. They keep their old values when UpdateValuation returns early.
        /// </summary>
        public double OptionValue;
        public double Delta;
        public double Gamma;
        public double Vega;
        public double Theta;
        public double Rho;

        private double underlyingPrice;

        public Instrument ForwardBaseInstrument
        {
            get
            {
                return forwardBaseInstrument;
            }
            set
            {
                forwardBaseInstrument = value;
            }
        }
        private double optionPrice;
        /// <summary>
        /// Set only by UpdateValuation, from ForwardBaseInstrument's last price.
        /// </summary>
        public double UnderlyingPrice
        {
            get
            {
                return underlyingPrice;
            }
            private set
            {
                underlyingPrice = value;
            }
        }
        /// <summary>
        /// Set only by UpdateValuation: the quote-adjusted price for order type 10034, otherwise
        /// Price or Position.baym.
        /// </summary>
        public double OptionPrice
        {
            get
            {
                return optionPrice;
            }
            private set
            {
                optionPrice = value;
            }
        }
        /// <summary>
        /// Wraps an existing position. No quote subscription is made; Position.bazb drives
        /// revaluation instead.
        /// </summary>
        public PaperPosition(cxk pos, qgAB paperPositionCache, Instrument forwardBaseInstrument, fl.bui optionTrader)
        {
            this.paperId = pos.baxt;
            this.optionTrader = optionTrader;
            Cache = paperPositionCache;
            Position = pos;
            if (pos.bayh > 2000)
            {
                // DateTime takes year, month and day, so bayj is used as the month and bayi as the
                // day, and out-of-range values throw here. Any year up to 2000 gives
                // DateTime.MinValue, which makes both day counts large negative numbers.
                expireDate = new DateTime(pos.bayh, pos.bayj, pos.bayi);
            }
            else
            {
                expireDate = DateTime.MinValue;
            }
            Analyze = true;
            IsAnalysisEnabled = true;
            // The handler keeps this instance reachable from the position until Dispose unhooks
            // it.
            Position.bazb += OnPositionChanged;
            ForwardBaseInstrument = forwardBaseInstrument;
            UpdateValuation();
        }

        /// <summary>
        /// Each position change recomputes the Greeks, but it neither updates Price nor notifies
        /// Cache.
        /// </summary>
        private void OnPositionChanged(object sender, EventArgs e)
        {
            UpdateValuation();
        }

        /// <summary>
        /// The order of steps matters. UpdatePendingStopOrder may rewrite orderType before
        /// UpdateApplySpread reads it, and UpdatePrice runs before UpdateValuation because the
        /// valuation reads Price. byQuote is passed on to Cache.aqqh, and raiseEvent false
        /// suppresses the notification.
        /// </summary>
        public void Recalculate(bool raiseEvent = true, bool byQuote = false, bool updateStopLimitInsteadStop = false)
        {
            lock (syncRoot)
            {
                // Only the TIF, BuySell and OrderType setters request this, because the pending
                // stop order depends on those inputs.
                if (updateStopLimitInsteadStop)
                {
                    UpdatePendingStopOrder();
                }
                // Passes the field rather than the OrderType property, so a Position-backed
                // instance still uses whatever type was stored.
                UpdateApplySpread(orderType);
                UpdatePrice();
                UpdateValuation();
                if (raiseEvent && Cache != null)
                {
                    Cache.aqqh(this, byQuote);
                }
            }
        }


        /// <summary>
        /// When true, ResolveRealInstrument skips the tradable lookup and uses instrument directly,
        /// even for option symbols.
        /// </summary>
        private bool instrumentAsRealInstrument;

        /// <summary>
        /// Builds a free-standing order. OrderType is assigned through its setter, which already
        /// runs Recalculate while most inputs are at defaults and Cache is null. The full resolve,
        /// valuation, spread and price sequence runs at the end, once every field is set. Valuation
        /// precedes UpdatePrice there, so the first Greeks use the constructor's price.
        /// </summary>
        public PaperPosition(Instrument instrument, Instrument forwardBaseInstrument, int putCall, int orderType, double strikePrice, double price, double stopPrice, int tif, int buySell, double amount, DateTime expDate, DateTime gtdExpireTime = default(DateTime), fl.bui optionTrader = null, bool instrumentAsRealInstrument = false, short? leverage = null)
        {
            this.paperId = "paper_" + paperCounter++;
            this.instrument = instrument;
            this.optionTradableId = instrument != null ? instrument.TradableId : "-1";//for audit trail
            this.ForwardBaseInstrument = forwardBaseInstrument;
            this.putCall = putCall;
            this.OrderType = orderType;
            this.strikePrice = strikePrice;
            this.buySell = buySell;
            this.amount = amount;
            this.instrumentAsRealInstrument = instrumentAsRealInstrument;

            this.price = price;
            this.stopPrice = stopPrice;
            this.tif = tif;

            this.expireDay = expDate.Day;
            this.expireMonth = expDate.Month;
            this.expireYear = expDate.Year;
            this.optionTrader = optionTrader;
            this.expireDate = expDate;
            // Only TIF code 11003 keeps the supplied GTD time; for any other TIF, gtdExpireTime
            // stays default(DateTime).
            if (tif == 11003)
                this.gtdExpireTime = gtdExpireTime;

            // Derived from the forward base instrument when present, otherwise from instrument.
            ProductType = DataInstrument.apbr(forwardBaseInstrument ?? instrument, null);

            Leverage = leverage;
            Analyze = true;
            IsAnalysisEnabled = true;

            ResolveRealInstrument();

            UpdateValuation();
            // A zero-amount paper never subscribes to quotes, so it reprices only when a setter or
            // caller triggers it.
            if (amount != 0)
            {
                SubscribeQuotes();
            }

            UpdateApplySpread(orderType);

            UpdatePrice();
        }




        /// <summary>
        /// Variant for an option picked through an option trader. The forward base comes from
        /// optionTrader.ayxb, and the option instrument comes from optionTrader.ayxc on a
        /// background task. Until that task finishes, Instrument is null, UpdateValuation stops
        /// after the day counts, and no quotes arrive.
        /// </summary>
        public PaperPosition(Instrument optionTicker, fl.bui optionTrader, int putCall, int orderType, double strikePrice, double price, double stopPrice, int tif, int buySell, double amount, DateTime expDate, DateTime gtdExpireTime = default(DateTime))
        {
            this.paperId = "paper_" + paperCounter++;

            this.ForwardBaseInstrument = optionTrader?.ayxb;
            this.putCall = putCall;

            this.optionTradableId = optionTicker != null ? optionTicker.TradableId : "-1";//for audit trail
            this.OrderType = orderType;
            this.strikePrice = strikePrice;
            this.buySell = buySell;
            this.amount = amount;
            this.instrumentAsRealInstrument = false;

            this.price = price;
            this.stopPrice = stopPrice;
            this.tif = tif;

            this.expireDay = expDate.Day;
            this.expireMonth = expDate.Month;
            this.expireYear = expDate.Year;
            this.optionTrader = optionTrader;
            this.expireDate = expDate;
            if (tif == 11003)
                this.gtdExpireTime = gtdExpireTime;

            // The instrument field is still null here, so apbr receives only the forward base, or
            // null.
            ProductType = DataInstrument.apbr(forwardBaseInstrument ?? instrument, null);
            Analyze = true;
            IsAnalysisEnabled = true;
            // The task holds syncRoot so its setup cannot interleave with a setter's Recalculate.
            // It reads optionTrader.ayxc directly and therefore needs a non-null optionTrader. Its
            // final Recalculate(raiseEvent: false) completes the update without notifying Cache.
            Task.Factory.StartNew(() => 
            {
                lock (syncRoot)
                {
                    var optionTicker1 = optionTrader.ayxc;
                    instrument = optionTicker1;
                    UpdateValuation();
                    ResolveRealInstrument();

                    if (amount != 0)
                    {
                        SubscribeQuotes();
                    }
                    Recalculate(raiseEvent: false);
                }
            }); 
        }

        /// <summary>
        /// Always refreshes the two day counts first, then stops if Instrument or
        /// ForwardBaseInstrument is missing. A non-option instrument gets unit Greeks scaled by
        /// side and size. An option captures the underlying last price and an option price, then
        /// runs CalculateGreeks followed by ApplyPositionSize.
        /// </summary>
        public void UpdateValuation()
        {
            // For example, an expiry 2.5 days after Utils.aytq gives (int)2.5 + 1 = 3 here, and
            // Floor(2.5) + 1 = 3 for expiryDayCount.
            daysToExpire = (int)(expireDate - com.TalnoNor.Trading.util.Utils.aytq).TotalDays + 1;
            var framesBetween = System.Math.Floor((expireDate - com.TalnoNor.Trading.util.Utils.aytq).TotalDays);
            expiryDayCount = (int)(framesBetween + 1);


            if (Instrument == null || ForwardBaseInstrument == null)
            {
                return;
            }


            var equityPositionOptionRealPrice = Price;
            if (Position != null)
            {
                //for open and close the 2nd delta changes for position when we recalculate the position
                equityPositionOptionRealPrice = Position.baym;
            }

            // Runs after the counts above, so ExpiryDayCount keeps its value while DaysToExpire
            // becomes 0.
            if (!(Instrument.isFutureOrOption()))
            {
                daysToExpire = 0;
            }


            // Delta is reset to 1 and only Delta is scaled. A price-based leg of amount 3 with
            // BuySell 10000 therefore reports Delta 3.
            if (!Instrument.isOptionSymbol())
            {
                ResetGreeks();
                ApplyPositionSize(isOnlyDelta: true);
                return;
            }

            var underlyingLastPrice = ForwardBaseInstrument.Level1.getLastPrice(Account, true);



            double optionRealPrice;
            // For order type 10034 the stored price acts as an offset from the live quote: the ask
            // for BuySell 10000, the bid otherwise. The offset is added or subtracted by side
            // through CalculatePrice. Without a positive quote, the raw value is used as the
            // price.
            if (OrderType == 10034 && RealInstrument != null)
            {
                var equityPrice = BuySell == 10000 ? RealInstrument.Level1.getAsk(Account) : RealInstrument.Level1.getBid(Account);

                if (equityPrice > 0)
                {
                    decimal offset = (BuySell == 10000 ? 1 : (-1)) * (decimal)equityPositionOptionRealPrice;
                    optionRealPrice = (double)RealInstrument.CalculatePrice(equityPrice, offset, false);
                }
                else
                {
                    optionRealPrice = equityPositionOptionRealPrice;

                }
            }
            else
            {
                optionRealPrice = equityPositionOptionRealPrice;
            }


            UnderlyingPrice = underlyingLastPrice;
            OptionPrice = optionRealPrice;
            CalculateGreeks();

            ApplyPositionSize(false);
        }



        /// <summary>
        /// Recomputes the Greeks from the UnderlyingPrice, OptionPrice and DaysToExpire captured by
        /// the last UpdateValuation, without reading new quotes. Instrument must be non-null. On
        /// the option path, which is the only path that notifies Cache, Cache must also be
        /// non-null.
        /// </summary>
        public void RefreshValuation()
        {
            if (!Instrument.isOptionSymbol())
            {
                ResetGreeks();

                ApplyPositionSize(true);
                return;
            }
            CalculateGreeks();
            ApplyPositionSize(false);



            Cache.aqqh(this, false);

        }



        /// <summary>
        /// Delta 1 with every other Greek zero: the values used for anything that is not an option
        /// symbol.
        /// </summary>
        private void ResetGreeks()
        {
            OptionValue = 0;
            Delta = 1;
            Gamma = 0;
            Vega = 0;
            Theta = 0;
            Rho = 0;
        }

        /// <summary>
        /// OptionValue is derived first from OptionPrice, and the remaining Greeks take that
        /// OptionValue rather than OptionPrice, so this order is required. Each call passes 0.0 as
        /// its first numeric argument and, where a flag is taken, PutCall == 0. Volatility is 0.0
        /// when there is no option trader.
        /// </summary>
        private void CalculateGreeks()
        {
            OptionValue = btz.adyy(PutCall == 0, 0.0, UnderlyingPrice, StrikePrice, DaysToExpire, OptionPrice, Volatility);
            Delta = btz.adza(PutCall == 0, 0.0, UnderlyingPrice, StrikePrice, DaysToExpire, OptionValue, Volatility);
            Gamma = btz.adzc(0.0, UnderlyingPrice, StrikePrice, DaysToExpire, OptionValue, Volatility);
            Vega = btz.adzb(0.0, UnderlyingPrice, StrikePrice, DaysToExpire, OptionValue, Volatility);
            Theta = btz.adzd(PutCall == 0, 0.0, UnderlyingPrice, StrikePrice, DaysToExpire, OptionValue, Volatility);
            Rho = btz.adze(PutCall == 0, 0.0, UnderlyingPrice, StrikePrice, DaysToExpire, OptionValue, Volatility);
        }

        /// <summary>
        /// Scales in place, so it must follow a fresh ResetGreeks or CalculateGreeks; a second call
        /// compounds the factor. Example: BuySell 10001 and Amount 2 on a lot-quoted instrument
        /// with LotSize 100 give a factor of -200, turning Delta 0.5 into -100.
        /// </summary>
        private void ApplyPositionSize(bool isOnlyDelta = false)
        {
            double sizeFactor = (this.BuySell == 10000 ? 1.0 : -1.0) * this.SignedAmount;
            Delta *= sizeFactor;

            if (isOnlyDelta)
                return;

            Gamma *= sizeFactor;
            Vega *= sizeFactor;
            Theta *= sizeFactor;
            Rho *= sizeFactor;
        }

        /// <summary>
        /// The result gates the PriceSource branch in UpdatePrice.
        /// </summary>
        private void UpdateApplySpread(int orderType)
        {
            spreadApplied = orderType != 10031 && orderType != 10033 && orderType != 10034;
        }

        /// <summary>
        /// The quote side opposite the order's side, captured by UpdatePrice: the bid for BuySell
        /// 10000, the ask for 10001. UpdateOffsets uses it as the base price for order type 10031.
        /// </summary>
        private double oppositeQuotePrice;
        /// <summary>
        /// For order type 10034, Price is applied as an offset to the live ask or bid, as in
        /// UpdateValuation. It returns 0 when RealInstrument is null or the quote is not positive;
        /// any other order type returns Price unchanged.
        /// </summary>
        public double EffectivePrice
        {
            get
            {
                if (OrderType == 10034)
                {
                    double quotePrice = RealInstrument == null ? 0 : (BuySell == 10000 ? RealInstrument.Level1.getAsk(Account) : RealInstrument.Level1.getBid(Account));
                    if (quotePrice <= 0)
                    {
                        return 0;
                    }
                    return (double)RealInstrument.CalculatePrice(quotePrice, (decimal)(BuySell == 10000 ? 1 : (-1)) * (decimal)Price, false);
                }
                return Price;
            }
        }
        public int ExpiryDayCount { get => expiryDayCount; }
        /// <summary>
        /// Position.baym when Position.aqsf is true, otherwise 0, including when no Position is
        /// attached.
        /// </summary>
        public double PositionDelta { get => Position?.aqsf == true ? Position.baym : 0.0; }


        public int PutCall
        {
            get
            {
                if (Position == null)
                {
                    return putCall;
                }
                return Position.anpk;
            }
        }

        public double StrikePrice
        {
            get
            {
                if (Position == null)
                {
                    return strikePrice;
                }
                return Position.bayk;
            }
            set
            {
                strikePrice = value;
                Recalculate();
            }
        }
        /// <summary>
        /// The setter recalculates only when the value changes or the old value is NaN. Together
        /// with updatingPrice, this stops UpdatePrice's own assignment from looping.
        /// </summary>
        public double Price
        {
            get
            {
                if (Position == null)
                {
                    return price;
                }
                return Position.baxy;
            }
            set
            {
                if (price != value)
                {
                    price = value;
                    Recalculate();
                }
            }
        }


        /// <summary>
        /// StopPrice and TIF both read 0 with a Position attached, so the offset helpers see 0 for
        /// position-backed instances.
        /// </summary>
        public double StopPrice
        {
            get
            {
                if (Position == null)
                {
                    return stopPrice;
                }
                return 0;
            }
            set
            {
                stopPrice = value;
                Recalculate();
            }
        }
        public int TIF
        {
            get
            {
                if (Position == null)
                {
                    return tif;
                }
                return 0;
            }
            set
            {
                tif = value;
                Recalculate(updateStopLimitInsteadStop: true);
            }
        }



        /// <summary>
        /// Unlike the constructors, this setter stores any value regardless of TIF.
        /// </summary>
        public DateTime GtdExpireTime
        {
            get
            {
                return gtdExpireTime;
            }
            set
            {
                gtdExpireTime = value;
                Recalculate();
            }
        }

        private DateTime gtdExpireTime;
        private bool forceOffsetUpdate;

        /// <summary>
        /// Makes UpdatePrice drive the stop loss from ticks even when offsets are otherwise off;
        /// take profit is unaffected.
        /// </summary>
        public bool ForceOffsetUpdate
        {
            get
            {
                return forceOffsetUpdate;
            }
            set
            {
                forceOffsetUpdate = value;
            }
        }


        /// <summary>
        /// Compared against 10000 and 10001 throughout. Any other value leaves Price unchanged in
        /// the 10031 branch of UpdatePrice and leaves oppositeQuotePrice as it was.
        /// </summary>
        public virtual int BuySell
        {
            get
            {
                if (Position == null)
                {
                    return buySell;
                }
                return Position.baxw;
            }
            set
            {
                buySell = value;
                Recalculate(updateStopLimitInsteadStop: true);
            }
        }



        /// <summary>
        /// Raw amount; SignedAmount applies the lot size on top of it.
        /// </summary>
        public virtual double Amount
        {
            get
            {
                if (Position == null)
                {
                    return amount;
                }
                return Position.baxx;
            }
            set
            {
                amount = value;
                Recalculate();
            }
        }


        /// <summary>
        /// Multiplies by LotSize for any quoting type other than PriceBased, and returns the raw
        /// Amount when there is no RealInstrument. Example: Amount 2 with LotSize 1000, lot-quoted,
        /// gives 2000.
        /// </summary>
        public double SignedAmount
        {
            get
            {
                if (RealInstrument != null && RealInstrument.QuotingType != com.TalnoNor.Trading.cache.QuotingType.PriceBased)
                {
                    return Amount * RealInstrument.LotSize;
                }
                else
                {
                    return Amount;
                }
            }
        }



        /// <summary>
        /// Switching to or from 10034 or 10076 clears every stop-loss, take-profit and stop-limit
        /// tick and price to NaN, because the offset properties and UpdateOffsets treat these two
        /// types differently. Every assignment also drops PendingOrderType before Recalculate
        /// rebuilds it.
        /// </summary>
        public int OrderType
        {
            get
            {
                if (Position == null)
                {
                    return orderType;
                }
                return -1;
            }
            set
            {
                if (orderType == 10034 || orderType == 10076 || value == 10034 || value == 10076)
                {
                    StopLossTicks = TakeProfitTicks = StopLossPrice = TakeProfitPrice = StopLimitPrice = StopLimitTicks = double.NaN;
                }
                orderType = value;
                PendingOrderType = null;
                Recalculate(updateStopLimitInsteadStop: true);
            }
        }

        public DateTime ExpireDate
        {
            get
            {
                return expireDate;
            }
        }

        public int DaysToExpire
        {
            get
            {
                return daysToExpire;
            }
        }

        public double Volatility
        {
            get
            {
                if (optionTrader == null)
                {
                    return 0.0;
                }
                return optionTrader.ayxj;
            }
        }
        /// <summary>
        /// For order types other than 10076, ticks are stored: reads convert them to a price
        /// distance through GetOffsetPrice, and writes convert a distance back through
        /// GetOffsetValue. For 10076 the number is stored and returned as is, and NaN (no take
        /// profit) always passes through unchanged.
        /// </summary>
        public double TakeProfitOffset
        {
            get
            {
                if (OrderType != 10076 && !double.IsNaN(TakeProfitTicks))
                {
                    return PaperPosition.GetOffsetPrice(this, SLTPOrder.TP, (decimal)TakeProfitTicks);
                }
                return TakeProfitTicks;
            }
            set
            {
                TakeProfitTicks = OrderType != 10076 && !double.IsNaN(value) ? PaperPosition.GetOffsetValue(this, false, (decimal)value) : value;
            }
        }
        /// <summary>
        /// Same conversion as TakeProfitOffset, except that GetOffsetValue is told it is a stop
        /// loss.
        /// </summary>
        public double StopLossOffset
        {
            get
            {
                if (OrderType != 10076 && !double.IsNaN(StopLossTicks))
                {
                    return PaperPosition.GetOffsetPrice(this, SLTPOrder.SL, (decimal)StopLossTicks);
                }
                return StopLossTicks;
            }
            set
            {
                StopLossTicks = OrderType != 10076 && !double.IsNaN(value) ? PaperPosition.GetOffsetValue(this, isSL: true, (decimal)value) : value;
            }
        }
        /// <summary>
        /// Ticks may be negative here, and their sign is reapplied to the converted price: if
        /// GetOffsetPrice yields 0.03 for -3 ticks, the getter returns -0.03. The setter converts
        /// with isSL true.
        /// </summary>
        public double StopLimitOffset
        {
            get
            {
                if (OrderType != 10076)
                {
                    var ticks = StopLimitTicks;
                    if (!double.IsNaN(ticks))
                    {
                        double offsetPrice = PaperPosition.GetOffsetPrice(this, SLTPOrder.SLL, (decimal)ticks);
                        if (ticks < 0.0)
                        {
                            offsetPrice = 0.0 - offsetPrice;
                        }
                        return offsetPrice;
                    }
                    return StopLimitTicks;
                }
                return StopLimitTicks;
            }
            set
            {
                StopLimitTicks = OrderType != 10076 && !double.IsNaN(value) ? PaperPosition.GetOffsetValue(this, isSL: true, (decimal)value) : value;
            }
        }

        /// <summary>
        /// The Position's OgEB order supplies the price when present; otherwise the stored value is
        /// used, with NaN meaning none.
        /// </summary>
        public double TakeProfitPrice
        {
            get { return Position?.OgEB?.baxy ?? takeProfitPrice; }
            set { takeProfitPrice = value; }
        }
        /// <summary>
        /// Only a Position stop order with HasStopLossLimit supplies baxy here. StopLossPrice then
        /// reads bbit from that same order, or baxy when it has no limit.
        /// </summary>
        public double StopLimitPrice
        {
            get { return Position?.NwEB?.HasStopLossLimit == true ? Position.NwEB.baxy : stopLimitPrice; }
            set { stopLimitPrice = value; }
        }
        public double StopLossPrice
        {
            get
            { return Position?.NwEB != null ? (Position.NwEB.HasStopLossLimit ? Position.NwEB.bbit : Position.NwEB.baxy) : stopLossPrice; }
            set { stopLossPrice = value; }
        }

        /// <summary>
        /// NaN marks each level as unset. UpdatePrice reconciles only when at least one stop-loss
        /// or take-profit value is set.
        /// </summary>
        private double stopLossTicks = double.NaN;
        private double stopLimitTicks = double.NaN;
        private double takeProfitTicks = double.NaN;
        private double stopLossPrice = double.NaN;
        private double stopLimitPrice = double.NaN;
        private double takeProfitPrice = double.NaN;

        /// <summary>
        /// With a Position stop order and baxr present, ticks are measured from Position.baxy to
        /// the stop level and truncated by the int cast, and the stored value is ignored.
        /// </summary>
        public double StopLossTicks
        {
            get
            {
                if (Position?.NwEB != null && Position.baxr != null)
                {
                    double sl = Position.HasStopLossLimit ? Position.NwEB.bbit : Position.NwEB.baxy;
                    return (int)Position.baxr.CaclulateTicks(Position.baxy, (decimal)sl - (decimal)Position.baxy, false);
                }
                return stopLossTicks;
            }
            set { stopLossTicks = value; }
        }
        /// <summary>
        /// Reported from the Position only when it has a stop-loss limit, measured from
        /// Position.baxy to the limit price.
        /// </summary>
        public double StopLimitTicks
        {
            get
            {
                if (Position?.NwEB != null && Position.baxr != null && Position.HasStopLossLimit)
                {
                    return (int)Position.baxr.CaclulateTicks(Position.baxy, (decimal)Position.NwEB.baxy - (decimal)Position.baxy, false);
                }
                return stopLimitTicks;
            }
            set { stopLimitTicks = value; }
        }
        /// <summary>
        /// Measured from Position.baxy to the OgEB price when the Position has one; otherwise the
        /// stored ticks are returned.
        /// </summary>
        public double TakeProfitTicks
        {
            get
            {
                if (Position?.OgEB != null && Position.baxr != null)
                {
                    return (int)Position.baxr.CaclulateTicks(Position.baxy, (decimal)Position.OgEB.baxy - (decimal)Position.baxy, false);
                }
                return takeProfitTicks;
            }
            set { takeProfitTicks = value; }
        }

        /// <summary>
        /// Every constructor sets this and IsAnalysisEnabled to true.
        /// </summary>
        public virtual bool Analyze
        {
            get
            {
                return analyze;
            }
            set
            {
                analyze = value;
            }
        }
        public bool IsAnalysisEnabled
        {
            get
            {
                return analysisEnabled;
            }
            set
            {
                analysisEnabled = value;
            }
        }

        /// <summary>
        /// Offset added through CalculatePrice to the bid, ask or last price when PriceSource is
        /// not None and the spread applies.
        /// </summary>
        public double SpreadOffset
        {
            get
            {
                return spreadOffset;
            }
            set
            {
                spreadOffset = value;
            }
        }
        /// <summary>
        /// Built by UpdatePendingStopOrder for order type 10076 when Utils.aazl is set, and cleared
        /// on every run of that method.
        /// </summary>
        public vAIB PendingStopOrder
        {
            get
            {
                return pendingStopOrder;
            }
            private set
            {
                pendingStopOrder = value;
            }
        }
        public short? Leverage
        {
            get
            {
                return leverage;
            }
            set
            {
                leverage = value;
            }
        }

        private bool analyze;
        private bool analysisEnabled;

        /// <summary>
        /// The setter calls UpdatePrice directly; a Recalculate follows only through the Price
        /// setter, and only when the computed price actually changes.
        /// </summary>
        public PriceSource2 PriceSource
        {
            get
            {
                return priceSource;
            }
            set
            {
                priceSource = value;
                UpdatePrice();
            }
        }
        private PriceSource2 priceSource;

        /// <summary>
        /// A position-backed instance unhooks bazb and drops Position, after which getters fall
        /// back to fields. A free-standing instance removes its quote listener when RealInstrument
        /// is a DataInstrument. A second call on a former position-backed instance takes the
        /// unsubscribe path.
        /// </summary>
        public void Dispose()
        {
            if (Position != null)
            {
                Position.bazb -= OnPositionChanged;
                Position = null;
            }
            else
            {
                if (RealInstrument is DataInstrument dataInstrument)
                {
                    dataInstrument.UnsubscribeListener(this, bde.l1price, bdg.KO_PXquote);
                }
            }
        }

        /// <summary>
        /// With Utils.aazl set, type 10073 is carried as 10033 with PendingOrderType remembering
        /// 10073, and type 10076 gets a companion vAIB copying BuySell and TIF. Trace: 10073
        /// becomes 10033 with pending 10073, and the next call restores 10073 and rewrites it
        /// again, so repeated calls are stable. orderType is written directly, so the OrderType
        /// setter's clearing and Recalculate are not triggered.
        /// </summary>
        private void UpdatePendingStopOrder()
        {
            // A type rewritten before is set back to 10073, then both pending values are cleared,
            // so an order type without a case leaves no stale pending order behind.
            if (orderType == 10033 && PendingOrderType == 10073)
                orderType = 10073;
            PendingOrderType = null; PendingStopOrder = null;
            // With Utils.aazl false, both pending values stay null and orderType stays as restored
            // above.
            if (com.TalnoNor.Trading.util.Utils.aazl)
            {
                switch (orderType)
                {
                    case 10073:
                        orderType = 10033;
                        PendingOrderType = 10073;
                        break;
                    case 10076://MarketStop
                        PendingStopOrder = new vAIB
                        {
                            vgIB = this.BuySell,
                            vwIB = 10033,
                            wQIB = com.TalnoNor.Trading.util.Utils.aazm,
                            vQIB = this.TIF,
                            wAIB = 10030
                        };
                        break;
                }
            }
        }


        /// <summary>
        /// Returns early without a RealInstrument or while already running. With a last quote,
        /// Price comes from the chosen PriceSource plus SpreadOffset when the spread applies, or
        /// from the ask or bid for order type 10031, and the opposite side is recorded. If an
        /// Account exists and any protection level is set, ticks and prices are then reconciled
        /// through UpdateOffsets.
        /// </summary>
        public void UpdatePrice()
        {
            Instrument realInstrument = RealInstrument;
            if (realInstrument is null)
            {
                return;
            }
            if (updatingPrice)
            {
                return;
            }
            updatingPrice = true;
            try
            {
            bool hasQuote = realInstrument.LastQuote != null;
            if (hasQuote)
            {
                // PriceSource takes priority over the 10031 rule but is ignored whenever
                // spreadApplied is false, which includes 10031 itself.
                if (PriceSource != PriceSource2.None && spreadApplied)
                {
                    switch (PriceSource)
                    {
                        case PriceSource2.BidSpread:
                            Price = (double)realInstrument.CalculatePrice(realInstrument.LastQuote.BidSpread(Account, realInstrument, true), (decimal)SpreadOffset, false);
                            break;
                        case PriceSource2.AskSpread:
                            Price = (double)realInstrument.CalculatePrice(realInstrument.LastQuote.AskSpread(Account, realInstrument, true), (decimal)SpreadOffset, false);
                            break;
                        case PriceSource2.LastPrice:
                            Price = (double)realInstrument.CalculatePrice(realInstrument.Level1.getLastPrice(Account, true), (decimal)SpreadOffset, false);
                            break;
                    }
                }
                else if (orderType == 10031)
                {
                    // BuySell 10000 takes the ask and 10001 the bid; any other value leaves Price
                    // as it was.
                    int buySell = BuySell;
                    if (buySell != 10000)
                    {
                        if (buySell == 10001)
                        {
                            Price = realInstrument.LastQuote.Bid;
                        }
                    }
                    else
                    {
                        Price = realInstrument.LastQuote.Ask;
                    }
                }
                int buySell2 = BuySell;
                if (buySell2 != 10000)
                {
                    if (buySell2 == 10001)
                    {
                        oppositeQuotePrice = realInstrument.LastQuote.Ask;
                    }
                }
                else
                {
                    oppositeQuotePrice = realInstrument.LastQuote.Bid;
                }
            }
            // Ticks drive both sides when Utils.aytn is set or for order types 10034 and 10076.
            // Otherwise the absolute prices drive them, and UpdateOffsets derives ticks from the
            // prices.
            bool useOffsets = Utils.aytn || this.OrderType == 10034 || this.OrderType == 10076;
            // ForceOffsetUpdate extends tick-driven handling to the stop loss only.
            bool slOffset = useOffsets || this.ForceOffsetUpdate;
            bool tpOffset = useOffsets;
            bool canCalculate = Account != null && realInstrument != null;
            if (canCalculate)
            {
                bool hasProtection = !double.IsNaN(this.StopLossTicks) || !double.IsNaN(this.StopLossPrice) || !double.IsNaN(this.TakeProfitTicks) || !double.IsNaN(this.TakeProfitPrice);
                if (hasProtection)
                {
                    PaperPosition.UpdateOffsets(this, slOffset, tpOffset);
                }
            }
            }
            finally
            {
                // The flag is cleared here on every exit, including when an exception is thrown.
                this.updatingPrice = false;
            }
        }

        /// <summary>
        /// Utils.abbf fills the four out strings, and "---" means no usable result. On each side,
        /// tick-driven handling turns the ticks into a rounded price; otherwise the price is turned
        /// into whole ticks, and a non-positive count clears both. Account and RealInstrument are
        /// dereferenced, and UpdatePrice checks both before calling.
        /// </summary>
        public static void UpdateOffsets(PaperPosition paper, bool slOffset, bool tpOffset)
        {
            double basePrice;
            // Base price is the opposite quote side for 10031, a quote-derived price from
            // Utils.abaw for 10034, and Price otherwise.
            if (paper.OrderType == 10031)
            {
                basePrice = paper.oppositeQuotePrice;
            }
            else if (paper.OrderType == 10034)
            {
                basePrice = (double)Utils.abaw(paper.Instrument, paper.Account, paper.BuySell, (decimal)paper.Price, true, false);
            }
            else
            {
                basePrice = paper.Price;
            }
            string stopLossExtra = string.Empty;
            string takeProfitValue = string.Empty;
            string takeProfitExtra = string.Empty;
            string stopLossValue = string.Empty;
            // Defaults to RealInstrument.PointSize, or 1.0 without one, and is replaced by
            // PointSizeOption(Price) when Instrument is a DataInstrument.
            decimal pointSizeForced = (decimal)((paper.RealInstrument != null) ? paper.RealInstrument.PointSize : 1.0);
            Instrument instrument = paper.Instrument;
            DataInstrument dataInstrument = instrument as DataInstrument;
            if (dataInstrument != null)
            {
                pointSizeForced = (decimal)dataInstrument.PointSizeOption(paper.Price);
            }

            Utils.abbf(isAll: true,
                isOne: true,
                paper.OrderType,
                isBuy: paper.BuySell == 10000,
                slOffset,
                tpOffset,
                Convert.ToDecimal(Utils.abhs((slOffset ? paper.StopLossOffset : paper.StopLossPrice), 0.0)),
                Convert.ToDecimal(Utils.abhs((tpOffset ? paper.TakeProfitOffset : paper.TakeProfitPrice), 0.0)),
                paper.RealInstrument,
                paper.Account,
                paper.Account.GetAssetBalanceCorrect(paper.Instrument, paper.BuySell == 10000),
                Convert.ToDecimal(Utils.abhs(basePrice, 0.0)),
                Convert.ToDecimal(Utils.abhs((double)((paper.OrderType == 10033) ? ((double)paper.StopPrice) : basePrice), 0.0)),
                Convert.ToDecimal(paper.Amount),
                out stopLossValue,
                out stopLossExtra,
                out takeProfitValue,
                out takeProfitExtra,
                paper.ProductType,
                pointSizeForced,
                true);
            if (slOffset)
            {
                if (!double.IsNaN(paper.StopLossTicks) && stopLossValue != "---")
                {
                    paper.StopLossPrice = paper.RealInstrument.roundPrice(Utils.abgd(stopLossValue));
                    if (!double.IsNaN(paper.StopLimitTicks))
                    {
                        // The limit sits StopLossTicks + StopLimitTicks from the base price, moved
                        // down for BuySell 10000 and up otherwise. For example, 10 and 5 ticks
                        // give CalculatePrice(basePrice, -15) for 10000.
                        double ticks = paper.StopLossTicks + paper.StopLimitTicks;
                        paper.StopLimitPrice = (double)paper.RealInstrument.CalculatePrice(basePrice, paper.BuySell == 10000 ? -(decimal)ticks : (decimal)ticks, false);
                    }
                }
                else
                {
                    // A missing tick value or a "---" result clears the stop loss and its limit
                    // together.
                    paper.StopLossPrice = double.NaN;
                    paper.StopLimitTicks = (paper.StopLimitPrice = double.NaN);
                }
            }
            else if (!double.IsNaN(paper.StopLossPrice) && stopLossValue != "---")
            {
                // The int cast drops fractional ticks, and a result of 0 or less is treated as
                // invalid and clears both the price and the ticks.
                paper.StopLossTicks = (int)Utils.abgd(stopLossValue);
                if (paper.StopLossTicks <= 0.0)
                {
                    paper.StopLossPrice = (paper.StopLossTicks = double.NaN);
                }
                if (!double.IsNaN(paper.StopLimitPrice) && !double.IsNaN(paper.StopLossPrice))
                {
                    // Distance is stop minus limit for BuySell 10000 and limit minus stop
                    // otherwise. The converted ticks take the distance's sign, so a limit on the
                    // other side gives negative StopLimitTicks.
                    double stopLimitDistance = (paper.BuySell == 10000) ? (paper.StopLossPrice - paper.StopLimitPrice) : (paper.StopLimitPrice - paper.StopLossPrice);
                    paper.StopLimitTicks = (double)paper.RealInstrument.CaclulateTicks(basePrice, (decimal)stopLimitDistance, false);
                    if (stopLimitDistance < 0.0)
                    {
                        paper.StopLimitTicks = -paper.StopLimitTicks;
                    }
                }
            }
            else
            {
                // Reached when neither ticks nor a valid price drive the stop loss: ticks and
                // limit are cleared, while StopLossPrice keeps its value.
                paper.StopLossTicks = double.NaN;
                paper.StopLimitTicks = (paper.StopLimitPrice = double.NaN);
            }
            // Take profit follows the same pattern without a limit leg, and the early returns end
            // the method.
            if (tpOffset)
            {
                if (!double.IsNaN(paper.TakeProfitTicks) && takeProfitValue != "---")
                {
                    paper.TakeProfitPrice = paper.RealInstrument.roundPrice(Utils.abgd(takeProfitValue));
                    return;
                }
                paper.TakeProfitPrice = double.NaN;
                return;
            }
            if ((!double.IsNaN(paper.TakeProfitPrice) && takeProfitValue != "---"))
            {
                paper.TakeProfitTicks = (int)Utils.abgd(takeProfitValue);
                if (paper.TakeProfitTicks <= 0.0)
                {
                    paper.TakeProfitPrice = (paper.TakeProfitTicks = double.NaN);
                    return;
                }
            }
            else
            {
                // Only the ticks are cleared here; TakeProfitPrice is left unchanged.
                paper.TakeProfitTicks = double.NaN;
            }
        }

        /// <summary>
        /// Converts a tick count to a price distance via Utils.abay. The reference price is
        /// quote-derived for order type 10034 and Price otherwise; the protection price is Price
        /// for 10073 and StopPrice for every other type.
        /// </summary>
        public static double GetOffsetPrice(PaperPosition paperPosition, SLTPOrder type, decimal offset)
        {
            double refPrice = paperPosition.OrderType == 10034 ? (double)Utils.abaw(paperPosition.RealInstrument, paperPosition.Account, paperPosition.BuySell, (decimal)paperPosition.Price, false, false) : paperPosition.Price;
            double protectionPrice = (paperPosition.OrderType == 10073) ? (paperPosition.Price) : (paperPosition.StopPrice);
            return (double)Utils.abay(type, offset, paperPosition.RealInstrument, paperPosition.Account, paperPosition.OrderType, paperPosition.BuySell, refPrice, protectionPrice, false);
        }

        /// <summary>
        /// Converts a distance to ticks via Utils.abax, passing Instrument where GetOffsetPrice
        /// passes RealInstrument. The base order price is StopPrice for 10073 and Price otherwise,
        /// and a negative input offset yields negative ticks.
        /// </summary>
        public static double GetOffsetValue(PaperPosition paperPosition, bool isSL, decimal offset)
        {
            double baseOrderPrice = (paperPosition.OrderType == 10073) ? (paperPosition.StopPrice) : (paperPosition.Price);
            double ticks = (double)Utils.abax(isSL, offset, paperPosition.Instrument, paperPosition.Account, paperPosition.OrderType, paperPosition.BuySell, baseOrderPrice, paperPosition.StopPrice, false, false);
            if (offset < 0)
            {
                ticks = -ticks;
            }
            return ticks;
        }

        public System.Nullable<int> PendingOrderType
        {
            get
            {
                return pendingOrderType;
            }
            private set
            {
                pendingOrderType = value;
            }
        }

        /// <summary>
        /// None disables quote-driven pricing in UpdatePrice. The other members choose the bid
        /// spread, ask spread or last price as the base to which SpreadOffset is applied.
        /// </summary>
        public enum PriceSource2
        {
            None = 0,
            BidSpread = 1,
            AskSpread = 2,
            LastPrice = 3,
        }
    }
}
