/*
 * Draws a projection of where price may go after a chosen run of recent bars. A date range on the
 * chart picks the start bar, and the values from that bar up to the last bar become the pattern. A
 * worker thread then runs a backtester with a pattern calculator, which fills two lists of moves.
 * When the worker finishes, Draw shows each list's share and average size as one line above and
 * one line below the last pattern value, and each line has a button that adds a horizontal line
 * tool at that price. The UI thread and the worker share moves, pattern, calculated and
 * calculationThread, and every new calculation replaces the moves array so an older worker can
 * tell its results are out of date.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

using Charting;
// The chart's selection kinds (Charting.SelectionKind), reached through this name.
using TimeIntervalUtils = global::Charting;
// The shared text layouts (TextFormats.CenterFormat) are Localization's.
using GraphicsTools = global::Localization;
using ChartTools;
using ChartTools2;
using Backtesting;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.cache.Tools;

namespace App.CumulativeCharts
{
    public class BarPatternRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// Shared by all instances and reloaded by LoadBitmaps, which the static constructor
        /// registers as a base theme handler.
        /// </summary>
        private static Image arrowUpBitmap;
        private static Image arrowDownBitmap;
        private static Image addLineBitmap;

        private AdvancedChartControl chartControl;
        /// <summary>
        /// Set only by Draw while a result is shown; ProcessMouseDown, GetCursor and GetTooltip
        /// hit-test the mouse against them.
        /// </summary>
        private Rectangle downButtonRect;
        private Rectangle upButtonRect;
        /// <summary>
        /// Open time of the start bar, passed to dateRange.SetRange; RefreshPatterns stops early
        /// when it is negative.
        /// </summary>
        private long rangeStart;
        /// <summary>
        /// The pattern covers bar indices from startIndex up to, but not including, endIndex.
        /// </summary>
        private int startIndex;
        private int endIndex;
        private CumulativeDateRange dateRange;
        private Charting3.ChartHost barData;
        /// <summary>
        /// Index 1 holds the moves drawn above the last pattern value and index 0 the moves drawn
        /// below it. CalculateData swaps in a new array each time, and a worker compares references
        /// against it to see whether a newer run has started.
        /// </summary>
        private List<double>[] moves;
        /// <summary>
        /// Cleared at each calculation start and set only by the worker whose moves array is still
        /// the current one.
        /// </summary>
        private bool calculated;
        /// <summary>
        /// Copied from barData[i, 2] for each pattern bar; its last element is the base price for
        /// both projection lines and for the added line tools.
        /// </summary>
        private double[] pattern;
        private Font font;
        private SolidBrush textBrush;
        private Pen separatorPen;
        private Color upColor;
        private Pen upPen;
        private SolidBrush upBrush;
        private Color downColor;
        private Pen downPen;
        private SolidBrush downBrush;
        private Pen daySeparatorPen;
        /// <summary>
        /// Stored as a fraction; the Correlation property exposes it as a whole percent.
        /// </summary>
        private double correlation;
        private int predictionBars;
        private int examplesCount;
        private global::Charting.AppContext hostApplication;
        /// <summary>
        /// The running worker, aborted when a new calculation starts and cleared by the worker that
        /// finishes while still current.
        /// </summary>
        private System.Threading.Thread calculationThread;

        /// <summary>
        /// Loads the images once for the type and reloads them on every base theme change.
        /// </summary>
        static BarPatternRenderer()
        {
            LoadBitmaps();
            ThemeManager.Instance.AddBaseThemeHandler(LoadBitmaps, false);
        }
        /// <summary>
        /// The pens and brushes are built from the still-default colour fields; ThemeChanged at the
        /// end sets the real colours through the UpColor and DownColor setters, which write into
        /// these objects, so they must exist first. dateRange must also exist before Localize and
        /// ThemeChanged, because both write to it.
        /// </summary>
        public BarPatternRenderer(global::Charting.AppContext application, AdvancedChartControl chart)
        {
            correlation = 0.8;
            predictionBars = 1;
            examplesCount = 1;

            chartControl = chart;
            dateRange = new CumulativeDateRange(chartControl, new DateRangeSettings());
            dateRange.RangeChanged += new Action<double, double>(dateRange_RangeChanged);
            dateRange.Settings.keepRange = true;

            // Both entries stay null, so HasEnoughSamples is false until a worker creates the
            // lists.
            moves = new List<double>[2];

            Visible = false;
            textBrush = new SolidBrush(Color.White);
            separatorPen = new Pen(Color.White);

            downBrush = new SolidBrush(downColor);
            downPen = new Pen(downColor);

            upBrush = new SolidBrush(upColor);
            upPen = new Pen(upColor);

            daySeparatorPen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_DaySeparateColor), 1);

            Localize();
            ThemeChanged();
        }

        /// <summary>
        /// Assigning new bar data resets the range to the last five bars and recalculates.
        /// </summary>
        public Charting3.ChartHost BarData
        {
            get { return barData; }
            set
            {
                barData = value;
                RefreshPatterns();
            }
        }
        /// <summary>
        /// Both lists must exist, and together they must hold at least examplesCount moves; with
        /// examplesCount 10, counts of 4 and 5 give false. With examplesCount of at least 1, this
        /// also keeps the total above zero for the percentage in Draw.
        /// </summary>
        public bool HasEnoughSamples
        {
            get { return moves[0] != null && moves[1] != null && moves[1].Count + moves[0].Count >= examplesCount; }
        }
        /// <summary>
        /// False when there is no time frame. Because &amp;&amp; binds tighter than ||, the result
        /// is true when the data type is not the default, or when the kind is not the default and
        /// Period equals 2011.
        /// </summary>
        public bool IsChartTypeUnsupported
        {
            get
            {
                return chartControl.CurrentTimeFrame != null
                    && (chartControl.CurrentTimeFrame.ChartDataType != default(ChartDataType)
                        || chartControl.CurrentTimeFrame.GetKind() != default(TimeIntervalUtils.SelectionKind) && chartControl.CurrentTimeFrame.Period == 2011);
            }
        }

        /// <summary>
        /// Unchanged values return early; otherwise the colour goes into the existing pen and
        /// brush, so the next Draw uses it without new GDI objects.
        /// </summary>
        public Color UpColor
        {
            get { return upColor; }
            set
            {
                if (upColor == value)
                    return;

                upColor = value;
                upPen.Color = upColor;
                upBrush.Color = upColor;
            }
        }
        public Color DownColor
        {
            get { return downColor; }
            set
            {
                if (downColor == value)
                    return;

                downColor = value;
                downPen.Color = downColor;
                downBrush.Color = downColor;
            }
        }
        /// <summary>
        /// For example, 0.8 reads as 80, and setting 75 stores 0.75; the property range of -100 to
        /// 100 maps to -1 to 1.
        /// </summary>
        public int Correlation
        {
            get { return (int)Math.Round(correlation * 100); }
            set { correlation = value / 100.0; }
        }
        public global::Charting.AppContext HostApplication
        {
            get { return hostApplication; }
            set { hostApplication = value; }
        }

        /// <summary>
        /// The date range is drawn first and unclipped; the projection is drawn clipped to the
        /// window, and only once a finished result has enough samples.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            try
            {
                if (!Visible || IsChartTypeUnsupported)
                    return;

                dateRange.Draw(gr, window, windowsContainer, advParams);

                gr.SetClip(window.ClientRectangle);

                if (calculated && HasEnoughSamples)
                {
                    // Share of list 1 in percent, rounded to two places; counts of 3 and 1 give
                    // 75.00 and, below, whole = 25.00. Empty lists use 0 as their average, because
                    // Average throws on an empty sequence.
                    double samePerCent = Math.Round(100d * moves[1].Count / (moves[1].Count + moves[0].Count), 2);
                    double sameMove = moves[1].Count == 0 ? 0 : moves[1].Average();
                    double whole = 100 - samePerCent;
                    double wholeMove = moves[0].Count == 0 ? 0 : moves[0].Average();

                    // The instrument supplies PointSize; when it is not found, the clip is reset
                    // and nothing more is drawn.
                    var instrument = UserSession.Current.GetInstrumentCache().FindInstrument(barData.InstrumentDescription);
                    if (instrument == null)
                    {
                        gr.ResetClip();
                        return;
                    }

                    // Both lines start at the close time of the last bar and run to the window's
                    // width.
                    int x = (int)window.Scale.TimeToPixel((decimal)barData.GetCloseTime(endIndex), null);
                    // Each price is the last pattern value plus or minus the average move times
                    // PointSize, moved into the display mode by TransformValue and then converted
                    // to a y value. For example, last 1.2000, average 15 and PointSize 0.0001 give
                    // 1.2015 for the upper line, and an average of 10 gives 1.1990 for the lower
                    // one.
                    int sameUp = (int)window.Scale.PriceToValue(TransformValue(pattern.Last() + sameMove * instrument.PointSize));
                    int sameLow = (int)window.Scale.PriceToValue(TransformValue(pattern.Last() - wholeMove * instrument.PointSize));

                    // The average is rounded up for the label, so 14.2 shows as 15.
                    string sameStr = samePerCent.ToString("N2") + "%    " + Math.Ceiling(sameMove) + Localization2.Translate("chart.barPattern.Pips");
                    string wholeStr = whole.ToString("N2") + "%    " + Math.Ceiling(wholeMove) + Localization2.Translate("chart.barPattern.Pips");
                    // The upper label uses the wider of the two texts plus 10 pixels of padding,
                    // while the lower label uses its own width, so the two bands can differ in
                    // length.
                    int widthStr = (int)Math.Max(gr.MeasureString(sameStr, font).Width, gr.MeasureString(wholeStr, font).Width) + 10;
                    int selectHeight = font.Height + 4;

                    // The upper label sits above its line and the lower label below its line; both
                    // start font.Height to the right of x, which leaves room for the arrow.
                    Rectangle sameTextRect = new Rectangle(x + font.Height, sameUp - selectHeight, widthStr, selectHeight);
                    Rectangle wholeTextRect = new Rectangle(x + font.Height, sameLow, (int)gr.MeasureString(wholeStr, font).Width + 10, font.Height + 4);

                    // Each button is a square as tall as its label, placed just right of it.
                    upButtonRect = new Rectangle(sameTextRect.Right, sameTextRect.Top, sameTextRect.Height, sameTextRect.Height);
                    downButtonRect = new Rectangle(wholeTextRect.Right, wholeTextRect.Top, wholeTextRect.Height, wholeTextRect.Height);

                    gr.DrawLine(daySeparatorPen, x, window.ClientRectangle.Top, x, window.ClientRectangle.Bottom);

                    gr.DrawLine(upPen, x, sameUp, window.ClientRectangle.Width, sameUp);
                    gr.DrawLine(downPen, x, sameLow, window.ClientRectangle.Width, sameLow);
                    // The filled band runs from x to the button's right edge, so arrow, text and
                    // button share one background.
                    gr.FillRectangle(upBrush, new Rectangle(x, sameUp - selectHeight, upButtonRect.Right - x, selectHeight));
                    gr.DrawImageUnscaled(arrowUpBitmap, x + selectHeight / 2 - arrowUpBitmap.Width / 2, sameUp - selectHeight / 2 - arrowUpBitmap.Height / 2);
                    gr.DrawString(sameStr, font, textBrush, sameTextRect, GraphicsTools.TextFormats.CenterCenter);
                    // A one-pixel separator just left of the button, inset by one pixel at the top
                    // and two at the bottom.
                    gr.DrawLine(separatorPen, upButtonRect.Left - 1, upButtonRect.Top + 1, upButtonRect.Left - 1, upButtonRect.Bottom - 2);
                    gr.DrawImageUnscaled(addLineBitmap, upButtonRect.Left + upButtonRect.Width / 2 - addLineBitmap.Width / 2, upButtonRect.Top + upButtonRect.Height / 2 - addLineBitmap.Height / 2);

                    gr.FillRectangle(downBrush, new Rectangle(x, sameLow, downButtonRect.Right - x, selectHeight));
                    gr.DrawImageUnscaled(arrowDownBitmap, x + selectHeight / 2 - arrowUpBitmap.Width / 2, sameLow + selectHeight / 2 - arrowUpBitmap.Height / 2);
                    gr.DrawString(wholeStr, font, textBrush, wholeTextRect, GraphicsTools.TextFormats.CenterCenter);
                    gr.DrawLine(separatorPen, downButtonRect.Left - 1, downButtonRect.Top + 1, downButtonRect.Left - 1, downButtonRect.Bottom - 2);
                    gr.DrawImageUnscaled(addLineBitmap, downButtonRect.Left + downButtonRect.Width / 2 - addLineBitmap.Width / 2, downButtonRect.Top + downButtonRect.Height / 2 - addLineBitmap.Height / 2);

                }
                gr.ResetClip();
            }
            catch
            {
            }
        }

        /// <summary>
        /// In Multiply or Divide view mode, the current series' matching converter maps the price
        /// to the chart scale; any other mode returns it unchanged. Only Draw uses this, and the
        /// line tools get the raw price.
        /// </summary>
        double TransformValue(double value)
        {
            switch (chartControl.ViewSettings.Mode)
            {
                case DataMode.Multiply:
                    value = chartControl.CurrentSeries.Settings.MultiplyConverter.ToScale(value);
                    break;
                case DataMode.Divide:
                    value = chartControl.CurrentSeries.Settings.DivideConverter.ToScale(value);
                    break;
            }

            return value;
        }

        /// <summary>
        /// Does nothing while hidden or on an unsupported chart. It aborts any running worker,
        /// rebuilds the inputs on this thread, clears the old result so Draw stops showing it, and
        /// starts a new worker. For example, with 100 bars and startIndex 94, endIndex is 99 and
        /// the pattern holds bars 94 to 98.
        /// </summary>
        internal void CalculateData()
        {
            if (!Visible || IsChartTypeUnsupported)
                return;

            try
            {
                if (calculationThread != null)
                {
                    try { calculationThread.Abort(); }
                    catch { }
                }

                endIndex = barData.b.Count - 1;
                // The new array has null entries, so HasEnoughSamples is false until the new
                // worker fills it, and any older worker sees that its target is no longer current.
                moves = new List<double>[2];
                pattern = new double[endIndex - startIndex];
                for (int i = startIndex; i < endIndex; i++)
                    pattern[i - startIndex] = barData[i, 2];
                calculated = false;
                chartControl.RequestRedraw();

                // The returned thread is kept so the next call can abort it.
                calculationThread = AppHost.ThreadPoolHost.Run(new System.Threading.WaitCallback(CalculateDataThread), null);
                calculationThread.Name = "AdvancedChartBarPatternRenderer::CalculateData()";
            }
            catch
            {
            }
        }
        /// <summary>
        /// Runs on the worker. It takes the current moves array, creates both lists, and gives the
        /// calculator the pattern, list 1, list 0 and the three settings. The backtester then runs
        /// over BarData with a time window from the 1970 epoch ticks to the close time of the start
        /// bar. A redraw is requested whether or not the result is still current.
        /// </summary>
        void CalculateDataThread(object args)
        {
            try
            {
                if (barData == null)
                    return;

                // Captured before Run, so a later CalculateData that replaces moves can be
                // detected afterwards.
                List<double>[] target = moves;
                target[0] = new List<double>();
                target[1] = new List<double>();

                IndicatorPatternCalculator calc = new IndicatorPatternCalculator(pattern, target[1], target[0], correlation, predictionBars, examplesCount);

                Backtester_BarPattern backtester = new Backtester_BarPattern(hostApplication);

                backtester.Run(BarData, calc, chartControl.CurrentInstrument, chartControl.CurrentAccount, new DateTime(1970, 1, 1).Ticks, BarData.GetCloseTime(startIndex));

                // calculated is set only after Run finishes, because Draw reads moves whenever
                // calculated is true; a worker whose moves were replaced by a newer start leaves it.
                if (target == moves)
                {
                    calculationThread = null;
                    calculated = true;
                }

                chartControl.RequestRedraw();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Resets the range to the last five bars and puts the date range marker on the start bar's
        /// open time, with both ends equal. It calculates only while visible, and stops early when
        /// there are too few bars, for example five bars, which give startIndex -1.
        /// </summary>
        public void RefreshPatterns()
        {
            UpdateIndices();
            if (rangeStart < 0L || startIndex < 0 || endIndex < 0)
                return;

            dateRange.SetRange(rangeStart, rangeStart, null);

            if (!Visible)
                return;

            CalculateData();
        }
        /// <summary>
        /// Does nothing without bar data. For example, 100 bars give endIndex 99, startIndex 94 and
        /// the open time of bar 94.
        /// </summary>
        private void UpdateIndices()
        {
            if (barData == null)
                return;

            endIndex = barData.b.Count - 1;
            startIndex = endIndex - 5;
            rangeStart = barData.GetOpenTime(startIndex);
        }
        /// <summary>
        /// While hidden, the event goes to the base class. A click on either button adds a
        /// horizontal line with a price label at that button's projected price and consumes the
        /// click; any other click goes to the date range.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if(!Visible)
                return base.ProcessMouseDown(e);

            if(upButtonRect.Contains(e.Location) && calculated && HasEnoughSamples)
            {
                DrawingTool x = DrawingTool.CreateTool(DataCacheToolToolType.HorizontalLine, false);
                // The tool is linked when the chart's drawing sync mode is Linked.
                x.IsLinked = chartControl.SyncDrawingsMode == DrawingBehavior.Linked;
                x.Instrument = chartControl.CurrentInstrument?.InstrumentDescription;
                x.ChartId = chartControl.ChartID;
                x.Points[0][0] = barData.GetCloseTime(endIndex);
                // Same formula as the upper line in Draw, but with the current instrument's
                // PointSize and without TransformValue.
                x.Points[0][1] = pattern.Last() + (moves[1].Count == 0 ? 0 : moves[1].Average()) * chartControl.CurrentInstrument.PointSize;
                (x as HorizontalLineTool).ShowPriceLabel = true;
                ToolManager.Instance.AddTool(x);
                return true;
            }
            if(downButtonRect.Contains(e.Location) && calculated && HasEnoughSamples)
            {
                DrawingTool x = DrawingTool.CreateTool(DataCacheToolToolType.HorizontalLine, false);
                x.IsLinked = chartControl.SyncDrawingsMode == DrawingBehavior.Linked;
                x.Instrument = chartControl.CurrentInstrument?.InstrumentDescription;
                x.ChartId = chartControl.ChartID;
                x.Points[0][0] = barData.GetCloseTime(endIndex);
                // Same formula as the lower line in Draw, again untransformed.
                x.Points[0][1] = pattern.Last() - (moves[0].Count == 0 ? 0 : moves[0].Average()) * chartControl.CurrentInstrument.PointSize;
                (x as HorizontalLineTool).ShowPriceLabel = true;
                ToolManager.Instance.AddTool(x);
                return true;
            }

            return dateRange.ProcessMouseDown(e);
        }
        /// <summary>
        /// Returns false while hidden; otherwise the date range handles the move.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            return Visible && dateRange.ProcessMouseMove(e);
        }
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            return Visible && dateRange.ProcessMouseUp(e);
        }
        /// <summary>
        /// Forwarded to the date range whether visible or not.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            dateRange.ProcessMouseLeave(e);
        }
        /// <summary>
        /// The hand cursor shows over either button; otherwise the date range decides while
        /// visible, and the base class decides when hidden.
        /// </summary>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if(upButtonRect.Contains(e.Location) || downButtonRect.Contains(e.Location))
                return Cursors.Hand;

            return Visible && dateRange != null ? dateRange.GetCursor(e) : base.GetCursor(e);
        }
        /// <summary>
        /// Falls back to the base class when the cursor is outside an object, the object hides
        /// tooltips, or the renderer is hidden.
        /// </summary>
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            if(e.CursorInObject == null || !e.CursorInObject.ShowTooltips || !Visible)
                return base.GetTooltip(e);

            if (upButtonRect.Contains(e.Location) || downButtonRect.Contains(e.Location))
                return new ChartTooltip(Localization2.Translate("chart.BarPaternRenderer.AddLine"), TooltipTypes.TooltipAlignment.Bottom, new Rectangle());

            return dateRange != null ? dateRange.GetTooltip(e) : base.GetTooltip(e);
        }

        /// <summary>
        /// Only the new start time is used: it becomes rangeStart, FindIntervalBE maps it to
        /// startIndex, and the pattern is recalculated.
        /// </summary>
        void dateRange_RangeChanged(double from, double to)
        {
            if (barData == null)
                return;

            rangeStart = (long)from;
            startIndex = barData.FindIntervalBE((long)from);

            CalculateData();
        }

        public override void Localize()
        {
            base.Localize();

            dateRange.Header = Localization2.Translate("chart.barPattern.Name");
        }
        /// <summary>
        /// Resets the text to white, the up colour to green and the down colour to red, replacing
        /// colours chosen through callBack. It also reloads the chart font and takes the selection
        /// colour from the active theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            font = AppHost.AppContext2.GetInstance().FontList.GetChartFont();
            textBrush.Color = Color.White;
            UpColor = Color.Green;
            DownColor = Color.Red;

            dateRange.Settings.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_BarPatternSelectionColor;
        }

        /// <summary>
        /// Static, so a theme change updates the images for every instance at once.
        /// </summary>
        static void LoadBitmaps()
        {
            arrowUpBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.7x7_bar_patern_arrow_up.png", false);
            arrowDownBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.7x7_bar_patern_arrow_down.png", false);
            addLineBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.7x7_bar_patern_add_line.png", false);
        }

        /// <summary>
        /// Unsubscribing with a new delegate works, because delegates for the same method and
        /// target compare equal.
        /// </summary>
        public override void Dispose()
        {
            barData = null;

            if (dateRange != null)
            {
                dateRange.RangeChanged -= new Action<double, double>(dateRange_RangeChanged);
                dateRange = null;
            }

            textBrush.Dispose();
            separatorPen.Dispose();
            upPen.Dispose();
            upBrush.Dispose();
            downPen.Dispose();
            downBrush.Dispose();
            daySeparatorPen.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Adds six items to the base list: Visible, Correlation from -100 to 100, PredictionBars
        /// from 1 to 10, ExamplesCount from 1 to 10000, and the two line styles. Every item after
        /// Visible is enabled only while Visible is true.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList p = base.Properties;

                ChartStyles.PropertyItem properties = new ChartStyles.PropertyItem("property.BarPattern.Visible", Visible, 4, "property.BarPattern");

                properties.SortIndex = 0;
                // Lists the five items added below as dependents of Visible.
                properties.DependentNames.AddRange(new string[] { "property.BarPattern.Correlation", "property.BarPattern.PredictionBars", "property.BarPattern.ExamplesCount", "property.BarPattern.UpLine", "property.BarPattern.DownLine" });

                p.Add(properties);

                properties = new ChartStyles.PropertyItem("property.BarPattern.Correlation", Correlation, 0, "property.BarPattern");

                properties.Enabled = Visible;
                properties.SortIndex = 1;
                properties.MaxValue = 100;
                properties.MinValue = -100;
                properties.Increment = 1;

                p.Add(properties);

                properties = new ChartStyles.PropertyItem("property.BarPattern.PredictionBars", predictionBars, 0, "property.BarPattern");

                properties.Enabled = Visible;
                properties.SortIndex = 2;
                properties.MaxValue = 10;
                properties.MinValue = 1;
                properties.Increment = 1;

                p.Add(properties);

                properties = new ChartStyles.PropertyItem("property.BarPattern.ExamplesCount", examplesCount, 0, "property.BarPattern");

                properties.Enabled = Visible;
                properties.SortIndex = 3;
                properties.MaxValue = 10000;
                properties.MinValue = 1;
                properties.Increment = 1;

                p.Add(properties);

                properties = new ChartStyles.PropertyItem("property.BarPattern.UpLine", new ChartStyles.LineStyle(upPen.Color, (int)upPen.DashStyle, (int)upPen.Width), 187, "property.BarPattern");

                properties.Enabled = Visible;
                properties.SortIndex = 4;
                properties.Caption = Localization2.Translate("property.BarPattern.UpLine");

                p.Add(properties);

                properties = new ChartStyles.PropertyItem("property.BarPattern.DownLine", new ChartStyles.LineStyle(downPen.Color, (int)downPen.DashStyle, (int)downPen.Width), 187, "property.BarPattern");

                properties.Enabled = Visible;
                properties.SortIndex = 5;
                properties.Caption = Localization2.Translate("property.BarPattern.DownLine");

                p.Add(properties);

                return p;
            }
        }
        /// <summary>
        /// Reads each item back by name, skips any that are missing, and applies the values.
        /// Correlation goes through its property, so the percent becomes a fraction. Line widths
        /// are cast to float, and dash styles are applied through Utils.ApplyLineStyle. The closing
        /// CalculateData exits at once while hidden.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            try
            {
                base.callBack(properties);

                ChartStyles.PropertyItem property = ChartStyles.PropertyItem.Find(properties, "property.BarPattern.Visible");
                if (property != null)
                    Visible = (bool)property.Value;

                property = ChartStyles.PropertyItem.Find(properties, "property.BarPattern.Correlation");
                if (property != null)
                    Correlation = (int)property.Value;

                property = ChartStyles.PropertyItem.Find(properties, "property.BarPattern.PredictionBars");
                if (property != null)
                    predictionBars = (int)property.Value;

                property = ChartStyles.PropertyItem.Find(properties, "property.BarPattern.ExamplesCount");
                if (property != null)
                    examplesCount = (int)property.Value;

                property = ChartStyles.PropertyItem.Find(properties, "property.BarPattern.UpLine");
                if (property != null)
                {
                    ChartStyles.LineStyle value = property.Value as ChartStyles.LineStyle;
                    if (value != null)
                    {
                        UpColor = value.lineColor;
                        upPen.Width = (float)value.width;
                        Utils.ApplyLineStyle(upPen, value.dashStyle);
                    }
                }

                property = ChartStyles.PropertyItem.Find(properties, "property.BarPattern.DownLine");
                if (property != null)
                {
                    ChartStyles.LineStyle value = property.Value as ChartStyles.LineStyle;
                    if (value != null)
                    {
                        DownColor = value.lineColor;
                        downPen.Width = (float)value.width;
                        Utils.ApplyLineStyle(downPen, value.dashStyle);
                    }
                }

                CalculateData();
            }
            catch
            {
            }
        }

        #region Fields the code above uses

        public bool HasEnoughExperiments { get; set; }
        public bool IsCalculated { get; set; }
        public bool IsWrongTimeFrame { get; set; }

        #endregion
    }
}
