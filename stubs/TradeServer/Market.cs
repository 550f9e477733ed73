// Stand-in for the broker's trading server: the prices. Each instrument follows a seeded random walk
// of its mid price, one step every Interval milliseconds from the server's start; the walk is defined
// for every step before the start too, so history and live quotes come from the same walk. The day's (UTC)
// figures of an instrument (open, high, low, last, change and volume) and the brokers of each trade come
// from the same walk.
using System;
using System.Collections.Generic;
using System.Threading;

namespace TradeServer
{
    internal class Market
    {
        public readonly List<StandInInstrument> Instruments = new List<StandInInstrument>
        {
            new StandInInstrument { InstrumentId = 1, TradableId = 1001, Name = "EUR/USD", Exp1 = "EUR", Exp2 = "USD", Description = "Euro vs US Dollar", PointSize = 0.00001, LotSize = 100000, StartPrice = 1.08500, HalfSpreadPoints = 5, StepPoints = 8 },
            new StandInInstrument { InstrumentId = 2, TradableId = 1002, Name = "GBP/USD", Exp1 = "GBP", Exp2 = "USD", Description = "British Pound vs US Dollar", PointSize = 0.00001, LotSize = 100000, StartPrice = 1.27000, HalfSpreadPoints = 7, StepPoints = 10 },
            new StandInInstrument { InstrumentId = 3, TradableId = 1003, Name = "USD/JPY", Exp1 = "USD", Exp2 = "JPY", Description = "US Dollar vs Japanese Yen", PointSize = 0.001, LotSize = 100000, StartPrice = 151.500, HalfSpreadPoints = 6, StepPoints = 9 },
            new StandInInstrument { InstrumentId = 4, TradableId = 1004, Name = "XYZ", Exp1 = "XYZ", Exp2 = "USD", Description = "XYZ Corp", PointSize = 0.01, LotSize = 1, StartPrice = 100.00, HalfSpreadPoints = 2, StepPoints = 5, Type = 2, Dividend = 0.25, Shares = 50000000 },
            // XYZ's options of one expiration, priced at the start near a 30% volatility smile.
            new StandInInstrument { InstrumentId = 11, TradableId = 2001, Name = "XYZ 90 C", Description = "XYZ Corp 90 call", PointSize = 0.01, LotSize = 100, StartPrice = 10.54, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 90, Put = false, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 12, TradableId = 2002, Name = "XYZ 90 P", Description = "XYZ Corp 90 put", PointSize = 0.01, LotSize = 100, StartPrice = 0.54, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 90, Put = true, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 13, TradableId = 2003, Name = "XYZ 95 C", Description = "XYZ Corp 95 call", PointSize = 0.01, LotSize = 100, StartPrice = 6.47, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 95, Put = false, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 14, TradableId = 2004, Name = "XYZ 95 P", Description = "XYZ Corp 95 put", PointSize = 0.01, LotSize = 100, StartPrice = 1.47, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 95, Put = true, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 15, TradableId = 2005, Name = "XYZ 100 C", Description = "XYZ Corp 100 call", PointSize = 0.01, LotSize = 100, StartPrice = 3.43, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 100, Put = false, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 16, TradableId = 2006, Name = "XYZ 100 P", Description = "XYZ Corp 100 put", PointSize = 0.01, LotSize = 100, StartPrice = 3.43, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 100, Put = true, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 17, TradableId = 2007, Name = "XYZ 105 C", Description = "XYZ Corp 105 call", PointSize = 0.01, LotSize = 100, StartPrice = 1.62, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 105, Put = false, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 18, TradableId = 2008, Name = "XYZ 105 P", Description = "XYZ Corp 105 put", PointSize = 0.01, LotSize = 100, StartPrice = 6.62, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 105, Put = true, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 19, TradableId = 2009, Name = "XYZ 110 C", Description = "XYZ Corp 110 call", PointSize = 0.01, LotSize = 100, StartPrice = 0.74, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 110, Put = false, Expiry = OptionExpiry },
            new StandInInstrument { InstrumentId = 20, TradableId = 2010, Name = "XYZ 110 P", Description = "XYZ Corp 110 put", PointSize = 0.01, LotSize = 100, StartPrice = 10.74, HalfSpreadPoints = 2, StepPoints = 1, Type = 4, UnderlyingId = 4, Strike = 110, Put = true, Expiry = OptionExpiry },
        };

        /// <summary>
        /// The options' expiration: thirty days after the server's start, at midnight UTC.
        /// </summary>
        public static readonly DateTime OptionExpiry = DateTime.UtcNow.Date.AddDays(30);

