/*
 * Holds one chart bar: a half-open time range in DateTime ticks, a Values array, and volume, tick
 * count and session data. Values holds either four prices (open, close, high, low at the Index
 * constants) or two (a bid/ask or price pair when the period is 0). Constructors build a bar from
 * a live quote, a raw value array or a stored trade, bar or quote record, and ToTradeHistory,
 * ToBarHistory and ToQuoteHistory write it back to those records. Live updating goes through
 * AddMessage, which places a message against the borders and hands it to ApplyMessage to extend
 * close, high, low, volume and ticks. The static helpers turn a period code into a length or into
 * aligned start and end ticks, and MergeFrom folds one bar into another when bars are aggregated.
 */
using System;
using System.Linq;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using BinaryRecords;
using ChartHistory;
using OrderTypes;
using TradeHistory;

namespace Charting3
{
    public class BaseInterval : IComparable, IComparable<BaseInterval>, IBarInfo
    { 
        /// <summary>
        /// Positions inside Values: close sits at 1, ahead of high and low, so Values[1] is the
        /// close of a four-slot bar and the second price of a two-slot bar.
        /// </summary>
        public const int IndexOpen = 0;
        public const int IndexClose = 1;
        public const int IndexHigh = 2;
        public const int IndexLow = 3;

        /// <summary>
        /// Summed size of the quotes or trades folded in; a quote without additional info adds 1,
        /// and a quote-count bar of Quote1 messages has it reset to the number of quotes.
        /// </summary>
        public double Volume = 0;
        /// <summary>
        /// Counts the quotes taken into a bar with a negative period; AddMessage stops filling the
        /// bar once it reaches -period.
        /// </summary>
        public int QuoteCount = 0;
        /// <summary>
        /// Borders in DateTime ticks. The range is half-open, with LeftTicks included and
        /// RightTicks not (see Contains). Bars with a period of 0 or less start with both borders
        /// on the quote's own tick.
        /// </summary>
        public long LeftTicks = 0;
        public long RightTicks = 0;
        private const long TicksPerSecond = 10000000L;
        public bool IsActive;
        public PackedFieldId? Brokers = null;
        /// <summary>
        /// Null when there is no quote id; the history records store that case as -1.
        /// </summary>
        public int? LastQuoteId = null;
        public long LastQuoteIdDate = 0;
        public int SequenceNumber = 0; 
        public long TickCount = 0;
        public long? ExtraTicks = null;
        public bool IsMarked = false;
        /// <summary>
        /// Four NaN slots by default; period-0 constructors replace it with a two-slot array. NaN
        /// marks a price not yet seen, and the merge and update code checks for it before
        /// comparing.
        /// </summary>
        public double[] Values = new[] { double.NaN, double.NaN, double.NaN, double.NaN };

        public MainTypes Session = MainTypes.MAIN_CONTINUOUS1;

        public Quote3Message.AgressorFlagType AgressorFlag = Quote3Message.AgressorFlagType.NotSet;

        /// <summary>
        /// A bar cut off from the one before (a gap in the session, little liquidity): the series
        /// do not join it to the previous bar.
        /// </summary>
        public bool Separated;

        public int IntervalCoef = 1;

        /// <summary>
        /// The settlement price of a day bar when the server gives one (kept when day bars are
        /// aggregated into week or month bars).
        /// </summary>
        public double? Settlement;

        /// <summary>
        /// The price decimals the server gives with a history bar, when it gives them.
        /// </summary>
        public int? Decimals;

        // The names the bar series (renko, line break, point and figure, portfolio) and the
        // history loader read the same values by.
        public double[] Data { get => Values; set => Values = value; }
        public double[] Prices { get => Values; set => Values = value; }
        public double[] candle { get => Values; set => Values = value; }
        /// <summary>
        /// Reads TickCount as a double; the setter drops any fractional part.
        /// </summary>
        public double TickVol { get => TickCount; set => TickCount = (long)value; }
        public double[] Buffer { get => Values; set => Values = value; }
        public PackedFieldId? Kind { get => Brokers; set => Brokers = value; }
        /// <summary>
        /// The setter casts to int, so a value outside the int range does not keep its value.
        /// </summary>
        public long Sequence { get => SequenceNumber; set => SequenceNumber = (int)value; }

        /// <summary>
        /// In this class AskVolume reads and writes the same Volume field; a derived class can
        /// override it.
        /// </summary>
        public virtual double AskVolume
        {
            get { return Volume; }
            set { Volume = value; }
        }
        public DateTime LeftTime => new DateTime(LeftTicks);
        public DateTime RightTime => new DateTime(RightTicks);

