/*
 * Shows a fixed set of price levels (three resistances, three supports and a pivot) on a
 * stripped-down chart panel. The panel constructor turns off toolbar buttons and chart actions,
 * then adds a TradingCentralLevelsRenderer to the chart's main window. Assigning Levels flags the
 * main window for rescale and asks for a redraw. FindMinMax then widens the autoscale range to
 * cover Resistance3 through Support3. Draw then calls DrawLevelLine once for each level.
 * ThemeChanged sets the pens, brushes and font; the renderer's constructor calls it once, and it
 * can be called again later.
 */
using TradeLogic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using Controls2;
using Core2;
// The chart's element base, its windows' manager and its draw parameters (stack A's names).
using ChartElement = Charting.ChartIndicatorBase;
using WindowsContainer = Charting.ChartWindowManager;
using DrawingAdvancedParams = Charting.DrawParams;

namespace App.Panels
{
    #region class TradingCentralChartPanel

    [ScreenName("TradingCentralChartPanel")]
    partial class TradingCentralChartPanel : AdvancedChartPanel2
    {
        #region fields
        /// <summary>
        /// Renderer created in the constructor and added to the main chart window; the panel keeps
        /// the reference to it.
        /// </summary>
        private TradingCentralLevelsRenderer tclp;
        #endregion

        #region protected (override) properties

