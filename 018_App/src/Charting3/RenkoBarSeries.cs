/*
 * Turns base-series bars, fed in by the ForwardingChart callbacks, into Renko bricks. The classic
 * styles work from close prices and the high/low styles from base-bar highs and lows. History bars
 * and new base bars go through BuildBars, which appends completed bricks. Quotes and the last
 * unfinished history bar go through BuildUncompletedBar, which redraws a trailing open brick.
 * Brick geometry comes from the brick size, from the reversal and continuation offsets set in the
 * constructor, and from fields holding the last trend, wick extremes and accumulated volume;
 * BefroreHistoryReload resets these before a history rebuild so old state does not shape the new
 * bricks.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using System;
using Charting;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace Charting3
{
  public class RenkoBarSeries : ForwardingChart
  {
    private decimal _brickSize;
    private RenkoStyle _renkoStyle;
    /// <summary>
    /// _extension and _inversion are percentages of a brick, read only in the constructor to derive
    /// the two offsets below.
    /// </summary>
    private decimal _extension = 100M;
    private decimal _inversion = 100M;
    private bool _showWicks;
    /// <summary>
    /// _reversalOffset and _continuationOffset shorten the move needed for a new brick against or
    /// along the last trend when positive, and lengthen it when negative. Both stay zero for the
    /// non-advanced styles.
    /// </summary>
    private decimal _reversalOffset;
    private decimal _continuationOffset;
    private bool _buildCurrentBar = true;
    private bool _newBoxOnBreak;
    /// <summary>
    /// _tvr and _tcount add up volume and a count of base updates while PriceMode is 0.
    /// AssignAccumulatedVolume moves them onto a newly closed brick when Period is 0.
    /// </summary>
    private double _tvr;
    private long _tcount;
    /// <summary>
    /// _barHigh and _barLow hold the price extremes seen since the last completed brick and supply
    /// its wicks. A high starting at zero and a low starting at MaxValue make the first Math.Max
    /// and Math.Min take the first price.
    /// </summary>
    private decimal _barHigh;
    private decimal _barLow = Decimal.MaxValue;
    /// <summary>
    /// _currentBarHigh and _currentBarLow do the same for the open brick drawn by
    /// BuildUncompletedBar. Both pairs are reset together whenever a brick completes.
    /// </summary>
    private decimal _currentBarHigh;
    private decimal _currentBarLow = Decimal.MaxValue;
    /// <summary>
    /// Direction of the latest brick appended by BuildClassicBars; it picks the thresholds in
    /// GetClassicTrend and the offset in GetOffset.
    /// </summary>
    private RenkoBarSeries.Trend2 _lastTrend;

    public RenkoBarSeries(
      InstrumentDescription instrDescr,
      QuoteCache parent,
      TimeFrameInfo timeFrameInfo,
      bool allowRefreshMultiCashItemHimself)
      : base(instrDescr, parent, timeFrameInfo, allowRefreshMultiCashItemHimself)
    {
      // Settings are parsed from the time frame's additional key, so the TimeFrameInfo fully
      // describes the series.
      RenkoSettings additionalArgs = new RenkoSettings(timeFrameInfo.AdditionalKey);
      this._brickSize = additionalArgs.BrickSize;
      this._renkoStyle = additionalArgs.Style;
      this._extension = additionalArgs.Extension;
      this._inversion = additionalArgs.Inversion;
      this._showWicks = additionalArgs.ShowWicks;
      this._buildCurrentBar = additionalArgs.BuildCurrentBar;
      this._newBoxOnBreak = additionalArgs.NewBoxOnBreak;
      if (this._renkoStyle == RenkoStyle.AdvancedClassic || this._renkoStyle == RenkoStyle.AdvancedHighLow)
      {
        // For the advanced styles each offset is the brick size minus the given percentage of it.
        // With brick 10, inversion 150 gives a reversal offset of 10 - 15 = -5, so a reversal
        // needs a 15 move. Extension 50 gives a continuation offset of 5, so a continuation needs
        // a 5 move.
        this._reversalOffset = this._brickSize - Math.Round(this._inversion / 100M * this._brickSize, MidpointRounding.AwayFromZero);
        this._continuationOffset = this._brickSize - Math.Round(this._extension / 100M * this._brickSize, MidpointRounding.AwayFromZero);
        // A percentage that rounds to zero would make the offset equal the brick and the required
        // move zero. The offset is lowered by one so at least one unit of move is still needed,
        // for example 9 for brick 10, unless the brick is 1 or less.
        if (this._reversalOffset == this._brickSize)
          this._reversalOffset = this._brickSize > Decimal.One ? this._brickSize - Decimal.One : this._brickSize;
        if (this._continuationOffset == this._brickSize)
          this._continuationOffset = this._brickSize > Decimal.One ? this._brickSize - Decimal.One : this._brickSize;
      }
      else
        this._reversalOffset = this._continuationOffset = Decimal.Zero;
      // With Period 0 the open brick is always built, whatever BuildCurrentBar says.
      if (timeFrameInfo.Period == 0)
        this._buildCurrentBar = true;
    }

    protected override void BefroreHistoryReload()
    {
      // Zero and MaxValue are the neutral starting points for the running Max and Min tracking.
      this._currentBarHigh = this._barHigh = Decimal.Zero;
      this._currentBarLow = this._barLow = Decimal.MaxValue;
      this._tvr = 0.0;
      this._tcount = 0L;
      this._lastTrend = RenkoBarSeries.Trend2.None;
    }

    protected override void OnBaseHistoryBar(BaseInterval bi)
    {
      // One finished history bar can append any number of completed bricks, including none.
      this.BuildBars(bi, ForwardingChart.BuildStage.History, ForwardingChart.BarState.Completed);
    }

    protected override void OnBaseLastUncompletedHistoryBar(BaseInterval bi)
    {
      // The last unfinished history bar only redraws the trailing open brick.
      this.UpdateCurrentBar(bi, ForwardingChart.BuildStage.History);
    }

    protected override void OnNextBaseBar(BaseInterval bi, DateTime quoteTime)
    {
      // After bricks are added for the new base bar, the last brick is stretched to the previous
      // base bar's right edge.
      this.BuildBars(bi, ForwardingChart.BuildStage.NextBar, ForwardingChart.BarState.Completed);
      if (this.PreviousBar == null)
        return;
      this.ExtendLastBar(this.PreviousBar.RightTime);
    }

    protected override void ModifyBaseBarOnQuote(BaseInterval bi, DateTime quoteTime)
    {
      // A quote redraws the open brick and stretches the last brick up to the quote time.
      this.UpdateCurrentBar(bi, ForwardingChart.BuildStage.Quote);
      this.ExtendLastBar(quoteTime);
    }

    /// <summary>
    /// Moves only the right border of the last brick, and only forward, to rightBorderTime plus 100
    /// ticks. It does nothing when Period is 0, when the time is unset or when there are no bricks.
    /// </summary>
    private void ExtendLastBar(DateTime rightBorderTime)
    {
      if (this.Period == 0 || rightBorderTime == DateTime.MinValue || this.BarsCount == 0)
        return;
      RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
      long rightTicks = lastBar.RightTicks;
      long Ticks = rightBorderTime.Ticks + 100L;
      if (Ticks <= rightTicks)
        return;
      lastBar.SetBorders(lastBar.LeftTicks, Ticks);
    }

    /// <summary>
    /// Returns, as "Nt / Mt", how far LastBar's close is from the next up and down brick levels,
    /// converted by instrument.CaclulateTicks and rounded. The levels are one full brick beyond the
    /// top and bottom of the last closed brick, with no advanced offsets. Taking CalculatePrice as
    /// adding the offset in price, a closed brick 100 to 110 with brick 10 and price 107 gives
    /// levels 120 and 90, so distances of 13 and 17 before tick conversion.
    /// </summary>
    public override string GetTimeToNext()
    {
      if (this.LastBar == null)
        return string.Empty;
      double BasePrice = this.PriceMode == 0 ? this.LastBar.Values[1] : this.LastBar.Values[1];
      double num1;
      double num2;
      if (this.BarsCount > 0)
      {
        RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
        if (lastBar == null)
          return string.Empty;
        // An open trailing brick is passed over so the levels come from the last finished one; a
        // lone open brick yields an empty string.
        if (!lastBar.IsClosed)
        {
          if (this.BarsCount == 1)
            return string.Empty;
          lastBar = this.Bars[this.BarsCount - 2] as RenkoBar;
        }
        num1 = lastBar.Values[1];
        num2 = lastBar.Values[0];
      }
      else
        return string.Empty;
      double maxCandlePrice = Math.Max(num2, num1);
      double minCandlePrice = Math.Min(num2, num1);
      Decimal num3 = this.instrument.CalculatePrice(maxCandlePrice, this._brickSize, true);
      Decimal num4 = this.instrument.CalculatePrice(minCandlePrice, -this._brickSize, true);
      Decimal privately1 = this.instrument.CaclulateTicks(BasePrice, num3 - (Decimal) BasePrice, false);
      Decimal privately2 = this.instrument.CaclulateTicks((double) num4, (Decimal) BasePrice - num4, false);
      return string.Format("{0}t / {1}t", Math.Round(privately1), Math.Round(privately2));
    }

    private void UpdateCurrentBar(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
    {
      this.BuildUncompletedBar(bi, buildBarsFrom);
    }

    /// <summary>
    /// Style value 0 and AdvancedClassic build from closes, and the two high/low styles build from
    /// highs and lows. Any other style value builds nothing.
    /// </summary>
    private void BuildBars(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom, ForwardingChart.BarState barState)
    {
      if (this._renkoStyle == 0 || this._renkoStyle == RenkoStyle.AdvancedClassic)
      {
        this.BuildClassicBars(bi, buildBarsFrom, barState);
      }
      else
      {
        if (this._renkoStyle != RenkoStyle.HighLow && this._renkoStyle != RenkoStyle.AdvancedHighLow)
          return;
        this.BuildHighLowBars(bi, buildBarsFrom, barState);
      }
    }

    /// <summary>
    /// Rebuilds the open brick, which shows where the latest price stands relative to the last
    /// closed brick. It is skipped for a null bar, and when Period is not 0 and BuildCurrentBar is
    /// off.
    /// </summary>
    private void BuildUncompletedBar(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom)
    {
      if (bi == null || this.Period != 0 && !this._buildCurrentBar)
        return;
      double close = bi.Values[1];
      // With no bricks yet, the first brick is built through BuildBars instead and marked
      // uncompleted.
      if (this.BarsCount == 0)
      {
        this.BuildBars(bi, buildBarsFrom, ForwardingChart.BarState.Uncompleted);
      }
      else
      {
        RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
        // A lone open brick has no closed brick to measure from, so it is discarded and the call
        // repeats, this time through the no-bricks path.
        if (this.BarsCount == 1 && !lastBar.IsClosed)
        {
          this.Bars.Clear();
          this.BarsCount = 0;
          this.BuildUncompletedBar(bi, buildBarsFrom);
        }
        else
        {
          // Volume and update count keep adding up while the brick stays open, and restart from
          // this bar once the last brick is closed.
          double volume = (lastBar.IsClosed ? 0.0 : lastBar.Volume) + bi.Volume;
          long Ticks = (lastBar.IsClosed ? 0L : lastBar.TickCount) + 1L;
          long Time = bi.LeftTicks + 100L;
          // The reference brick is the last closed one: the last bar if it is closed, otherwise
          // the bar before the open brick.
          Decimal num1 = (Decimal) this[this.Bars.Count - (lastBar.IsClosed ? 1 : 2), PriceType.Close];
          Decimal num2 = (Decimal) this[this.Bars.Count - (lastBar.IsClosed ? 1 : 2), PriceType.Open];
          Decimal num3 = Math.Max(num1, num2);
          Decimal num4 = Math.Min(num1, num2);
          // A brick whose close equals its open counts as Down.
          RenkoBarSeries.Trend2 trend1 = num1 > num2 ? RenkoBarSeries.Trend2.Up : RenkoBarSeries.Trend2.Down;
          // num5 is the continuation level and num6 the reversal level. With zero offsets they are
          // the reference brick's top and bottom. For an up brick 100 to 110 that means
          // continuation 110 and reversal 100, so a close of 115 gives Up, 95 gives Down and 105
          // gives None.
          Decimal num5 = trend1 != RenkoBarSeries.Trend2.Up ? this.instrument.CalculatePrice((double) num4, this._continuationOffset, true) : this.instrument.CalculatePrice((double) num3, -this._continuationOffset, true);
          Decimal num6 = trend1 != RenkoBarSeries.Trend2.Up ? this.instrument.CalculatePrice((double) num3, -this._reversalOffset, true) : this.instrument.CalculatePrice((double) num4, this._reversalOffset, true);
          Decimal num7 = Math.Max(num5, num6);
          Decimal num8 = Math.Min(num5, num6);
          RenkoBarSeries.Trend2 trend2 = RenkoBarSeries.Trend2.None;
          if ((Decimal) close <= num7 && (Decimal) close >= num8)
            trend2 = RenkoBarSeries.Trend2.None;
          else if ((Decimal) close > num7)
            trend2 = RenkoBarSeries.Trend2.Up;
          else if ((Decimal) close < num8)
            trend2 = RenkoBarSeries.Trend2.Down;
          Decimal open;
          // A move against the reference brick opens at the reversal level, and every other case
          // opens at the continuation level. In the example above, Up opens at 110 and Down at
          // 100.
          if ((trend1 != RenkoBarSeries.Trend2.Down || trend2 != RenkoBarSeries.Trend2.Up) && (trend1 != RenkoBarSeries.Trend2.Up || trend2 != RenkoBarSeries.Trend2.Down))
            open = num5;
          else
            open = num6;
          // These close extremes become the open brick's wicks when ShowWicks is on.
          this._currentBarHigh = Math.Max(this._currentBarHigh, (Decimal) close);
          this._currentBarLow = Math.Min(this._currentBarLow, (Decimal) close);
          double[] valueRec;
          // Inside the band the open brick is drawn flat at the close, showing only its wicks.
          if (trend2 == RenkoBarSeries.Trend2.None)
          {
            valueRec = new double[6]
            {
              Time,
              close,
              close,
              (double) (this._showWicks ? this._currentBarHigh : (Decimal) close),
              (double) (this._showWicks ? this._currentBarLow : (Decimal) close),
              0.0
            };
          }
          else if (trend2 == RenkoBarSeries.Trend2.Up)
          {
            Decimal num9 = open;
            Decimal num10 = (Decimal) close;
            Decimal num11 = this._showWicks ? this._currentBarHigh : num10;
            // For an up brick the low wick shows only when prices dipped below its open; the high
            // wick is the top extreme.
            Decimal num12 = !this._showWicks || !(this._currentBarLow < num9) ? num9 : this._currentBarLow;
            valueRec = new double[6]
            {
              Time,
              (double) num9,
              (double) num10,
              (double) num11,
              (double) num12,
              0.0
            };
          }
          else if (trend2 == RenkoBarSeries.Trend2.Down)
          {
            Decimal num9 = open;
            Decimal num10 = (Decimal) close;
            // This mirrors the up case: the high wick shows only when prices rose above the open.
            Decimal num11 = !this._showWicks || !(this._currentBarHigh > num9) ? num9 : this._currentBarHigh;
            Decimal num12 = this._showWicks ? this._currentBarLow : num10;
            valueRec = new double[6]
            {
              Time,
              (double) num9,
              (double) num10,
              (double) num11,
              (double) num12,
              0.0
            };
          }
          else
          {
            valueRec = new double[6]
            {
              Time,
              close,
              close,
              (double) (this._showWicks ? this._currentBarHigh : (Decimal) close),
              (double) (this._showWicks ? this._currentBarLow : (Decimal) close),
              0.0
            };
          }
          // The open brick is stamped 100 ticks after the base bar's left edge. It is always
          // applied as a quote-stage uncompleted bar, whichever stage called this method.
          BaseInterval level = this.CreateBar(Time, valueRec, bi.Session);
          this.ApplyBuiltBar(level, ForwardingChart.BuildStage.Quote, ForwardingChart.BarState.Uncompleted, bi, true);
          this.SetUncompletedVolume(volume, Ticks);
        }
      }
    }

    /// <summary>
    /// Appends completed bricks from one base bar's close, one for each threshold the close passes.
    /// closedCount is taken first so AssignAccumulatedVolume can tell whether any brick was added.
    /// </summary>
    private void BuildClassicBars(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom, ForwardingChart.BarState barState)
    {
      if (bi == null)
        return;
      int closedCount = this.GetClosedBarCount();
      try
      {
        // When PriceMode is not 0, a NextBar call works on PreviousBar instead of the bar passed
        // in.
        if (buildBarsFrom == ForwardingChart.BuildStage.NextBar && this.PriceMode != 0 && this.PreviousBar != null)
          bi = this.PreviousBar;
        long Time = bi.LeftTicks;
        double ailf = bi.Volume;
        double open;
        double close;
        // In PriceMode 0 only the close is used, and each call adds to the volume and update count
        // for the next brick.
        if (this.PriceMode == 0)
        {
          open = close = bi.Values[1];
        }
        else
        {
          open = bi.Values[0];
          close = bi.Values[1];
        }
        if (this.PriceMode == 0)
        {
          this._tvr += ailf;
          ++this._tcount;
        }
        // The first brick, or a replacement for a lone open brick, is a single brick ending at the
        // close. Its open is CalculatePrice of the close with a negative brick size when the base
        // bar rose and a positive one otherwise. In PriceMode 0 open equals close, so the positive
        // size is always used.
        if (this.Bars.Count == 0 || this.Bars.Count == 1 && !((RenkoBar) this.Bars[0]).IsClosed)
        {
          int direction = open < close ? -1 : 1;
          Decimal num2 = this.instrument.CalculatePrice(close, this._brickSize * direction, true);
          Decimal num3 = (Decimal) close;
          Decimal num4 = Math.Max(num2, num3);
          Decimal num5 = Math.Min(num2, num3);
          double[] valueRec = new double[6]
          {
            Time,
            (double) num2,
            (double) num3,
            (double) num4,
            (double) num5,
            0.0
          };
          this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi.Session), buildBarsFrom, barState, bi, true);
          this.AssignAccumulatedVolume(closedCount);
        }
        else
        {
          // Each pass measures the close against the latest closed brick, appends one brick if a
          // threshold is broken, then repeats from that brick, and stops when none is broken.
          // Example, classic style, brick 10, last up brick 100 to 110, close 131: bricks 110-120
          // and 120-130 are added, then 131 falls short of 140 and the loop stops.
          while (true)
          {
            RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
            if (!lastBar.IsClosed)
              lastBar = this.Bars[this.BarsCount - 2] as RenkoBar;
            Decimal num2 = (Decimal) lastBar.Values[1];
            Decimal num3 = (Decimal) lastBar.Values[0];
            Decimal num4 = Math.Max(num2, num3);
            Decimal num5 = Math.Min(num2, num3);
            RenkoBarSeries.Trend2 trend = this.GetClassicTrend((Decimal) close, num4, num5);
            Decimal num6 = this.GetOffset(trend);
            this._barHigh = Math.Max(this._barHigh, (Decimal) close);
            this._barLow = Math.Min(this._barLow, (Decimal) close);
            // An up brick runs from max minus offset to max plus brick minus offset, so it is
            // always one brick tall. With a reversal offset of -5 after a down brick 100 to 110,
            // it spans 115 to 125.
            if (trend == RenkoBarSeries.Trend2.Up)
            {
              num5 = this.instrument.CalculatePrice((double) num4, -num6, true);
              num4 = this.instrument.CalculatePrice((double) num4, this._brickSize - num6, true);
              Decimal num7 = this._showWicks && this._barLow < num5 ? this._barLow : num5;
              double[] valueRec = new double[6]
              {
                Time,
                (double) num5,
                (double) num4,
                (double) num4,
                (double) num7,
                0.0
              };
              this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi.Session), buildBarsFrom, barState, bi, true);
            }
            else if (trend == RenkoBarSeries.Trend2.Down)
            {
              // A down brick mirrors this downward from the reference minimum, with its high wick
              // shown only above its open.
              num4 = this.instrument.CalculatePrice((double) num5, num6, true);
              num5 = this.instrument.CalculatePrice((double) num5, num6 - this._brickSize, true);
              Decimal num7 = this._showWicks && this._barHigh > num4 ? this._barHigh : num4;
              double[] valueRec = new double[6]
              {
                Time,
                (double) num4,
                (double) num5,
                (double) num7,
                (double) num5,
                0.0
              };
              this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi.Session), buildBarsFrom, barState, bi, true);
            }
            else
            {
              // Without a break, the finished bricks receive the accumulated volume. With Period
              // 0, a NextBar call also redraws the open brick.
              this.AssignAccumulatedVolume(closedCount);
              if (this.Period == 0 && buildBarsFrom == ForwardingChart.BuildStage.NextBar)
                this.UpdateCurrentBar(bi, buildBarsFrom);
              return;
            }
            // After each brick the wick extremes restart and its direction becomes the last trend.
            // The next brick's time moves on by 100 ticks, so bricks built from one base bar keep
            // distinct, increasing times.
            this._currentBarHigh = this._barHigh = Decimal.Zero;
            this._currentBarLow = this._barLow = Decimal.MaxValue;
            this._lastTrend = trend;
            Time += 100L;
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Gives the volume and update count gathered since the last brick to the newest brick. This
    /// happens only for Period 0, only when the bar count differs from oldCount and only when the
    /// newest bar is closed; the totals then restart at zero. When one base bar adds several
    /// bricks, the whole total goes to the last of them.
    /// </summary>
    private void AssignAccumulatedVolume(int oldCount)
    {
      if (this.Period != 0 || this.BarsCount == 0 || oldCount == this.BarsCount)
        return;
      RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
      if (lastBar == null || !lastBar.IsClosed)
        return;
      lastBar.Volume = this._tvr;
      lastBar.TickCount = this._tcount;
      this._tvr = this._tcount = 0L;
    }

    /// <summary>
    /// Writes the running volume and count onto the open brick; it acts only for Period 0 and only
    /// when the last bar is open.
    /// </summary>
    private void SetUncompletedVolume(double volume, long ticks)
    {
      if (this.Period != 0 || this.BarsCount == 0)
        return;
      RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
      if (lastBar == null || lastBar.IsClosed)
        return;
      lastBar.Volume = volume;
      lastBar.TickCount = ticks;
    }

    /// <summary>
    /// Returns the reversal offset when trend opposes _lastTrend, and the continuation offset
    /// otherwise, including when either of them is None.
    /// </summary>
    private Decimal GetOffset(RenkoBarSeries.Trend2 trend)
    {
      Decimal num = this._continuationOffset;
      if (this._lastTrend == RenkoBarSeries.Trend2.Down && trend == RenkoBarSeries.Trend2.Up || this._lastTrend == RenkoBarSeries.Trend2.Up && trend == RenkoBarSeries.Trend2.Down)
        num = this._reversalOffset;
      return num;
    }

    /// <summary>
    /// Decides whether the close breaks up past the reference brick, down past it, or neither.
    /// Against the last trend the distance is the brick minus the reversal offset, along it the
    /// brick minus the continuation offset, and with no trend yet a full brick each way. Up is
    /// tested first.
    /// </summary>
    private RenkoBarSeries.Trend2 GetClassicTrend(
      Decimal baseClose,
      Decimal lastRenkoBarMax,
      Decimal lastRenkoBarMin)
    {
      RenkoBarSeries.Trend2 trend = RenkoBarSeries.Trend2.None;
      if (this._lastTrend == RenkoBarSeries.Trend2.Down)
      {
        if (this.IsBreak(baseClose, this.instrument.CalculatePrice((double) lastRenkoBarMax, this._brickSize - this._reversalOffset, true)))
          trend = RenkoBarSeries.Trend2.Up;
        else if (this.IsBreak(this.instrument.CalculatePrice((double) lastRenkoBarMin, -(this._brickSize - this._continuationOffset), true), baseClose))
          trend = RenkoBarSeries.Trend2.Down;
      }
      else if (this._lastTrend == RenkoBarSeries.Trend2.Up)
      {
        if (this.IsBreak(baseClose, this.instrument.CalculatePrice((double) lastRenkoBarMax, this._brickSize - this._continuationOffset, true)))
          trend = RenkoBarSeries.Trend2.Up;
        else if (this.IsBreak(this.instrument.CalculatePrice((double) lastRenkoBarMin, -(this._brickSize - this._reversalOffset), true), baseClose))
          trend = RenkoBarSeries.Trend2.Down;
      }
      else if (this.IsBreak(baseClose, this.instrument.CalculatePrice((double) lastRenkoBarMax, this._brickSize, true)))
        trend = RenkoBarSeries.Trend2.Up;
      else if (this.IsBreak(this.instrument.CalculatePrice((double) lastRenkoBarMin, -this._brickSize, true), baseClose))
        trend = RenkoBarSeries.Trend2.Down;
      return trend;
    }

    /// <summary>
    /// Appends completed bricks from one base bar's high and low, so a single bar can add bricks in
    /// both directions. With Period 0 one price stands for open, high, low and close.
    /// </summary>
    private void BuildHighLowBars(BaseInterval bi, ForwardingChart.BuildStage buildBarsFrom, ForwardingChart.BarState barState)
    {
      if (bi == null)
        return;
      BaseInterval bi1;
      if (buildBarsFrom == ForwardingChart.BuildStage.NextBar && this.PriceMode != 0 && this.PreviousBar != null)
        bi1 = this.PreviousBar;
      else
        bi1 = bi;
      long Time = bi1.LeftTicks;
      double ailf = bi1.Volume;
      int closedCount = this.GetClosedBarCount();
      Decimal close;
      Decimal open;
      Decimal high;
      Decimal low;
      if (this.Period == 0)
      {
        Decimal price = (Decimal) bi1.Values[1];
        low = price;
        high = price;
        open = price;
        close = price;
      }
      else
      {
        close = (Decimal) bi1.Values[1];
        open = (Decimal) bi1.Values[0];
        high = (Decimal) bi1.Values[2];
        low = (Decimal) bi1.Values[3];
      }
      // Volume is added before the zero-price check, so a bar skipped for a zero open or close
      // still counts toward the next brick's totals.
      if (this.PriceMode == 0)
      {
        this._tvr += ailf;
        ++this._tcount;
      }
      if (!(open != Decimal.Zero) || !(close != Decimal.Zero))
        return;
      // The first brick is built from the close, as in BuildClassicBars.
      if (this.Bars.Count == 0 || this.Bars.Count == 1 && !((RenkoBar) this.Bars[0]).IsClosed)
      {
        int direction = open < close ? -1 : 1;
        Decimal num7 = this.instrument.CalculatePrice((double) close, this._brickSize * direction, true);
        Decimal num8 = close;
        Decimal num9 = Math.Max(num7, num8);
        Decimal num10 = Math.Min(num7, num8);
        double[] valueRec = new double[6]
        {
          Time,
          (double) num7,
          (double) num8,
          (double) num9,
          (double) num10,
          0.0
        };
        this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi1.Session), buildBarsFrom, barState, bi, true);
        this.AssignAccumulatedVolume(closedCount);
      }
      else
      {
        // GetHighLowTrend returns only Up or None. Up makes the down pass run before the up pass;
        // None runs the up pass first and the down pass after it.
        RenkoBarSeries.Trend2 trend = this.GetHighLowTrend(open, high, low, buildBarsFrom);
        this._barHigh = Math.Max(this._barHigh, high);
        this._barLow = Math.Min(this._barLow, low);
        // num9 and num10 start as the top and bottom of the latest closed brick and follow the
        // newest brick as the loops append.
        RenkoBar lastBar = this.Bars[this.BarsCount - 1] as RenkoBar;
        if (!lastBar.IsClosed)
          lastBar = this.Bars[this.BarsCount - 2] as RenkoBar;
        Decimal num7 = (Decimal) lastBar.Values[1];
        Decimal num8 = (Decimal) lastBar.Values[0];
        Decimal num9 = Math.Max(num7, num8);
        Decimal num10 = Math.Min(num7, num8);
        Decimal offset = this.GetOffsetFromLastClosed(RenkoBarSeries.Trend2.Down);
        // Down bricks form while the low reaches one brick minus offset below the current bottom.
        // Each new brick spans from bottom plus offset down to bottom plus offset minus brick.
        while (trend == RenkoBarSeries.Trend2.Up && this.IsBreak(this.instrument.CalculatePrice((double) num10, offset - this._brickSize, true), low))
        {
          offset = this.GetOffsetFromLastClosed(RenkoBarSeries.Trend2.Down);
          num9 = this.instrument.CalculatePrice((double) num10, offset, true);
          num10 = this.instrument.CalculatePrice((double) num10, offset - this._brickSize, true);
          // The high wick uses the extreme seen since the last brick, and only when it is above
          // the brick's top.
          Decimal num12 = this._showWicks && this._barHigh > num9 ? this._barHigh : num9;
          double[] valueRec = new double[6]
          {
            Time,
            (double) num9,
            (double) num10,
            (double) num12,
            (double) num10,
            0.0
          };
          this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi1.Session), buildBarsFrom, barState, bi, true);
          // Each new brick is stamped 100 ticks later, and the wick extremes restart.
          Time += 100L;
          this._currentBarHigh = this._barHigh = Decimal.Zero;
          this._currentBarLow = this._barLow = Decimal.MaxValue;
        }
        offset = this.GetOffsetFromLastClosed(RenkoBarSeries.Trend2.Up);
        // Up bricks form while the high reaches brick minus offset above the current top. In the
        // classic style with brick 10, a top of 110 and a high of 127 give one brick 110 to 120,
        // because 127 is short of 130.
        while (this.IsBreak(high, this.instrument.CalculatePrice((double) num9, this._brickSize - offset, true)))
        {
          offset = this.GetOffsetFromLastClosed(RenkoBarSeries.Trend2.Up);
          num10 = this.instrument.CalculatePrice((double) num9, -offset, true);
          num9 = this.instrument.CalculatePrice((double) num9, this._brickSize - offset, true);
          Decimal num13 = this._showWicks && this._barLow < num10 ? this._barLow : num10;
          double[] valueRec = new double[6]
          {
            Time,
            (double) num10,
            (double) num9,
            (double) num9,
            (double) num13,
            0.0
          };
          this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi1.Session), buildBarsFrom, barState, bi, true);
          Time += 100L;
          this._currentBarHigh = this._barHigh = Decimal.Zero;
          this._currentBarLow = this._barLow = Decimal.MaxValue;
        }
        offset = this.GetOffsetFromLastClosed(RenkoBarSeries.Trend2.Down);
        // This trailing down pass runs only when the bar was not judged rising, and starts from
        // the top and bottom left by the up pass.
        while (trend != RenkoBarSeries.Trend2.Up && this.IsBreak(this.instrument.CalculatePrice((double) num10, offset - this._brickSize, true), low))
        {
          offset = this.GetOffsetFromLastClosed(RenkoBarSeries.Trend2.Down);
          num9 = this.instrument.CalculatePrice((double) num10, offset, true);
          num10 = this.instrument.CalculatePrice((double) num10, offset - this._brickSize, true);
          Decimal num13 = this._showWicks && this._barHigh > num9 ? this._barHigh : num9;
          double[] valueRec = new double[6]
          {
            Time,
            (double) num9,
            (double) num10,
            (double) num13,
            (double) num10,
            0.0
          };
          this.ApplyBuiltBar(this.CreateBar(Time, valueRec, bi1.Session), buildBarsFrom, barState, bi, true);
          Time += 100L;
          this._currentBarHigh = this._barHigh = Decimal.Zero;
          this._currentBarLow = this._barLow = Decimal.MaxValue;
        }
        // Accumulated volume goes to the newest brick, and with Period 0 a NextBar call then
        // redraws the open brick from this bar.
        this.AssignAccumulatedVolume(closedCount);
        if (this.Period == 0 && buildBarsFrom == ForwardingChart.BuildStage.NextBar)
          this.BuildUncompletedBar(bi1, buildBarsFrom);
      }
    }

    /// <summary>
    /// Judges whether the base bar moved up compared with PreviousBar at the History stage or
    /// BeforePreviousBar otherwise. With Period 0 it checks whether the open is above that bar's
    /// close; otherwise it checks whether high plus low is larger, meaning a higher midpoint.
    /// Anything else, including a missing reference bar, gives None, and Down is never returned.
    /// </summary>
    private RenkoBarSeries.Trend2 GetHighLowTrend(Decimal baseOpen, Decimal baseHigh, Decimal baseLow, ForwardingChart.BuildStage buildBarsFrom)
    {
      RenkoBarSeries.Trend2 trend = RenkoBarSeries.Trend2.None;
      BaseInterval lastRenkoBar = buildBarsFrom == ForwardingChart.BuildStage.History ? this.PreviousBar : this.BeforePreviousBar;
      if (lastRenkoBar != null)
      {
        if (this.Period == 0)
        {
          if (baseOpen > (Decimal) lastRenkoBar.Values[1])
            trend = RenkoBarSeries.Trend2.Up;
        }
        else
        {
          Decimal num1 = (Decimal) lastRenkoBar.Values[2];
          Decimal num2 = (Decimal) lastRenkoBar.Values[3];
          if (baseHigh + baseLow > num1 + num2)
            trend = RenkoBarSeries.Trend2.Up;
        }
      }
      return trend;
    }

    /// <summary>
    /// Works like GetOffset, but takes the previous direction from the newest closed RenkoBar (up
    /// when its open is below its close, else down) instead of from _lastTrend. It returns zero
    /// when no closed brick exists.
    /// </summary>
    private Decimal GetOffsetFromLastClosed(RenkoBarSeries.Trend2 trend)
    {
      if (this.BarsCount == 0)
        return Decimal.Zero;
      RenkoBar lastClosed = null;
      for (int index = this.BarsCount - 1; index >= 0; --index)
      {
        RenkoBar bar = this.Bars[index] as RenkoBar;
        if (bar != null && bar.IsClosed)
        {
          lastClosed = bar;
          break;
        }
      }
      if (lastClosed == null)
        return Decimal.Zero;
      double close = lastClosed.Values[1];
      RenkoBarSeries.Trend2 lastTrend = lastClosed.Values[0] < close ? RenkoBarSeries.Trend2.Up : RenkoBarSeries.Trend2.Down;
      Decimal num = this._continuationOffset;
      if (lastTrend == RenkoBarSeries.Trend2.Down && trend == RenkoBarSeries.Trend2.Up || lastTrend == RenkoBarSeries.Trend2.Up && trend == RenkoBarSeries.Trend2.Down)
        num = this._reversalOffset;
      return num;
    }

    /// <summary>
    /// Builds a bar 100 ticks wide starting at dt; Period 0 is passed on as period -1.
    /// </summary>
    private BaseInterval CreateBar(long dt, double[] data, MainTypes session)
    {
      BaseInterval bar = new BaseInterval(data, this.Period == 0 ? -1 : this.Period, 0);
      bar.SetBorders(dt, dt + 100L);
      bar.Session = session;
      return bar;
    }

    /// <summary>
    /// Maps style and wick setting to a localization key number. Each style has an even number
    /// without wicks and the next odd number with wicks, and any unlisted style shares Classic's 0
    /// and 1.
    /// </summary>
    public static string GetStyleShortName(RenkoStyle style, bool showWicks)
    {
      int propertyRenkoStyleId = 0;
      switch (style)
      {
        case RenkoStyle.HighLow:
          propertyRenkoStyleId = showWicks ? 3 : 2;
          break;
        case RenkoStyle.AdvancedClassic:
          propertyRenkoStyleId = showWicks ? 5 : 4;
          break;
        case RenkoStyle.AdvancedHighLow:
          propertyRenkoStyleId = showWicks ? 7 : 6;
          break;
        case RenkoStyle.Classic:
        default:
          propertyRenkoStyleId = showWicks ? 1 : 0;
          break;
      }
      return Localization2.Translate("property.RenkoStyleShort." + propertyRenkoStyleId.ToString());
    }

    /// <summary>
    /// The bar count, minus one when the last brick is still open.
    /// </summary>
    private int GetClosedBarCount()
    {
      int count = this.BarsCount;
      if (this.BarsCount != 0 && !((RenkoBar) this.Bars[this.BarsCount - 1]).IsClosed)
        --count;
      return count;
    }

    /// <summary>
    /// Tells whether a reaches b. Equality counts unless NewBoxOnBreak is set, which then needs a
    /// strict excess. Callers pass the price first for upward tests and the threshold first for
    /// downward ones.
    /// </summary>
    private bool IsBreak(Decimal a, Decimal b)
    {
      return !this._newBoxOnBreak ? a >= b : a > b;
    }

    private enum Trend2
    {
      None,
      Up,
      Down,
    }
  }
}
