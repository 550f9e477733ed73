/*
 * Computes chart indicators bar by bar. MovingAverageCalculator supplies the static averaging
 * routines that several indicators apply to their own intermediate series. Each indicator follows
 * the same cycle: NextBar opens a slot for a new bar (advancing children and appending to private
 * series first), OnQuote recomputes the current bar and writes it through SetValue or
 * SetLineValue, and Refresh rebuilds children or resets series before the base refresh runs.
 * Composite indicators own child indicators. They hand Parent and PriceData down (PriceData at
 * least on Refresh) and pass SetOffset and Dispose on, and they must quote their children before
 * reading the children's values.
 */
using System;
using TradeHistory;
using Charting3;
using com.TalnoNor.Trading.cash;

namespace Indicators
{
    /// <summary>
    /// Stateless averages over an IDoubleVector, where shift is the index of the newest value
    /// included and windows reach back from it toward index 0.
    /// </summary>
    public class MovingAverageCalculator
    {
        /// <summary>
        /// Adds each value already divided by period over the window shift-period+1 to shift,
        /// clipped at index 0. A clipped window still divides by the full period, so early results
        /// come out low. Example: values 2,4,6,8 with period 3 and shift 3 give 8/3+6/3+4/3 = 6,
        /// while shift 1 gives (2+4)/3 = 2.
        /// </summary>
        public static double CalculateSma(IDoubleVector vector, int period, int shift)
        {
            double result = 0;
            for (int i = Math.Max(0, shift - period + 1), j = shift; j >= i; j--)
                result += vector[j] / period;
            return result;
        }

        /// <summary>
        /// Seeds with the value at begin and walks forward to shift, moving the result toward each
        /// new value by weight 2/(period+1). A shift at or before begin returns the seed unchanged.
        /// Example: period 3 gives weight 0.5, so values 2,4,6 from begin 0 to shift 2 go 2, then
        /// 3, then 4.5.
        /// </summary>
        public static double CalculateEma(IDoubleVector vector, int period, int shift, int begin = 0)
        {
            // A non-positive period or a begin past the end returns 0 before any element is read.
            if (period <= 0 || vector.Length <= begin)
                return 0;
            double result = vector[begin];
            var weight = 2.0 / (period + 1.0);
            for (int i = begin + 1; i <= shift; i++)
                result += weight * (vector[i] - result);
            return result;
        }

        /// <summary>
        /// Starts from the value at shift and blends in earlier values one at a time, each weighted
        /// 1/period against the running result, for at most period steps. The first step uses back
        /// 0, so it blends the value at shift with itself and leaves it unchanged. Example: period
        /// 2 on values 4,8 with shift 1 gives 8, then 8, then 4*0.5+8*0.5 = 6.
        /// </summary>
        public static double CalculateBackwardSmoothed(IDoubleVector vector, int period, int shift)
        {
            if (period <= 0)
                return 0;
            var back = 0;
            var result = vector[shift];
            var k = 0;
            var weight = 1.0 / period;
            // The loop stops early once the blended result is no longer positive, and also once
            // back passes shift.
            while (k < period && back <= shift && result > 0)
            {
                result = vector[shift - back] * weight + result * (1 - weight);
                k++; back++;
            }
            return result;
        }

        /// <summary>
        /// Weights the newest value by period and each older one by one less, over the same clipped
        /// window as the SMA, then divides by the sum of the weights. Example: period 3 over 2,4,6
        /// ending at 6 gives (3*6+2*4+1*2)/(3+2+1) = 28/6, about 4.67.
        /// </summary>
        public static double CalculateLwma(IDoubleVector vector, int period, int shift)
        {
            if (period <= 0)
                return 0;
            double result = 0;
            double den = 0;
            for (int i = Math.Max(0, shift - period + 1), j = shift; j >= i; j--)
            {
                // At j equal to shift the weight is period, and at j equal to shift-period+1 it is
                // 1. When the window is clipped at index 0 the lowest weight stays above 1, but
                // den still matches the weights used.
                var weight = period + j - shift;
                result += weight * vector[j];
                den += weight;
            }
            // den stays 0 only when the loop never runs, as with a negative shift, so 0 is
            // returned instead of dividing.
            if (den == 0)
                return 0;
            return result / den;
        }