        public const int RouteId = 1;
        public const string RouteName = "STANDIN";

        /// <summary>
        /// The route's brokers (market participants) by id (from 1): each trade names a buyer's and a seller's.
        /// </summary>
        public static readonly string[] Brokers = { null, "ALPHA", "BRAVO", "CHARLIE", "DELTA", "ECHO" };

        /// <summary>
        /// The volume of each trade (every fourth step trades).
        /// </summary>
        public const double TradeVolume = 100000;

        /// <summary>
        /// Raised after every step with the step's time, once a step.
        /// </summary>
        public event Action<DateTime> Stepped;

        public readonly DateTime Origin;
        private readonly int seed;
        private readonly int interval;
        private readonly Dictionary<int, Walk> mids = new Dictionary<int, Walk>();
        private readonly Dictionary<int, DayFigures> days = new Dictionary<int, DayFigures>();
        private Timer timer;
        private long sentStep = -1;

        public Market(int seed, int interval)
        {
            this.seed = seed;
            this.interval = interval;
            DateTime now = DateTime.UtcNow;
            Origin = new DateTime(now.Ticks - now.Ticks % (TimeSpan.TicksPerMillisecond * interval), DateTimeKind.Utc);
        }

        public void Start()
        {
            // A late callback can fall in the next step with that step's own callback: only the first of them raises it.
            timer = new Timer(_ =>
            {
                DateTime now = DateTime.UtcNow;
                long step = StepAt(now), sent = Interlocked.Read(ref sentStep);
                if (step > sent && Interlocked.CompareExchange(ref sentStep, step, sent) == sent)
                    Stepped?.Invoke(now);
            }, null, interval, interval);
        }

        public StandInInstrument Find(long tradableId)
        {
            return Instruments.Find(x => x.TradableId == tradableId);
        }

        public long StepAt(DateTime time)
        {
            return (long)Math.Floor((time - Origin).TotalMilliseconds / interval);
        }

        public DateTime TimeOf(long step)
        {
            return Origin.AddMilliseconds(step * (double)interval);
        }

        /// <summary>
        /// The mid price of the walk at a step (negative steps lie before the start).
        /// </summary>
        public double Mid(StandInInstrument instrument, long step)
        {
            lock (mids)
            {
                if (!mids.TryGetValue(instrument.InstrumentId, out Walk walk))
                {
                    walk = new Walk();
                    walk.Forward.Add(instrument.StartPrice);
                    walk.Backward.Add(instrument.StartPrice);
                    mids[instrument.InstrumentId] = walk;
                }
                // Extends the walk step by step from the start up to the asked step; a move is undone
                // going back. The walk stays above a tenth of its start price.
                List<double> prices = step >= 0 ? walk.Forward : walk.Backward;
                long index = Math.Abs(step);
                while (prices.Count <= index)
                {
                    long next = prices.Count;
                    double previous = prices[prices.Count - 1];
                    double price = step >= 0 ? previous + Move(instrument, next) : previous - Move(instrument, 1 - next);
                    prices.Add(Math.Max(price, instrument.StartPrice / 10));
                }
                return prices[(int)index];
            }
        }

        public double Bid(StandInInstrument instrument, long step)
        {
            return instrument.Round(Mid(instrument, step) - instrument.HalfSpreadPoints * instrument.PointSize);
        }

        public double Ask(StandInInstrument instrument, long step)
        {
            return instrument.Round(Mid(instrument, step) + instrument.HalfSpreadPoints * instrument.PointSize);
        }

        /// <summary>
        /// The aggressor side of the trade at a step (trades come every fourth step): 0, bought at the
        /// ask, when the mid rose since the trade before (or stayed); 1, sold at the bid, when it fell.
        /// </summary>
        public byte TradeSide(StandInInstrument instrument, long step)
        {
            return (byte)(Mid(instrument, step) >= Mid(instrument, step - 4) ? 0 : 1);
        }

        /// <summary>
        /// The buyer's and the seller's broker of the trade at a step (two different brokers), packed as a trade
        /// names them: the buyer's id in the high 16 bits, the seller's in the low 16.
        /// </summary>
        public int TradeBrokers(StandInInstrument instrument, long step)
        {
            // SplitMix64 of (seed, instrument, step), as the walk's moves.
            ulong z = (ulong)seed * 0xD1B54A32D192ED03UL ^ (ulong)instrument.InstrumentId * 0xBF58476D1CE4E5B9UL ^ (ulong)step * 0x94D049BB133111EBUL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            z ^= z >> 31;
            ulong count = (ulong)Brokers.Length - 1;
            ulong buyer = z % count;
            ulong seller = (buyer + 1 + (z >> 32) % (count - 1)) % count;
            return (int)(buyer + 1) << 16 | (int)(seller + 1);
        }

