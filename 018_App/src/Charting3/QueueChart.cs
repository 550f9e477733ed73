/*
 * Builds three derived chart types from a stream of base bars and live quotes: three-line-break
 * lines, point-and-figure columns and fixed-volume bars. Each series class is fed through the
 * ForwardingChart overrides for completed history bars, the last unfinished history bar, newly
 * completed base bars and quote changes, and turns them into its own bars added through
 * ImproveInterval or ApplyBuiltBar. The settings classes read and write the AdditionalKey string
 * of the time frame, and each series parses it once in its constructor to get its line count, box
 * size, style or reversal count. Point-and-figure bars carry a PaintStage and a saved copy of
 * their prices, which the live-update paths use to redo the effect of a base bar that is still
 * changing.
 */
namespace Charting3
{
    /// <summary>
    /// Keeps two newest-first lists, upperItems with the tops of the drawn lines and lowerItems
    /// with their bottoms, and derives from them the two bounds a close must break to draw a new
    /// line; any close between the bounds draws nothing.
    /// </summary>
    public class ThreeLineBreakSeries : ForwardingChart
    {
        /// <summary>
        /// Set only by BuildBar when a line is drawn; BuildBar reads it to tell a continuation from
        /// a reversal, and UpdateBounds and GetTimeToNext branch on it.
        /// </summary>
        private VolumeMode2 direction; // направление

        /// <summary>
        /// Элементы меньше цены открытия (х, х-1...)
        /// </summary>
        private readonly System.Collections.Generic.List<decimal> lowerItems; // elements less than open

        /// <summary>
        /// Элементы больше цены открытия (х, х+1...)
        /// </summary>
        private readonly System.Collections.Generic.List<decimal> upperItems; // elements greater than open

        /// <summary>
        /// Values of zero or less are ignored, so a LineCount of 0 or below leaves the previous
        /// length, which starts at 3. The length decides how far back UpdateBounds looks, and one
        /// more than it is how many entries each list keeps.
        /// </summary>
        private int QueueLength
        {
            get
            {
                return queueLength;
            }
            set
            {
                if (value > 0)
                {
                    queueLength = value;
                }
            }
        }

        private int queueLength = 3;

        /// <summary>
        /// цена нижней границы бара
        /// </summary>
        protected decimal lowerBound = new System.Decimal(-1, -1, -1, false, ((byte)(0))); // lower bound

        /// <summary>
        /// цена верхней границы бара
        /// </summary>
        protected decimal upperBound = new System.Decimal(-1, -1, -1, true, ((byte)(0))); // upper bound