        /// <summary>
        /// Seeds with the SMA of the window ending at begin. Then, for each later index up to
        /// shift, it keeps (period-1)/period of the result and adds 1/period of the new value.
        /// Example: period 3, seed 6 and next value 9 give (6*2+9)/3 = 7.
        /// </summary>
        public static double CalculateSmma(IDoubleVector vector, int period, int shift, int begin = 0)
        {
            if (period <= 0 || vector.Length <= begin)
                return 0;
            double result = CalculateSma(vector, period, begin);
            for (int i = begin + 1; i <= shift; i++)
                result = (result * (period - 1) + vector[i]) / period;
            return result;
        }

        /// <summary>
        /// Maps the integer mode onto MovingAverageType. begin reaches only the exponential and
        /// smoothed forms, because the simple and linear-weighted forms use just the window ending
        /// at shift.
        /// </summary>
        public static double CalculateByMode(int maMode, IDoubleVector vector, int period, int shift, int begin = 0)
        {
            switch (maMode)
            {
                case (int)MovingAverageType.Simple:
                    return CalculateSma(vector, period, shift);
                case (int)MovingAverageType.Exponential:
                    return CalculateEma(vector, period, shift, begin);
                case (int)MovingAverageType.Smoothed:
                    return CalculateSmma(vector, period, shift, begin);
                case (int)MovingAverageType.LinearWeighted:
                    return CalculateLwma(vector, period, shift);
            }
            // An unrecognised mode yields 0 rather than throwing.
            return 0;
        }
    }

    /// <summary>
    /// Outputs the AwesomeOscillator value minus a 5-value SMA of that child's own output line.
    /// </summary>
    public class AcceleratorOscillator : IndicatorBase
    {
        private IndicatorBase awesome;

        /// <summary>
        /// Parent and PriceData are copied as they stand during construction. The Parent setter and
        /// Refresh attach the child again whenever these change.
        /// </summary>
        public AcceleratorOscillator()
          : base(1)
        {
            awesome = new AwesomeOscillator();
            awesome.Parent = Parent;
            awesome.PriceData = PriceData;
        }

        public override string Name { get { return "iAC"; } }

        public override ChartHost Parent
        {
            get { return base.Parent; }
            set
            {
                base.Parent = value;
                awesome.Parent = value;
            }
        }

        /// <summary>
        /// Disposes the child and builds a fresh one so its series restart. It wires the new child
        /// to the current host and price data before the owner's own base refresh runs.
        /// </summary>
        public override void Refresh(int count, bool newThread)
        {
            awesome.Dispose();
            awesome = new AwesomeOscillator();
            awesome.Parent = Parent;
            awesome.PriceData = PriceData;
            base.Refresh(count, newThread);
        }

        /// <summary>
        /// The child advances first so its new bar slot exists before the owner's.
        /// </summary>
        public override void NextBar(bool callBound, bool isHistory)
        {
            awesome.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }

        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            // The child is quoted first so GetValue and its Data line hold the current bar before
            // they are read.
            awesome.OnQuote(ci, callBound);
            // 39 is the 35 bars AwesomeOscillator waits for plus four more, enough for five of its
            // values to fill the 5-value SMA ending at the child's newest index.
            if (Count >= 39)
                SetValue(awesome.GetValue() - MovingAverageCalculator.CalculateSma(awesome.Data[0], 5, awesome.Count - 1));
        }

        public override void Dispose()
        {
            awesome.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Passing the offset down keeps the child aligned with the owner on the same bars.
        /// </summary>
        internal override void SetOffset(int offset)
        {
            awesome.SetOffset(offset);
            base.SetOffset(offset);
        }
    }

    /// <summary>
    /// Running total that adds each bar's close-location value, scaled by volume, to the previous
    /// bar's total.
    /// </summary>
    public class AccumulationDistribution : IndicatorBase
    {
        /// <summary>
        /// The empty setter discards any assigned name, so Name always reports the fixed string.
        /// </summary>
        public override string Name { get { return "iAD"; } set { } }

        public AccumulationDistribution()
          : base(1)
        {
        }