        /// <summary>
        /// Each read builds a new list, so changing a returned list has no effect on later reads.
        /// </summary>
        protected override List<AdvancedChartPanel2.AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                return new List<AdvancedChartPanel2.AdvancedChartToolbarButtonsType>
                {
                    AdvancedChartToolbarButtonsType.AccountLookup,
                    AdvancedChartToolbarButtonsType.drawing,
                    AdvancedChartToolbarButtonsType.lastDateSelector,
                    AdvancedChartToolbarButtonsType.Lookup,
                    AdvancedChartToolbarButtonsType.mouseTrade,
                    AdvancedChartToolbarButtonsType.oe,
                    AdvancedChartToolbarButtonsType.range,
                    AdvancedChartToolbarButtonsType.templateList,
                    AdvancedChartToolbarButtonsType.TFS,
                    AdvancedChartToolbarButtonsType.Overlay
                };
            }
        }

        #endregion

        #region constructors
        /// <summary>
        /// Sets the form up as a borderless child that fills its parent and has no header buttons,
        /// then restricts the chart before the renderer is attached.
        /// </summary>
        public TradingCentralChartPanel(global::Charting.AppContext app, bool isSatelite) : base(app, isSatelite, PanelKind.stocks)
        {
            TopLevel = false;
            RenderToBitmap = false;
            Dock = DockStyle.Fill;
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            ShowPanelIcon = false;
            ShowSettingsButton = false;
            IsInitialized = false;
            IsItModal = false;
            HeaderButtons = HeaderButtonFlags.None;
            SetPanelPadding(Padding.Empty);

            // Each listed action is written into DisabledActions by its key; the value is left
            // null.
            chartControl.ExternalHandler = null;
            chartControl.Options.SimpleMode = true;
            chartControl.DataManager.EnableChartDataStore = false;
            chartControl.DisabledActions[ChartActionType.InsiderOverlay] = null;
            chartControl.DisabledActions[ChartActionType.PlaceAndUpdateAlert] = null;
            chartControl.DisabledActions[ChartActionType.ActiveSymbols] = null;
            chartControl.DisabledActions[ChartActionType.QuoteCell] = null;
            chartControl.DisabledActions[ChartActionType.FavoriteTools] = null;
            chartControl.DisabledActions[ChartActionType.DrawingsManager] = null;
            chartControl.DisabledActions[ChartActionType.Footprint] = null;
            chartControl.DisabledActions[ChartActionType.WindowTrading] = null;
            chartControl.DisabledActions[ChartActionType.SymbolLookup] = null;
            chartControl.DisabledActions[ChartActionType.MouseTrade] = null;

            // The renderer is built on this same chartControl so its Levels setter can flag
            // rescale and redraw on it; adding it to MainWindow.Renderers is what brings its Draw
            // and FindMinMax into play.
            tclp = new TradingCentralLevelsRenderer(chartControl);
            chartControl.MainWindow.Renderers.Add(tclp);

        }
        #endregion
    }
    #endregion

    #region class TradingCentralLevelsRenderer
    public partial class TradingCentralLevelsRenderer : ChartElement
    {
        #region fields
        private global::Charting.AdvancedChartControl _ac;
        /// <summary>
        /// Null means nothing is drawn and FindMinMax reports no range.
        /// </summary>
        private com.TalnoNor.Trading.TradingCentral.ChartLevels _chartLevels;
        private Font _textFont;
        private StringFormat _stringFormat;
        private SolidBrush _resistanceFontBrush;
        private SolidBrush _supportFontBrush;
        private SolidBrush _pivotFontBrush;
        private SolidBrush _textFontBrush;
        /// <summary>
        /// Pens and brushes start with Color.Empty and get their real colours only in ThemeChanged;
        /// each level kind's pen and brush share one colour.
        /// </summary>
        private Pen _resistancePen;
        private Pen _supportPen;
        private Pen _pivotPen;
        private Color _textBackgroundColor;
        #endregion

        #region public properties
        /// <summary>
        /// A non-null value marks the main window for rescale, so FindMinMax can fit the new
        /// levels. Null still requests a redraw, so the old lines disappear.
        /// </summary>
        public com.TalnoNor.Trading.TradingCentral.ChartLevels Levels
        {
            get => _chartLevels;
            set
            {
                _chartLevels = value;
                if (_chartLevels != null)
                {
                    _ac.MainWindow.NeedsRescale = true;
                }
                _ac.RequestRedraw();
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// The brushes and pens must be created before ThemeChanged runs, because it sets their
        /// Color properties in place.
        /// </summary>
        public TradingCentralLevelsRenderer(global::Charting.AdvancedChartControl advancedChart)
        {
            _stringFormat = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            _resistanceFontBrush = new SolidBrush(Color.Empty);
            _supportFontBrush = new SolidBrush(Color.Empty);
            _pivotFontBrush = new SolidBrush(Color.Empty);
            _textFontBrush = new SolidBrush(Color.Empty);
            _resistancePen = new Pen(Color.Empty);
            _supportPen = new Pen(Color.Empty);
            _pivotPen = new Pen(Color.Empty);

            _textBackgroundColor = Color.Empty;


            _ac = advancedChart;
            // Marks the element for autoscale, which FindMinMax serves.
            UseInAutoscale = true;
            ThemeChanged();
        }
        #endregion

        #region public (override) methods
        /// <summary>
        /// The base draw always runs, even when the element is hidden. Levels is read once into a
        /// local, so all seven lines come from the same object. Lines and plates are drawn only
        /// when advParams is a DrawParams, because DrawLevelLine adds to its Labels. Resistances
        /// are drawn first and the pivot last, so a later line paints over an earlier one at the
        /// same pixel.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, WindowsContainer windowsContainer, object advParams = null)
        {

            base.Draw(gr, window, windowsContainer, advParams);
            if (!Visible)
            {
                return;
            }
            var levels = Levels;
            if (levels != null)
            {
                if (advParams is DrawingAdvancedParams drawingAdvancedParams)
                {
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Resistance1", levels.Resistance1, _resistancePen, _resistanceFontBrush);
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Resistance2", levels.Resistance2, _resistancePen, _resistanceFontBrush);
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Resistance3", levels.Resistance3, _resistancePen, _resistanceFontBrush);
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Support1", levels.Support1, _supportPen, _supportFontBrush);
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Support2", levels.Support2, _supportPen, _supportFontBrush);
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Support3", levels.Support3, _supportPen, _supportFontBrush);
                    DrawLevelLine(gr, window, drawingAdvancedParams, "Pivot", levels.Pivot, _pivotPen, _pivotFontBrush);

                }
            }
        }
        /// <summary>
        /// The decimal price is converted to double and mapped to a pixel row, truncated to int.
        /// The text plate and the line are drawn only when that row falls within the client
        /// rectangle, bounds included. Example: text measuring 60x14 becomes a 68x18 box; with
        /// Right = 500 and y = 120, the box sits at x = 429, y = 99, so its right edge is 3 px in
        /// from the edge and its bottom is 3 px above the line.
        /// </summary>
        public void DrawLevelLine(Graphics gr, ChartWindow window, DrawingAdvancedParams drawingAdvancedParams, string text, decimal value, Pen pen, SolidBrush brush)
        {
            var lValue = (double)value;
            var y = (int)window.PriceScale.PriceToY(lValue);
            if (y >= window.ClientRectangle.Y)
            {
                if (y <= window.ClientRectangle.Bottom)
                {
                    var txtSize = gr.MeasureString(text, _textFont).ToSize();
                    txtSize.Width += 8;
                    txtSize.Height += 4;
                    var rect = new Rectangle(window.ClientRectangle.Right - txtSize.Width - 3,
                                             y - txtSize.Height - 3, txtSize.Width, txtSize.Height);
                    AppContext2.DrawText(gr, rect, 7, text, _textFontBrush, _textBackgroundColor, null, false,
                        _stringFormat, _textFont, TextBackgroundMode.drawTextOnBackground, Point.Empty, 0, 0);

                    // The line runs from ViewLeft to the client rectangle's right edge, so it
                    // passes under the plate drawn just before it.
                    gr.DrawLine(pen, window.ViewLeft, y, window.ClientRectangle.Right, y);
                }
            }

            // The price-scale marker is added even when the line is off-screen, so the level's
            // price stays visible on the scale.
            // The price-scale plate of the level (ChartDrawItem: kind, price, background, text,
            // foreground, border, font, height), exactly as the indicator renderer adds its values'
            // plates (AdvancedChartBaseIndicatorRenderer: MarkerKind.LeftPlate, value, brush, text).
            drawingAdvancedParams.Labels.Add(new ChartDrawItem(MarkerKind.LeftPlate, lValue, brush, lValue.ToString(), null, null, null, -1));

        }
        #endregion

        #region public event methods
        /// <summary>
        /// Reloads the default font and assigns theme colours to the existing pen and brush
        /// objects. No new drawing objects are created, so this can be called repeatedly.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            _textFont = AppContext2.Instance.GetFonts().GetDefaultFont();
            _resistancePen.Color = _resistanceFontBrush.Color = AppContext2.Instance.ThemeColors.Colors.TradingCentral_ResistanceColor;
            _supportPen.Color = _supportFontBrush.Color = AppContext2.Instance.ThemeColors.Colors.TradingCentral_SupportColor;
            _pivotPen.Color = _pivotFontBrush.Color = AppContext2.Instance.ThemeColors.Colors.TradingCentral_PivotColor;
            _textFontBrush.Color = AppContext2.Instance.ThemeColors.Colors.TradingCentral_PlateBackgroundColor;
            _textBackgroundColor = AppContext2.Instance.ThemeColors.Colors.TradingCentral_PlateForegroundColor;

        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clears the chart reference before disposing the level pens and brushes, then lets the
        /// base clean up.
        /// </summary>
        public override void Dispose()
        {
            _ac = null;
            _resistanceFontBrush?.Dispose();
            _supportFontBrush?.Dispose();
            _pivotFontBrush?.Dispose();
            _resistancePen?.Dispose();
            _supportPen?.Dispose();
            _pivotPen?.Dispose();
            base.Dispose();
        }
        #endregion

        #region public FindMinMax
        /// <summary>
        /// A range is reported only when the window is flagged for rescale and levels are set.
        /// Prices are mapped with the main window's price scale, not with the window argument.
        /// Resistance3 is moved 30 px up and Support3 10 px down, then both are mapped back to
        /// prices. Example: Resistance3 at y = 50 becomes y = 20 for max, and Support3 at y = 400
        /// becomes y = 410 for min. Only these two levels bound the range; the other five levels
        /// are not used.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            if (window.NeedsRescale)
            {
                var elk = _ac?.MainWindow?.PriceScale;
                if (elk != null && _chartLevels != null)
                {
                    var rangedN = elk.PriceToY((float)_chartLevels.Resistance3) - 30d;
                    var rangedK = elk.PriceToY((float)_chartLevels.Support3) + 10d;
                    max = elk.YToPrice(rangedN);
                    min = elk.YToPrice(rangedK);
                    return true;
                }
            }

            // Outside that case the method returns false with the full double range, so this
            // element adds no bounds of its own.
            min = double.MinValue;
            max = double.MaxValue;
            return false;
        }
        #endregion
    }
    #endregion
}