        /// <summary>
        /// The day's (UTC) figures of an instrument up to a step, at the walk's mid rounded to the tick: the
        /// previous day's close, the day's open, high and low (with the steps that made them), its last price and
        /// the volume its trades made. Worked out step by step and kept, so a later step only adds its own steps.
        /// </summary>
        public DayFigures Day(StandInInstrument instrument, long step)
        {
            DateTime date = TimeOf(step).Date;
            lock (days)
            {
                if (!days.TryGetValue(instrument.InstrumentId, out DayFigures day) || day.Date != date || day.Step > step)
                {
                    long first = StepAt(date);
                    if (TimeOf(first) < date)
                        first++;
                    double open = instrument.Round(Mid(instrument, first));
                    day = new DayFigures { Date = date, Step = first - 1, PreviousClose = instrument.Round(Mid(instrument, first - 1)), Open = open, High = open, Low = open, HighStep = first, LowStep = first, Last = open };
                    if (!days.TryGetValue(instrument.InstrumentId, out DayFigures kept) || kept.Date <= date)
                        days[instrument.InstrumentId] = day;
                }
                for (long next = day.Step + 1; next <= step; next++)
                {
                    double price = instrument.Round(Mid(instrument, next));
                    if (price > day.High)
                    {
                        day.High = price;
                        day.HighStep = next;
                    }
                    if (price < day.Low)
                    {
                        day.Low = price;
                        day.LowStep = next;
                    }
                    day.Last = price;
                    if (next % 4 == 0)
                        day.Volume += TradeVolume;
                    day.Step = next;
                }
                return day.Copy();
            }
        }

        /// <summary>
        /// Bars of the walk's bid from one time to another, one per period; each bar samples at most
        /// 64 steps of the walk, so long ranges stay cheap.
        /// </summary>
        public List<Bar> Bars(StandInInstrument instrument, DateTime from, DateTime to, TimeSpan period)
        {
            List<Bar> bars = new List<Bar>();
            DateTime last = to < DateTime.UtcNow ? to : DateTime.UtcNow;
            long periodTicks = Math.Max(period.Ticks, TimeSpan.TicksPerMillisecond * interval);
            DateTime open = new DateTime(from.Ticks - from.Ticks % periodTicks, DateTimeKind.Utc);
            for (; open <= last; open = open.AddTicks(periodTicks))
            {
                long first = StepAt(open);
                long end = StepAt(open.AddTicks(periodTicks)) - 1;
                long stride = Math.Max(1, (end - first + 1) / 64);
                Bar bar = new Bar { Time = open };
                for (long step = first; step <= end; step += stride)
                {
                    double price = Bid(instrument, step);
                    if (step == first)
                        bar.Open = bar.High = bar.Low = price;
                    bar.High = Math.Max(bar.High, price);
                    bar.Low = Math.Min(bar.Low, price);
                    bar.Close = price;
                    bar.Ticks++;
                }
                bars.Add(bar);
            }
            return bars;
        }

        private double Move(StandInInstrument instrument, long step)
        {
            // SplitMix64 of (seed, instrument, step): the same inputs always give the same move.
            ulong z = (ulong)seed * 0x9E3779B97F4A7C15UL ^ (ulong)instrument.InstrumentId * 0xBF58476D1CE4E5B9UL ^ (ulong)step * 0x94D049BB133111EBUL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            z ^= z >> 31;
            int points = (int)(z % (ulong)(2 * instrument.StepPoints + 1)) - instrument.StepPoints;
            return points * instrument.PointSize;
        }

        private class Walk
        {
            public readonly List<double> Forward = new List<double>();
            public readonly List<double> Backward = new List<double>();
        }

        /// <summary>
        /// An instrument's figures of one day up to a step (Market.Day).
        /// </summary>
        internal class DayFigures
        {
            public DateTime Date;
            public long Step;
            public double PreviousClose;
            public double Open;
            public double High;
            public double Low;
            public long HighStep;
            public long LowStep;
            public double Last;
            public double Volume;

            public double Change => Math.Round(Last - PreviousClose, 8);

            public double ChangePercent => PreviousClose == 0 ? 0 : Math.Round(Change / PreviousClose * 100, 2);

            public DayFigures Copy()
            {
                return (DayFigures)MemberwiseClone();
            }
        }

        internal class Bar
        {
            public DateTime Time;
            public double Open;
            public double High;
            public double Low;
            public double Close;
            public long Ticks;
        }
    }
}