        /// <summary>
        /// Example: close 13, high 14, low 10 and volume 100 add (26-14-10)*100/4 = 50 to the
        /// previous value; a close at the midpoint, 12, adds 0.
        /// </summary>
        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            double close = GetPrice(PriceType.Close, 0);
            double high = GetPrice(PriceType.High, 0);
            double low = GetPrice(PriceType.Low, 0);
            double vol = GetVolumeAt(0);
            // On a bar with high equal to low the previous total is carried to avoid dividing by zero.
            if (high != low)
                SetValue((2 * close - high - low) * vol / (high - low) + GetValue(1));
            else
                SetValue(GetValue(1));
        }
    }

    /// <summary>
    /// Fixes the reference price to Close and otherwise computes exactly as
    /// AverageDirectionalIndexEx with the given period and mode.
    /// </summary>
    public class AverageDirectionalIndex : AverageDirectionalIndexEx
    {
        public override string Name { get { return "iADX"; } set { } }

        public AverageDirectionalIndex(int maPeriod, int maMode)
          : base(maPeriod, PriceType.Close, maMode)
        {
        }
    }

    /// <summary>
    /// Finds directional movement the same way as its base, but smooths +DI, -DI and ADX with its
    /// own exponential recursion kept in fields rather than averaging stored series.
    /// </summary>
    public class DirectionalIndexSmoothed : AverageDirectionalIndexEx
    {
        private double alpha;
        private double adx;
        private double plusDi;
        private double minusDi;
        /// <summary>
        /// The prev fields hold each line's value from the end of the previous bar, and the
        /// unprefixed fields hold the latest quote's result.
        /// </summary>
        private double prevAdx;
        private double prevPlusDi;
        private double prevMinusDi;
        
        public override string Name { get { return "iADX"; } set { } }

        public DirectionalIndexSmoothed(int maPeriod, PriceType priceType)
          : base(maPeriod, priceType, (int)MovingAverageType.Exponential)
        {
            // Example: period 14 gives alpha 2/15, about 0.133.
            alpha = 2.0 / (maPeriod + 1.0);
        }

        /// <summary>
        /// Overrides the single-argument Refresh overload and zeroes every running value so
        /// smoothing restarts from 0 before the base refresh.
        /// </summary>
        public override void Refresh(bool newThread)
        {
            adx = 0;
            plusDi = 0;
            minusDi = 0;
            prevAdx = 0;
            prevPlusDi = 0;
            prevMinusDi = 0;
            base.Refresh(newThread);
        }

        public override void NextBar(bool callBound, bool isHistory)
        {
            // The values reached by the closing bar become the base the new bar smooths from.
            prevAdx = adx;
            prevPlusDi = plusDi;
            prevMinusDi = minusDi;
            base.NextBar(callBound, isHistory);
        }

        /// <summary>
        /// Each quote recomputes from the prev values, not from the previous quote's result, so
        /// repeated ticks within one bar do not compound the smoothing.
        /// </summary>
        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            // The first bar has no earlier bar to compare against, so nothing is written.
            if (Parent == null || barCount == 1)
                return;
            double high0 = GetPrice(PriceType.High, 0);
            double low0 = GetPrice(PriceType.Low, 0);
            double diffp = high0 - GetPrice(PriceType.High, 1);
            if (diffp < 0)
                diffp = 0;
            double diffn = GetPrice(PriceType.Low, 1) - low0;
            if (diffn < 0)
                diffn = 0;
            if (diffp == diffn)
                diffp = diffn = 0;
            if (diffp > diffn)
                diffn = 0;
            else
                diffp = 0;
            double priceThis = GetPrice(priceType, 1);
            double range = Math.Max(high0 - low0, Math.Max(Math.Abs(priceThis - high0), Math.Abs(priceThis - low0)));
            if (range != 0)
            {
                // Example: alpha 0.5, prevPlusDi 20 and a raw value of 40 give plusDi 30.
                plusDi = prevPlusDi + alpha * (100.0 * diffp / range - prevPlusDi);
                minusDi = prevMinusDi + alpha * (100.0 * diffn / range - prevMinusDi);
            }
            else
            {
                // A zero range decays both lines toward 0 by alpha instead of dividing by zero.
                plusDi = prevPlusDi + alpha * (0.0 - prevPlusDi);
                minusDi = prevMinusDi + alpha * (0.0 - prevMinusDi);
            }
            double diff = plusDi + minusDi;
            if (diff != 0)
                adx = prevAdx + alpha * (100.0 * Math.Abs((plusDi - minusDi) / diff) - prevAdx);
            else
                adx = prevAdx + alpha * (0.0 - prevAdx);
            // Line order follows the base's constants: 0 for ADX, 1 for -DI and 2 for +DI.
            SetLineValue(0, 0, adx);
            SetLineValue(2, 0, plusDi);
            SetLineValue(1, 0, minusDi);
        }
    }

    /// <summary>
    /// Stores each bar's raw +DI and -DI as a share of the true range in two private series and DX
    /// in a third. It averages them with the chosen mode and period to produce the ADX, -DI and +DI
    /// output lines.
    /// </summary>
    public class AverageDirectionalIndexEx : IndicatorBase
    {
        private int adxPeriod;
        private int adxMaMode;
        private int minBars;
        /// <summary>
        /// Slot 0 holds raw +DI, slot 1 raw -DI and slot 2 DX, each written at index barCount-1.
        /// </summary>
        private VectorBase[] directionalSeries;
        protected const int AdxOutput = 0;
        protected const int MinusDiOutput = 1;
        protected const int PlusDiOutput = 2;

        public int Period2 { get { return adxPeriod; } }

        public int MaMode { get { return adxMaMode; } }

        public AverageDirectionalIndexEx(int maPeriod, PriceType priceType, int maMode)
          : base(3)
        {
            this.priceType = priceType;
            adxMaMode = maMode;
            adxPeriod = maPeriod;
            // Mode value 1 produces output from the first bar; every other mode waits until
            // barCount reaches the period.
            minBars = maMode == 1 ? 1 : adxPeriod;
        }

        public override string Name { get { return "iADXEx"; } set { } }

        /// <summary>
        /// Mode and period are appended with no separator. Example: mode 1 and period 14 add the
        /// suffix 114.
        /// </summary>
        public override string Key => base.Key + MaMode.ToString() + Period2.ToString();

        public override ChartHost Parent
        {
            get { return base.Parent; }
            // Each host change disposes the old series and creates three new vectors from the new
            // host before the base moves, so the series always come from the current host.
            set
            {
                if (directionalSeries != null)
                    foreach (var series in directionalSeries)
                        series.Dispose();
                directionalSeries = new VectorBase[3];
                for (int index = 0; index < directionalSeries.Length; ++index)
                    directionalSeries[index] = ChartHost.CreateDataVector(value);
                base.Parent = value;
            }
        }

        /// <summary>
        /// Requires Parent to have been set, since the series are created only in the Parent
        /// setter. Truncating to length 0 discards old bars but keeps the same vectors.
        /// </summary>
        public override void Refresh(int count, bool newThread)
        {
            foreach (var series in directionalSeries)
                series.Length = 0;
            base.Refresh(count, newThread);
        }

        /// <summary>
        /// Appends a zero slot to every series so OnQuote can write at the newest index.
        /// </summary>
        public override void NextBar(bool callBound, bool isHistory)
        {
            for (int index = 0; index < directionalSeries.Length; ++index)
                directionalSeries[index].Add(0.0);
            base.NextBar(callBound, isHistory);
        }

        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            if (Parent == null || barCount == 1)
                return;
            double high0 = GetPrice(PriceType.High, 0);
            double low0 = GetPrice(PriceType.Low, 0);
            // The up move is the rise in high and the down move the fall in low, each clipped at
            // 0. Equal moves cancel both, otherwise only the larger survives. Example: high up 2
            // and low down 1 keep diffp 2 and zero diffn.
            double diffp = high0 - GetPrice(PriceType.High, 1);
            if (diffp < 0)
                diffp = 0;
            double diffn = GetPrice(PriceType.Low, 1) - low0;
            if (diffn < 0)
                diffn = 0;
            if (diffp == diffn)
                diffp = diffn = 0;
            if (diffp > diffn)
                diffn = 0;
            else
                diffp = 0;
            // The reference price comes from the previous bar, which makes range a true range.
            // Example: high 12, low 10 and previous close 9 give max(2, 3, 1) = 3.
            double priceThis = GetPrice(priceType, 1);
            double range = Math.Max(high0 - low0, Math.Max(Math.Abs(priceThis - high0), Math.Abs(priceThis - low0)));
            if (range != 0)
            {
                // Raw values are stored even before minBars is reached, so the later averages have
                // history to read. A zero range leaves the slots as they were, which is 0 on a
                // fresh bar.
                directionalSeries[0][barCount - 1] = 100.0 * diffp / range;
                directionalSeries[1][barCount - 1] = 100.0 * diffn / range;
            }
            if (barCount < minBars)
                return;
            // begin is period bars back, so the exponential and smoothed averages are seeded
            // there; on early bars it is clamped at 0.
            double pdi = MovingAverageCalculator.CalculateByMode(adxMaMode, directionalSeries[0], adxPeriod, barCount - 1, Math.Max(0, barCount - 1 - adxPeriod));
            double ndi = MovingAverageCalculator.CalculateByMode(adxMaMode, directionalSeries[1], adxPeriod, barCount - 1, Math.Max(0, barCount - 1 - adxPeriod));
            double diff = pdi + ndi;
            // When both averages are 0 the DX slot keeps its value for this bar, which is 0 unless
            // an earlier quote wrote it.
            if (diff != 0)
                directionalSeries[2][barCount - 1] = 100.0 * Math.Abs((pdi - ndi) / diff);
            // ADX is the same-mode average of the DX series, taken over the same period and begin
            // as the two DI lines.
            double adx = MovingAverageCalculator.CalculateByMode(adxMaMode, directionalSeries[2], adxPeriod, barCount - 1, Math.Max(0, barCount - 1 - adxPeriod));
            SetLineValue(0, 0, adx);
            SetLineValue(1, 0, ndi);
            SetLineValue(2, 0, pdi);
        }

        public override void Dispose()
        {
            if (directionalSeries != null)
                foreach (var series in directionalSeries)
                    series.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Only series that are FileBackedVector are cleared and given the skipped count; other
        /// vector types keep their contents.
        /// </summary>
        internal override void SetOffset(int offset)
        {
            for (int key = 0; key < directionalSeries.Length; ++key)
            {
                var bar = directionalSeries[key] as FileBackedVector;
                if (bar != null)
                {
                    bar.Clear();
                    bar.SkippedCount = offset;
                }
            }
            base.SetOffset(offset);
        }
    }

    public class Alligator : IndicatorBase
    {
        private int jawPeriod;
        private int jawShift;
        private int teethPeriod;
        private int teethShift;
        private int lipsPeriod;
        private int lipsShift;
        private int maMode;
        private MovingAverageEx jaw;
        private MovingAverageEx teeth;
        private MovingAverageEx lips;

        public override bool SeparateWindow => false;

        internal int JawPeriod => jawPeriod;

        internal int JawShift => jawShift;

        internal int TeethPeriod => teethPeriod;

        internal int TeethShift => teethShift;

        internal int LipsPeriod => lipsPeriod;

        internal int LipsShift => lipsShift;

        internal int MaMode => maMode;

        /// <summary>
        /// The children get a 0 third argument, so displacement comes only from each output line's
        /// Offset. They get no Parent here; the Parent setter and Refresh attach them.
        /// </summary>
        public Alligator(int jawPeriod, int jawShift, int teethPeriod, int teethShift, int lipsPeriod, int lipsShift, int maMode, PriceType priceType)
          : base(3)
        {
            this.jawPeriod = jawPeriod;
            this.jawShift = jawShift;
            this.teethPeriod = teethPeriod;
            this.teethShift = teethShift;
            this.lipsPeriod = lipsPeriod;
            this.lipsShift = lipsShift;
            this.maMode = maMode;
            this.priceType = priceType;
            jaw = new MovingAverageEx(this.jawPeriod, this.maMode, 0, this.priceType);
            teeth = new MovingAverageEx(this.teethPeriod, this.maMode, 0, this.priceType);
            lips = new MovingAverageEx(this.lipsPeriod, this.maMode, 0, this.priceType);
            ((VectorBase)lines[0]).Offset = this.jawShift;
            ((VectorBase)lines[1]).Offset = this.teethShift;
            ((VectorBase)lines[2]).Offset = this.lipsShift;
        }

        public override string Name { get { return "iAlligator"; } set { } }

        /// <summary>
        /// Every constructor parameter is appended, without separators, to the base key.
        /// </summary>
        public override string Key => base.Key + jawPeriod.ToString() + jawShift.ToString() + teethPeriod.ToString() + teethShift.ToString() + lipsPeriod.ToString() + lipsShift.ToString() + maMode.ToString() + priceType.ToString();

        public override ChartHost Parent
        {
            get { return base.Parent; }
            set
            {
                base.Parent = value;
                jaw.Parent = value;
                teeth.Parent = value;
                lips.Parent = value;
            }
        }

        /// <summary>
        /// Rebuilds all three children with the stored settings and wires Parent and PriceData
        /// before the base refresh, discarding their old series.
        /// </summary>
        public override void Refresh(int count, bool newThread)
        {
            jaw.Dispose();
            teeth.Dispose();
            lips.Dispose();
            jaw = new MovingAverageEx(jawPeriod, maMode, 0, priceType);
            teeth = new MovingAverageEx(teethPeriod, maMode, 0, priceType);
            lips = new MovingAverageEx(lipsPeriod, maMode, 0, priceType);
            jaw.Parent = Parent;
            teeth.Parent = Parent;
            lips.Parent = Parent;
            jaw.PriceData = PriceData;
            teeth.PriceData = PriceData;
            lips.PriceData = PriceData;
            base.Refresh(count, newThread);
        }

        /// <summary>
        /// Children advance before the owner so their new slots exist when the owner's bar opens.
        /// </summary>
        public override void NextBar(bool callBound, bool isHistory)
        {
            jaw.NextBar(callBound, isHistory);
            teeth.NextBar(callBound, isHistory);
            lips.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }

        /// <summary>
        /// Children are quoted before their current values are copied into the owner's three lines.
        /// </summary>
        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            jaw.OnQuote(ci, callBound);
            teeth.OnQuote(ci, callBound);
            lips.OnQuote(ci, callBound);
            SetLineValue(0, 0, jaw.GetValue());
            SetLineValue(1, 0, teeth.GetValue());
            SetLineValue(2, 0, lips.GetValue());
        }

        public override void Dispose()
        {
            jaw.Dispose();
            teeth.Dispose();
            lips.Dispose();
            base.Dispose();
        }

        internal override void SetOffset(int offset)
        {
            jaw.SetOffset(offset);
            teeth.SetOffset(offset);
            lips.SetOffset(offset);
            base.SetOffset(offset);
        }
    }

    /// <summary>
    /// Difference between a 5-bar and a 34-bar simple average of the Medium price.
    /// </summary>
    public class AwesomeOscillator : IndicatorBase
    {
        private IndicatorBase fastMa;
        private IndicatorBase slowMa;
        public override string Name { get { return "iAO"; } set { } }

        /// <summary>
        /// Parent and PriceData are read while the base has just been constructed. The Parent
        /// setter and Refresh wire the children to current values later.
        /// </summary>
        public AwesomeOscillator()
          : base(1)
        {
            fastMa = new MovingAverageEx(5, (int)MovingAverageType.Simple, 0, PriceType.Medium);
            slowMa = new MovingAverageEx(34, (int)MovingAverageType.Simple, 0, PriceType.Medium);
            fastMa.Parent = Parent;
            slowMa.Parent = Parent;
            fastMa.PriceData = PriceData;
            slowMa.PriceData = PriceData;
        }

        public override ChartHost Parent
        {
            get { return base.Parent; }
            set
            {
                base.Parent = value;
                fastMa.Parent = value;
                slowMa.Parent = value;
            }
        }

        /// <summary>
        /// Rebuilds both averages so their series restart, wiring them before the base refresh
        /// runs.
        /// </summary>
        public override void Refresh(int count, bool newThread)
        {
            fastMa.Dispose();
            slowMa.Dispose();
            fastMa = new MovingAverageEx(5, (int)MovingAverageType.Simple, 0, PriceType.Medium);
            slowMa = new MovingAverageEx(34, (int)MovingAverageType.Simple, 0, PriceType.Medium);
            fastMa.Parent = Parent;
            slowMa.Parent = Parent;
            fastMa.PriceData = PriceData;
            slowMa.PriceData = PriceData;
            base.Refresh(count, newThread);
        }

        public override void NextBar(bool callBound, bool isHistory)
        {
            fastMa.NextBar(callBound, isHistory);
            slowMa.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }

        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            fastMa.OnQuote(ci, callBound);
            slowMa.OnQuote(ci, callBound);
            // Before barCount reaches 35 no value is written for the bar.
            if (barCount >= 35)
                SetValue(fastMa.GetValue() - slowMa.GetValue());
        }

        public override void Dispose()
        {
            fastMa.Dispose();
            slowMa.Dispose();
            base.Dispose();
        }

        internal override void SetOffset(int offset)
        {
            fastMa.SetOffset(offset);
            slowMa.SetOffset(offset);
            base.SetOffset(offset);
        }
    }

    /// <summary>
    /// Stores each bar's true range from Source in a private series and averages it with the chosen
    /// mode and period.
    /// </summary>
    public class AverageTrueRange : IndicatorBase
    {
        private int period;
        private int maMode;
        private VectorBase trueRange;

        public int Period3 => period;

        public int MaMode => maMode;

        public AverageTrueRange(int maPeriod, int maMode)
          : base(1)
        {
            period = maPeriod;
            this.maMode = maMode;
            // A plain VectorBase serves until Refresh replaces it with a vector created from
            // Source.
            trueRange = new VectorBase();
        }

        public override string Name { get { return "iATR"; } set { } }

        public override string Key => base.Key + Period3.ToString() + MaMode.ToString();

        public override void Refresh(int count, bool newThread)
        {
            trueRange.Dispose();
            trueRange = ChartHost.CreateDataVector(Source);
            base.Refresh(count, newThread);
        }

        public override void NextBar(bool callBound, bool isHistory)
        {
            // Appends a zero slot so OnQuote can overwrite the newest index.
            trueRange.Add(0.0);
            base.NextBar(callBound, isHistory);
        }

        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            // Without Source no true range can be read, so the quote is ignored.
            if (Source == null)
                return;
            // The newest slot is overwritten on each quote, so ticks within a bar replace rather
            // than accumulate.
            trueRange[trueRange.Length - 1] = Source.GetTrueRange(barCount - 1);
            // With begin 0, exponential and smoothed modes are replayed from the first bar on
            // every quote. Example: simple mode with period 14 averages the last 14 true ranges.
            if (barCount >= period)
                SetValue(MovingAverageCalculator.CalculateByMode(maMode, trueRange, period, trueRange.Length - 1, 0));
        }

        internal override void SetOffset(int offset)
        {
            var bar = trueRange as FileBackedVector;
            if (bar != null)
            {
                bar.Clear();
                bar.SkippedCount = offset;
            }
            base.SetOffset(offset);
        }

        public override void Dispose()
        {
            trueRange.Dispose();
            base.Dispose();
        }
    }

    /// <summary>
    /// Fixes the price to Close and otherwise computes exactly as BollingerBandsEx.
    /// </summary>
    public class BollingerBands : BollingerBandsEx
    {
        public BollingerBands(int maPeriod, int maMode, double deviation, int bandsShift)
          : base(maPeriod, maMode, deviation, bandsShift, PriceType.Close)
        {
        }

        public override string Name { get { return "iBands"; } set { } }
    }

    /// <summary>
    /// Puts bands deviation times a spread above and below a moving average. The spread is the root
    /// mean square distance of the last period prices from that average.
    /// </summary>
    public class BollingerBandsEx : IndicatorBase
    {
        private int period;
        private int maMode;
        private double deviation;
        private int minBars;
        private MovingAverageEx movingAverage;

        public override bool SeparateWindow => false;

        public int Period4 => period;

        public int MaMode => maMode;

        public double Deviation => deviation;

        public BollingerBandsEx(int maPeriod, int maMode, double deviation, int bandsShift, PriceType priceType)
          : base(3)
        {
            period = maPeriod;
            this.maMode = maMode;
            this.deviation = deviation;
            this.priceType = priceType;
            movingAverage = new MovingAverageEx(period, this.maMode, 0, this.priceType);
            movingAverage.Parent = Parent;
            movingAverage.PriceData = PriceData;
            // Mode value 1 writes from the first bar; other modes wait until barCount reaches the
            // period.
            minBars = maMode == 1 ? 1 : maPeriod;
            // All three lines share the bandsShift offset, so the bands stay aligned with the
            // middle line.
            int num = ((VectorBase)lines[1]).Offset = ((VectorBase)lines[2]).Offset = bandsShift;
            ((VectorBase)lines[0]).Offset = num;
        }

        public override string Name { get { return "iBandsEx"; } set { } }

        /// <summary>
        /// F10 always writes the deviation with ten decimal places; example: 2 becomes
        /// 2.0000000000.
        /// </summary>
        public override string Key => base.Key + period.ToString() + maMode.ToString() + deviation.ToString("F10") + priceType.ToString();

        public override void Refresh(int count, bool newThread)
        {
            movingAverage.Dispose();
            movingAverage = new MovingAverageEx(period, maMode, 0, priceType);
            movingAverage.Parent = Parent;
            movingAverage.PriceData = PriceData;
            base.Refresh(count, newThread);
        }

        public override ChartHost Parent
        {
            get { return base.Parent; }
            set
            {
                base.Parent = value;
                movingAverage.Parent = value;
            }
        }

        public override void NextBar(bool callBound, bool isHistory)
        {
            movingAverage.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }

        /// <summary>
        /// Example: period 3, prices 10, 12, 14 and a middle of 12 give squares 4+0+4 = 8. That is
        /// 2.667 over 3, whose square root is 1.633, so deviation 2 puts the bands at 15.27 and
        /// 8.73.
        /// </summary>
        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            movingAverage.OnQuote(ci, callBound);
            if (barCount < minBars)
                return;
            var middle = movingAverage.GetValue(0);
            double diff = 0;
            for (int i = 0; i < period; i++)
            {
                // Distances are measured from the moving-average value, not from the window's own
                // mean, so for non-simple modes the result is not a plain standard deviation.
                double pip = GetPrice(priceType, i) - middle;
                diff += pip * pip;
            }
            diff = deviation * Math.Sqrt(diff / period);
            SetLineValue(0, 0, middle + diff);
            SetLineValue(1, 0, middle - diff);
            SetLineValue(2, 0, middle);
        }

        internal override IDoubleVector PriceData
        {
            get { return base.PriceData; }
            set
            {
                // Forwarding keeps the child average reading the same prices the owner uses for
                // the spread.
                base.PriceData = value;
                movingAverage.PriceData = value;
            }
        }

        public override void Dispose()
        {
            movingAverage.Dispose();
            base.Dispose();
        }

        internal override void SetOffset(int offset)
        {
            movingAverage.SetOffset(offset);
            base.SetOffset(offset);
        }
    }

    /// <summary>
    /// Low of the current bar minus a mode-1 moving average of the chosen price over the period.
    /// </summary>
    public class BearsPower : IndicatorBase
    {
        private int period;
        protected MovingAverageEx emaLine;

        public int Period5 => period;

        public BearsPower(int maPeriod, PriceType priceType)
          : base(1)
        {
            period = maPeriod;
            this.priceType = priceType;
            // The mode is fixed at 1, so Key only needs period and price type.
            emaLine = new MovingAverageEx(period, 1, 0, this.priceType);
            emaLine.Parent = Parent;
            emaLine.PriceData = PriceData;
        }

        public override string Name { get { return "iBearsPower"; } set { } }

        public override string Key => base.Key + period.ToString() + priceType.ToString();

        public override ChartHost Parent
        {
            get { return base.Parent; }
            set
            {
                base.Parent = value;
                emaLine.Parent = value;
            }
        }

        public override void Refresh(int count, bool newThread)
        {
            emaLine.Dispose();
            emaLine = new MovingAverageEx(period, 1, 0, priceType);
            emaLine.Parent = Parent;
            emaLine.PriceData = PriceData;
            base.Refresh(count, newThread);
        }

        public override void NextBar(bool callBound, bool isHistory)
        {
            emaLine.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }

        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
        {
            // Without a host the child is not quoted and nothing is written.
            if (Parent == null)
                return;
            emaLine.OnQuote(ci, callBound);
            // Example: a low of 98 against an average of 100 gives -2.
            SetValue(GetPrice(PriceType.Low, 0) - emaLine.GetValue());
        }

        public override void Dispose()
        {
            emaLine.Dispose();
            base.Dispose();
        }

        internal override void SetOffset(int offset)
        {
            emaLine.SetOffset(offset);
            base.SetOffset(offset);
        }
    }
}
