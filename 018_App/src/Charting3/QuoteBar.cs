/*
 * Represents a bar with bid and ask values, a bid volume in Volume and a separate ask volume,
 * built from a value array through the base class or from one quote message. Each constructor sets
 * TickCount to 1, and the Init overloads refill an existing bar, with the array forms reading ask
 * volume from index 4.
 */
namespace Charting3 {
    public class QuoteBar : BaseInterval {
        public double AskVolumeValue;

           ///<param name="valueRec">
           /// [4] = askvolume
           ///</param>
        public QuoteBar(double[] valueRec, int period, int serverOffset)
               : base(valueRec, period, serverOffset) {
            TickCount = 1;
        }

        public QuoteBar(long time, double[] valueRec, int period, int serverOffset)
               : base(time, valueRec, period, serverOffset) {
            TickCount = 1;
        }

        public QuoteBar(com.TalnoNor.Trading.message.QuoteMessage quoteRec,
                      int period,
                      int serverOffset,
                      int historyType,
                      com.TalnoNor.Trading.cache.SpreadItem spreadItem) {
            // The additional-info ticks are used when present, else cTime; both edges are equal
            // because a single quote spans no time.
            LeftTicks = quoteRec.quoteAdditionalInfo != null
                       ? quoteRec.quoteAdditionalInfo.Ticks
                       : quoteRec.cTime.Ticks;
            RightTicks = LeftTicks;
            Values = new double[2];
            // A QuoteMessage that is not a Quote1Message throws InvalidCastException here.
            var quote = ((com.TalnoNor.Trading.message.Quote1Message)quoteRec);
            // Index 0 holds bid and index 1 holds ask, both adjusted by the spread item.
            Values[0] = quote.BidSpread(spreadItem);
            Values[1] = quote.AskSpread(spreadItem);
            Volume = quote.BidSize;
            AskVolumeValue = quote.AskSize;
            // The session flag is copied only when present, so a missing flag leaves Session at its
            // default.
            if (quoteRec.SessionFlag != null) {
                Session = (com.TalnoNor.Trading.cache.MainTypes)(int)quoteRec.SessionFlag;
            }
            TickCount = 1;
        }

        /// <summary>
        /// Needs at least two slots in Values; time and tick count are left as they were.
        /// </summary>
        public override void Init(double bid,
                                  double ask,
                                  double volume,
                                  double askVolume) {
            Values[0] = bid;
            Values[1] = ask;
            Volume = volume;
            AskVolumeValue = askVolume;
        }

        internal override void Init(double[] valueRec,
                                    int period,
                                    int serverOffset) {
            base.Init(valueRec, period, serverOffset);
            // The cast to long drops any fractional ask volume.
            AskVolumeValue = (long)valueRec[4];
        }

        internal override void Init(long time,
                                    double[] valueRec,
                                    int period,
                                    int serverOffset) {
            base.Init(time, valueRec, period, serverOffset);
            AskVolumeValue = (long)valueRec[4];
        }

        public override double AskVolume {
            get { return AskVolumeValue; }
            set { AskVolumeValue = value; }
        }
    }
}
