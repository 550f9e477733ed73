/*
 * Turns a raw bid and ask into quoted prices by applying shifts and a spread chosen by SpreadMode.
 * CalcBid and CalcAsk have the same shape: NaN and zero checks first, then one of two kinds of
 * arithmetic. Tick arithmetic runs through CachedInstrument.CalculatePrice when the measure is
 * ticks and the instrument has more than one variableTicks entry. Otherwise plain arithmetic
 * scales BidShift, AskShift and Spread by SpreadCoef. The result is rounded to the instrument's
 * point size, and any exception returns the raw side unchanged.
 */
using System;
using OrderTypes;
using com.TalnoNor.Trading.util;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class SpreadItem
    {
        /// <summary>
        /// CalcBid has no BETS case and CalcAsk has no ASK case, so those modes, NONE and any
        /// unlisted code take the default branch, which shifts only the side being computed.
        /// </summary>
        private const int SPREAD_TYPE__NONE = 0;
        private const int SPREAD_TYPE__ASK = 1;
        private const int SPREAD_TYPE__BETS = 2;
        private const int SPREAD_TYPE__MID = 3;
        private const int SPREAD_TYPE__ADAPTIVE = 4;
        private const int SPREAD_TYPE__PERCENTS = 1000;

        /// <summary>
        /// Copied from PointSize in the constructor and used as the percent-mode rounding step when
        /// the instrument is not a CachedInstrument; it stays 0 if the constructor got null.
        /// </summary>
        private double TickSize;
        public int SpreadMode;
        public double BidShift = 0.0;
        public double AskShift = 0.0;
        public double Spread = 0.0;
        /// <summary>
        /// Multiplies every shift and Spread in the plain formulas; the tick formulas instead
        /// truncate them to whole tick counts.
        /// </summary>
        public double SpreadCoef;
        public DataMode SpreadMeasure;
   
        [NonSerialized]
        private IInstrument spreadInstrument = null;
        public IInstrument SpreadInstrument
        {
            get
            {
                if (this.spreadInstrument != null) { return this.spreadInstrument; }
                return null;
            }
        }
        public SpreadItem(IInstrument instrument)
        {
            if (instrument != null)
            {                
                this.TickSize = instrument.PointSize;
                this.spreadInstrument = instrument;
            }            
        }
        public double CalcBid(double bid, double ask, IInstrument instrument)
        {
            try
            {
                // A missing bid gives NaN in the modes whose bid formula starts from the bid:
                // percent, none, and bets, which takes the default branch here.
                if (Double.IsNaN(bid) && Double.IsNaN(ask))
                    return Double.NaN;
                if (Double.IsNaN(bid))
                {
                    if (SpreadMode == SPREAD_TYPE__PERCENTS ||
                        SpreadMode == SPREAD_TYPE__NONE ||
                        SpreadMode == SPREAD_TYPE__BETS)
                        return Double.NaN;
                }
                // An all-zero quote passes through as 0.0 before any shift.
                if (bid == 0 && ask == 0)
                    return 0.0;
                double result;
                global::Trading.Orders.CachedInstrument futInst = instrument as global::Trading.Orders.CachedInstrument;
                // Example: a ticks measure with a CachedInstrument that has 2 variableTicks
                // entries takes the tick branch; 1 entry or a price measure takes the plain
                // branch.
                bool bInstr = SpreadMeasure == DataMode.SPREAD_MES_TICKS && futInst != null && futInst.variableTicks.Count > 1;
                switch (SpreadMode)
                {
                    case SPREAD_TYPE__ASK:
                        // Example: ask 100.5, AskShift 0, Spread 2 and SpreadCoef 0.25 give a bid
                        // of 100.0; without an ask, the bid is returned.
                        if (bInstr)
                            result = Double.IsNaN(ask) == false ? (double)futInst.CalculatePrice(ask, (Int32)(this.AskShift - this.Spread), false) : bid;
                        else
                            result = Double.IsNaN(ask) == false ? ask + this.AskShift * SpreadCoef - this.Spread * SpreadCoef : bid;
                        break;
                    // Plain mid example: bid 99, ask 101, no shifts, Spread 1 and coef 1 give (101
                    // + 99 - 1) / 2 = 99.5, half a spread below the mid. A missing side is
                    // replaced by the other.
                    case SPREAD_TYPE__MID:
                        if (Double.IsNaN(ask))
                            ask = bid;
                        if (Double.IsNaN(bid))
                            bid = ask;
                        if (bInstr)
                        {
                            Decimal ask_dec = futInst.CalculatePrice(ask, (Int32)(this.AskShift), false);
                            Decimal bid_dec = futInst.CalculatePrice(bid, (Int32)(this.BidShift), false);
                            // The shifted prices are averaged in decimal and then moved down by
                            // half the spread, truncated, so Spread 3 moves the price 1 tick.
                            result = (Double)futInst.CalculatePrice((Double)((ask_dec + bid_dec) / (new decimal(2.0))), (Int32)(-(this.Spread / 2.0)), false);
                        }
                        else
                            result = (ask + this.AskShift * SpreadCoef + bid + this.BidShift * SpreadCoef - this.Spread * SpreadCoef) / 2.0;
                        break;
                    case SPREAD_TYPE__ADAPTIVE:
                        if (Double.IsNaN(ask))
                            ask = bid;
                        if (Double.IsNaN(bid))
                            bid = ask;
                        double a, b, s, r;
                        if (bInstr)
                        {
                            a = (Double)futInst.CalculatePrice(ask, (Int32)(this.AskShift), false);
                            b = (Double)futInst.CalculatePrice(bid, (Int32)(this.BidShift), false);
                            // Counts the whole ticks from the shifted bid up to the shifted ask.
                            Int32 TicksBetweenAskAndBid = (Int32)futInst.CaclulateTicks(b, (Decimal)a - (Decimal)b, false);
                            // The shortfall is cast to Int32 before the / 2, so the division
                            // truncates: 1 tick apart with Spread 4 gives -3 / 2 = -1, one tick
                            // down.
                            if (TicksBetweenAskAndBid < this.Spread)
                                r = (Double)futInst.CalculatePrice(b, (Int32)(TicksBetweenAskAndBid - this.Spread) / 2, false);
                            else
                                r = b;
                        }
                        else
                        {
                            a = ask + this.AskShift * SpreadCoef;
                            b = bid + this.BidShift * SpreadCoef;
                            // Example: a 101, b 100, Spread 3 and coef 1 give s = -2, so the bid
                            // drops by half the shortfall to 99.0; a market at least a spread wide
                            // keeps the shifted bid.
                            s = a - b - this.Spread * SpreadCoef;
                            r = b;
                            if (s < 0.0)
                                r = b + s / 2.0;
                        }
                        result = r;
                        break;
                    case SPREAD_TYPE__PERCENTS:
                        if (bInstr)
                        {
                            Double bidWithShift = (Double)futInst.CalculatePrice(bid, (Decimal)(-bid * this.BidShift), false);
                            result = Double.IsNaN(bid) == false ? Utils.RoundToNearestStep(bidWithShift, futInst.PointSizeOption(bidWithShift)) : 0.0;
                        }
                        else
                        {
                            // Example: bid 200, BidShift 0.01 and coef 1 give 198, which is then
                            // rounded to the price step at that level.
                            Double bidWithShift = bid - bid * this.BidShift * SpreadCoef;
                            result = Double.IsNaN(bid) == false ? Utils.RoundToNearestStep(bidWithShift, futInst != null ? futInst.PointSizeOption(bidWithShift) : this.TickSize) : 0.0;
                        }
                        break;
                    default:
                        if (bInstr)
                            result = Double.IsNaN(bid) == false ? (double)futInst.CalculatePrice(bid, (Int32)(this.BidShift), false) : bid;
                        else
                            result = Double.IsNaN(bid) == false ? bid + this.BidShift * SpreadCoef : bid;
                        break;
                }
                // This rounding applies whenever the instrument is a CachedInstrument, even after
                // the plain branch.
                return futInst != null ? (Double)futInst.RoundPriceToNearestPointSize(result) : result;
            }
            catch
            { }            
            // Reached only when a calculation throws.
            return bid;
        }        
        public double CalcAsk(double bid, double ask, IInstrument instrument)
        {
            try
            {
                // Mirrors the bid checks: a missing ask gives NaN in percent, none and ask modes,
                // and ask mode takes the default branch here.
                if (Double.IsNaN(bid) && Double.IsNaN(ask))
                    return Double.NaN;
                if (Double.IsNaN(ask))
                {
                    if (SpreadMode == SPREAD_TYPE__PERCENTS ||
                        SpreadMode == SPREAD_TYPE__NONE ||
                        SpreadMode == SPREAD_TYPE__ASK)
                        return Double.NaN;
                }
                if (bid == 0 && ask == 0)
                    return 0.0;
                double result;
                global::Trading.Orders.CachedInstrument futInst = instrument as global::Trading.Orders.CachedInstrument;
                bool bInstr = SpreadMeasure == DataMode.SPREAD_MES_TICKS && futInst != null && futInst.variableTicks.Count > 1;
                switch (SpreadMode)
                {
                    case SPREAD_TYPE__BETS:
                        // Example: bid 100, BidShift 0, Spread 2 and coef 0.25 give an ask of
                        // 100.5; without a bid, the ask is returned.
                        if (bInstr)
                            result = Double.IsNaN(bid) == false ? (double)futInst.CalculatePrice(bid, (Int32)(this.BidShift + this.Spread), false) : ask;
                        else
                            result = Double.IsNaN(bid) == false ? bid + this.BidShift * SpreadCoef + this.Spread * SpreadCoef : ask;
                        break;
                    // In the plain branch, the mid quotes from both methods end up exactly Spread
                    // * SpreadCoef apart. In ticks, each side moves a truncated half, so Spread 3
                    // leaves them 2 ticks apart.
                    case SPREAD_TYPE__MID:
                        if (Double.IsNaN(bid))
                            bid = ask;
                        if (Double.IsNaN(ask))
                            ask = bid;
                        if (bInstr)
                        {
                            Decimal ask_dec = futInst.CalculatePrice(ask, (Int32)(this.AskShift), false);
                            Decimal bid_dec = futInst.CalculatePrice(bid, (Int32)(this.BidShift), false);
                            result = (Double)futInst.CalculatePrice((Double)((ask_dec + bid_dec) / (new decimal(2.0))), (Int32)(this.Spread / 2.0), false);
                        }
                        else
                            result = (ask + this.AskShift * SpreadCoef + bid + this.BidShift * SpreadCoef + this.Spread * SpreadCoef) / 2.0;
                        break;
                    case SPREAD_TYPE__ADAPTIVE:
                        if (Double.IsNaN(bid))
                            bid = ask;
                        if (Double.IsNaN(ask))
                            ask = bid;                        
                        double a, b, s, r;
                        if (bInstr)
                        {
                            a = (Double)futInst.CalculatePrice(ask, (Int32)(this.AskShift), false);
                            b = (Double)futInst.CalculatePrice(bid, (Int32)(this.BidShift), false);
                            Int32 TicksBetweenAskAndBid = (Int32)futInst.CaclulateTicks(b, (Decimal)a - (Decimal)b, false);
                            // Negating the shortfall raises the ask: 1 tick apart with Spread 4
                            // gives -(1 - 4) / 2 = 1 tick up.
                            if (TicksBetweenAskAndBid < this.Spread)
                                r = (Double)futInst.CalculatePrice(a, -(TicksBetweenAskAndBid - (Int32)this.Spread) / 2, false);
                            else
                                r = a;
                        }
                        else
                        {
                            a = ask + this.AskShift * SpreadCoef;
                            b = bid + this.BidShift * SpreadCoef;
                            s = a - b - this.Spread * SpreadCoef;
                            r = a;
                            
                            // Example: a 101, b 100 and Spread 3 give s = -2, so the ask rises to
                            // 102.
                            if (s < 0.0)
                                r = a - s / 2.0;
                        }
                        result = r;
                        break;
                    case SPREAD_TYPE__PERCENTS:
                        if (bInstr)
                        {
                            Double askWithShift = (Double)futInst.CalculatePrice(ask, (Decimal)(ask * this.AskShift), false);
                            result = Double.IsNaN(ask) == false ? Utils.RoundToNearestStep(askWithShift, futInst.PointSizeOption(askWithShift)) : 0.0;
                        }
                        else
                        {
                            // Example: ask 200 and AskShift 0.01 give 202 before rounding.
                            Double askWithShift = ask + ask * this.AskShift * SpreadCoef;
                            result = Double.IsNaN(ask) == false ? Utils.RoundToNearestStep(askWithShift, futInst != null ? futInst.PointSizeOption(askWithShift) : this.TickSize) : 0.0;
                        }
                        break;
                    default:
                        if (bInstr)
                            result = Double.IsNaN(ask) == false ? (double)futInst.CalculatePrice(ask, (Int32)this.AskShift, false) : ask;
                        else
                            result = Double.IsNaN(ask) == false ? ask + this.AskShift * SpreadCoef : ask;
                        break;
                }
                return futInst != null ? (Double)futInst.RoundPriceToNearestPointSize(result) : result;
            }
            catch { }
            // Reached only when a calculation throws.
            return ask;
        }
    }
}
