/*
 * Wraps an internal instrument record and exposes its symbol, lot limits, price limits, tick size,
 * day statistics and market depth, mostly by reading through to that record on each access.
 * Callers get instances from InstrumentFactory, which picks a concrete subclass from the record's
 * instrument type and returns null for null or unmapped types. The constructor builds the day-info
 * and market-depth objects once from the same record. Two wrappers compare equal when they hold
 * the same record object. Disposing, whether explicit or from the finalizer, releases the market
 * depth and leaves MarketDepth returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TradeApi.Quotes;
using TradeApi.Trading;
using LorbeVik.Cache.Instruments;
using InstrumentInfo = Trading.Orders.IInstrument;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
using TradingStatus = com.TalnoNor.Trading.cache.TradingMode;

namespace TradeApi.Instruments {
    /// <summary>
    /// Represents a financial instrument like Stock, Option, Futures, Forex 
    /// </summary>
    public abstract partial class Instrument : IConvertible, IDisposable {
        /// <summary>
        /// Both are created once in the constructor; marketDepth is cleared on dispose, while
        /// dayInfo is kept for the object's lifetime.
        /// </summary>
        private DayInfo            dayInfo;
        private MarketDepth        marketDepth;

        public abstract InstrumentType Type { get; }

        public string Symbol => _internalInstrument.DisplayName;
        public double LotStep => (double)_internalInstrument.LotStep;

        /// <summary>
        /// The lot size is the preset quantity of instrument that you are required to trade
        /// </summary>
        public double MinimalLot(ProductType productType = ProductType.General) => global::Trading.Orders.LotLimits.GetMinLots(_internalInstrument, productType);
        /// <summary>
        /// A maximum equal to int.MaxValue is reported as NaN, so a MaxAmount of 2147483647 returns
        /// NaN while 500 returns 500; callers should test with double.IsNaN.
        /// </summary>
        public double MaximalLot(ProductType productType = ProductType.General) {
            double lot = global::Trading.Orders.LotLimits.MaxAmount(_internalInstrument, productType);
            return lot == int.MaxValue ? double.NaN : lot;
        } 
        public TradingStatus TradingStatus => _internalInstrument.TradingMode;
        /// <summary>
        /// A missing upper limit comes back as NaN rather than zero, so comparisons against it are
        /// always false until the caller checks double.IsNaN.
        /// </summary>
        public double LimitHigh {
            get {
                double? value = _internalInstrument.Limits.UpperLimit;
                return value ?? double.NaN;
            }
        }
        /// <summary>
        /// Same rule as LimitHigh: a null lower limit yields NaN.
        /// </summary>
        public double LimitLow {
            get {
                double? value = _internalInstrument.Limits.LowerLimit;
                return value ?? double.NaN;
            }
        }
        public MarketDepth MarketDepth => marketDepth;
        public DayInfo DayInfo => dayInfo;

        public double MinimalTickSize {
            get
            {
                // With a non-empty variable tick list the smallest step wins, e.g. point sizes
                // 0.01 and 0.05 give 0.01; a null or empty list falls back to the fixed PointSize.
                return (_internalInstrument.VariableTickList != null && _internalInstrument.VariableTickList.Count > 0) ? _internalInstrument.VariableTickList.Min(x => x.PointSize) : _internalInstrument.PointSize;
            }
        }

        /// <summary>
        /// Returns dictionary of all instrument properties.
        /// </summary>
        public Dictionary<string, string> GetSymbolInfo() {
            // Formatted details are returned only while the controller's Init flag is false;
            // otherwise the result is an empty dictionary, never null.
            if (LorbeVik.Controllers.SymbolDetailsController.Init == false) {
                return _internalInstrument.FormatInfo();
            } else {
                return new Dictionary<string, string>();
            }
        }

        internal InstrumentInfo InternalInstrument => _internalInstrument;

        /// <summary>
        /// The record is stored first because DayInfo and MarketDepth are built from it.
        /// </summary>
        internal Instrument(InstrumentInfo instrument) {
            _internalInstrument = instrument;

            dayInfo     = new DayInfo(_internalInstrument);
            marketDepth = new MarketDepth(_internalInstrument);
        }

        /// <summary>
        /// CFD_INDEX and CFD_FUTURES both map to CFDInstrument; any type without a case falls to
        /// default and yields null, as does a null record.
        /// </summary>
        internal static Instrument InstrumentFactory(InstrumentInfo instrument) {
            if (instrument == null)
                return null;

            switch (instrument.InstrType) {
                case InstrumentTypeEnum.EQUITIES:
                    return new EquitiesInstrument(instrument);
                case InstrumentTypeEnum.CRYPTO_CCY:
                    return new CryptoInstrument(instrument);
                case InstrumentTypeEnum.FOREX:
                    return new ForexInstrument(instrument);
                case InstrumentTypeEnum.FUTURES:
                    return new FuturesInstrument(instrument);
                case InstrumentTypeEnum.OPTIONS:
                    return new OptionsInstrument(instrument);
                case InstrumentTypeEnum.PORTFOLIO:
                    return new SyntheticInstrument(instrument);
                case InstrumentTypeEnum.CFD_INDEX:
                case InstrumentTypeEnum.CFD_FUTURES:
                    return new CFDInstrument(instrument);
                case InstrumentTypeEnum.FORWARD:
                    return new ForwardInstrument(instrument);
                case InstrumentTypeEnum.INDICES:
                    return new IndicesInstrument(instrument);
                case InstrumentTypeEnum.SPREADBET:
                    return new SpreadBetInstrument(instrument);
                case InstrumentTypeEnum.BOND:
                    return new BondsInstrument(instrument);
                case InstrumentTypeEnum.ETF:
                    return new ETFInstrument(instrument);
                case InstrumentTypeEnum.TBILL:
                    return new TBillsIsnstrument(instrument);
                case InstrumentTypeEnum.SPOT:
                    return new SpotInstrument(instrument);
                case InstrumentTypeEnum.CORPORATE:
                    return new CorporateInstrument(instrument);
                
                default:
                    return null;
            }
        }

        /// <summary>
        /// The explicit conversions return fixed values: 0 for every numeric type, true for
        /// Boolean, '\0' for Char, and ToType hands back this instance whatever type is requested.
        /// </summary>
        TypeCode IConvertible.GetTypeCode() {
            return TypeCode.Object;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider) {
            return true;
        }

        char IConvertible.ToChar(IFormatProvider provider) {
            return '\0';
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider) {
            return 0;
        }

        byte IConvertible.ToByte(IFormatProvider provider) {
            return 0;
        }

        short IConvertible.ToInt16(IFormatProvider provider) {
            return 0;
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider) {
            return 0;
        }

        int IConvertible.ToInt32(IFormatProvider provider) {
            return 0;
        }

        uint IConvertible.ToUInt32(IFormatProvider provider) {
            return 0;
        }

        long IConvertible.ToInt64(IFormatProvider provider) {
            return 0;
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider) {
            return 0;
        }

        float IConvertible.ToSingle(IFormatProvider provider) {
            return 0;
        }

        double IConvertible.ToDouble(IFormatProvider provider) {
            return 0;
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider) {
            return 0;
        }

        /// <summary>
        /// The casts depend on Type matching the subclass: Option gives the UTC expiration, Future
        /// gives ExpirationDate, and any other type gives DateTime.MinValue.
        /// </summary>
        DateTime IConvertible.ToDateTime(IFormatProvider provider) {
            if (this.Type == InstrumentType.Option) {
                return ((OptionsInstrument)this).ExpirationDateUtc;
            } else if (this.Type == InstrumentType.Future) {
                return ((FuturesInstrument)this).ExpirationDate;
            } else {
                return DateTime.MinValue;
            }
        }

        string IConvertible.ToString(IFormatProvider provider) {
            return ToString();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider) {
            return this;
        }

        /// <summary>
        /// Hashing the wrapped record keeps equal wrappers, which share the same record object, in
        /// the same hash bucket.
        /// </summary>
        public override int GetHashCode() {
            return _internalInstrument?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj) {
            if (obj is Instrument instr)
                return instr == this;
            return false;
        }

        /// <summary>
        /// Casting to object compares references without calling this operator again; both null
        /// gives true, exactly one null gives false.
        /// </summary>
        public static bool operator ==(Instrument instr1, Instrument instr2) {
            if ((object)instr1 != null && (object)instr2 != null)
                return (object)instr1._internalInstrument == (object)instr2._internalInstrument;
            if ((object)instr1 == null && (object)instr2 == null)
                return true;
            return false;
        }

        public static bool operator !=(Instrument instr1, Instrument instr2) {
            return !(instr1 == instr2);
        }

        /// <summary>
        /// The finalizer routes through the explicit Dispose, so cleanup is the same whichever path
        /// runs first.
        /// </summary>
        ~Instrument() {
            (this as IDisposable).Dispose();
        }

        /// <summary>
        /// The null-conditional call lets Dispose run twice: after the first call marketDepth is
        /// null and the second call does nothing.
        /// </summary>
        void IDisposable.Dispose() {
            ((IDisposable)marketDepth)?.Dispose();
            marketDepth = null;
        }
    }
}