        /// <summary>
        /// The lists are created with the default length as capacity before the settings are read;
        /// a List grows past its capacity, so a larger LineCount still works. A key that is not a
        /// number makes Convert.ToInt32 in the settings throw.
        /// </summary>
        public ThreeLineBreakSeries(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr, TradeHistory.QuoteCache parent,
            TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
            : base(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself)
        {
            this.lowerItems = new System.Collections.Generic.List<decimal>(this.QueueLength);
            this.upperItems = new System.Collections.Generic.List<decimal>(this.QueueLength);

            ThreeLineBreakSettings queueChartParams = new ThreeLineBreakSettings(timeFrameInfo.AdditionalKey);
            this.QueueLength = queueChartParams.LineCount;
        }

        /// <summary>
        /// Completed history bars, newly completed base bars and quote changes to the current base
        /// bar all run the same BuildBar path; only the stage passed on to ImproveInterval differs.
        /// </summary>
        protected override void OnBaseHistoryBar(BaseInterval bi)
        {
            ProcessBar(bi, ForwardingChart.BuildStage.OnHistory);
        }

        /// <summary>
        /// The last unfinished history bar is added as a plain bar from its own open and close,
        /// without the line logic, so it changes neither the bounds nor the lists.
        /// </summary>
        protected override void OnBaseLastUncompletedHistoryBar(BaseInterval bi)
        {
            ProcessUncompletedBar(bi, ForwardingChart.BuildStage.OnHistory);
        }

        protected override void OnNextBaseBar(BaseInterval bi, System.DateTime quoteTime)
        {
            ProcessBar(bi, ForwardingChart.BuildStage.AfterLastQuote);
        }

        protected override void ModifyBaseBarOnQuote(BaseInterval bi, System.DateTime quoteTime)
        {
            ProcessBar(bi, ForwardingChart.BuildStage.SuperQuoteChange);
        }

        /// <summary>
        /// Returns how far, in pips with a "t" suffix, the last close is from the opposite bound,
        /// which is the level where the next close would reverse. Example: direction Down,
        /// upperBound 1.2050, last close 1.2020 and PipsSize 0.0001 give "30t". An empty chart or a
        /// direction that is neither Up nor Down gives an empty string.
        /// </summary>
        public override string GetTimeToNext()
        {
            if (this.BarsCount == 0)
            {
                return "";
            }

            BaseInterval last = this.Bars[this.BarsCount - 1];
            // Data[1] is read as the close, the index BuildBar also reads.
            decimal lastval = (decimal)(last.Data[1]);
            if (this.direction == VolumeMode2.Down)
            {
                return string.Format("{0}t", System.Math.Round((this.upperBound - lastval) / this.Instrument.PipsSize));
            }

            if (this.direction == VolumeMode2.Up)
            {
                return string.Format("{0}t", System.Math.Round((lastval - this.lowerBound) / this.Instrument.PipsSize));
            }

            return "";
        }

        private void ProcessBar(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
        {
            BuildBar(bi, buildBarsFrom);
        }

        private void ProcessUncompletedBar(BaseInterval uncompleted, ForwardingChart.BuildStage buildBarsFrom)
        {
            // With a tick base (BasePeriod 0) the close is used as both open and close, so the bar
            // is flat.
            double open = this.BasePeriod == 0 ? uncompleted.Data[1] : uncompleted.Data[0];
            double close = uncompleted.Data[1];
            // The array is laid out as time, open, close, high, low and a final 0, the order
            // ToValueArray also uses; high and low are just the larger and smaller of open and
            // close. A Period of 0 is passed on as -1.
            double[] info = { uncompleted.LeftTicks, open, close, System.Math.Max(open, close), System.Math.Min(open, close), 0 };
            BaseInterval qb = new BaseInterval(info, this.Period == 0 ? -1 : this.Period, 0);
            qb.Session = uncompleted.Session;
            qb.Separated = uncompleted.Separated;
            this.ImproveInterval(qb, buildBarsFrom);
        }

        /// <summary>
        /// Decides whether a base bar's close draws a new line and, if so, updates the lists, the
        /// direction and the bounds and returns the line; it returns null for a zero open or close
        /// and for a close inside the bounds. With createBar false the line is only returned, not
        /// added, but the lists and bounds are still changed; newQuote calls it this way.
        /// </summary>
        private BaseInterval BuildBar(BaseInterval baseItem, ForwardingChart.BuildStage buildBarsFrom, bool createBar = true)
        {
            // process the QueueChart element
            long ticks = baseItem.LeftTicks;
            bool separated = baseItem.Separated;
            decimal close = (decimal)(baseItem.Data[1]);
            // A zero price is skipped here before it can become a bound or a list entry.
            if ((this.BasePeriod == 0 ? (decimal)(baseItem.Data[1]) : (decimal)(baseItem.Data[0])) == System.Decimal.Zero ||
                close == System.Decimal.Zero)
            {
                return null;
            }

            double[] info;
            // The first line sets both bounds and both lists to the first close and is drawn flat
            // at that price; this also replaces the initial bound values.
            if (this.BarsCount == 0)
            {
                this.lowerBound = this.upperBound = close;
                this.lowerItems.Clear();
                this.upperItems.Clear();
                this.lowerItems.Add(close);
                this.upperItems.Add(close);

                info = new double[] { ticks, (double)close, (double)close, (double)close, (double)close, 0 };
            }
            else
            {
                // A close above upperBound continues the run by stacking a line from the old top
                // to the close, unless the run is going down or the base bar is separated, in
                // which case the run reverses.
                if (close > this.upperBound)
                {
                    // Continuation: the new top goes to the front of upperItems and the old top,
                    // which is this line's open, to the front of lowerItems, so both lists stay
                    // newest first and grow by one entry each.
                    if (this.direction != VolumeMode2.Down && !separated)
                    {
                        this.direction = VolumeMode2.Up;
                        this.upperItems.Insert(0, close);
                        this.lowerItems.Insert(0, this.upperBound);

                        info = new double[] { ticks, (double)this.upperBound, (double)close, (double)close, (double)this.upperBound, 0 };
                    }
                    else
                    {
                        // Reversal up: both lists restart from this single line, which opens at
                        // upperItems[0], the top of the latest down line. Example: closes 100, 99,
                        // 98 leave upperItems as [99, 100, 100]; a close of 101 breaks the upper
                        // bound of 100, so the new line runs from 99 to 101, with lowerItems [99]
                        // and upperItems [101].
                        this.direction = VolumeMode2.Up;
                        decimal min = this.upperItems[0];
                        this.lowerItems.Clear();
                        this.upperItems.Clear();
                        this.lowerItems.Add(min);
                        this.upperItems.Add(close);

                        info = new double[] { ticks, (double)min, (double)close, (double)close, (double)min, 0 };
                    }
                }
                else if (close < this.lowerBound)
                {
                    // Mirror of the rising case: a close below lowerBound continues a falling run
                    // unless the run is going up or the bar is separated.
                    if (this.direction != VolumeMode2.Up && !separated)
                    {
                        this.direction = VolumeMode2.Down;
                        this.lowerItems.Insert(0, close);
                        this.upperItems.Insert(0, this.lowerBound);

                        info = new double[] { ticks, (double)this.lowerBound, (double)close, (double)this.lowerBound, (double)close, 0 };
                    }
                    else
                    {
                        this.direction = VolumeMode2.Down;
                        // Reversal down: the new line opens at lowerItems[0], the bottom of the
                        // latest up line. Example: closes 100, 101, 102 leave lowerItems as [101,
                        // 100, 100]; a close of 99 breaks the lower bound of 100, so the line runs
                        // from 101 to 99 and the lists become [99] and [101].
                        decimal max = this.lowerItems[0];
                        this.lowerItems.Clear();
                        this.upperItems.Clear();
                        this.lowerItems.Add(close);
                        this.upperItems.Add(max);

                        info = new double[] { ticks, (double)max, (double)close, (double)max, (double)close, 0 };
                    }
                }
                else
                {
                    // A close equal to a bound or between the bounds returns here before any state
                    // is changed.
                    return null;
                }

                // Each list is held at QueueLength + 1 entries; at most one entry is inserted per
                // line, so removing the single entry at that index keeps the cap.
                int length = this.QueueLength + 1;
                if (this.upperItems.Count > length)
                {
                    this.upperItems.RemoveAt(length);
                }

                if (this.lowerItems.Count > length)
                {
                    this.lowerItems.RemoveAt(length);
                }

                this.UpdateBounds();
            }

            BaseInterval qb = new BaseInterval(info, this.Period == 0 ? -1 : this.Period, 0);
            qb.Session = baseItem.Session;
            qb.Separated = separated;

            if (createBar)
            {
                this.ImproveInterval(qb, buildBarsFrom);
            }

            return qb;
        }

        /// <summary>
        /// While going up, the upper bound is the newest top and the lower bound is the entry
        /// QueueLength places back in lowerItems, or its oldest entry while the list is shorter;
        /// any other direction mirrors this on the other list. Example with QueueLength 3 after
        /// closes 100, 101, 102, 103: lowerItems is [102, 101, 100, 100], so lowerBound is 100 and
        /// upperBound is 103.
        /// </summary>
        private void UpdateBounds()
        {
            if (this.direction == VolumeMode2.Up)
            {
                this.upperBound = this.upperItems[0];
                this.lowerBound = this.lowerItems.Count > this.QueueLength ? this.lowerItems[this.QueueLength] : this.lowerItems[this.lowerItems.Count - 1];
            }
            else
            {
                this.lowerBound = this.lowerItems[0];
                this.upperBound = this.upperItems.Count > this.QueueLength ? this.upperItems[this.QueueLength] : this.upperItems[this.upperItems.Count - 1];
            }
        }

        /// <summary>
        /// Handles a live quote without waiting for a base bar: the quote is appended to the last
        /// line and BuildBar tests whether the line now breaks a bound; if it does, the last line
        /// is reshaped to the returned line's open and a new line starts at its close. Quotes are
        /// dropped while HistoryState is 0, for day-bar messages and when IsQuoteAccepted rejects
        /// them.
        /// </summary>
        public override void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            if (this.HistoryState == 0)
            {
                return;
            }
            if (message is com.TalnoNor.Trading.message.InstrumentDayBarMessage)
            {
                return;
            }

            if (!this.IsQuoteAccepted(message))
            {
                return;
            }

            bool lineAdded = false;
            lock (this.SyncRoot)
            {
                var currentBar = this.BarsCount > 0 ? this.Bars[this.BarsCount - 1] : null;
                if (currentBar == null)
                {
                    // With no line yet the quote alone starts one; this path raises
                    // OnHistoryExpanded while still holding the lock, unlike the new-line path
                    // below.
                    var qb = this.CreateBar(message, this.BasePeriod);
                    this.ImproveInterval(qb, BuildStage.SuperQuoteChange);
                    this.OnHistoryExpanded(this.BarsCount - 1, this.BarsCount);
                    return;
                }

                // The result of AddMessage picks the path: a positive value asks BuildBar whether
                // a line is broken, zero applies the quote to the current line, and a negative
                // value only clears the volume below.
                int appendResult = currentBar.AddMessage(message, this.QuoteType, this.Period, this.Spread);
                if (appendResult > 0)
                {
                    // createBar is false so BuildBar does not add the line itself; the current
                    // line is reshaped first and the next line is then added with the History
                    // stage.
                    var excess = this.BuildBar(currentBar, BuildStage.SuperQuoteChange, false);
                    if (excess != null)
                    {
                        // adapt for new bar
                        double open = excess.Data[0];
                        // The reshaped line keeps its close and takes the returned line's open;
                        // high and low are the larger and smaller of the two.
                        double close = currentBar.Data[1];
                        double high = open > close ? open : close;
                        double low = open > close ? close : open;
                        currentBar.SetOhlc(open, high, low, close, 0d);
                        var qb = this.CreateBar(message, this.BasePeriod, currentBar.Data[1]);
                        this.ImproveInterval(qb, BuildStage.History);
                        lineAdded = true;
                    }
                    else
                    {
                        // add new bar
                        currentBar.SetBorders(currentBar.LeftTicks, message.cTime.Ticks);
                        currentBar.ApplyMessage(message, this.QuoteType, this.Spread, this.BasePeriod);
                        this.UpdateRightBorder();
                        this.HandleQuoteProcessed(message);
                    }
                }
                else
                {
                    if (appendResult == 0)
                    {
                        currentBar.ApplyMessage(message, this.QuoteType, this.Spread, this.BasePeriod);
                        this.UpdateRightBorder();
                        this.HandleQuoteProcessed(message);
                    }
                }

                // The last line's volume is set to zero after every quote that reaches the lock.
                currentBar.Volume = currentBar.Volume = currentBar.Volume = 0d;
            }
            // The new line is told of and the studies computed outside SyncRoot: a study computed
            // elsewhere (the chart adding it) holds its own lock while it reads the bars under SyncRoot.
            if (lineAdded)
            {
                this.OnHistoryExpanded(this.BarsCount - 1, this.BarsCount);
                this.RefreshBars(false);
                this.RefreshIndicators();
            }
        }

        /// <summary>
        /// Chooses the starting price: a Quote1Message gives its bid adjusted by Spread through
        /// BidSpread, and any other message is read as a Quote3Message and gives its Price.
        /// </summary>
        protected BaseInterval CreateBar(com.TalnoNor.Trading.message.QuoteMessage message, int period)
        {
            var quote1 = message as com.TalnoNor.Trading.message.Quote1Message;
            if (quote1 != null)
            {
                // "bid" is as close by default
                return this.CreateBar(message, period, quote1.BidSpread(this.Spread));
            }

            var quote3 = message as com.TalnoNor.Trading.message.Quote3Message;
            return this.CreateBar(message, period, quote3.Price);
        }

        /// <summary>
        /// Builds a one-quote bar with all four prices equal and a final value of 1. For a tick
        /// base (period 0) the bar gets period 1 and both borders at the quote time; otherwise the
        /// period is kept. A null message gives an empty BaseInterval.
        /// </summary>
        protected BaseInterval CreateBar(com.TalnoNor.Trading.message.QuoteMessage message, int period,
            double price)
        {
            if (message != null)
            {
                BaseInterval bi;
                double[] tmp = new double[] { message.cTime.Ticks, price, price, price, price, 1 };
                if (period == 0)
                {
                    bi = new BaseInterval(tmp, 1, 0);
                    long quoteTime = message.cTime.Ticks;
                    bi.SetBorders(quoteTime, quoteTime);
                }
                else
                {
                    bi = new BaseInterval(tmp, period, 0);
                }
                if (message.SessionFlag != null)
                {
                    bi.Session = message.SessionFlag.Value;
                }

                bi.IntervalCoef = 1;

                return bi;
            }
            else
            {
                return new BaseInterval();
            }
        }
    }

