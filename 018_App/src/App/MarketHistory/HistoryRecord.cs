/*
 * Holds one time slot of market history. A slot is either bid, ask and trade OHLC rows for bars,
 * or bid, ask and trade tick quotes for ticks, plus counters, volumes, open interest and an
 * optional contract type byte. Records order by Time, which lets HistorySeries sort them.
 * ApplyPlan rewrites bid and ask prices through a price calculator. The static GetRecordSize asks
 * the format factory for the byte size of one record.
 */
using System;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace App.MarketHistory {
    public class HistoryRecord : IComparable {
        public OhlcRow BidRow;
        public OhlcRow AskRow;
        public OhlcRow TradeRow;
        /// <summary>
        /// Only the ten-argument constructor and the daily-bar branch in
        /// HistorySeries.FillRecordFromBar set these totals; otherwise they stay null.
        /// </summary>
        public OhlcRow BidRowTotal;
        public OhlcRow AskRowTotal;
        public OhlcRow TradeRowTotal;
        public TickQuote BidTick;
        public TickQuote AskTick;
        public TickQuote TradeTick;
        public DateTime Time;
        public long Ticks;
        public long AskTicks;
        public long TradeTicks;
        public double Volume;
        public double AskVolume;
        public double TradeVolume;
        public int OpenInterest;
        public double Reserved;
        /// <summary>
        /// ContractType packs a main type and a separated flag into one byte; see EncodeMainType.
        /// </summary>
        public byte? ContractType;

        /// <summary>
        /// A tick record gets three new TickQuote objects and a bar record gets three OhlcRow
        /// objects. The other set stays null, which is how ApplyPlan tells ticks from bars.
        /// </summary>
        public HistoryRecord(DateTime datetime, bool isTick) {
            this.Time = datetime;
            if (isTick) {
                this.BidTick = new TickQuote();
                this.AskTick = new TickQuote();
                this.TradeTick = new TickQuote();
                return;
            }
            this.BidRow = new OhlcRow();
            this.AskRow = new OhlcRow();
            this.TradeRow = new OhlcRow();
        }

        public HistoryRecord(OhlcRow bidRow, OhlcRow askRow, OhlcRow tradeRow, DateTime datetime, double volume, long ticks, int openInt) {
            this.BidRow = bidRow;
            this.AskRow = askRow;
            this.TradeRow = tradeRow;
            this.Time = datetime;
            this.Ticks = ticks;
            this.Volume = volume;
            this.OpenInterest = openInt;
        }

        public HistoryRecord(TickQuote bidRow, TickQuote askRow, TickQuote tradeRow, DateTime datetime, int openInt) {
            this.BidTick = bidRow;
            this.AskTick = askRow;
            this.TradeTick = tradeRow;
            this.Time = datetime;
            this.OpenInterest = openInt;
        }

        /// <summary>
        /// The volume and ticks arrays must hold at least three entries, read as bid, ask and trade
        /// in that order.
        /// </summary>
        public HistoryRecord(OhlcRow bidRow, OhlcRow askRow, OhlcRow tradeRow, OhlcRow bidRowTotal, OhlcRow askRowTotal, OhlcRow tradeRowTotal, DateTime datetime, double[] volume, long[] ticks, int openInt) {
            this.Time = datetime;
            this.BidRow = bidRow;
            this.AskRow = askRow;
            this.TradeRow = tradeRow;
            this.BidRowTotal = bidRowTotal;
            this.AskRowTotal = askRowTotal;
            this.TradeRowTotal = tradeRowTotal;
            this.Ticks = ticks[0];
            this.AskTicks = ticks[1];
            this.TradeTicks = ticks[2];
            this.Volume = volume[0];
            this.AskVolume = volume[1];
            this.TradeVolume = volume[2];
            this.OpenInterest = openInt;
        }

        /// <summary>
        /// The stored byte is read as signed and its absolute value is taken, so 3 and 253 both
        /// give type 3. A stored 128 reads as -128, for which Math.Abs throws OverflowException.
        /// </summary>
        public MainTypes GetMainType() {
            if (ContractType == null) {
                return MainTypes.MAIN_CONTINUOUS1;
            }
            return (MainTypes)Math.Abs((sbyte)ContractType.Value);
        }

        /// <summary>
        /// A record is separated when its byte is negative as an sbyte, which is what
        /// EncodeMainType produces for the separated case.
        /// </summary>
        public bool IsSeparated() {
            return ContractType != null && (sbyte)ContractType.Value < 0;
        }

        /// <summary>
        /// Separated types are stored as 256 minus the value, which is the two's-complement
        /// negative: type 3 becomes 253 and reads back as -3. Type 0 wraps to 0 and so cannot carry
        /// the flag.
        /// </summary>
        public byte EncodeMainType(MainTypes type, bool separated) {
            byte b = (byte)type;
            if (separated) {
                b = (byte)(256 - b);
            }
            return b;
        }

        /// <summary>
        /// Argument order matters: callers pass the catalog's Depth as version, Width as period and
        /// Version as isTrade. An unknown version makes GetFormat return null, and this call then
        /// throws.
        /// </summary>
        public static int GetRecordSize(int version, int period, int isTrade) {
            return HistoryFormatFactory.GetFormat(version).GetRecordSize(period, isTrade);
        }

        /// <summary>
        /// A non-HistoryRecord argument throws InvalidCastException, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(object obj) {
            return this.Time.CompareTo(((HistoryRecord)obj).Time);
        }

        public override string ToString() {
            // Only a nonzero millisecond switches to the seven-digit fraction format. A time with
            // only sub-millisecond ticks uses the default culture format.
            if (Time.Millisecond > 0) {
                return Time.ToString("dd.MM.yyyy H:mm:ss.fffffff");
            }
            return Time.ToString();
        }

        public void ApplyPlan(IPriceCalculator plan, IInstrument instr) {
            // For ticks, the new ask is computed first from the original bid and ask, because the
            // CalcBid result overwrites BidTick.Price before the ask is assigned.
            if (BidTick != null) {
                double num = plan.CalcAsk(this.BidTick.Price, this.AskTick.Price, instr);
                this.BidTick.Price = plan.CalcBid(this.BidTick.Price, this.AskTick.Price, instr);
                this.AskTick.Price = num;
                return;
            }
            // Bars are adjusted only when both rows are different objects from the shared
            // OhlcRow.Empty, which is a reference comparison. The bid results go into temporaries
            // so that every CalcAsk call still sees the original bid values.
            if (AskRow != OhlcRow.Empty && BidRow != OhlcRow.Empty) {
                double num2 = plan.CalcBid(this.BidRow.Open, this.AskRow.Open, instr);
                double num3 = plan.CalcBid(this.BidRow.High, this.AskRow.High, instr);
                double num4 = plan.CalcBid(this.BidRow.Low, this.AskRow.Low, instr);
                double num5 = plan.CalcBid(this.BidRow.Close, this.AskRow.Close, instr);
                this.AskRow.Open = plan.CalcAsk(this.BidRow.Open, this.AskRow.Open, instr);
                this.AskRow.High = plan.CalcAsk(this.BidRow.High, this.AskRow.High, instr);
                this.AskRow.Low = plan.CalcAsk(this.BidRow.Low, this.AskRow.Low, instr);
                this.AskRow.Close = plan.CalcAsk(this.BidRow.Close, this.AskRow.Close, instr);
                this.BidRow.Open = num2;
                this.BidRow.High = num3;
                this.BidRow.Low = num4;
                this.BidRow.Close = num5;
                // The totals are also checked for null, because every constructor except the
                // ten-argument one leaves them null.
                if (AskRowTotal != OhlcRow.Empty && BidRowTotal != OhlcRow.Empty && AskRowTotal != null && BidRowTotal != null) {
                    num2 = plan.CalcBid(this.BidRowTotal.Open, this.AskRowTotal.Open, instr);
                    num3 = plan.CalcBid(this.BidRowTotal.High, this.AskRowTotal.High, instr);
                    num4 = plan.CalcBid(this.BidRowTotal.Low, this.AskRowTotal.Low, instr);
                    num5 = plan.CalcBid(this.BidRowTotal.Close, this.AskRowTotal.Close, instr);
                    this.AskRowTotal.Open = plan.CalcAsk(this.BidRowTotal.Open, this.AskRowTotal.Open, instr);
                    this.AskRowTotal.High = plan.CalcAsk(this.BidRowTotal.High, this.AskRowTotal.High, instr);
                    this.AskRowTotal.Low = plan.CalcAsk(this.BidRowTotal.Low, this.AskRowTotal.Low, instr);
                    this.AskRowTotal.Close = plan.CalcAsk(this.BidRowTotal.Close, this.AskRowTotal.Close, instr);
                    this.BidRowTotal.Open = num2;
                    this.BidRowTotal.High = num3;
                    this.BidRowTotal.Low = num4;
                    this.BidRowTotal.Close = num5;
                }
            }
        }
    }
}
