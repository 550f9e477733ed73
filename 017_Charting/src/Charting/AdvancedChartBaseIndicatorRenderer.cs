/*
 * Base for renderers that each draw one indicator on the chart. The constructor gives the renderer
 * a new id and keeps the chart. For a separate window, it stores the current window count in _line
 * as the renderer's window index. UseInAutoscale reads and writes the FitIndicators flag of the
 * window at that index. DrawCurve walks the visible bars from the last one leftwards and turns
 * indicator values into pixel points. It passes runs of valid points to DrawCurveSegments, which
 * splits them by colour into polylines. AddValuePlate adds the value at the last bar to the
 * window's labels as a left plate, with text from FormatPlateText.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.commons.options;
using com.TalnoNor.Trading.common;
// The renderers' ids come from the program's id factory.
using StringHelper = Infrastructure.GuidFactory;

namespace Charting
{
    [AdvancedControls.ComponentName("AdvancedChartBaseIndicatorRenderer")]
    public abstract partial class AdvancedChartBaseIndicatorRenderer : ChartIndicatorBase, ITooltipable
    {
        /// <summary>
        /// Backing field for Guid, filled once in the constructor from the id factory.
        /// </summary>
        protected string _guid;

        public string Guid
        {
            get { return _guid; }
            private set { _guid = value; }
        }

        public string Text
        {
            get { return Indicator?.Name;}
        }

        protected AdvancedChartBaseIndicatorRenderer(AdvancedChartControl chart, bool isSeparateWindow)
            :base()
        {
            _active = true;
            Guid = StringHelper.NewGuid();
            _colorTradeChart = chart;
            // A separate window gets the index equal to the window count at construction, one past
            // the last existing window. Otherwise _line keeps the value it has after the base
            // constructor.
            if (isSeparateWindow)
            {
                _line = chart.WindowManager.Windows.Count;
            }
        }

        public override bool UseInAutoscale
        {
            get
            {
                if (_skipDraw)
                {
                    return false;
                }
                // An index past the window list, for example a window not yet created, counts as
                // not autoscaled rather than indexing out of range.
                if (_colorTradeChart.WindowManager.Windows.Count <= _line)
                {
                    return false;
                }
                return _colorTradeChart.WindowManager.Windows[_line].AutoscaleOptions.FitIndicators;
            }
            set { _colorTradeChart.WindowManager.Windows[_line].AutoscaleOptions.FitIndicators = value; }
        }

        public bool ShowPropertiesScreen(ChartStyles.ScreenContext context, AdvancedChartControl chart)
        {
            // The dialog gets the renderer's Properties, the renderer itself as caller, and
            // permission to reset to defaults. Its result is unboxed as bool.
            var param = new Hashtable();
            param["Properties"] = this.Properties;
            param["caller"] = this;
            param["allowResetToDefault"] = true;
            return (bool)context.ShowScreen(ChartStyles.ScreenTypes.INDICATOR_PROPERTY_DIALOG, param); 
        }

        public override void Dispose()
        {
            // The chart reference is dropped before the base disposes. After this, members that go
            // through _colorTradeChart have no chart to reach.
            _colorTradeChart = null;
            base.Dispose();
        }

        /// <summary>
        /// Рисует кривую
        /// </summary>
        /// <param name="indicatorIsSelected">Выбран ли индикатор в настройках гарфика</param>
        protected static void DrawCurve(Graphics gr, global::TradeHistory.IDoubleVector arraypoint, bool indicatorIsSelected, ChartWindow window, bool isSeparateWindow, ChartSeries2 cashItemSeries, int drawBegin, double emptyValue, int width, int chcolor, int chstyle, bool UseRound, bool mergeLineParts, CommonVectorStorage markersVector, ValueConverter converter = null)
        {
            // Nothing is drawn without a graphics object or with a null or empty vector.
            if (gr == null || arraypoint == null || arraypoint.Length == 0)
            {
                return;
            }

            // A VectorBase carries an Offset that shifts bar numbers before the series lookup, for
            // example Offset 5 makes bar 100 read series index 95. Other vectors use no shift.
            var array = arraypoint as global::TradeHistory.VectorBase;
            int arraypointShiftIndex = array?.Offset ?? 0;

            var curvePoints = new List<CurvePoint>();

            // Bars run from LastBar down to LastBar - VisibleBarCount inclusive. For example,
            // LastBar 200 and VisibleBarCount 50 visit bars 200 to 150, which is 51 bars.
            int MinVisibleOffset = (int)(window.LastBar);
            int mi = (int)(window.LastBar - window.VisibleBarCount);

            // Right is the left edge of the current bar's slot. It starts one bar width in from
            // the client right edge and moves left by ScaleX for every bar, drawn or not, so x
            // stays aligned with the bar.
            double Right = window.ClientRectangle.Right - window.ScaleX;

            // Half a bar, added to Right so each point sits at the centre of its bar.
            double hs = window.ScaleX / 2;

            for (int i = MinVisibleOffset; i >= mi; i--)
            {
                int j = cashItemSeries.GetIndex(i - arraypointShiftIndex, CompareMode.Exact);

                var val = arraypoint[j];

                // A marker colour set for this index takes over from the indicator colour chcolor,
                // so the curve can change colour bar by bar.
                Color color = j >= 0 && markersVector != null && j < markersVector.GetCount() && markersVector.GetColor(j) != Color.Empty ? markersVector.GetColor(j) : Color.FromArgb(chcolor);

                // A value is plotted only if it meets all of these conditions: a found index
                // inside the vector, not before drawBegin, positive unless drawn in a separate
                // window, of magnitude below Int32.MaxValue, and not emptyValue. For example, a 0
                // in the main window leaves a gap.
                if (j < arraypoint.Length && j >= drawBegin && j != -1 && (val > 0 || isSeparateWindow) && Math.Abs(val) < Int32.MaxValue && val != emptyValue)
                {
                    // The optional converter maps the value onto the window's scale before it is
                    // turned into a pixel y.
                    if (converter != null)
                    {
                        val = converter.ToScale(val);
                    }
                    var y = window.Converter.PriceToValue(val);
                    // A value the window cannot place is skipped without breaking the run. Because
                    // continue bypasses the shared decrement at the loop's end, Right is moved
                    // here.
                    if (double.IsNaN(y))
                    {
                        Right -= window.ScaleX;
                        continue;
                    }

                    var newPoint = new PointF((float)(Right + hs), (float)(y));
                    // A point at exactly the same pixel as the last one is not added again, so
                    // DrawLines gets no repeated points.
                    if (curvePoints.Count == 0)
                    {
                        curvePoints.Add(new CurvePoint(newPoint, color));
                    }
                    else
                    {
                        var lastPoint = curvePoints[curvePoints.Count - 1]._point;
                        var newPointDeltaX = Math.Abs(lastPoint.X - newPoint.X);
                        var newPointDeltaY = Math.Abs(lastPoint.Y - newPoint.Y);
                        if (newPointDeltaX > 0 || newPointDeltaY > 0)
                        {
                            curvePoints.Add(new CurvePoint(newPoint, color));
                        }
                    }
                }
                else
                {
                    // On an unplottable bar without mergeLineParts, the run so far is drawn and
                    // cleared, leaving a gap. A run of a single point is discarded. With
                    // mergeLineParts, the run goes on and joins the points on either side of the
                    // gap.
                    if (!mergeLineParts && curvePoints.Count >= 1)
                    {
                        if (curvePoints.Count > 1)
                        {
                            DrawCurveSegments(gr, indicatorIsSelected, chstyle, curvePoints, chcolor, width, UseRound);
                        }
                        curvePoints.Clear();
                    }
                }
                Right -= window.ScaleX;
            }
            // The run still open when the loop ends is drawn here. Points are collected right to
            // left.
            if (curvePoints.Count > 1)
            {
                DrawCurveSegments(gr, indicatorIsSelected, chstyle, curvePoints, chcolor, width, UseRound);
            }
        }

        protected static void DrawCurveSegments(Graphics gr, bool indicatorIsSelected, int chstyle, List<CurvePoint> curvePoints, int chcolor, int width, bool UseRound)
        {
            // A selected indicator is drawn 2 px wider and in the theme's hover colour instead of
            // its own colours.
            if (indicatorIsSelected)
            {
                width += 2;
            }
            var baseColor = Color.FromArgb(chcolor);
            var pointsToDraw = new List<PointF>();
            // The first run takes the first point's colour, or chcolor when that colour is empty.
            var drawColor = curvePoints[0]._pointColor == Color.Empty ? Color.FromArgb(chcolor) : curvePoints[0]._pointColor;
            for (int pointIndex = 0; pointIndex < curvePoints.Count; pointIndex++)
            {
                // Points of the current colour accumulate. A colour change, or the last point,
                // closes the run with that point included and draws it. The new run then starts
                // from the same point, so the pieces join. Example: colours A, A, B, B draw
                // p0-p1-p2 in A, then p2-p3 in B.
                if (curvePoints[pointIndex]._pointColor == drawColor && pointIndex != curvePoints.Count - 1)
                {
                    pointsToDraw.Add(curvePoints[pointIndex]._point);
                }
                else
                {
                    // Each run gets its own pen, disposed straight after drawing.
                    var pen = new Pen(indicatorIsSelected ? ThemeManager.Instance.ActiveTheme.Colors.Chart_IndicatorLineHover : drawColor, width);
                    Utils.ApplyLineStyle(pen, chstyle);
                    if (UseRound)
                    {
                        pen.LineJoin = LineJoin.Round;
                    }
                    pointsToDraw.Add(curvePoints[pointIndex]._point);
                    if (pointsToDraw.Count > 1)
                    {
                        gr.DrawLines(pen, pointsToDraw.ToArray());
                    }
                    pen.Dispose();
                    pointsToDraw.Clear();
                    pointsToDraw.Add(curvePoints[pointIndex]._point);
                    drawColor = curvePoints[pointIndex]._pointColor == Color.Empty ? baseColor : curvePoints[pointIndex]._pointColor;
                }
            }
        }

        /// <summary>
        /// Пишет в скейле последнее значение осцилатора
        /// </summary>
        /// <param name="vector">Индикатор</param>
        /// <param name="color">Цвет индикатора</param>
        protected void AddValuePlate(ChartWindow window, DrawParams p, global::TradeHistory.IDoubleVector vector, int color)
        {
            var s = (ChartSeries2)p.SeriesRenderer.Series;
            // Index of the series' last bar. GetIndex gives a negative value when no exact match
            // exists, and then no plate is added.
            int index = s.GetIndex(s.Count - 1, CompareMode.Exact);
            if (index >= 0)
            {
                var val = vector[index];
                var str = "";
                // Only the main window with scale preferences set converts the value back from a
                // percent or points scale with FromScale. Everything else falls to DEFAULT and
                // keeps the raw value.
                switch (window.IsMainWindow && window.Owner.ScaleSettings.Prefs != null ? window.Owner.ScaleSettings.Prefs.ScaleType : DataMode.DEFAULT)
                {
                    case DataMode.PERCENTS:
                        val = window.Owner.ScaleSettings.Prefs.RelativeScale.FromScale(val);
                        break;
                    case DataMode.POINTS:
                        val = window.Owner.ScaleSettings.Prefs.LogScale.FromScale(val);
                        break;
                }
                // The plate is shown only for a value strictly between the window's MinY and MaxY.
                if (val > window.MinY && val < window.MaxY)
                {
                    if (string.IsNullOrEmpty(str))
                    {
                        str = FormatPlateText(val, p, s.Settings.ScaleType, window.ScaleRenderer);
                    }
                    // The plate goes into the draw parameters' label list as a LeftPlate at the
                    // value's level, filled with the indicator colour.
                    p.Labels.Add(new ChartDrawItem(MarkerKind.LeftPlate, val, new SolidBrush(Color.FromArgb(color)), str, null, null, null, -1));
                }
            }
        }

        protected virtual string FormatPlateText(double value, DrawParams advParamsObj, DataMode seriesDataType, PriceScaleRenderer2 scaleRenderer)
        {
            // Uses the price scale's own label format for the series' data mode. If that gives
            // nothing, the text falls back to the value rounded to 5 digits.
            var result = PriceScaleRenderer2.FormatScaleLabel(value, advParamsObj, seriesDataType, scaleRenderer);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return InstrumentComparer.RoundDouble(value, 5);
        }

        /// <summary>The plate (name and values) of the indicator on the plate bar; none by default.</summary>
        internal virtual global::IndicatorPlate PlateFactory() { return null; }

        /// <summary>The script drawings of the indicator are painted above the bars.</summary>
        public virtual bool DrawAbove => false;

        /// <summary>The indicator must be calculated again after its settings changed.</summary>
        public virtual bool NeedRecalc => false;

        /// <summary>
        /// False in the base; derived renderers override it.
        /// </summary>
        public virtual bool AllowDublicate
        {
            get { return false; }
        }

        public virtual void UpdateIndicatorProperties()
        {
        }

        #region Fields

        /// <summary>
        /// Set true by the constructor.
        /// </summary>
        protected internal bool _active;
        /// <summary>
        /// The chart drawn on; null after Dispose.
        /// </summary>
        protected internal AdvancedChartControl _colorTradeChart;
        /// <summary>
        /// Index of the window the indicator is drawn in, shared by WindowIndex and cnd.
        /// </summary>
        protected internal int _line;
        /// <summary>
        /// When set, UseInAutoscale reports false.
        /// </summary>
        protected internal bool _skipDraw;
        /// <summary>The indicator drawn: a script indicator (IndicatorPlate) or a vector indicator (ColoredIndicator), both script items.</summary>
        public virtual Indicators.IScriptItem Indicator { get; set; }

        /// <summary>
        /// Whether this renderer draws the indicator of that name (and, for WindowFind, that
        /// script); winNum gets the window it is drawn in. The base draws none.
        /// </summary>
        public virtual bool WindowFind(Indicators.ScriptIndicator sender, string name, ref int winNum) { return false; }
        /// <summary>
        /// The base finds nothing and leaves winNum unchanged.
        /// </summary>
        public virtual bool WindowFindByName(string name, ref int winNum) { return false; }

        /// <summary>Puts another indicator in place of the one drawn (after it was rebuilt).</summary>
        public virtual void ReplaceIndicator(Indicators.IScriptItem indicator) { Indicator = indicator; }
        public bool IsDirty { get; set; }
        public bool IsForeground { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// Another view of _line; writing it moves the renderer to that window index for
        /// UseInAutoscale.
        /// </summary>
        public int WindowIndex { get { return _line; } set { _line = value; } }

        // The indicator renderers' names of the same state: the window the indicator is drawn in
        // (0: the main window), the chart, whether the indicator is selected (drawn thicker), and
        // whether it is drawn in front of the bars.
        protected internal int cnd { get { return _line; } set { _line = value; } }
        protected internal AdvancedChartControl cne => _colorTradeChart;
        protected internal bool cnf;
        protected internal bool cng { get { return IsForeground; } set { IsForeground = value; } }

        #endregion
    }
}