    /// <summary>
    /// Holds the line count for three-line-break charts; AdditionalKey writes it as a plain
    /// integer, which the string constructor parses back.
    /// </summary>
    public class ThreeLineBreakSettings : ChartMode
    {
        /// <summary>
        /// Количество элементов в очереди
        /// </summary>
        public int LineCount
        {
            get
            {
                return lineCount;
            }
        }

        private int lineCount = 3;

        /// <summary>
        /// A null or empty key keeps the default of 3; a key that is not an integer makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public ThreeLineBreakSettings(string additionalKey = "")
        {
            if (!string.IsNullOrEmpty(additionalKey))
            {
                this.lineCount = System.Convert.ToInt32(additionalKey);
            }
        }

        /// <summary>
        /// The count is not checked here; ThreeLineBreakSeries ignores 0 or below through its
        /// QueueLength setter.
        /// </summary>
        public ThreeLineBreakSettings(int length)
        {
            this.lineCount = length;
        }

        public override com.TalnoNor.Trading.cash.ChartDataType ChartDataType
        {
            get
            {
                return com.TalnoNor.Trading.cash.ChartDataType.ThreeLinesBreak;
            }
        }

        public override string AdditionalKey
        {
            get
            {
                return this.LineCount.ToString();
            }
        }

        /// <summary>
        /// Exposes the count as one editable "Length" property; callBack reads back the value under
        /// the same name.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                return new System.Collections.ArrayList { new Charting.DynProperty("Length", this.LineCount, 0, "property.appearance") };
            }
        }

        /// <summary>
        /// The current count is passed as the default for GetValue, and the result is cast to int.
        /// </summary>
        public override void callBack(System.Collections.ArrayList v)
        {
            this.lineCount = (int)Charting.DynProperty.GetValue(v, "Length", this.LineCount);
        }