        /// <summary>
        /// True when every slot is still NaN, that is, no price has been written.
        /// </summary>
        public virtual bool IsEmpty
        {
            get
            {
                for (int i = 0; i < Values.Length; i++)
                {
                    if (!double.IsNaN(Values[i]))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// With four slots the bar needs open, close and low, and a close not below the low; high
        /// is not checked. With fewer slots only the first price is checked.
        /// </summary>
        public bool IsValidBar
        {
            get
            {
                if (Values.Length >= 4)
                    return !double.IsNaN(Values[0]) && !double.IsNaN(Values[1]) && !double.IsNaN(Values[3]) && Values[1] >= Values[3];
                return !double.IsNaN(Values[0]);
            }
        }

        private VolumeStatistics info = null;
        private VolumeStatistics extra = null;
        public BaseInterval()
        {
        }

        /// <summary>
        /// Copies the borders of another interval
        /// </summary>
        /// <param name="baseInterval"></param>
        public BaseInterval(BaseInterval baseInterval)
        {
            LeftTicks = baseInterval.LeftTicks;
            RightTicks = baseInterval.RightTicks;
        }

        /// <summary>
        /// base interval for calculate open, close etc. 
        /// </summary>
        /// <param name="quoteRec"></param>
        /// <param name="period"></param>
        public BaseInterval(QuoteMessage quoteRec, int period, int serverOffset, int historyType, SpreadItem spreadItem) : this(quoteRec, period, serverOffset, historyType, spreadItem, null, true)
        {
        }

        /// <summary>
        /// Builds a bar from one live quote: borders first, then the slot layout, then ApplyQuote
        /// writes the first prices.
        /// </summary>
        public BaseInterval(QuoteMessage quoteRec, int period, int serverOffset, int historyType, SpreadItem spreadItem, IInstrument instrument, bool showExtendedSession)
        {
            bool defaultCorrect = true;
            // For these hour-multiple periods, a quote without a vendor name skips start-time
            // correction, so its borders stay on the quote's minute instead of the server-offset
            // hour grid.
            if (string.IsNullOrEmpty(quoteRec.VendorName) && (period == 120 || period == 180 || period == 240 || period == 360 || period == 480 || period == 720))
                defaultCorrect = false;
            Init(quoteRec.cTime, period, out LeftTicks, out RightTicks, serverOffset, defaultCorrect, instrument, showExtendedSession);
            // Period 0 switches to two slots. This has to come before ApplyQuote, which writes
            // Values[0] and Values[1] for such bars.
            if (period == 0)
            {
                Values = new[] { double.NaN, double.NaN };
            }
            ApplyQuote(quoteRec, historyType, period, spreadItem);

            // A negative period makes a bar of a fixed number of quotes. The first quote counts as
            // one, and volume is the trade size when the quote's Type is 4, otherwise 1.
            if (period < 0)
            {
                QuoteCount = 1;
                Volume = quoteRec.Type == 4 ? ((Quote3Message)quoteRec).Size : 1;
            }
        }

        /// <summary>
        /// Values are swapped before Init, which only touches the borders.
        /// </summary>
        public BaseInterval(DateTime startTime, int period, int serverOffset, bool correctStartTime = true)
        {
            if (period == 0)
            {
                Values = new[] { double.NaN, double.NaN };
            }
            Init(startTime, period, out LeftTicks, out RightTicks, serverOffset, correctStartTime, null, true);
        }

        /// <summary>
        /// Element 0 of valueRec holds the time in ticks; see Init(double[], int, int).
        /// </summary>
        public BaseInterval(Double[] valueRec, int period, int serverOffset)
        {
            if (period == 0)
            {
                Values = new[] { double.NaN, double.NaN };
            }
            Init(valueRec, period, serverOffset);
        }

        public BaseInterval(long time, Double[] valueRec, int period, int serverOffset)
        {
            if (period == 0)
            {
                Values = new[] { double.NaN, double.NaN };
            }
            Init(time, valueRec, period, serverOffset);
        }

        /// <summary>
        /// Rebuilds a trade tick from storage. The array follows the [time, slot 0, slot 1, high,
        /// low, volume] layout Init reads, so both price slots get the trade price and element 5
        /// becomes Volume.
        /// </summary>
        internal BaseInterval(TradeRecord historyTrade)
        {
            Values = new[] { double.NaN, double.NaN };

            var bars = new[] { historyTrade.Time.Ticks, (double)historyTrade.Price, (double)historyTrade.Price, 0, 0, (double)historyTrade.Size };
            Init(bars, 0, 0);
            // Init has already put both borders on the time taken from the double array. Ticks at
            // this size are too large for a double to hold exactly, so the borders are set again
            // from the long Time.Ticks.
            LeftTicks = RightTicks = historyTrade.Time.Ticks;
            AgressorFlag = (Quote3Message.AgressorFlagType)historyTrade.AgressorFlag;
            // A buyer/seller id of 0 means none and gives null Brokers.
            Brokers = historyTrade.BuyerSellerId == 0 ? null : new PackedFieldId(historyTrade.BuyerSellerId);
            Session = (MainTypes)historyTrade.Session;
            LastQuoteId = historyTrade.LastQuoteId == -1 ? null : historyTrade.LastQuoteId;
        }

        /// <summary>
        /// Array layout [time, open, close, high, low, volume, ticks] matches what Init writes into
        /// Values[0..3], Volume and TickCount.
        /// </summary>
        internal BaseInterval(BarRecord historyBar, int period)
        {
            var bars = new[] { historyBar.Time.Ticks, (double)historyBar.Open, (double)historyBar.Close, (double)historyBar.High, (double)historyBar.Low, (double)historyBar.Volume, (double)historyBar.Ticks };
            Init(bars, period, 0);
            Session = (MainTypes)historyBar.Session;
            LastQuoteId = historyBar.LastQuoteId == -1 ? null : historyBar.LastQuoteId;
            LastQuoteIdDate = historyBar.LastQuoteIdDate;
        }

        /// <summary>
        /// Bid goes to Values[0], ask to Values[1] and volume to element 5; elements 3 and 4 are
        /// placeholders that Init skips for period 0.
        /// </summary>
        internal BaseInterval(QuoteRecord historyQuote)
        {
            Values = new[] {double.NaN, double.NaN};

            var bars = new[] { historyQuote.Time.Ticks, historyQuote.BidPrice, historyQuote.AskPrice, 0, 0, historyQuote.Volume };
            Init(bars, 0, 0);
            Session = (MainTypes) historyQuote.Session;
            LastQuoteId = historyQuote.LastQuoteId == -1 ? null : historyQuote.LastQuoteId;
        }

        /// <summary>
        /// Mirrors the TradeRecord constructor: Values[0] is the trade price, null Brokers is
        /// written as 0 and a null LastQuoteId as -1.
        /// </summary>
        internal TradeRecord ToTradeHistory()
        {
            var left = LeftTime;
            var _open = Values[0];
            var _volume = Volume;
            var _aggressor = (byte)AgressorFlag;
            var _accumulation_exchange = Brokers == null ? 0 : Brokers.Value.GetSourceId();
            var _session = (byte)Session;
            var _mux = LastQuoteId == null ? -1 : LastQuoteId.Value;

            return new TradeRecord(left, _open, _volume, _aggressor, _accumulation_exchange, _session, _mux);
        }

        /// <summary>
        /// Reads Values by the Index layout, so it needs a four-slot bar; the record takes open,
        /// high, low, close in that order.
        /// </summary>
        internal BarRecord ToBarHistory()
        {
            var left = LeftTime;
            var _open = Values[0];
            var _high = Values[2];
            var _low = Values[3];
            var _close = Values[1];
            var _volume = Volume;
            var _ticks = TickCount;
            var _session = (byte)Session;
            var _mux = LastQuoteId == null ? -1 : LastQuoteId.Value;
            var _calendar_time = LastQuoteIdDate;

            return new BarRecord(left, _open, _high, _low, _close, _volume, _ticks, _session, _mux, _calendar_time);
        }

        /// <summary>
        /// Two-slot counterpart: Values[0] is written as bid and Values[1] as ask.
        /// </summary>
        internal QuoteRecord ToQuoteHistory()
        {
            var left = LeftTime;
            var _bid = Values[0];
            var _ask = Values[1];
            var _volume = Volume;
            var _session = (byte)Session;
            var _mux = LastQuoteId == null ? -1 : LastQuoteId.Value;

            return new QuoteRecord(left, _bid, _ask, _volume, _session, _mux);
        }

        /// <summary>
        /// Sets the first prices of a new bar from one quote, replacing rather than extending them;
        /// later quotes are folded in by ApplyMessage. It also resets TickCount to 1 and takes the
        /// session flag when the message has one.
        /// </summary>
        public void ApplyQuote(QuoteMessage message, int historyType, int Period, SpreadItem spreadItem)
        {
            if (message.code == 1)
            {
                var msg = (Quote1Message)message;

                // A two-slot bar takes bid and ask as they are, with BidSize as volume. History
                // type 4 falls to the switch below, which has no case for it, so the slots stay
                // NaN.
                if (Period == 0 && historyType != 4)
                {
                    Init(msg.BidSpread(spreadItem), msg.AskSpread(spreadItem), msg.BidSize, msg.AskSize);
                }
                else
                {
                    // The history type picks the price the bar is drawn from: 1 the bid, 1000 the
                    // ask, 1001 the midpoint, and 1002 the bid, with high and low spanning both
                    // sides. Any other type leaves Values as they are. Volume is the quote's
                    // accumulated volume, or 1 without additional info.
                    switch (historyType)
                    {
                        case 1:
                            {
                                var val = msg.BidSpread(spreadItem);
                                SetOhlc(val, val, val, val, msg.quoteAdditionalInfo != null ? msg.quoteAdditionalInfo.AccumultedVolume : 1);
                                break;

                            }
                        case 1000:
                            {
                                var val = msg.AskSpread(spreadItem);
                                SetOhlc(val, val, val, val, msg.quoteAdditionalInfo != null ? msg.quoteAdditionalInfo.AccumultedVolume : 1);
                                break;
                            }
                        case 1001:
                            {
                                var val = (msg.BidSpread(spreadItem) + msg.AskSpread(spreadItem)) / 2;
                                SetOhlc(val, val, val, val, msg.quoteAdditionalInfo != null ? msg.quoteAdditionalInfo.AccumultedVolume : 1);
                                break;
                            }
                        case 1002:
                            {
                                var val1 = msg.BidSpread(spreadItem);
                                var val2 = msg.AskSpread(spreadItem);

                                // Example: bid 1.2000 and ask 1.2002 give open and close 1.2000,
                                // high 1.2002 and low 1.2000.
                                SetOhlc(val1, Math.Max(val1, val2), Math.Min(val1, val2), val1, msg.quoteAdditionalInfo != null ? msg.quoteAdditionalInfo.AccumultedVolume : 1);
                                break;
                            }
                    }
                }
            }
            else if (message.code == 103)
            {
                var msg = (Quote3Message)message;

                // A two-slot trade tick stores the price in both slots, which is what the Info
                // getter tests for. The aggressor is kept only when the message states one, and
                // Brokers only when present.
                if (Period == 0)
                {
                    Init((double)msg.Price, (double)msg.Price, msg.Size, msg.Size);
                    if (msg.LType != Quote3Message.AgressorFlagType.None)
                        AgressorFlag = msg.LType;
                    if (msg.Brokers != null)
                        Brokers = msg.Brokers;
                }
                else
                {
                    SetOhlc((double)msg.Price, (double)msg.Price, (double)msg.Price, (double)msg.Price, msg.Size);
                    // An OHLC bar from a trade gets the aggressor None instead of the trade's
                    // side.
                    AgressorFlag = Quote3Message.AgressorFlagType.None;
                }
            }
            // Every path, including the ones that write no price, leaves TickCount at 1.
            TickCount = 1;

            if (message.SessionFlag.HasValue)
                Session = message.SessionFlag.Value;
        }


        /// <summary>
        /// Element 0 of valueRec is the time in ticks; the whole array goes on to the
        /// time-and-array overload.
        /// </summary>
        internal virtual void Init(double[] valueRec, int period, int serverOffset)
        {
            Init((long)(decimal)valueRec[0], valueRec, period, serverOffset);
        }

        /// <summary>
        /// Start-time correction is off, so the borders start at the stored time truncated to the
        /// minute (to the second for multiples of 10093) rather than being moved onto a grid. For
        /// period 0, elements 1 and 2 fill the two slots, and volume and ticks are read only when
        /// the array is long enough. Otherwise elements 1 to 4 are open, close, high and low, and
        /// element 5 must exist.
        /// </summary>
        internal virtual void Init(long time, double[] valueRec, int period, int serverOffset)
        {
            Init(new DateTime(time), period, out LeftTicks, out RightTicks, serverOffset, false, null, true);

            if (period == 0)
            {
                Values[0] = valueRec[1];
                Values[1] = valueRec[2];
                if (valueRec.Length > 5)
                    Volume = valueRec[5];

                if (valueRec.Length > 6)
                    TickCount = (long)valueRec[6];
            }
            else
            {
                Values[0] = valueRec[1];
                Values[1] = valueRec[2];
                Values[2] = valueRec[3];
                Values[3] = valueRec[4];
                Volume = valueRec[5];

                if (valueRec.Length > 6)
                {
                    TickCount = (long)valueRec[6];
                }
            }
        }

        /// <summary>
        /// Arguments come in open, high, low, close order, but close is stored at index 1 to match
        /// the Index constants.
        /// </summary>
        public void SetOhlc(double open, double high, double low, double close, double volume)
        {
            Values[0] = open;
            Values[1] = close;
            Values[2] = high;
            Values[3] = low;
            Volume = volume;
        }

        public void SetOhlcWithTicks(double open, double high, double low, double close, double volume, long tiks)
        {
            Values[0] = open;
            Values[1] = close;
            Values[2] = high;
            Values[3] = low;
            Volume = volume;
            TickCount = tiks;
        }

        /// <summary>
        /// Fills a two-slot bar with bid and ask and sets Volume from the first volume argument.
        /// </summary>
        public virtual void Init(double bid, double ask, double volume, double askVolume)
        {
            Values[0] = bid;
            Values[1] = ask;
            Volume = volume;
        }

        /// <summary>
        /// Computes borders for a start time and a period and writes them through out parameters.
        /// This lets GetBarIndex get a left border without changing this bar's own borders.
        /// </summary>
        void Init(DateTime startTime, int period, out long leftBorder, out long rightBorder, int serverOffset, bool correctStartTime, IInstrument instrument, bool showExtendedSession)
        {
            // Tick and quote-count bars get zero width at the exact tick.
            if (period <= 0)
            {
                leftBorder = startTime.Ticks;
                rightBorder = leftBorder;
            }
            else
            {
                var year = startTime.Year;
                var month = startTime.Month;
                var day = startTime.Day;
                var hour = startTime.Hour;
                var minute = startTime.Minute;
                var second = startTime.Second;

                // Multiples of 10093 count seconds (see GetPeriodTicks), so only the sub-second
                // part is dropped; every other period drops the seconds too.
                if (period > 0 && period % 10093 == 0)
                {
                    leftBorder = new DateTime(year, month, day, hour, minute, second).Ticks;
                }
                else
                {
                    if (period >= 60 && period % 60 == 0)
                        leftBorder = new DateTime(year, month, day, hour, minute, 0).Ticks;
                    else
                        leftBorder = new DateTime(year, month, day, hour, minute, 0).Ticks;
                }

                // Default right border. For a month code this is a fixed count of minutes until a
                // calendar branch below replaces it.
                rightBorder = leftBorder + GetPeriodTicks(period);

                // The session-range path starts the bar at the session start that
                // HistoryAggregator finds and caps the right border at the session end. It then
                // returns, so none of the grid corrections below run.
                if (HistoryAggregator.ShouldUseSessionRange(instrument, period))
                {
                    var (LeftTime, RightTime) = HistoryAggregator.GetSessionRange(new DateTime(leftBorder), instrument.Session, period, showExtendedSession);
                    leftBorder = LeftTime.Ticks;
                    long ticks = period * 10000000L * 60L;
                    rightBorder = leftBorder + ticks;
                    if (rightBorder > RightTime.Ticks)
                        rightBorder = RightTime.Ticks;

                    return;
                }

                if (correctStartTime)
                {
                    switch (period)
                    {
                        case 120:
                        case 180:
                        case 240:
                        case 360:
                        case 480:
                        case 720:
                            {
                                // Hour buckets are counted from midnight shifted by the server
                                // offset. Example: period 240, hour 13, offset 2 gives num 4 and
                                // num2 = 15 / 4 * 4 = 12, so the bar runs from 10:00 to 14:00 and
                                // holds hour 13.
                                int num = period / 60;
                                int num2 = (hour + serverOffset) / num * num;
                                leftBorder = new DateTime(year, month, day, 0, 0, 0).AddHours(num2 - serverOffset).Ticks;
                                rightBorder = leftBorder + period * 10000000L * 60L;
                                break;
                            }
                        default:
                            {
                                // Intraday periods from 2 to 1439 minutes are aligned by
                                // ChartHost.AlignTime; period 1 needs nothing more, since seconds
                                // were already dropped.
                                if (period > 1 && period < 1440)
                                {
                                    leftBorder = ChartHost.AlignTime(new DateTime(leftBorder), period, 0L).Ticks;
                                    long ticks = period * 10000000L * 60L;
                                    rightBorder = leftBorder + ticks;
                                }
                                else if (period >= 43200 && period % 43200 == 0)
                                {
                                    rightBorder = new DateTime(leftBorder).AddMonths(period / 43200).Ticks;
                                }
                                else if (period >= 525960 && period % 525960 == 0)
                                {
                                    rightBorder = new DateTime(leftBorder).AddYears(period / 525960).Ticks;
                                }
                                else if (period > 1440 && period % 10080 != 0 && period % 10093 != 0 && period % 2011 != 0)
                                {
                                    leftBorder = ChartHost.AlignTime(new DateTime(leftBorder), period, 0L).Ticks;
                                    rightBorder = leftBorder + GetPeriodTicks(period);
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// An object that is not a BaseInterval becomes null and compares as -1, so Equals returns
        /// false for it.
        /// </summary>
        public int CompareTo(Object obj)
        {
            return CompareTo(obj as BaseInterval);
        }

        /// <summary>
        /// Orders by left border. Two-slot bars with the same left border are then told apart slot
        /// by slot, while four-slot bars with equal left borders compare equal. A null argument
        /// sorts after this bar, and NaN against any value counts as equal.
        /// </summary>
        public int CompareTo(BaseInterval bi)
        {
            if(bi == null) 
                return -1;

            int result = LeftTicks > bi.LeftTicks ? 1 : (LeftTicks < bi.LeftTicks ? -1 : 0);

            if (result == 0 && Values.Length < 4)
            {
                double v1, v2;
                for (int i = 0; i < Values.Length; i++)
                {
                    v1 = Values[i];
                    // bi.Values must have at least as many slots as this bar's Values.
                    v2 = bi.Values[i];
                    result = v1 > v2 ? 1 : (v1 < v2 ? -1 : 0);
                    if (result != 0)
                        return result;
                }
            }
            return result;
        }

        public double MedianPrice
        {
            // Average of high and low, since IndexLow - 1 is IndexHigh.
            get => (Values[IndexLow] + Values[IndexLow - 1]) / 2;
        }

        public double TypicalPrice
        {
            // (high + low + close) / 3, since IndexLow - 2 is IndexClose.
            get => (Values[IndexLow] + Values[IndexLow - 1] + Values[IndexLow - 2]) / 3;
        }

        public double WeightedPrice
        {
            // Close is counted twice: (high + low + 2 × close) / 4. Example: high 12, low 8, close
            // 11 gives 42 / 4 = 10.5.
            get => (Values[IndexLow] + Values[IndexLow - 1] + Values[IndexLow - 2] + Values[IndexLow - 2]) / 4;
        }

        #region Statics
        /// <summary>
        /// Returns the start of the period that holds ticks. Example: period 5 and 10:07:30 give
        /// 10:05:00. Zero-length codes, and long codes other than exactly one month or one year,
        /// come back unchanged.
        /// </summary>
        public static long AlignToPeriodStart(long ticks, int period)
        {
            if (period <= 0)
                return ticks;
            if (period == 2011)
                return ticks;
            if (period % 10093 == 0 || period >= 1 && period < 43200 && period % 2011 != 0)
            {
                // Fixed-length periods align by plain modulo from tick 0. A period of 0 ticks is
                // never reached here: values of 0 or less and 2011 returned above, and other
                // multiples of 2011 are kept out by the condition.
                return ticks - ticks % GetPeriodTicks(period);
            }
            if (period == 43200)
            {
                var dt = new DateTime(ticks);
                return (new DateTime(dt.Year, dt.Month, 1)).Ticks;
            }
            if (period == 525960)
            {
                var dt = new DateTime(ticks);
                return (new DateTime(dt.Year, 1, 1)).Ticks;
            }
            return ticks;
        }

        /// <summary>
        /// Returns the first tick after the period that holds ticks, or -1 when the period has no
        /// length. Codes not recognised below return ticks + 1, so the range covers only that tick.
        /// </summary>
        public static long GetPeriodEnd(long ticks, int period)
        {
            if (period <= 0)
                return -1;
            if (period == 2011)
                return -1;
            if (period % 10093 == 0 || period >= 1 && period < 43200 && period % 2011 != 0)
            {
                var num = GetPeriodTicks(period);
                return ticks - ticks % num + num;
            }
            if (period == 43200)
            {
                var dt = new DateTime(ticks);
                // December rolls over: Month / 12 is 1 and Month % 12 + 1 is 1, giving January of
                // the next year. For March it gives April of the same year.
                return (new DateTime(dt.Year + dt.Month / 12, dt.Month % 12 + 1, 1)).Ticks;
            }
            if (period == 525960)
            {
                var dt = new DateTime(ticks);
                return (new DateTime(dt.Year + 1, 1, 1)).Ticks;
            }
            return ticks + 1;
        }

        /// <summary>
        /// Period codes are minutes by default, so 5 gives 5 × 600,000,000 = 3,000,000,000 ticks. A
        /// multiple of 10093 counts seconds, so 30 × 10093 gives 30 seconds. Multiples of 2011 and
        /// values of 0 or less have no fixed length and return 0, which GetBarIndex tests before
        /// dividing.
        /// </summary>
        public static long GetPeriodTicks(int period)
        {
            if (period <= 0)
                return 0;
            // The 10093 test runs first, so a number that is a multiple of both 10093 and 2011
            // counts as seconds.
            if (period > 0 && period % 10093 == 0)
                return period * TimeSpan.TicksPerSecond / 10093;
            if (period > 0 && period % 2011 == 0)
                return 0L;
            return TimeSpan.TicksPerMinute * period;
        }

        /// <summary>
        /// Like GetPeriodTicks, except that one month and one year get their calendar length at the
        /// given time, for example 31 days of ticks in a 31-day month and 366 days in a leap year.
        /// Multiples of those codes fall through to GetPeriodTicks.
        /// </summary>
        public static long GetPeriodTicksAt(long ticks, int period)
        {
            switch (period)
            {
                case 43200:
                case 525960:
                    if (period == 43200)
                    {
                        var dateTime = new DateTime(ticks);
                        return (new DateTime(dateTime.Year + dateTime.Month / 12, dateTime.Month % 12 + 1, 1) - new DateTime(dateTime.Year, dateTime.Month, 1)).Ticks;
                    }
                    if (period == 525960)
                    {
                        var dateTime = new DateTime(ticks);
                        return (new DateTime(dateTime.Year + 1, 1, 1) - new DateTime(dateTime.Year, 1, 1)).Ticks;
                    }
                    return 0;

                default:
                    return GetPeriodTicks(period);
            }
        }

        #endregion

        /// <summary>
        /// Builds an empty four-slot bar barsToSkip periods past the bar that follows this one, so
        /// barsToSkip 0 gives the adjacent bar. Example: a 5-minute bar from 10:00 with barsToSkip
        /// 2 gives 10:15 to 10:20. It steps by the fixed GetPeriodTicks length, so month codes move
        /// by 43200 minutes.
        /// </summary>
        public BaseInterval CreateNext(int barsToSkip, int itemType, int Period)
        {
            var bi = new BaseInterval();
            var num = GetPeriodTicks(Period);
            bi.LeftTicks = LeftTicks + (barsToSkip + 1) * num;
            bi.RightTicks = bi.LeftTicks + GetPeriodTicks(Period);
            return bi;
        }

        /// <summary>
        /// Folds another bar into this one during aggregation: high and low widen, close follows
        /// the source, and open is taken only while it is still NaN, so the first merged bar sets
        /// it. Sources must come in time order for open and close to come out right.
        /// </summary>
        public void MergeFrom(BaseInterval baseInterval, int itemtype)
        {
            // A four-slot source, or any source with item type 4, adds its Volume; any other
            // two-slot source adds 1.
            Volume = Utils.AddIgnoringNaN(Volume, baseInterval.Values.Length > 2 || itemtype == 4 ? baseInterval.Volume : 1);
            TickCount += baseInterval.TickCount;

            if (baseInterval.Values.Length < 4)
            {
                // A two-slot source counts as one price: its second slot for item type 1000,
                // otherwise its first.
                var value = itemtype == 1000 && baseInterval.Values.Length > 0 ? baseInterval.Values[1] : baseInterval.Values[0];

                if (double.IsNaN(Values[IndexLow - 1]) || (!double.IsNaN(value) && Values[IndexLow - 1] < value))
                    Values[IndexLow - 1] = value;

                if (double.IsNaN(Values[IndexLow]) || (!double.IsNaN(value) && Values[IndexLow] > value))
                    Values[IndexLow] = value;

                if (!double.IsNaN(value))
                    Values[1] = value;

                if (double.IsNaN(Values[0]))
                    Values[0] = value;
            }
            else
            {
                // Example: high 10, low 8, close 9 merged with high 11, low 9, close 10.5 becomes
                // high 11, low 8, close 10.5, with open unchanged.
                if (double.IsNaN(Values[IndexLow - 1]) || (!double.IsNaN(baseInterval.Values[IndexLow - 1]) && Values[IndexLow - 1] < baseInterval.Values[IndexLow - 1]))
                    Values[IndexLow - 1] = baseInterval.Values[IndexLow - 1];

                if (double.IsNaN(Values[IndexLow]) || (!double.IsNaN(baseInterval.Values[IndexLow]) && Values[IndexLow] > baseInterval.Values[IndexLow]))
                    Values[IndexLow] = baseInterval.Values[IndexLow];

                if (!double.IsNaN(baseInterval.Values[1]))
                    Values[1] = baseInterval.Values[1];

                if (double.IsNaN(Values[0]))
                    Values[0] = baseInterval.Values[0];
            }

            // The last merged source's quote id wins, even when it is null.
            LastQuoteId = baseInterval.LastQuoteId;
            LastQuoteIdDate = baseInterval.LastQuoteIdDate;
        }

        public bool Contains(DateTime dt)
        {
            var num = dt.Ticks;
            // Half-open test, so a zero-width bar such as a tick contains no time.
            return num >= LeftTicks && num < RightTicks;
        }

        /// <summary>
        /// Counts how many whole periods the start time lies after this bar's right border, using a
        /// left border computed without grid correction. Example: right border 10:05, period 5 and
        /// start 10:17 give 12 minutes / 5 = 2. A zero-length period gives 0, and a negative
        /// difference truncates toward zero.
        /// </summary>
        public int GetBarIndex(DateTime startTime, int serverOffset, int Period, IInstrument instrument, bool showExtendedSession)
        {
            if (Period == 0)
            {
                return 0;
            }

            Init(startTime, Period, out long num, out long _, serverOffset, false, instrument, showExtendedSession);
            var num2 = num - RightTicks;
            var periodInTicks = GetPeriodTicks(Period);
            if (periodInTicks <= 0L)
                return 0;
            return (int)(num2 / periodInTicks);
        }

        public void SetBorders(long leftDt, long rightDt)
        {
            LeftTicks = leftDt;
            RightTicks = rightDt;
        }

        public void SetBordersFromTimes(DateTime leftDt, DateTime rightDt)
        {
            SetBorders(leftDt.Ticks, rightDt.Ticks);
        }

        /// <summary>
        /// Uses the fixed length, so month and year codes get a fixed count of minutes rather than
        /// a calendar length.
        /// </summary>
        public void SetStartAt(int period, DateTime leftTime)
        {
            LeftTicks = leftTime.Ticks;
            RightTicks = LeftTicks + GetPeriodTicks(period);
        }

        /// <summary>
        /// Keeps the right border and moves the left one back by one period; a zero-length code
        /// makes the bar zero width.
        /// </summary>
        public void SetStartFromEnd(int period)
        {
            LeftTicks = RightTicks - GetPeriodTicks(period);
        }

        /// <summary>
        /// Returns 0 when the message went into this bar, and 1 when it lies at or past the bar's
        /// end or a quote-count bar is full, so the caller needs a new bar. It returns -1 when a
        /// quote is earlier than LeftTicks; day-bar messages never return -1.
        /// </summary>
        public int AddMessage(Message msg, int HistoryType, int Period, SpreadItem spreadItem)
        {
            long num = 0L;
            switch (msg.Code)
            {
                case 1:
                    {
                        var quote1Message = (Quote1Message)msg;
                        num = quote1Message.cTime.Ticks;

                        if (num >= LeftTicks)
                        {
                            if (Period >= 0)
                            {
                                if (num < RightTicks)
                                {
                                    ApplyMessage(quote1Message, HistoryType, spreadItem, Period);
                                    return 0;
                                }
                            }
                            else
                            {
                                // Quote-count bar: it fills until QuoteCount reaches -Period, and
                                // the right border follows the latest quote.
                                if (QuoteCount < -Period)
                                {
                                    ApplyMessage(quote1Message, HistoryType, spreadItem, Period);
                                    QuoteCount++;
                                    // Volume and TickCount are replaced by the quote count,
                                    // overriding what ApplyMessage added. The trade branch below
                                    // keeps the summed size instead.
                                    Volume = QuoteCount;
                                    TickCount = QuoteCount;
                                    RightTicks = num;
                                    // If every quote so far shares the first tick, the bar would
                                    // have zero width, and 100 ticks (10 microseconds) keep
                                    // RightTicks above LeftTicks.
                                    if (LeftTicks == RightTicks)
                                    {
                                        RightTicks += 100L;
                                    }
                                    return 0;
                                }
                            }
                            return 1;
                        }
                        return -1;
                    }
                case 103:
                    {
                        var quote3Message = (Quote3Message)msg;
                        _ = quote3Message.cTime.Year;
                        _ = quote3Message.cTime.Month;
                        _ = quote3Message.cTime.Day;
                        _ = quote3Message.cTime.Hour;
                        _ = quote3Message.cTime.Minute;
                        _ = quote3Message.cTime.Second;
                        num = quote3Message.cTime.Ticks;

                        if (num >= LeftTicks)
                        {
                            if (Period >= 0)
                            {
                                if (num < RightTicks)
                                {
                                    ApplyMessage(quote3Message, HistoryType, spreadItem, Period);
                                    return 0;
                                }
                            }
                            else
                            {
                                if (QuoteCount < -Period)
                                {
                                    ApplyMessage(quote3Message, HistoryType, spreadItem, Period);
                                    QuoteCount++;
                                    RightTicks = num;
                                    if (LeftTicks == RightTicks)
                                    {
                                        RightTicks += 100L;
                                    }
                                    return 0;
                                }
                            }
                            return 1;
                        }
                        return -1;
                    }
                case 114:
                    {
                        var dayBarMessage = (InstrumentDayBarMessage)msg;

                        // For history type 4, a day bar of type 4 is placed by its last time, or
                        // by the instrument's last level-1 message time when that is missing. A
                        // time at or past the right border means a new bar.
                        if (HistoryType == 4 && dayBarMessage.InstrumentBarType == 4)
                        {
                            var dt = dayBarMessage.LastTime;

                            if (dt != DateTime.MinValue)
                            {
                                num = dt.Ticks;
                            }
                            else
                            {
                                var instrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(dayBarMessage.TradableId, dayBarMessage.QuoteRouteId);
                                if (instrument != null)
                                    dt = instrument.Level1.getLastMessageTime;
                            }

                            if (dt != DateTime.MinValue)
                            {
                                num = dt.Ticks;

                                if (num >= RightTicks)
                                    return 1;
                            }
                        }

                        // Without such a time, the message's own time decides.
                        if (num == 0)
                            num = dayBarMessage.cTime.Ticks;

                        if (num < RightTicks)
                        {
                            ApplyMessage(dayBarMessage, HistoryType, spreadItem, Period);
                        }
                        // A day bar at or past the right border is not applied but still reports
                        // 0.
                        return 0;
                    }
                default:
                    throw new Exception("Only Quote1Message and Quote3Message instances are allowed in BaseInterval.Add method! ");
            }
        }

        /// <summary>
        /// Extends a started bar with one more message: close takes the new price, high and low
        /// widen, and volume and TickCount grow. Open is not touched here; it comes from the
        /// constructor or ApplyQuote.
        /// </summary>
        internal void ApplyMessage(QuoteMessage msg, int HistoryType, SpreadItem spreadItem, int Period)
        {
            switch (msg.Code)
            {
                case 1:
                    {
                        var msg2 = (Quote1Message)msg;
                        if (HistoryType == 1)
                        {
                            // Passing the price through decimal keeps at most 15 significant
                            // digits, which trims binary noise before the price is stored.
                            var num = (double)(decimal)Utils.ValueOrDefault(msg2.BidSpread(spreadItem), 0);
                            var val = Values[IndexLow - 1];
                            var val2 = Values[IndexLow];
                            Volume = Utils.AddIgnoringNaN(Volume, msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1);
                            TickCount += msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1;
                            Values[1] = num;

                            if (double.IsNaN(val) || val < num)
                                Values[IndexLow - 1] = num;

                            if (double.IsNaN(val2) || val2 > num)
                                Values[IndexLow] = num;
                        }
                        else if (HistoryType == 1000)
                        {
                            var num = (double)(decimal)msg2.AskSpread(spreadItem);
                            var val = Values[IndexLow - 1];
                            var val2 = Values[IndexLow];
                            Volume = Utils.AddIgnoringNaN(Volume, msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1);
                            TickCount += msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1;
                            Values[1] = num;

                            if (double.IsNaN(val) || val < num)
                                Values[IndexLow - 1] = num;

                            if (double.IsNaN(val2) || val2 > num)
                                Values[IndexLow] = num;
                        }
                        else if (HistoryType == 1001)
                        {
                            var num = (double)(decimal)((msg2.BidSpread(spreadItem) + msg2.AskSpread(spreadItem)) / 2);
                            var val = Values[IndexLow - 1];
                            var val2 = Values[IndexLow];
                            Volume = Utils.AddIgnoringNaN(Volume, msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1);
                            TickCount += msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1;
                            Values[1] = num;

                            if (double.IsNaN(val) || val < num)
                                Values[IndexLow - 1] = num;

                            if (double.IsNaN(val2) || val2 > num)
                                Values[IndexLow] = num;
                        }
                        else if (HistoryType == 1002)
                        {
                            // Close follows the bid, while high takes the larger and low the
                            // smaller of bid and ask.
                            var num = msg2.BidSpread(spreadItem);
                            var num2 = msg2.AskSpread(spreadItem);
                            var num3 = (double)(decimal)num;
                            var val = Values[IndexLow - 1];
                            var val2 = Values[IndexLow];
                            Volume = Utils.AddIgnoringNaN(Volume, msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1);
                            TickCount += msg2.quoteAdditionalInfo != null ? msg2.quoteAdditionalInfo.AccumultedVolume : 1;

                            Values[1] = num3;
                            var num4 = Math.Max(num, num2);

                            if (double.IsNaN(val) || val < num4)
                                Values[IndexLow - 1] = num4;

                            num4 = Math.Min(num, num2);

                            if (double.IsNaN(val2) || val2 > num4)
                                Values[IndexLow] = num4;
                        }
                        else if (HistoryType == 4)
                        {
                            var num = 0.0;
                            var val = Values[IndexLow - 1];
                            var val2 = Values[IndexLow];
                            // This type counts the quote without adding volume.
                            TickCount += 1;

                            Values[1] = num;

                            if (double.IsNaN(val) || val < num)
                                Values[IndexLow - 1] = num;

                            if (double.IsNaN(val2) || val2 > num)
                                Values[IndexLow] = num;
                        }
                        break;
                    }
                case 103:
                    {
                        var msg2 = (Quote3Message)msg;
                        var newPrice = (double)(decimal)msg2.Price;
                        var val = Values[IndexLow - 1];
                        var val2 = Values[IndexLow];
                        // Each trade adds its size and one tick.
                        Volume = Utils.AddIgnoringNaN(Volume, msg2.Size);
                        TickCount += 1;

                        Values[1] = newPrice;

                        if (double.IsNaN(val) || val < newPrice)
                            Values[IndexLow - 1] = newPrice;

                        if (double.IsNaN(val2) || val2 > newPrice)
                            Values[IndexLow] = newPrice;
                        break;
                    }
                case 114:
                    {
                        // For a period of 1440 the day values replace the bar's. For any other
                        // period they only extend it: open stays if already set, high and low take
                        // the wider value, and volume and ticks are left alone.
                        var timeOnly = Period != 1440;
                        var instrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(msg.TradableId, msg.QuoteRouteId);

                        if (instrument != null)
                        {
                            var msg2 = msg as InstrumentDayBarMessage;
                            var instrumentBarType = msg2.InstrumentBarType;
                            var idi = instrument.InstrumentDayInfo;

                            // Only a bar type that matches the history type is applied.
                            if (instrumentBarType == HistoryType)
                            {
                                var _open = idi.OpenPriceFor(spreadItem, HistoryType);
                                var newPrice = idi.TodayClosePriceFor(spreadItem, HistoryType);
                                var val = idi.HighPriceFor(spreadItem, HistoryType);
                                var val2 = idi.LowPriceFor(spreadItem, HistoryType);
                                var volume = idi.VolumeOf(HistoryType);
                                var ticks = idi.TickCountOf(HistoryType);

                                if (!double.IsNaN(_open))
                                    Values[0] = timeOnly && !double.IsNaN(Values[0]) ? Values[0] : _open;

                                if (!double.IsNaN(val))
                                    Values[IndexLow - 1] = timeOnly && !double.IsNaN(Values[IndexLow - 1]) ? Math.Max(val, Values[IndexLow - 1]) : val;

                                if (!double.IsNaN(val2))
                                    Values[IndexLow] = timeOnly && !double.IsNaN(Values[IndexLow]) ? Math.Min(val2, Values[IndexLow]) : val2;

                                if (!double.IsNaN(newPrice))
                                    Values[1] = newPrice;

                                // Volume and ticks are taken from the day info only when the
                                // message carries them; values of 0 or less become 0.
                                if (msg2.Volume != null && !timeOnly)
                                    Volume = volume > 0 ? volume : 0;

                                if (msg2.Ticks != null && !timeOnly)
                                    TickCount = ticks > 0 ? ticks : 0;
                            }
                        }
                        break;
                    }
            }
        }

        public override string ToString()
        {
            return $"{LeftTime:dd.MM.yyyy H:mm:ss.fffffff} - {RightTime:dd.MM.yyyy H:mm:ss.fffffff}";
        }

        public override bool Equals(object obj)
        {
            return this.CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // Bars that CompareTo finds equal share LeftTicks, so hashing on it keeps Equals and
            // GetHashCode consistent.
            return LeftTicks.GetHashCode();
        }

        /// <summary>
        /// Packs Values, then Volume and TickCount, into six slots. Four-slot bars fill all six;
        /// two-slot bars leave the last two at 0. FromArray reads the same layout back.
        /// </summary>
        internal double[] ToArray()
        {
            var numArray = new double[6];
            for (var i = 0; i < Values.Length; i++)
            {
                numArray[i] = Values[i];
            }
            numArray[Values.Length] = Volume;
            numArray[Values.Length + 1] = TickCount;
            return numArray;
        }

        /// <summary>
        /// The target bar's slot count decides how many prices are read, so it must match the bar
        /// the array came from.
        /// </summary>
        internal static BaseInterval FromArray(BaseInterval bi, double[] prices)
        {
            for (var i = 0; i < bi.Values.Length; i++)
            {
                bi.Values[i] = prices[i];
            }
            bi.Volume = prices[bi.Values.Length];
            bi.TickCount = (long)prices[bi.Values.Length + 1];
            return bi;
        }

        /// <summary>
        /// Recomputes prices through a price calculator, with the bid-side value passed first. For
        /// period 0 it rewrites this bar's bid and ask. For OHLC bars, this bar and interval form a
        /// bid/ask pair: with history type 1 this bar is the bid side, with 1000 the ask side.
        /// Other history types are left as they are.
        /// </summary>
        public void ApplyPlan(IPriceCalculator plan, IInstrument instr, int period, int historyType, BaseInterval interval)
        {
            if (period == 0)
            {
                // The ask is computed first because the next line overwrites Values[0], which both
                // calls read.
                var num = plan.CalcAsk(Values[0], Values[1], instr);
                Values[0] = plan.CalcBid(Values[0], Values[1], instr);
                Values[1] = num;
            }
            else
            {
                if (historyType == 1)
                {
                    // The originals are copied out because both bars are overwritten from the same
                    // inputs.
                    var open = Values[0];
                    var high = Values[2];
                    var low = Values[3];
                    var close = Values[1];

                    var val = double.NaN;
                    var val2 = double.NaN;
                    var val3 = double.NaN;
                    var val4 = double.NaN;

                    // Without a partner bar, the missing side is passed as NaN.
                    if (interval != null)
                    {
                        val = interval.Values[0];
                        val2 = interval.Values[2];
                        val3 = interval.Values[3];
                        val4 = interval.Values[1];
                    }

                    Values[0] = plan.CalcBid(open, val, instr);
                    Values[2] = plan.CalcBid(high, val2, instr);
                    Values[3] = plan.CalcBid(low, val3, instr);
                    Values[1] = plan.CalcBid(close, val4, instr);

                    if (interval != null)
                    {
                        interval.Values[0] = plan.CalcAsk(open, val, instr);
                        interval.Values[2] = plan.CalcAsk(high, val2, instr);
                        interval.Values[3] = plan.CalcAsk(low, val3, instr);
                        interval.Values[1] = plan.CalcAsk(close, val4, instr);
                    }
                }
                else if (historyType == 1000)
                {
                    var open = Values[0];
                    var high = Values[2];
                    var low = Values[3];
                    var close = Values[1];

                    var val = double.NaN;
                    var val2 = double.NaN;
                    var val3 = double.NaN;
                    var val4 = double.NaN;

                    if (interval != null)
                    {
                        val = interval.Values[0];
                        val2 = interval.Values[2];
                        val3 = interval.Values[3];
                        val4 = interval.Values[1];
                    }

                    // Arguments are swapped relative to type 1: the partner's values come first as
                    // the bid side, and this bar's values second as the ask side.
                    Values[0] = plan.CalcAsk(val, open, instr);
                    Values[2] = plan.CalcAsk(val2, high, instr);
                    Values[3] = plan.CalcAsk(val3, low, instr);
                    Values[1] = plan.CalcAsk(val4, close, instr);

                    if (interval != null)
                    {
                        interval.Values[0] = plan.CalcBid(val, open, instr);
                        interval.Values[2] = plan.CalcBid(val2, high, instr);
                        interval.Values[3] = plan.CalcBid(val3, low, instr);
                        interval.Values[1] = plan.CalcBid(val4, close, instr);
                    }
                }
            }
        }

        public VolumeStatistics Info
        {
            get
            {
                // Built on first read only for two-slot bars whose two slots are equal, as trade
                // ticks store them; other bars return null until a value is set.
                if (info == null && Values.Length == 2 && Values[0] == Values[1])
                {
                    info = new VolumeStatistics();
                    info.ApplyTick(this);
                }
                return info;
            }
            set { info = value; }
        }

        public VolumeStatistics Extra
        {
            get { return extra; }
            set { extra = value; }
        }

        /// <summary>
        /// Creates the statistics on first use, then routes the message: a message the filter
        /// allows goes to newQuote, any other to AddQuote.
        /// </summary>
        public void UpdateInfo(QuoteMessage message, CashFilter brokerFilter)
        {
            if (info == null)
            {
                info = new VolumeStatistics();
            }
            if (brokerFilter.IsAllowed(message))
            {
                info.newQuote(message);
                return;
            }
            info.AddQuote(message);
        }
    }
}