        /// <summary>
        /// The line count is the only state, so the clone copies just that.
        /// </summary>
        public override object Clone()
        {
            return new ThreeLineBreakSettings(this.LineCount);
        }
    }

    /// <summary>
    /// Turns base bars into point-and-figure columns made of boxes of BoxSize: a column grows when
    /// price moves at least one box past its end, and an opposite column starts when price retraces
    /// reverseBoxes boxes. Completed history bars go straight through ApplyBar, while live and
    /// unfinished bars go through ProcessClassic or ProcessHighLow, which use each bar's State to
    /// redo the last step when the same base bar changes again.
    /// </summary>
    public class PointAndFigureSeries2 : ForwardingChart
    {
        #region vars
        /// <summary>
        /// Размер одного элемента
        /// </summary>
        public decimal BoxSize
        {
            get
            {
                return boxSize;
            }
        }

        /// <summary>
        /// Box size in price units: the settings' Height times Instrument.PipsSize, so Height 5
        /// with PipsSize 0.0001 gives 0.0005. A zero box size makes the decimal divisions in the
        /// rounding methods throw DivideByZeroException.
        /// </summary>
        private decimal boxSize;

        /// <summary>
        /// Number of boxes price must retrace from a column's end before an opposite column starts.
        /// </summary>
        private int reverseBoxes;

        /// <summary>
        /// Classic reads only the base bar's close; HighLow reads both ends of the base bar's
        /// range.
        /// </summary>
        private com.TalnoNor.Trading.cash.PNFStyle style = com.TalnoNor.Trading.cash.PNFStyle.HighLow;
        #endregion

        public PointAndFigureSeries2(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr, TradeHistory.QuoteCache parent,
            TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
            : base(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself)
        {
            PointAndFigureSettings pnfBarParams = new PointAndFigureSettings(timeFrameInfo.AdditionalKey);
            this.boxSize = pnfBarParams.Height * this.Instrument.PipsSize;
            this.style = pnfBarParams.Style;
            this.reverseBoxes = pnfBarParams.ReverseBoxes;
        }

        /// <summary>
        /// Completed history bars are built without the State handling; the unfinished and live
        /// bars go through ProcessBar.
        /// </summary>
        protected override void OnBaseHistoryBar(BaseInterval bi)
        {
            this.BuildFromBar(bi, BuildStage.OnHistory);
        }

        protected override void OnBaseLastUncompletedHistoryBar(BaseInterval bi)
        {
            this.ProcessBar(bi, BuildStage.OnHistory);
        }

        protected override void OnNextBaseBar(BaseInterval bi, System.DateTime quoteTime)
        {
            this.ProcessBar(bi, BuildStage.AfterLastQuote);
        }

        protected override void ModifyBaseBarOnQuote(BaseInterval bi, System.DateTime quoteTime)
        {
            this.ProcessBar(bi, BuildStage.SuperQuoteChange);
        }

        /// <summary>
        /// Returns a distance in pips with a "t" suffix, computed from the last bar's prices and
        /// GetLastValue for indexes 0 to 3. For a rising last column, close above open, it is high
        /// minus (up minus boxSize times reverseBoxes + 1); otherwise it is down plus boxSize times
        /// reverseBoxes minus low. Example: boxSize 0.0005, reverseBoxes 3, PipsSize 0.0001, up
        /// 1.2020 and high 1.2010 give 1.2010 − 1.2000 = "10t".
        /// </summary>
        public override string GetTimeToNext()
        {
            if (this.LastBar == null)
            {
                return "";
            }

            double high, low;
            if (this.style == com.TalnoNor.Trading.cash.PNFStyle.Classic)
            {
                high = low = this.LastBar.Data[1];
            }
            else
            {
                low = this.LastBar.Data[2];
                high = this.LastBar.Data[3];
            }

            double up = this.GetLastValue(2);
            double down = this.GetLastValue(3);

            double close = this.GetLastValue(1);
            double open = this.GetLastValue(0);

            int direction = close > open ? 1 : 2;
            if (direction == 1)
            {
                return string.Format("{0}t", System.Math.Round((high - (up - (double)this.boxSize * (reverseBoxes + 1))) / (double)this.Instrument.PipsSize));
            }
            else
            {
                return string.Format("{0}t", System.Math.Round((down + (double)this.boxSize * reverseBoxes - low) / (double)this.Instrument.PipsSize));
            }
        }

        /// <summary>
        /// The first column is made from one base bar with its prices rounded outward to whole
        /// boxes; later bars are applied to the last column, and AddResultBar adds a new column
        /// when ApplyBar reports a turnover. A null bar is ignored.
        /// </summary>
        private void BuildFromBar(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
        {
            if (bi == null)
            {
                return;
            }

            if (this.BarsCount == 0)
            {
                decimal high = default(decimal), low = default(decimal);
                if (this.BasePeriod == 0)
                {
                    high = low = (decimal)bi.Data[1];
                }
                else
                {
                    decimal op = (decimal)bi.Data[0];
                    decimal cl = (decimal)bi.Data[1];
                    // A non-tick base bar with equal open and close gives no direction, so no
                    // first column is made and the next base bar tries again.
                    if (op == cl)
                    {
                        return;
                    }

                    if (this.style == com.TalnoNor.Trading.cash.PNFStyle.Classic)
                    {
                        high = low = (decimal)bi.Data[1];
                    }
                    else
                    {
                        high = (decimal)bi.Data[2];
                        low = (decimal)bi.Data[3];
                    }
                }

                // Example with boxSize 0.5: a high of 10.3 becomes 10.5 and a low of 9.8 becomes
                // 9.5.
                this.RoundBounds(ref high, ref low);

                double[] data;
                // Direction comes from the base bar: rising puts the low as open and the high as
                // close, falling the other way round, and in both cases the high element is one
                // box above the rounded high.
                if (bi.Data[0] < bi.Data[1])
                {
                    data = new double[]
                        {
                            bi.LeftTicks, (double)low, (double)high, (double)(high + this.boxSize), (double)low, 0
                        };
                }
                else
                {
                    data = new double[]
                        {
                            bi.LeftTicks, (double)high, (double)low, (double)(high + this.boxSize), (double)low, 0
                        };
                }

                PointAndFigureBar point = new PointAndFigureBar(data, this.Period == 0 ? -1 : this.Period, 0);
                point.Session = bi.Session;
                point.Separated = bi.Separated;
                this.ImproveInterval(point, buildBarsFrom);

                // need to reset volume
                if (this.BasePeriod == 0)
                {
                    ((PointAndFigureBar)this.Bars[this.BarsCount - 1]).Volume = bi.Volume;
                }
            }
            else
            {
                PointAndFigureBar currentBar = this.Bars[this.BarsCount - 1] as PointAndFigureBar;
                var container = this.ApplyBar(currentBar, bi);
                this.AddResultBar(container, buildBarsFrom);
            }
        }

        /// <summary>
        /// First columns and tick bases go straight to BuildFromBar, as does the first completed
        /// live base bar while fewer than two columns exist, built with OnHistory so no events
        /// fire; the staged methods below read Bars[BarsCount - 2] and need two columns.
        /// </summary>
        private void ProcessBar(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
        {
            if (this.BarsCount == 0 || this.BasePeriod == 0)
            {
                this.BuildFromBar(bi, buildBarsFrom);
                return;
            }

            if (buildBarsFrom == BuildStage.AfterLastQuote && this.BarsCount < 2)
            {
                this.BuildFromBar(bi, BuildStage.OnHistory);
                return;
            }

            if (this.style == com.TalnoNor.Trading.cash.PNFStyle.Classic)
            {
                this.ProcessClassic(bi, buildBarsFrom);
            }
            else
            {
                this.ProcessHighLow(bi, buildBarsFrom);
            }
        }

        /// <summary>
        /// Compares a price range with the column passed in and changes that column in place: Kind
        /// JustBar means the column was extended, TurnOverAndNewBar means price reversed far enough
        /// and Bar holds the new column, and otherwise Kind is left at its default. Example rising
        /// column, boxSize 1, reverseBoxes 3, open 10, close 15: a high of 17.4 reaches 16, so the
        /// column is extended up to 17; a low of 11.6 instead reaches 12, so a new column opens at
        /// 14 and runs down to 12.
        /// </summary>
        private BarBuildResult ApplyPrices(BaseInterval currentBar, decimal high, decimal low, long rightTime,
            com.TalnoNor.Trading.cache.MainTypes session, bool separated, double volume)
        {
            BarBuildResult container = new BarBuildResult();

            separated = false;

            decimal topRounded, bottomRounded;
            decimal manualClose = (decimal)currentBar.Data[1]; // manual closing price
            decimal open = (decimal)currentBar.Data[0];
            decimal max = System.Math.Max(open, manualClose);
            decimal min = System.Math.Min(open, manualClose);
            // A column whose close equals its open is handled as falling.
            bool isAscending = manualClose > open; // contains trend

            double[] tmp = null;
            if (isAscending)
            {
                topRounded = this.RoundDown(high);
                bottomRounded = this.RoundUp(low);
                // Extension is tested first, so it wins when both ends of the range would qualify.
                if (high >= max + this.boxSize)
                {
                    // calculate a boarder of the bar
                    currentBar.SetOhlc((double)min, (double)(topRounded + this.boxSize), (double)min, (double)topRounded, 0d);
                    currentBar.SetBorders(currentBar.LeftTicks, rightTime);

                    container.Kind = PaintLayer.JustBar;

                    if (this.BasePeriod == 0)
                    {
                        // On a tick base the tick's volume is added to the column that absorbed
                        // it.
                        currentBar.Volume += volume;
                    }
                }
                else if (low <= max - this.boxSize * this.reverseBoxes || separated)
                {
                    // turn over and create a new bar
                    decimal turn = max - this.boxSize;
                    // The new falling column starts one box below the column's top and runs down
                    // to the low rounded up; its time is one tick after rightTime so it follows
                    // the column being closed.
                    tmp = new double[]
                    {
                        rightTime + 1, (double)turn, (double)bottomRounded, (double)(turn + this.boxSize), (double)bottomRounded, 0
                    };

                    // The column being reversed is closed at the base bar's right time.
                    currentBar.SetBorders(currentBar.LeftTicks, rightTime);

                    container.Kind = PaintLayer.TurnOverAndNewBar;
                }
                else
                {
                    if (this.BasePeriod == 0)
                    {
                        currentBar.Volume += volume;
                    }
                }
            }
            else
            {
                topRounded = this.RoundDown(high);
                bottomRounded = this.RoundUp(low);
                // Falling column: a low at least one box under its bottom extends it down to the
                // low rounded up.
                if (low <= min - this.boxSize)
                {
                    currentBar.SetOhlc((double)max, (double)(max + this.boxSize), (double)bottomRounded,
                        (double)bottomRounded, 0d);
                    currentBar.SetBorders(currentBar.LeftTicks, rightTime);

                    container.Kind = PaintLayer.JustBar;

                    if (this.BasePeriod == 0)
                    {
                        currentBar.Volume += volume;
                    }
                }
                else if (high >= min + this.boxSize * this.reverseBoxes || separated)
                {
                    // The new rising column starts one box above the column's bottom and runs up
                    // to the high rounded down, with its high element one box further.
                    decimal turn = min + this.boxSize;
                    tmp = new double[]
                    {
                        rightTime + 1, (double)turn, (double)topRounded, (double)(topRounded + this.boxSize), (double)turn, 0
                    };

                    currentBar.SetBorders(currentBar.LeftTicks, rightTime);

                    container.Kind = PaintLayer.TurnOverAndNewBar;
                }
                else
                {
                    if (this.BasePeriod == 0)
                    {
                        currentBar.Volume += volume;
                    }
                }
            }

            // Only a turnover creates a bar; it takes the session, separated flag and, on a tick
            // base, the volume of the base bar.
            if (tmp != null)
            {
                BaseInterval point = new BaseInterval(tmp, this.Period == 0 ? -1 : this.Period, 0);
                point.SetBorders(point.LeftTicks, rightTime);

                point.Session = session;
                point.Separated = separated;
                if (this.BasePeriod == 0)
                {
                    point.Volume = volume;
                }

                container.Bar = point;
            }

            return container;
        }

        /// <summary>
        /// Staged update shared by the HighLow style and the Left step of Classic. A column in
        /// state Left takes the base bar for the first time: an extension moves it to Right, and a
        /// turnover adds a new column marked Ready. For the other states only AfterLastQuote and
        /// SuperQuoteChange do anything.
        /// </summary>
        private void ProcessHighLow(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
        {
            PointAndFigureBar currentBar = this.Bars[this.BarsCount - 1] as PointAndFigureBar;
            if (currentBar.State == PaintStage.Left)
            {
                BarBuildResult container = this.ApplyBar(currentBar, bi);
                if (container.Kind == PaintLayer.JustBar)
                {
                    currentBar.State = PaintStage.Right;
                    return;
                }

                if (container.Kind == PaintLayer.TurnOverAndNewBar)
                {
                    this.AddResultBar(container, buildBarsFrom);
                    ((PointAndFigureBar)this.Bars[this.BarsCount - 1]).State = PaintStage.Ready;
                }

                return;
            }
            else
            {
                switch (buildBarsFrom)
                {
                    case BuildStage.AfterLastQuote:
                        // A new base bar has completed: the last column goes back to Left and the
                        // one before to Normal, and ProcessBar runs again so the column takes the
                        // new bar afresh.
                        currentBar.State = PaintStage.Left;
                        ((PointAndFigureBar)this.Bars[this.BarsCount - 2]).State = PaintStage.Normal;
                        this.ProcessBar(bi, buildBarsFrom);
                        break;

                    case BuildStage.SuperQuoteChange:
                        // A Ready column came from a turnover on this same base bar. If the
                        // previous column would now just extend, the Ready column is removed and
                        // the previous one becomes Right; if it still turns over, the base bar is
                        // also applied to the Ready column.
                        if (currentBar.State == PaintStage.Ready)
                        {
                            PointAndFigureBar prevBar = this.Bars[this.BarsCount - 2] as PointAndFigureBar;
                            var container = this.ApplyBar(prevBar, bi);
                            if (container.Kind == PaintLayer.JustBar)
                            {
                                this.RemoveLastBar();
                                prevBar.State = PaintStage.Right;
                                return;
                            }

                            if (container.Kind == PaintLayer.TurnOverAndNewBar)
                            {
                                container = this.ApplyBar(currentBar, bi);
                                return;
                            }
                        }
                        else
                        {
                            // A Right column was already extended by this base bar, so the updated
                            // bar is applied to it again.
                            if (currentBar.State == PaintStage.Right)
                            {
                                this.ApplyBar(currentBar, bi);
                                return;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Classic style works on copies rebuilt through ToValueArray from the saved Open, Close,
        /// High, Low and times, so an updated base bar is measured from the column as it stood
        /// before that bar, and the result is written back only where it holds. The blocks run in
        /// order, so a state set by one block can be handled by the next in the same call.
        /// </summary>
        private void ProcessClassic(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
        {
            PointAndFigureBar currentBar = (this.Bars[this.BarsCount - 1]) as PointAndFigureBar; // last bar
            // A newly completed base bar restarts the stages as in ProcessHighLow.
            if (buildBarsFrom == BuildStage.AfterLastQuote)
            {
                currentBar.State = PaintStage.Left;
                ((PointAndFigureBar)this.Bars[this.BarsCount - 2]).State = PaintStage.Normal;
            }

            // Ready: the previous column's saved state is tested. An extension or no change
            // removes the Ready column and makes the previous one Left, so the Left block below
            // redoes it; a turnover gives the Ready column the new column's values and right
            // border.
            if (currentBar.State == PaintStage.Ready)
            {
                PointAndFigureBar prevBar = (this.Bars[this.BarsCount - 2]) as PointAndFigureBar; // prev bar

                PointAndFigureBar copy = new PointAndFigureBar(new BaseInterval(prevBar.ToValueArray(), this.Period, 0));
                copy.SetBorders(prevBar.StartTime, prevBar.EndTime);

                bool exitWithRemoveCurrentBar = false;
                var container = this.ApplyBar(copy, bi);
                if (container.Kind == PaintLayer.JustBar)
                {
                    exitWithRemoveCurrentBar = true;
                }
                else if (container.Kind == PaintLayer.NoChange)
                {
                    exitWithRemoveCurrentBar = true;
                }
                else if (container.Kind == PaintLayer.TurnOverAndNewBar)
                {
                    currentBar.SetOhlc(container.Bar);
                    currentBar.SetBorders(currentBar.LeftTicks, container.Bar.RightTicks);
                }

                if (exitWithRemoveCurrentBar)
                {
                    this.RemoveLastBar();
                    currentBar = this.Bars[this.BarsCount - 1] as PointAndFigureBar;
                    currentBar.State = PaintStage.Left;
                }
            }

            // Right: the column is redone from its saved state. An extension copies the result
            // back and keeps Right; no change or a turnover restores the saved prices; no change
            // then sets Left, and a turnover adds a new column marked Ready.
            if (currentBar.State == PaintStage.Right)
            {
                // modify none filled bar
                PointAndFigureBar copy = new PointAndFigureBar(new BaseInterval(currentBar.ToValueArray(), this.Period, 0));
                copy.SetBorders(currentBar.StartTime, currentBar.EndTime);
                var container = this.ApplyBar(copy, bi);
                if (container.Kind == PaintLayer.JustBar)
                {
                    currentBar.SetOhlc(copy.Data[0], copy.Data[1], copy.Data[2], copy.Data[3]);
                    currentBar.SetBorders(currentBar.LeftTicks, copy.RightTicks);
                    currentBar.State = PaintStage.Right;
                }

                if (container.Kind == PaintLayer.NoChange ||
                    container.Kind == PaintLayer.TurnOverAndNewBar)
                {
                    currentBar.SetOhlc(currentBar.Open, currentBar.Close, currentBar.High, currentBar.Low);
                    currentBar.SetBorders(currentBar.StartTime, currentBar.EndTime);
                }

                if (container.Kind == PaintLayer.NoChange)
                {
                    currentBar.State = PaintStage.Left;
                }

                if (container.Kind == PaintLayer.TurnOverAndNewBar)
                {
                    this.AddResultBar(container, buildBarsFrom);
                    ((PointAndFigureBar)this.Bars[this.BarsCount - 1]).State = PaintStage.Ready;
                }
            }

            // Left: the column's prices and times are saved before ProcessHighLow changes it, so
            // later updates to the same base bar can start again from these values.
            if (currentBar.State == PaintStage.Left)
            {
                currentBar.SaveOhlc(currentBar);
                currentBar.CaptureTimes(currentBar);
                this.ProcessHighLow(bi, buildBarsFrom);
            }
        }

        /// <summary>
        /// Adds the turnover column, if any, and marks the column before it Normal. On a tick base
        /// the volume is written onto the stored bar after it is added.
        /// </summary>
        private void AddResultBar(BarBuildResult container, ForwardingChart.BuildStage buildBarsFrom)
        {
            if (container.Bar != null)
            {
                this.ImproveInterval(container.Bar, buildBarsFrom);
                ((PointAndFigureBar)this.Bars[this.BarsCount - 2]).State = PaintStage.Normal;

                if (this.BasePeriod == 0)
                {
                    ((PointAndFigureBar)this.Bars[this.BarsCount - 1]).Volume = container.Bar.Volume;
                }
            }
        }

        /// <summary>
        /// Picks the price range passed to ApplyPrices. On a tick base all values are Data[1].
        /// Otherwise the local names do not match what they hold: low takes Data[1], close takes
        /// Data[2] and high takes Data[3], so Classic passes Data[1] as both ends and HighLow
        /// passes Data[2] as high and Data[3] as low.
        /// </summary>
        private BarBuildResult ApplyBar(PointAndFigureBar currentBar, BaseInterval bi)
        {
            decimal high, low, close;
            if (this.BasePeriod == 0)
            {
                decimal op = (decimal)bi.Data[1];
                close = op;
                low = op;
                high = op;
            }
            else
            {
                low = (decimal)bi.Data[1];
                close = (decimal)bi.Data[2];
                high = (decimal)bi.Data[3];
            }

            BarBuildResult container = null;
            if (this.style == com.TalnoNor.Trading.cash.PNFStyle.Classic)
            {
                container = this.ApplyPrices(currentBar, low, low, bi.RightTicks, bi.Session, bi.Separated, bi.Volume);
            }
            else
            {
                container = this.ApplyPrices(currentBar, close, high, bi.RightTicks, bi.Session, bi.Separated, bi.Volume);
            }

            return container;
        }

        /// <summary>
        /// Moves the previous bar's right border to the new bar's left tick, stores the bar wrapped
        /// in a new PointAndFigureBar, whose State starts as Left, and raises OnHistoryExpanded and
        /// refreshes only when the stage is not OnHistory.
        /// </summary>
        protected override void ImproveInterval(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom, bool correctBorders = true)
        {
            int oldCount = this.BarsCount;
            if (this.BarsCount > 0)
            {
                BaseInterval prevBar = this.Bars[this.BarsCount - 1];
                prevBar.SetBorders(prevBar.LeftTicks, bi.LeftTicks);
            }

            PointAndFigureBar bar = new PointAndFigureBar(bi);
            this.Bars.Add(bar);
            this.BarsCount = this.Bars.Count;

            if (buildBarsFrom != BuildStage.OnHistory && oldCount != this.BarsCount)
            {
                this.OnHistoryExpanded(oldCount, this.BarsCount);
            }

            if (buildBarsFrom != BuildStage.OnHistory)
            {
                base.RefreshHistory(false);
                this.UpdateRightBorder();
            }
        }

        /// <summary>
        /// Does nothing on an empty chart; otherwise it raises the same OnHistoryExpanded event as
        /// additions, with the old count one higher than the new.
        /// </summary>
        private void RemoveLastBar()
        {
            if (this.BarsCount == 0)
            {
                return;
            }

            int oldCount = this.BarsCount;
            this.Bars.RemoveAt(this.BarsCount - 1);
            this.BarsCount = this.Bars.Count;

            this.OnHistoryExpanded(oldCount, this.BarsCount);
        }

        #region pnf methods
        /// <summary>
        /// Rounds outward: high up to the next whole box and low down to the previous one, through
        /// an int box count.
        /// </summary>
        private void RoundBounds(ref decimal high, ref decimal low)
        {
            int hc = (int)System.Math.Ceiling(high / this.boxSize);
            high = this.boxSize * hc;

            int hl = (int)System.Math.Floor(low / this.boxSize);
            low = this.boxSize * hl;
        }

        /// <summary>
        /// Rounds up to a whole box: with boxSize 0.5, 11.6 is 23.2 boxes, ceiling 24, giving 12.0.
        /// </summary>
        private decimal RoundUp(decimal val)
        {
            int count = (int)System.Math.Ceiling(val / this.boxSize);
            return this.boxSize * count;
        }

        /// <summary>
        /// Rounds down to a whole box: with boxSize 0.5, 17.4 is 34.8 boxes, floor 34, giving 17.0.
        /// </summary>
        private decimal RoundDown(decimal val)
        {
            int count = (int)System.Math.Floor(val / this.boxSize);
            return this.boxSize * count;
        }
        #endregion
    }

    /// <summary>
    /// Holds the point-and-figure settings, kept in AdditionalKey as height, style and reversal
    /// count joined by '$'; the defaults are 5, HighLow and 3.
    /// </summary>
    public class PointAndFigureSettings : ChartMode
    {
        public int Height
        {
            get
            {
                return height;
            }
        }

        public com.TalnoNor.Trading.cash.PNFStyle Style
        {
            get
            {
                return style;
            }
        }

        public int ReverseBoxes
        {
            get
            {
                return reverseBoxes;
            }
        }

        private int height = 5;

        private com.TalnoNor.Trading.cash.PNFStyle style = com.TalnoNor.Trading.cash.PNFStyle.HighLow;

        private int reverseBoxes = 3;

        public PointAndFigureSettings(int heght, com.TalnoNor.Trading.cash.PNFStyle style, int reverse)
        {
            this.height = heght;
            this.style = style;
            this.reverseBoxes = reverse;
        }

        /// <summary>
        /// A null or empty key keeps all defaults, and missing trailing parts keep theirs. Empty
        /// parts are dropped before indexing, so in "5$$3" the 3 is read in the style position.
        /// </summary>
        public PointAndFigureSettings(string additionalKey = "")
        {
            if (!string.IsNullOrEmpty(additionalKey))
            {
                string[] strArrays = additionalKey.Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (strArrays.Length != 0)
                {
                    // A part that is not an integer makes Convert.ToInt32 throw.
                    this.height = System.Convert.ToInt32(strArrays[0]);
                }

                if (strArrays.Length > 1)
                {
                    this.style = (com.TalnoNor.Trading.cash.PNFStyle)System.Enum.Parse(typeof(com.TalnoNor.Trading.cash.RenkoStyle), strArrays[1]);
                }

                if (strArrays.Length > 2)
                {
                    this.reverseBoxes = System.Convert.ToInt32(strArrays[2]);
                }
            }
        }

        public override com.TalnoNor.Trading.cash.ChartDataType ChartDataType
        {
            get
            {
                return com.TalnoNor.Trading.cash.ChartDataType.TicTac;
            }
        }

        /// <summary>
        /// The style is written as its integer value.
        /// </summary>
        public override string AdditionalKey
        {
            get
            {
                return string.Concat(this.Height.ToString(), "$", ((int)this.Style).ToString(), "$", this.ReverseBoxes.ToString());
            }
        }

        /// <summary>
        /// Three editable properties; the style property offers Classic and HighLow as its choices,
        /// and callBack reads all three back under the same names.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList arrayLists = new System.Collections.ArrayList
                {
                    new Charting.DynProperty("Height", this.Height, 0, "property.appearance"),
                    new Charting.DynProperty("Style", this.Style, 27, "property.appearance",
                        new object[] { com.TalnoNor.Trading.cash.PNFStyle.Classic,
                        com.TalnoNor.Trading.cash.PNFStyle.HighLow }),
                    new Charting.DynProperty("Reverse", this.ReverseBoxes, 0, "property.appearance")
                };
                return arrayLists;
            }
        }

        /// <summary>
        /// The current values are passed as defaults, so a property missing from the list keeps its
        /// value.
        /// </summary>
        public override void callBack(System.Collections.ArrayList v)
        {
            this.height = (int)Charting.DynProperty.GetValue(v, "Height", this.Height);
            this.style = (com.TalnoNor.Trading.cash.PNFStyle)Charting.DynProperty.GetValue(v, "Style", this.Style);
            this.reverseBoxes = (int)Charting.DynProperty.GetValue(v, "Reverse", this.ReverseBoxes);
        }

        /// <summary>
        /// The clone carries the same three values through the three-value constructor.
        /// </summary>
        public override object Clone()
        {
            return new PointAndFigureSettings(this.Height, this.Style, this.ReverseBoxes);
        }
    }

    /// <summary>
    /// Элемент результирующего графика
    /// </summary>
    internal class PointAndFigureBar : RenkoBar
    {
        /// <summary>
        /// High, Low, Open, Close, StartTime and EndTime are a saved copy kept apart from Data,
        /// filled by SaveOhlc and CaptureTimes; ProcessClassic rebuilds bars from them through
        /// ToValueArray.
        /// </summary>
        public decimal High;

        public decimal Low;

        public decimal Open;

        public decimal Close;

        public long StartTime;

        public long EndTime;

        /// <summary>
        /// Starts as Left; ProcessHighLow and ProcessClassic move it between Left, Right and Ready,
        /// and AddResultBar sets the column before a new one to Normal.
        /// </summary>
        public PaintStage State = PaintStage.Left;

        public PointAndFigureBar(BaseInterval bi) : base(bi)
        {
        }

        public PointAndFigureBar(double[] valueRec, int period, int serverOffset) : base(valueRec, period, serverOffset)
        {
        }

        public void SetOhlc(decimal open, decimal close, decimal high, decimal low)
        {
            this.SetOhlc((double)open, (double)close, (double)high, (double)low);
        }

        /// <summary>
        /// Data holds open, close, high and low at indexes 0 to 3, the same order the other SetOhlc
        /// overloads and SaveOhlc use.
        /// </summary>
        public void SetOhlc(double open, double close, double high, double low)
        {
            this.Data[0] = open;
            this.Data[1] = close;
            this.Data[2] = high;
            this.Data[3] = low;
        }

        public void SetOhlc(BaseInterval sourceFrom)
        {
            this.SetOhlc(sourceFrom.Data[0], sourceFrom.Data[1], sourceFrom.Data[2], sourceFrom.Data[3]);
        }

        public void SaveOhlc(BaseInterval bi)
        {
            this.Open = (decimal)bi.Data[0];
            this.High = (decimal)bi.Data[2];
            this.Low = (decimal)bi.Data[3];
            this.Close = (decimal)bi.Data[1];
        }

        public void CaptureTimes(BaseInterval bi)
        {
            this.StartTime = bi.LeftTicks;
            this.EndTime = bi.RightTicks;
        }

        /// <summary>
        /// Same layout as the arrays given to the BaseInterval constructor elsewhere in this file:
        /// time first, then open, close, high and low, with the final value 0.
        /// </summary>
        public double[] ToValueArray()
        {
            double[] info = { this.StartTime, (double)this.Open, (double)this.Close, (double)this.High, (double)this.Low, 0 };
            return info;
        }
    }

    /// <summary>
    /// Result of ApplyPrices: Kind says what happened, and Bar is set only for a turnover.
    /// </summary>
    internal class BarBuildResult
    {
        public PaintLayer Kind;

        public BaseInterval Bar;
    }

    /// <summary>
    /// Builds bars that each hold volumeSize of traded volume: each base bar's volume becomes one
    /// Quote3Message at its close and time and is poured into the last bar, spilling over into new
    /// bars. Nothing is built unless QuoteType is 4 and BasePeriod is 0.
    /// </summary>
    public class VolumeBarSeries : ForwardingChart
    {
        /// <summary>
        /// The default of 10 is replaced by the settings in the constructor.
        /// </summary>
        private decimal volumeSize = new System.Decimal(10);

        public VolumeBarSeries(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr, TradeHistory.QuoteCache parent,
            TimeFrameInfo timeFrameInfo, bool allowRefreshMultiCashItemHimself)
            : base(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself)
        {
            VolumeRangeSettings volumeBarsParams = new VolumeRangeSettings(timeFrameInfo.AdditionalKey);
            this.volumeSize = volumeBarsParams.Volume;
        }

        protected override void OnBaseHistoryBar(BaseInterval bi)
        {
            ProcessBar(bi, ForwardingChart.BuildStage.OnHistory, ForwardingChart.BarState.Completed);
        }

        protected override void OnNextBaseBar(BaseInterval bi, System.DateTime quoteTime)
        {
            ProcessBar(bi, ForwardingChart.BuildStage.SuperQuoteChange, ForwardingChart.BarState.Completed);
        }

        /// <summary>
        /// Returns the volume still needed to fill the last bar, or the full size before any bar
        /// exists; volumeSize 10 with a last bar at 7 gives "3".
        /// </summary>
        public override string GetTimeToNext()
        {
            if (this.BarsCount == 0)
            {
                return this.volumeSize.ToString();
            }

            BaseInterval last = this.Bars[this.BarsCount - 1];

            return (this.volumeSize - (decimal)last.Volume).ToString();
        }

        /// <summary>
        /// The same check also gates ProcessBar, so the two stay in step.
        /// </summary>
        protected override bool IsAllowLoadHistory()
        {
            return this.QuoteType == 4 && this.BasePeriod == 0;
        }

        private void ProcessBar(BaseInterval bi, BuildStage buildBarsFrom, ForwardingChart.BarState barState)
        {
            if (!this.IsAllowLoadHistory())
            {
                return;
            }

            double close = bi.Data[1];
            double volume = bi.Volume;
            var q3 = CreateQuoteMessage(close, volume, bi.LeftTicks);

            this.AddVolume(q3, buildBarsFrom);
        }

        /// <summary>
        /// Each pass puts as much of q3's size as fits into a bar and then repeats with a message
        /// for the rest. Example with volumeSize 10, a last bar at 7 and a size of 25: 3 fill that
        /// bar, two new bars take 10 each, and a last bar gets the remaining 2.
        /// </summary>
        private void AddVolume(com.TalnoNor.Trading.message.Quote3Message q3, ForwardingChart.BuildStage buildFrom)
        {
            while (q3.Size > 0)
            {
                // Получаем текущий бар
                RenkoBar point = this.BarsCount != 0 ? this.Bars[this.BarsCount - 1] as RenkoBar : null;

                // точек еще нет
                if (point == null)
                {
                    com.TalnoNor.Trading.message.Quote3Message excess = null;
                    // поделить q3 на части
                    // первая часть либо размером maxSize, либо меньше
                    // если получили, то создать на вторую часть q3 - excess, передать в созданный экземпляр

                    // Если в q3 объема больше VolumeSize, то разбиваем на 2 части
                    if ((decimal)q3.Size > this.volumeSize)
                    {
                        // The first part keeps exactly volumeSize and the rest goes into a new
                        // message with the same price and time.
                        double curr = (double)((decimal)q3.Size - this.volumeSize);
                        q3.Size = (double)this.volumeSize;
                        excess = CreateQuoteMessage(q3.Price, curr, q3.cTime.Ticks);
                    }

                    // создний бар и присвоеваем текущему
                    point = this.BuildBarFromQuote(q3, 0, buildFrom);
                    // A bar from a single message gets borders 100 ticks wide, ten microseconds,
                    // starting at the message time.
                    point.SetBorders(q3.cTime.Ticks, q3.cTime.Ticks + 100);
                    this.ApplyBuiltBar(point, buildFrom, ForwardingChart.BarState.Completed, null, true);
                    // The stored bar's volume is set directly to the size that went into it.
                    this.Bars[this.BarsCount - 1].Volume = q3.Size;

                    if (excess == null)
                    {
                        // нечего больше анализировать
                        break;
                    }

                    q3 = excess; // повторить метод для второй части разделенного q3
                }
                else
                {
                    // Only a bar holding exactly volumeSize counts as full; the comparison is done
                    // on decimals converted from the double volume.
                    if ((decimal)point.Volume == this.volumeSize)
                    {
                        // точка заполнена

                        com.TalnoNor.Trading.message.Quote3Message excess = null;
                        // поделить q3 на части
                        // первая часть либо размером maxSize, либо меньше
                        // если получили, то создать на вторую часть q3 - excess, передать в созданный экземпляр

                        // Если в q3 объема больше VolumeSize, то разбиваем на 2 части
                        if ((decimal)q3.Size > this.volumeSize)
                        {
                            double curr = (double)((decimal)q3.Size - this.volumeSize);
                            q3.Size = (double)this.volumeSize;
                            excess = CreateQuoteMessage(q3.Price, curr, q3.cTime.Ticks);
                        }

                        // оздний новый бар
                        var newPoint = this.BuildBarFromQuote(q3, 0, buildFrom);
                        newPoint.ApplyQuote(q3, this.QuoteType, 0, null);

                        // When the message is newer than the full bar's end, the full bar closes
                        // at the message time and the new bar starts there; otherwise the new bar
                        // starts at the full bar's end, so times never go backwards.
                        if (q3.cTime.Ticks > point.RightTicks)
                        {
                            point.SetBorders(point.LeftTicks, q3.cTime.Ticks);
                            newPoint.SetBorders(q3.cTime.Ticks, q3.cTime.Ticks + 100);
                        }
                        else
                        {
                            newPoint.SetBorders(point.RightTicks, point.RightTicks + 100);
                        }

                        this.ApplyBuiltBar(newPoint, buildFrom, ForwardingChart.BarState.Completed, null, true);
                        this.Bars[this.BarsCount - 1].Volume = newPoint.Volume;

                        if (excess == null)
                        {
                            // нечего больше анализировать
                            break;
                        }

                        q3 = excess; // повторить метод для второй части разделенного q3
                    }
                    else
                    {
                        com.TalnoNor.Trading.message.Quote3Message excess = null;

                        // A partial bar takes at most what it is missing, and the rest becomes the
                        // next message.
                        decimal needsize = this.volumeSize - (decimal)point.Volume;

                        // Если в q3 объема больше VolumeSize, то разбиваем на 2 части
                        if ((decimal)q3.Size > needsize)
                        {
                            double curr = (double)((decimal)q3.Size - needsize);
                            q3.Size = (double)needsize;
                            excess = CreateQuoteMessage(q3.Price, curr, q3.cTime.Ticks);
                        }

                        point.ApplyMessage(q3, this.QuoteType, null, this.BasePeriod);

                        // The right border only moves forward, to the message time.
                        if (point.RightTicks < q3.cTime.Ticks)
                        {
                            point.RightTicks = q3.cTime.Ticks;
                        }

                        if (excess == null)
                        {
                            // нечего больше анализировать
                            break;
                        }

                        q3 = excess; // повторить метод для второй части разделенного q3
                    }
                }

                // TrimHistory runs after each pass that leaves a remainder; the pass that ends the
                // loop with break skips it.
                this.TrimHistory();
            }
        }
    }
}
