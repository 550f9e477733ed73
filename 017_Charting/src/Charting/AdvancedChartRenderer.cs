using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using ChartDataType = Charting.SeriesDataKind;
using BarData = Charting.BarInfo;
using CashSettings = Charting.CashItemSettings;

namespace Charting
{
    public partial class AdvancedChartRenderer : ChartIndicatorBase
    {
        /// <summary>
        /// Reading returns the first colour of the solid-area gradient, alpha included. Setting
        /// replaces the brush with one that fades from the colour at alpha 127 to fully
        /// transparent. The unit-length end points only carry the two colours, because
        /// DrawLinePoints rebuilds the brush with real screen end points on every solid-style frame
        /// and keeps just LinearColors[0] and [1].
        /// </summary>
        public Color GradientColor
        {
            get { return solidGradientBrush.LinearColors[0]; }

            set
            {
                solidGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(127, value), Color.FromArgb(0, value));
            }
        }

        /// <summary>
        /// Setting also derives upHoverBrush, the same colour at alpha 51 (about 20% opacity),
        /// which fills a hovered candle body. Assign through this property rather than the field,
        /// or the hover colour stays on the old body colour; ThemeChanged and callBack both go
        /// through it.
        /// </summary>
        public SolidBrush UpBrush
        {
            get { return upBrush; }

            set
            {
                upBrush = value;
                upHoverBrush = new SolidBrush(Color.FromArgb(51, value.Color));
            }
        }

        /// <summary>
        /// Mirror of UpBrush: setting derives downHoverBrush at alpha 51 from the new colour, so
        /// the down-body hover fill follows any body colour change.
        /// </summary>
        public SolidBrush DownBrush
        {
            get { return downBrush; }

            set
            {
                downBrush = value;
                downHoverBrush = new SolidBrush(Color.FromArgb(51, value.Color));
            }
        }

        /// <summary>
        /// Last mouse position recorded by ProcessMouseMove, which writes the backing field
        /// directly. Every hover test compares only its X with a bar's horizontal extent, so the
        /// vertical cursor position never decides which bar is highlighted.
        /// </summary>
        public Point CursorLocation
        {
            get { return cursorLocation; }
            private set { cursorLocation = value; }
        }

        /// <summary>
        /// Hover highlighting is off while the chart is dragged, when the frame has no mouse point,
        /// when the cursor is over a drawing tool, or when the crosshair is locked. isDragging is
        /// set by ProcessChartDragging and cleared by the next ProcessMouseMove. The other three
        /// flags are recomputed by UpdateDrawContext at the start of each Draw, so they reflect the
        /// state of the current frame.
        /// </summary>
        private bool IsHoverSuppressed
        {
            get { return isDragging || !hasMousePoint || isOverObject || isCrosshairLocked; }
        }

        /// <summary>
        /// Ask, bid and last price start as NaN and are refreshed only by a Draw that has both a
        /// current instrument and a history source. Readers must treat NaN as not yet known, and
        /// otherwise expect the value from the last such frame.
        /// </summary>
        public double AskPrice
        {
            get { return askPrice; }
            private set { askPrice = value; }
        }

        public double BidPrice
        {
            get { return bidPrice; }
            private set { bidPrice = value; }
        }

        public double LastPrice
        {
            get { return lastPrice; }
            private set { lastPrice = value; }
        }

        /// <summary>
        /// The session of the last history bar when the history has bars, otherwise the
        /// instrument's level-1 bid/ask session flag; null until the first Draw with an instrument
        /// and a history source.
        /// </summary>
        public MainTypes? BidAskSessionFlag
        {
            get { return bidAskSessionFlag; }
            private set { bidAskSessionFlag = value; }
        }

        /// <summary>
        /// Same rule as BidAskSessionFlag, except that the fallback with an empty history is the
        /// level-1 last-trade session flag.
        /// </summary>
        public MainTypes? LastSessionFlag
        {
            get { return lastSessionFlag; }
            private set { lastSessionFlag = value; }
        }

        /// <summary>
        /// Creates every long-lived pen, brush and font with defaults that the theme does not
        /// supply, then calls ThemeChanged last. ThemeChanged recolours objects created here
        /// (forestBlend, clusterDojiPen, the cluster brushes, and the profile and value-area pens
        /// and brushes), so calling it earlier would dereference null fields and throw.
        /// </summary>
        public AdvancedChartRenderer(AdvancedChartControl advancedChart)
        {
            drawingType = AdvancedChartDrawingType.Candle;

            // Cluster pens and brushes are ChartStyles types rather than GDI+ objects. They are
            // recoloured in place through SetColor, and ForStyle turns them into a drawable object
            // for a given cluster style when DrawClusters or DrawClusterRows needs one.
            clusterBorderPen = new ChartStyles.ClusterPen(Color.Gray, 1, 2d);
            clusterUpPen = new ChartStyles.ClusterPen(Color.Green, 3, 2d);
            clusterDownPen = new ChartStyles.ClusterPen(Color.Red, 3, 2d);
            clusterDojiPen = new ChartStyles.ClusterPen(Color.White, 3, 2d);

            // Cluster numbers use the application's label font. DrawClusters measures "x" in this
            // font both for the width of the separator between cluster values and for the text
            // height that sizes each row.
            clusterFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetLabelFont(), System.Drawing.FontStyle.Regular);

            clusterFontBrush = new ChartStyles.ClusterBrush(Color.Blue, 2d);
            maxTextBrush = new ChartStyles.ClusterBrush(Color.White, 2d);
            maxBackBrush = new ChartStyles.ClusterBrush(Color.Violet, 2d);
            deltaBuyBrush = new SolidBrush(Color.LightGreen);
            deltaSellBrush = new SolidBrush(Color.Tomato);
            volumeSchemeBrush = new SolidBrush(Color.LightGreen);
            tradesSchemeBrush = new SolidBrush(Color.LightGreen);
            schemeBrush = new ChartStyles.ClusterBrush(Color.Empty, 2d);
            maxDeltaBorderPen = new Pen(Color.Empty);
            strongBuyBrush = new ChartStyles.ClusterBrush(Color.White, 2d);
            strongSellBrush = new ChartStyles.ClusterBrush(Color.White, 2d);
            neutralBrush = new ChartStyles.ClusterBrush(Color.White, 2d);
            // Default background scheme for cluster rows: shade each row by its selected volume.
            // ResetColorScheme switches it to no scheme when the main data type is Delta.
            colorScheme = ClusterColorScheme.BySelectedVolume;
            highlightMax = true;
            profileFont = new Font(FontFamily.GenericSansSerif, 12);
            pocPen = new Pen(Color.Blue, 1);
            valueAreaVerticalPen = new Pen(Color.Black, 3);
            profileBrush = new SolidBrush(Color.Blue);
            positiveBrush = new SolidBrush(Color.Red);
            negativeBrush = new SolidBrush(Color.Green);
            pocMarkerBrush = new SolidBrush(Color.Red);
            // -1 means that no dot is hovered. DrawLines resets it at the start of every frame and
            // again at the end of each run of points.
            hoveredDotIndex = -1;

            AskPrice = double.NaN;
            BidPrice = double.NaN;
            LastPrice = double.NaN;

            this.advancedChart = advancedChart;

            // Utils.ApplyLineStyle returns the pen to keep, so each of these three fields holds
            // the returned pen. pocPen is assigned again here, replacing the pen created above,
            // with line style 4 applied.
            valueAreaHorizontalPen = Utils.ApplyLineStyle(new Pen(Color.Black, 1), 4);
            pocPen = Utils.ApplyLineStyle(new Pen(Color.Blue, 1), 4);
            singlesPen = Utils.ApplyLineStyle(new Pen(Color.Gray, 1), 4);

            // The forest gradient starts with empty colours and an arbitrary vertical span.
            // UpdateForestGradient recreates the brush every Forest frame from the visible price
            // range, and the three blend stops created here carry the theme colours set in
            // ThemeChanged.
            forestBrush = new LinearGradientBrush(new PointF(0, 1), new PointF(0, 10), Color.Empty, Color.Empty);
            forestPen = new Pen(forestBrush);
            forestBlend = new ColorBlend();
            forestBlend.Positions = new float[] { 0, 0.5f, 1 };

            UseInAutoscale = true;

            ThemeChanged();
        }

        /// <summary>
        /// Replaces every theme-driven pen and recolours the long-lived brushes in place. A theme
        /// change therefore overwrites colours that callBack applied earlier. UpBrush and DownBrush
        /// are assigned through their property setters so that the hover brushes follow. The solid
        /// gradient receives alphas 127 and 25 here.
        /// </summary>
        public override void ThemeChanged()
        {
            wickUpPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_WickUpBorderColor);
            wickDownPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_WickDownBorderColor);
            dojiPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsHiLowColor);
            // The cluster doji pen shares the bars' hi-low colour, so doji lines look the same in
            // cluster and candle styles.
            clusterDojiPen.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsHiLowColor);
            linePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor, 2);
            solidGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(127, ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor), Color.FromArgb(25, ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor));
            UpBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsUpColor);
            DownBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsDownColor);
            upBorderPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsUpBorderColor);
            downBorderPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsDownBorderColor);
            // Alpha 230 at both ends and 90 in the middle. Once UpdateForestGradient moves the
            // middle stop to the baseline, histogram lines are faintest next to the last close and
            // most opaque at the extremes of the visible price range.
            forestBlend.Colors = new Color[] { Color.FromArgb(230, ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsForestColor), Color.FromArgb(90, ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsForestColor), Color.FromArgb(230, ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsForestColor) };

            clusterFontBrush.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterRegularFontColor);
            maxTextBrush.SetColor(Color.White);
            clusterBorderPen.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterBorderColor);
            deltaSellBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterColorSchemeDeltaSellSourceColor;
            deltaBuyBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterColorSchemeDeltaBuySourceColor;
            maxBackBrush.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterMaxBackColor);
            maxTextBrush.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterMaxTextColor);
            maxDeltaBorderPen.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterMaxBackColor;
            strongBuyBrush.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterStrongBuyTextColor);
            strongSellBrush.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterStrongSellTextColor);
            neutralBrush.SetColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterNeturalTextColor);
            // The volume and trades schemes share one colour; callBack also writes both from the
            // single "property.Cluster.ColorScheme.Color" item.
            tradesSchemeBrush.Color = volumeSchemeBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_ClusterVolumeSchemeColor;

            profileBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfileRegularColor;
            // Chained assignment: both value-area pens take one colour, while their widths and
            // dash styles remain separate.
            valueAreaVerticalPen.Color = valueAreaHorizontalPen.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfileVAColor;
            pocPen.Color = pocMarkerBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfilePocColor;
            singlesPen.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfileSingleColor;
            positiveBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfilePositiveColor;
            negativeBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfileNegativeColor;
            profileVolumeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfileVolumeColor;
            valueAreaGradientColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_MarketProfileGradientColor;

            // Bid lines use the theme's buy colour and ask lines its sell colour. All three price
            // lines are 2 px wide, and DrawLinePoints uses them unscaled.
            bidLinePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.BuyColor, 2);
            askLinePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.SellColor, 2);
            lastPriceLinePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor, 2);
            histogramLinePen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsForestColor, 2);
            dotUpPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsUpBorderColor);
            dotDownPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsDownBorderColor);
        }


        /// <summary>
        /// Refreshes the per-frame hover inputs before anything is drawn. With a null window, both
        /// the over-object flag and the crosshair-lock flag end up false.
        /// </summary>
        public void UpdateDrawContext(ChartWindow window, DrawParams param)
        {
            // Point.Empty, the point (0, 0), is treated as no mouse point. A cursor sitting
            // exactly at the origin therefore also suppresses hover.
            hasMousePoint = param.MouseLocation != Point.Empty;
            // The mouse is over a drawing of this window when the window's tool manager has a
            // hovered drawing (each window's tool manager tracks the drawings shown in it).
            isOverObject = false;
            if (window != null)
            {
                foreach (ChartToolManager tools in System.Linq.Enumerable.OfType<ChartToolManager>(window.AllRenderers))
                {
                    if (tools.HoveredTool != null)
                    {
                        isOverObject = true;
                        break;
                    }
                }
            }

            // A missing window, host or grid renderer counts as unlocked, so this flag then leaves
            // hover enabled.
            if (window != null && window.Host != null && window.Host.GridRenderer != null)
            {
                isCrosshairLocked = window.Host.GridRenderer.IsLocked;
            }
            else
            {
                isCrosshairLocked = false;
            }
        }

        /// <summary>
        /// Draws nothing unless the renderer is visible, not suspended and holding a ChartSeries2.
        /// advParams must be a DrawParams: the direct cast throws InvalidCastException for any
        /// other type, and a null argument fails on the next line when its Properties are written.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible || Series == null || !(Series is ChartSeries2) || drawingSuspended)
            {
                return;
            }

            DrawParams addParams = (DrawParams)advParams;
            // Records the anchor-to-bar draw mode in the frame's shared parameters before
            // UpdateDrawContext reads the mouse location from them.
            addParams.Properties[RenderKey.chart_AnghorToBar] = DrawMode.AnchorToBar;
            UpdateDrawContext(window, addParams);

            Rectangle clientRect = window.ClientRectangle;
            // All drawing is clipped to the window's client area. ResetClip at the end of the
            // method removes the clip after the style routine has finished.
            gr.SetClip(clientRect);

            ChartSeries2 chartSeries = Series as ChartSeries2;
            Charting3.ChartHost historySourceStub = chartSeries?.CashItem;

            // Bar spacing, truncated to whole pixels, drives every style routine. curX starts one
            // spacing left of the right edge, so the last bar occupies the rightmost slot. Each
            // routine subtracts the spacing once per bar, skipped bars included, which keeps every
            // bar in the slot that matches its index.
            int scrollPix = (int)window.BarSpacing;
            double curX = clientRect.Right - scrollPix;
            int leftBorder = 0;
            int barW = 1;
            // CalculateBarMetrics assigns both outputs; the initial values only satisfy definite
            // assignment.
            CalculateBarMetrics(window, out barW, out leftBorder);

            // Live quotes are read only when an instrument and a history source both exist;
            // otherwise the prices and session flags keep their values from the previous such
            // frame.
            if (advancedChart?.CurrentInstrument != null && historySourceStub != null)
            {
                AskPrice = advancedChart.CurrentInstrument.Level1.getAsk(advancedChart.CurrentAccount);
                BidPrice = advancedChart.CurrentInstrument.Level1.getBid(advancedChart.CurrentAccount);
                // For history type 4 with at least one entry, the last price is the open of the
                // newest history entry rather than the instrument's level-1 last price. An empty
                // history of that type falls back to level-1.
                if (historySourceStub.HistoryType == 4 && historySourceStub.Count > 0)
                {
                    LastPrice = historySourceStub[historySourceStub.Count - 1, PriceType.Open];
                }
                else
                {
                    LastPrice = advancedChart.CurrentInstrument.Level1.getLastPrice(advancedChart.CurrentAccount, true);
                }

                // The last bar's session, when bars exist, takes precedence for both flags. Only
                // an empty history lets the two level-1 flags differ.
                MainTypes? lastSession = null;
                if (historySourceStub.Count > 0)
                {
                    lastSession = historySourceStub.GetInterval(historySourceStub.Count - 1).Session;
                }

                LastSessionFlag = lastSession ?? advancedChart.CurrentInstrument.Level1.getLastSessionFlag;
                BidAskSessionFlag = lastSession ?? advancedChart.CurrentInstrument.Level1.getBidAskSessionFlag;
            }

            // Most styles call DrawGrid before the series routine. Line-break and renko skip it,
            // kagi calls it after drawing its lines, and cluster and profile never call it. Line,
            // dot, dot-line and solid all go through DrawLines, which branches on drawingType
            // itself. A drawingType not listed here draws nothing.
            switch (drawingType)
            {
                case AdvancedChartDrawingType.Bar:
                case AdvancedChartDrawingType.HiLow:
                case AdvancedChartDrawingType.Candle:
                    DrawGrid(gr, window, clientRect, chartSeries);
                    DrawBars(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.LinesBreak:
                case AdvancedChartDrawingType.Renko:
                    DrawBars(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.Line:
                case AdvancedChartDrawingType.Dot:
                case AdvancedChartDrawingType.DotLine:
                    DrawGrid(gr, window, clientRect, chartSeries);
                    DrawLines(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.Solid:
                    DrawGrid(gr, window, clientRect, chartSeries);
                    DrawLines(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.Forest:
                    DrawGrid(gr, window, clientRect, chartSeries);
                    DrawForest(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.Kagi:
                    DrawKagi(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    DrawGrid(gr, window, clientRect, chartSeries);
                    break;
                case AdvancedChartDrawingType.TicTac:
                    DrawGrid(gr, window, clientRect, chartSeries);
                    DrawTicTac(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.Cluster:
                    DrawClusters(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
                case AdvancedChartDrawingType.Profile:
                    DrawProfile(gr, window, scrollPix, curX, leftBorder, barW, chartSeries);
                    break;
            }

            gr.ResetClip();
        }


        private static void DrawGrid(Graphics gr, ChartWindow window, Rectangle clientRect, ChartSeries2 cashItemSeries)
        {

        }

        /// <summary>
        /// Walks the bars from the last index to the first and hands each non-empty bar's four
        /// prices to DrawCandle at the current slot. Empty bars still advance curX, so the bars
        /// after a gap stay under their own slots.
        /// </summary>
        private void DrawBars(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            var priceData = cashItemSeries.Bars;
            for (int i = priceData.Count - 1; i >= 0; i--)
            {
                double closePrice = priceData[i].Close;
                double openPrice = priceData[i].Open;
                double highPrice = priceData[i].High;
                double lowPrice = priceData[i].Low;
                bool isSeriesKey = priceData[i].IsEmpty;
                if (isSeriesKey)
                {
                    curX -= scX;
                    continue;
                }

                DrawCandle(gr, window, curX, closePrice, openPrice, highPrice, lowPrice);

                curX -= scX;
            }
        }

        /// <summary>
        /// Draws one bar at slot x = curX in candle, bar, high-low or line-break style, taking a
        /// doji path, an open-above-close path or a close-above-open path. It first builds scaled
        /// and translucent copies of every pen it might need. It maps the four prices to clamped y
        /// values and returns early when ClipToRect finds the bar wholly outside the window. Each
        /// branch sets fillBrush, borderPen and the flags noFill, hasBars and hasBorders, which the
        /// shared tail uses to fill and outline barRect. The pens created at the start are disposed
        /// on both exit paths.
        /// </summary>
        public void DrawCandle(Graphics gr, ChartWindow window, double curX, double closePrice, double openPrice, double highPrice, double lowPrice)
        {
            Pen dojiPenScaled = GetScaledPen(window, dojiPen);
            Pen downPen = GetScaledPen(window, downBorderPen);
            Pen upPen = GetScaledPen(window, upBorderPen);
            // Line-break bars draw their wicks with the border pens instead of the wick pens, so
            // wick and body share one colour in that style.
            Pen downWickPen = GetScaledPen(window, drawingType == AdvancedChartDrawingType.LinesBreak ? downBorderPen : wickDownPen);
            Pen upWickPen = GetScaledPen(window, drawingType == AdvancedChartDrawingType.LinesBreak ? upBorderPen : wickUpPen);

            // Hover variants. Alpha 51 brushes fill a hovered bar or high-low area, alpha 127 pens
            // draw a hovered bar's lines and outline a hovered candle body, alpha 153 pens draw a
            // hovered candle's wicks, and white_Pen (the doji colour at alpha 153) draws a hovered
            // doji.
            var alfaPen_Down = GetScaledPen(window, downBorderPen, 51);
            var alfaPen_Up = GetScaledPen(window, upBorderPen, 51);

            Pen white_Down = GetScaledPen(window, downBorderPen, 127);
            Pen white_Up = GetScaledPen(window, upBorderPen, 127);
            Pen white_Pen = GetScaledPen(window, dojiPen, 153);
            Pen body_BordersPen_Down = GetScaledPen(window, drawingType == AdvancedChartDrawingType.LinesBreak ? downBorderPen : wickDownPen, 153);
            Pen body_BordersPen_Up = GetScaledPen(window, drawingType == AdvancedChartDrawingType.LinesBreak ? upBorderPen : wickUpPen, 153);

            int barW = 0, leftBorder = 0;
            // Width and left margin are recomputed from the window's bar spacing, the same way
            // Draw computes them.
            CalculateBarMetrics(window, out barW, out leftBorder);

            int maxClientY = window.ClientRectangle.Bottom;
            int minClientY = window.ClientRectangle.Top;

            // Each price is converted with the client area's bottom and top passed as the clamping
            // bounds. The results are truncated to whole pixels before ClipToRect examines them.
            int closeY = (int)window.Scaler.PriceToYClamped(closePrice, maxClientY, minClientY);
            int openY = (int)window.Scaler.PriceToYClamped(openPrice, maxClientY, minClientY);
            int highY = (int)window.Scaler.PriceToYClamped(highPrice, maxClientY, minClientY);
            int lowY = (int)window.Scaler.PriceToYClamped(lowPrice, maxClientY, minClientY);

            bool hasBars = false;
            bool hasBorders = false;

            // A bar lying wholly above or below the client area releases its pens and draws
            // nothing. Partly visible bars come back with their y values pulled to the window
            // edges.
            if (!ClipToRect(window.ClientRectangle, ref closeY, ref openY, ref highY, ref lowY))
            {
                DisposePens(dojiPenScaled, downPen, upPen, downWickPen, upWickPen, alfaPen_Down, alfaPen_Up, white_Down, white_Up, white_Pen, body_BordersPen_Down, body_BordersPen_Up);
                return;
            }

            // True when the open is above the close, and that branch draws with the down colours
            // and pens. The else branch, where the close is above the open, uses the up colours.
            bool isBarUp = openPrice > closePrice;
            // A doji requires open and close to be exactly equal as doubles; any difference,
            // however small, draws a coloured body instead.
            bool isDoji = closePrice - openPrice == 0;
            // Adds one pixel to the body height when open and close fall on the same pixel row, so
            // a small but non-zero body still shows as a one-pixel line. Example: openY = closeY =
            // 120 gives a height of |0 + 1| = 1.
            int blockSizeH = closeY - openY == 0 ? 1 : 0;

            Rectangle barRect = Rectangle.Empty;
            bool noFill = true;
            // Centre of the slot. With curX 500, leftBorder 2 and barW 5 it is (int)(500 + 2 + 2)
            // = 504, since barW / 2 is integer division. Because CalculateBarMetrics always yields
            // an odd width, two equal halves sit on either side of it. A one-pixel bar uses its
            // left edge plus margin instead.
            int barMiddle = (int)(curX + leftBorder + barW / 2);

            if (barW == 1)
            {
                barMiddle = (int)curX + leftBorder;
            }

            Brush fillBrush = null;
            Pen borderPen = null;

            // Doji: a vertical high-low line plus a horizontal tick at the open that spans the bar
            // width.
            if (isDoji)
            {
                int leftX = (int)curX + leftBorder;
                int rightX = (int)(curX + leftBorder + barW);
                // The tick is trimmed to an even pixel span so that barMiddle lies at its centre,
                // widened back to one pixel if it collapsed, and reduced to barMiddle alone for a
                // one-pixel bar. Example: leftX 502 and barW 5 give rightX 507, an odd span of 5,
                // so rightX becomes 506.
                if ((rightX - leftX) % 2 != 0)
                {
                    rightX--;
                }

                if (leftX == rightX)
                {
                    rightX++;
                }

                if (barW == 1)
                {
                    leftX = rightX = barMiddle;
                }

                // The same rule applies in every branch: without plot mode, the rectangle starts
                // at the y of the higher price (highY here); with plot mode, it starts at the y of
                // the lower price. The height is the absolute distance either way.
                int topY = window.IsPlotEnabled ? lowY : highY;
                barRect = new Rectangle(leftX, topY, Math.Abs(leftX - rightX) + 1, Math.Abs(highY - lowY));

                // Only a hovered doji gets a fill, at alpha 77 of the doji colour, and its lines
                // switch to white_Pen. Its borderPen stays null, so the tail draws no outline.
                if (IsHovered(barRect))
                {
                    noFill = false;
                    hasBars = true;
                    fillBrush = GetScaledPen(window, dojiPen, 77).Brush;
                }

                // The open tick uses openY, which equals closeY for a doji because the two prices
                // are identical.
                gr.DrawLine(hasBars ? white_Pen : dojiPenScaled, barMiddle, highY, barMiddle, lowY);
                gr.DrawLine(hasBars ? white_Pen : dojiPenScaled, leftX, openY, rightX, openY);
            }
            else if (isBarUp)
            {
                fillBrush = DownBrush;
                borderPen = downPen;

                // Bar and high-low styles draw lines only. Every other style that reaches here
                // (candle and line-break) draws a filled body.
                switch (drawingType)
                {
                    case AdvancedChartDrawingType.Bar:
                    case AdvancedChartDrawingType.HiLow:
                        {
                            // The hover area spans the full high-low range plus one pixel above
                            // and below, centred on barMiddle. Example: highY 100 and lowY 150
                            // give a rectangle from y 99 with height |150 − 100 + 2| = 52. Its
                            // fill uses the alpha-51 brush, and hasBorders keeps the tail from
                            // outlining it.
                            int dY = window.IsPlotEnabled ? lowY - 1 : highY - 1;
                            barRect = new Rectangle(barMiddle - barW / 2, dY, barW, Math.Abs(lowY - highY + 2));
                            if (IsHovered(barRect))
                            {
                                fillBrush = alfaPen_Down.Brush;
                                hasBars = true;
                                hasBorders = true;
                                noFill = false;
                            }

                            gr.DrawLine(hasBars ? white_Down : borderPen, barMiddle, highY, barMiddle, lowY);
                            // The high-low style draws the range line only, without the open and close ticks.
                            if (drawingType == AdvancedChartDrawingType.HiLow)
                                break;
                            // The open tick runs from the slot's left edge to the middle and the
                            // close tick from the middle to the right edge. With barW 1 both ticks
                            // shrink to the middle point.
                            gr.DrawLine(hasBars ? white_Down : borderPen, (int)curX + leftBorder, openY, barMiddle, openY);

                            int tail_X = (int)curX + leftBorder + barW;
                            if (barW == 1)
                            {
                                tail_X = barMiddle;
                            }

                            gr.DrawLine(hasBars ? white_Down : borderPen, barMiddle, closeY, tail_X, closeY);
                        }
                        break;
                    default:
                        {
                            // A one-pixel body is a single line drawn with the unscaled border pen
                            // forced to width 1, then restored to its truncated former width.
                            // barRect stays empty, so noFill remains true and the tail adds
                            // nothing.
                            if (barW == 1)
                            {
                                var penWidth = (int)downBorderPen.Width;
                                downBorderPen.Width = 1;
                                gr.DrawLine(downBorderPen, barMiddle, openY, barMiddle, closeY);
                                downBorderPen.Width = penWidth;
                            }
                            else
                            {
                                // Without plot mode the body starts at openY, the higher price in
                                // this branch. blockSizeH keeps a flat body one pixel tall.
                                int dY1 = window.IsPlotEnabled ? closeY : openY;
                                int height = Math.Abs(closeY - openY + blockSizeH);
                                barRect = new Rectangle((int)curX + leftBorder, dY1, barW, height);
                                noFill = false;
                            }

                            // Hovering swaps the fill to the alpha-51 hover brush and the outline
                            // to the alpha-127 border pen, and switches the wicks below to the
                            // alpha-153 pen.
                            if (IsHovered(barRect))
                            {
                                hasBars = true;
                                fillBrush = downHoverBrush;
                                borderPen = white_Down;
                            }

                            // Wicks run from the high to the open and from the low to the close.
                            // The open is the higher price in this branch, so the two segments
                            // meet the ends of the body.
                            gr.DrawLine(hasBars ? body_BordersPen_Down : downWickPen, barMiddle, highY, barMiddle, openY);
                            gr.DrawLine(hasBars ? body_BordersPen_Down : downWickPen, barMiddle, lowY, barMiddle, closeY);
                        }
                        break;
                }
            }
            else
            {
                // The close is above the open here, so the up brush and the up border pen apply.
                fillBrush = UpBrush;
                borderPen = upPen;

                switch (drawingType)
                {
                    case AdvancedChartDrawingType.Bar:
                    case AdvancedChartDrawingType.HiLow:
                        {
                            // Same hover area as the open-above-close branch: the full range plus
                            // one pixel at each end.
                            int dY = window.IsPlotEnabled ? lowY - 1 : highY - 1;
                            barRect = new Rectangle(barMiddle - barW / 2, dY, barW, Math.Abs(lowY - highY + 2));
                            if (IsHovered(barRect))
                            {
                                fillBrush = alfaPen_Up.Brush;
                                hasBars = true;
                                hasBorders = true;
                                noFill = false;
                            }

                            gr.DrawLine(hasBars ? white_Up : borderPen, barMiddle, highY, barMiddle, lowY);
                            // The high-low style draws the range line only, without the open and close ticks.
                            if (drawingType == AdvancedChartDrawingType.HiLow)
                                break;
                            gr.DrawLine(hasBars ? white_Up : borderPen, (int)curX + leftBorder, openY, barMiddle, openY);

                            int tail_X = (int)curX + leftBorder + barW;
                            if (barW == 1)
                            {
                                tail_X = barMiddle;
                            }

                            gr.DrawLine(hasBars ? white_Up : borderPen, barMiddle, closeY, tail_X, closeY);
                        }
                        break;
                    default:
                        {
                            if (barW == 1)
                            {
                                var penWidth = (int)upBorderPen.Width;
                                upBorderPen.Width = 1;
                                gr.DrawLine(upBorderPen, barMiddle, openY, barMiddle, closeY);
                                upBorderPen.Width = penWidth;
                            }
                            else
                            {
                                // Without plot mode the body starts at closeY, the higher price in
                                // this branch, which matches the rule used above for openY.
                                int dY1 = window.IsPlotEnabled ? openY : closeY;
                                int height = Math.Abs(openY - closeY + blockSizeH);
                                barRect = new Rectangle((int)curX + leftBorder, dY1, barW, height);
                                noFill = false;
                            }

                            // Hover swaps the fill to upHoverBrush and the outline to the
                            // alpha-127 up border pen.
                            if (IsHovered(barRect))
                            {
                                hasBars = true;
                                fillBrush = upHoverBrush;
                                borderPen = white_Up;
                            }

                            // The close is the higher price here, so the wicks run from the high
                            // to the close and from the low to the open.
                            gr.DrawLine(hasBars ? body_BordersPen_Up : upWickPen, barMiddle, highY, barMiddle, closeY);
                            gr.DrawLine(hasBars ? body_BordersPen_Up : upWickPen, barMiddle, lowY, barMiddle, openY);
                        }
                        break;
                }
            }

            // noFill is still true for an unhovered doji, for an unhovered bar or high-low, and
            // for one-pixel candles, so none of those gets a fill or an outline here.
            if (!noFill)
            {
                if (fillBrush != null)
                {
                    gr.FillRectangle(fillBrush, barRect);
                }

                // A body is outlined inset by half the pen width so that the stroke stays inside
                // barRect; hovered bar and high-low areas skip the outline through hasBorders.
                // Example: a 3-px pen on a 9×20 body shifts X and Y by 1 and gives width 9 − 3 = 6
                // and height 20 − (3 − 1) − 1 = 17.
                if (borderPen != null && !barRect.IsEmpty && !hasBorders)
                {
                    var newBarRect = barRect;
                    var widthH = (int)(borderPen.Width / 2);
                    newBarRect.X += widthH;
                    newBarRect.Y += widthH;
                    newBarRect.Width -= (int)borderPen.Width;
                    newBarRect.Height -= (int)(borderPen.Width - (borderPen.Width % 2)) + 1;
                    gr.DrawRectangle(borderPen, newBarRect);
                    // When the inset leaves no height and the bar is hovered, the whole rectangle
                    // is filled with the border colour so that a flat hovered body still shows.
                    if (newBarRect.Height <= 0 && hasBars)
                    {
                        gr.FillRectangle(borderPen.Brush, barRect);
                    }
                }
            }

            DisposePens(dojiPenScaled, downPen, upPen, downWickPen, upWickPen, alfaPen_Down, alfaPen_Up, white_Down, white_Up, white_Pen, body_BordersPen_Down, body_BordersPen_Up);
        }

        /// <summary>
        /// Disposes each pen in turn and skips nulls. DrawCandle passes in every pen it created for
        /// the bar.
        /// </summary>
        private static void DisposePens(params Pen[] pens)
        {
            foreach (Pen pen in pens)
            {
                pen?.Dispose();
            }
        }

        /// <summary>
        /// Horizontal-only hit test: the bar is hovered when the cursor's X lies between the
        /// rectangle's left and right edges, both inclusive, whatever the Y. A suppressed hover
        /// returns false. Right is X + Width, so a 5-px bar at X 502 matches cursor X values 502 to
        /// 507.
        /// </summary>
        private bool IsHovered(Rectangle barRect)
        {
            if (CursorLocation.X >= barRect.X && CursorLocation.X <= barRect.Right)
            {
                return !IsHoverSuppressed;
            }

            return false;
        }

        /// <summary>
        /// The same test around a centre point, using integer halves. With barMiddle 504 and barW 5
        /// it matches X values 502 to 506 inclusive.
        /// </summary>
        private bool IsHovered(int barMIddle, int barW)
        {
            if (CursorLocation.X >= barMIddle - barW / 2 && CursorLocation.X <= barMIddle + barW / 2)
            {
                return !IsHoverSuppressed;
            }

            return false;
        }

        /// <summary>
        /// Collects screen points for the line, dot, dot-line and solid styles and passes them to
        /// DrawLinePoints in runs. An empty bar flushes the current run, and the last run is
        /// flushed after the loop, so data gaps break the line. Closes become mainPoints. The value
        /// read from the open field becomes mainVolumePoints only when the series period is 0, and
        /// in solid style that list also holds the close point highest on screen. Dot styles record
        /// a square per point and a direction flag that chooses its colour.
        /// </summary>
        private void DrawLines(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            var priceData = cashItemSeries.Bars;
            var dataPeriod = cashItemSeries.CashItem.Period;
            List<Point> mainPoints = new List<Point>();
            List<Point> mainVolumePoints = new List<Point>();
            List<Rectangle> mainRects = new List<Rectangle>();
            List<bool> mainDirections = new List<bool>();
            int dotWidth;
            // Dot size grows with bar spacing: below 3 px it is 2, below 6 it is 4, below 16 it is
            // 6, and otherwise 8. Example: a spacing of 12 gives 6-px dots.
            if (scX < 3)
            {
                dotWidth = 2;
            }
            else if (scX < 6)
            {
                dotWidth = 4;
            }
            else if (scX < 16)
            {
                dotWidth = 6;
            }
            else
            {
                dotWidth = 8;
            }

            bool isLastBarVisible = false;
            // Reset per frame so that a hover found in the previous frame is not drawn again.
            hoveredDotIndex = -1;
            for (int i = priceData.Count - 1; i >= 0; i--)
            {
                if (priceData[i].IsEmpty)
                {
                    // An empty bar flushes the run collected so far and clears the hover index,
                    // because that index pointed into the flushed run's points.
                    DrawLinePoints(gr, window, mainPoints, mainVolumePoints, dataPeriod, mainRects, mainDirections, dotWidth, isLastBarVisible, hoveredDotIndex);
                    hoveredDotIndex = -1;
                    mainPoints.Clear();
                    mainRects.Clear();
                    mainDirections.Clear();
                }
                // The series' last bar (the newest bar of its store; Index is the bar's source
                // index) is among the drawn bars: its dot is then drawn as the live one.
                else if (!isLastBarVisible && cashItemSeries.CashItem != null && priceData[i].SourceIndex == cashItemSeries.CashItem.Count - 1)
                {
                    isLastBarVisible = true;
                }

                double closePrice = priceData[i].Close;
                double volume = priceData[i].Open;

                // A bar contributes a point when its value is a number. FakeByVolume series also
                // contribute non-empty bars whose value is NaN.
                bool showMainLine = !double.IsNaN(closePrice) || cashItemSeries.Settings.SeriesDataType == DataMode.FakeByVolume && !priceData[i].IsEmpty;
                bool showVolumeLine = !double.IsNaN(volume) || cashItemSeries.Settings.SeriesDataType == DataMode.FakeByVolume && !priceData[i].IsEmpty;

                if (!showMainLine && !showVolumeLine)
                {
                    curX -= scX;
                    continue;
                }

                // PriceToValue gives a y coordinate. A point far outside the window, above y −1000
                // or below y 10000, makes the whole bar skip its slot instead of being drawn at an
                // extreme coordinate.
                int closeY = (int)window.Scaler.PriceToValue(closePrice);
                int volumeY = (int)window.Scaler.PriceToValue(volume);

                if ((!double.IsNaN(closePrice) && (closeY < -1000 || closeY > 10000)) ||
                    (showVolumeLine && (volumeY < -1000 || volumeY > 10000)))
                {
                    curX -= scX;
                    continue;
                }

                // Unlike DrawCandle, a one-pixel bar here sits at curX itself, without the left
                // margin.
                int barMiddle = (int)(curX + leftBorder + barW / 2);
                if (barW == 1)
                {
                    barMiddle = (int)curX;
                }

                if (showMainLine)
                {
                    mainPoints.Add(new Point(barMiddle, closeY));
                }

                if (showVolumeLine && dataPeriod == 0)
                {
                    mainVolumePoints.Add(new Point(barMiddle, volumeY));
                }

                // hoveredDotIndex indexes mainPoints in the current run. It is reset to -1 at the
                // start of each frame, at each run's end, and when hover is suppressed.
                if (IsHovered(barMiddle, barW))
                {
                    hoveredDotIndex = mainPoints.Count - 1;
                }
                else
                {
                    // When the cursor is outside this bar, the previous match is kept unless hover
                    // is suppressed. The index therefore still names the hovered dot after the
                    // loop moves past it toward older bars.
                    if (IsHoverSuppressed)
                    {
                        hoveredDotIndex = -1;
                    }
                }

                // Dot squares are centred on their point: dotWidth 6 at (504, 120) gives a 6×6
                // square from (501, 117). A square is added exactly when a main point is added, so
                // rects and points line up by index.
                if (drawingType == AdvancedChartDrawingType.Dot || drawingType == AdvancedChartDrawingType.DotLine)
                {
                    if (showMainLine)
                    {
                        mainRects.Add(new Rectangle(barMiddle - (dotWidth / 2), closeY - (dotWidth / 2), dotWidth, dotWidth));
                        // True when the value from the open field exceeds the close;
                        // DrawLinePoints draws such dots with the down dot pen and the others with
                        // the up dot pen.
                        mainDirections.Add(volume > closePrice);
                    }
                }
                else if (drawingType == AdvancedChartDrawingType.Solid)
                {
                    if (mainVolumePoints.Count == 0)
                    {
                        mainVolumePoints.Add(new Point(barMiddle, closeY));
                    }
                    else
                    {
                        if (closeY < mainVolumePoints[0].Y)
                        {
                            mainVolumePoints[0] = new Point(barMiddle, closeY);
                        }
                    }
                }

                curX -= scX;
            }

            // Flushes the run that is still open after the loop. An empty run draws nothing beyond
            // the smoothing-mode swap.
            DrawLinePoints(gr, window, mainPoints, mainVolumePoints, dataPeriod, mainRects, mainDirections, dotWidth, isLastBarVisible, hoveredDotIndex);
        }

        /// <summary>
        /// Draws one run of points. Intraday timeframes, unfixed-interval timeframes whose style
        /// value is not 0, and any non-zero period go through the styled path with anti-aliasing: a
        /// cardinal curve, dots, segments between dots, or a gradient area under a curve, each with
        /// halo markers. Other timeframes draw straight polylines: closes with the ask pen and the
        /// second values with the bid pen, or both with the last-price pen for the best-ask-or-bid
        /// history type.
        /// </summary>
        private void DrawLinePoints(Graphics gr, ChartWindow window, List<Point> points, List<Point> points2, int period, List<Rectangle> rects, List<bool> barDirection, int dotW, bool isLastBarVisible, int hovederDotNumber = -1)
        {
            // Saves the caller's smoothing mode; it is restored at the end, so the anti-aliasing
            // set here applies only to this run.
            var smOld = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.HighQuality;
            if (advancedChart.CurrentTimeFrame.GetSeriesDataKind() == ChartDataType.Intraday ||
                ((advancedChart.CurrentTimeFrame.GetSeriesDataKind() == ChartDataType.UnfixedInterval && (int)drawingType != 0) || period != 0))
            {
                // Dot styles need at least one point; line and solid need at least two.
                var drawingDotWidth = drawingType == AdvancedChartDrawingType.Dot || drawingType == AdvancedChartDrawingType.DotLine ? 1 : 2;
                if (points.Count >= drawingDotWidth && dojiPen != null)
                {
                    switch (drawingType)
                    {
                        case AdvancedChartDrawingType.Line:
                            float tension = 0.25f;
                            // Tension 0.25 gives a gently rounded cardinal spline through each
                            // close; a tension of 0 would draw straight segments.
                            gr.DrawCurve(GetScaledPen(window, linePen), points.ToArray(), tension);
                            if (isLastBarVisible)
                            {
                                // Live-bar marker on points[0], the first point collected in the
                                // run. It is drawn as a halo of twice the dot size at alpha 127,
                                // then a full-opacity dot of the dot size, both centred on the
                                // point. With dotW 6 at (504, 120), the halo spans 498 to 510 and
                                // the dot 501 to 507.
                                gr.FillEllipse(GetScaledPen(window, linePen, 127).Brush, points[0].X - dotW, points[0].Y - dotW, dotW * 2, dotW * 2);
                                gr.FillEllipse(GetScaledPen(window, linePen).Brush, points[0].X - dotW / 2, points[0].Y - dotW / 2, dotW, dotW);
                            }

                            if (hovederDotNumber != -1)
                            {
                                gr.FillEllipse(GetScaledPen(window, linePen, 127).Brush, points[hovederDotNumber].X - dotW, points[hovederDotNumber].Y - dotW, dotW * 2, dotW * 2);
                                gr.FillEllipse(linePen.Brush, points[hovederDotNumber].X - dotW / 2, points[hovederDotNumber].Y - dotW / 2, dotW, dotW);
                            }
                            break;
                        case AdvancedChartDrawingType.Dot:
                            for (int i = 0; i < rects.Count; i++)
                            {
                                if (hovederDotNumber > -1 && hovederDotNumber == i)
                                {
                                    // The hovered dot gets a halo twice its size centred on it: a
                                    // 6×6 square at (501, 117) becomes 12×12 at (498, 114). The
                                    // regular dot is then drawn on top.
                                    var newDotRect = new Rectangle(rects[i].X - rects[i].Width / 2, rects[i].Y - rects[i].Height / 2, rects[i].Width * 2, rects[i].Height * 2);
                                    gr.FillEllipse(barDirection[i] ? GetScaledPen(window, dotDownPen, 127).Brush : GetScaledPen(window, dotUpPen, 127).Brush, newDotRect);
                                }

                                gr.FillEllipse(barDirection[i] ? dotDownPen.Brush : dotUpPen.Brush, rects[i]);
                            }

                            break;
                        case AdvancedChartDrawingType.DotLine:
                            var penD = GetScaledPen(window, dotDownPen);
                            var penU = GetScaledPen(window, dotUpPen);

                            for (int i = 0; i < rects.Count; i++)
                            {
                                if (i > 0)
                                {
                                    // Each segment takes the colour of the dot it starts from.
                                    // Indexing points by i works because dot styles add a
                                    // rectangle exactly when they add a point.
                                    gr.DrawLine(barDirection[i - 1] ? penD : penU, points[i - 1], points[i]);
                                }

                                if (hovederDotNumber != -1)
                                {
                                    if (hovederDotNumber == i)
                                    {
                                        var newDotRect = new Rectangle(rects[i].X - rects[i].Width / 2, rects[i].Y - rects[i].Height / 2, rects[i].Width * 2, rects[i].Height * 2);
                                        gr.FillEllipse(barDirection[i] ? GetScaledPen(window, dotDownPen, 127).Brush : GetScaledPen(window, dotUpPen, 127).Brush, newDotRect);
                                    }
                                }

                                gr.FillEllipse(barDirection[i] ? dotDownPen.Brush : dotUpPen.Brush, rects[i]);
                            }

                            break;
                        case AdvancedChartDrawingType.Solid:
                            {
                                // Builds the area: the curve through the points, then a line along
                                // the client area's bottom edge from the last point's x back to
                                // the first point's x. The path connects the curve's end to that
                                // line, and FillPath closes the open figure.
                                int bottomY = window.ClientRectangle.Bottom;
                                float curvTension = 0.25f;
                                using (GraphicsPath path = new GraphicsPath())
                                {
                                    path.AddCurve(points.ToArray(), curvTension);
                                    // The brush is replaced on every call with a vertical span
                                    // from the path's topmost point down to the bottom edge,
                                    // reusing the previous brush's two colours. The fade therefore
                                    // always runs from the highest close to the bottom of the
                                    // window.
                                    solidGradientBrush = new LinearGradientBrush(new Point(points2[0].X, (int)path.PathPoints.Min(point => point.Y)), new Point(points2[0].X, bottomY), solidGradientBrush.LinearColors[0], solidGradientBrush.LinearColors[1]);
                                    path.AddLine(new Point(points[points.Count - 1].X, bottomY), new Point(points[0].X, bottomY));
                                    gr.FillPath(solidGradientBrush, path);
                                }

                                // The curve is stroked over the fill with the same tension, so the
                                // outline follows the top edge of the filled area exactly.
                                var pen = GetScaledPen(window, linePen);
                                gr.DrawCurve(pen, points.ToArray(), curvTension);
                                if (isLastBarVisible)
                                {
                                    gr.FillEllipse(GetScaledPen(window, linePen, 127).Brush, points[0].X - dotW, points[0].Y - dotW, dotW * 2, dotW * 2);
                                    gr.FillEllipse(GetScaledPen(window, linePen).Brush, points[0].X - dotW / 2, points[0].Y - dotW / 2, dotW, dotW);
                                }

                                if (hovederDotNumber != -1)
                                {
                                    gr.FillEllipse(GetScaledPen(window, linePen, 127).Brush, points[hovederDotNumber].X - dotW, points[hovederDotNumber].Y - dotW, dotW * 2, dotW * 2);
                                    gr.FillEllipse(GetScaledPen(window, linePen).Brush, points[hovederDotNumber].X - dotW / 2, points[hovederDotNumber].Y - dotW / 2, dotW, dotW);
                                }
                            }

                            break;
                    }

                }
            }
            else
            {
                // A polyline needs at least two points; a run with a single point draws nothing on
                // this path.
                if (points.Count > 1)
                {
                    gr.DrawLines(advancedChart.HistoryType == ChartSeriesKind.BEST_ASK_OR_BID_LINE ? lastPriceLinePen : askLinePen, points.ToArray());
                }

                if (points2.Count > 1)
                {
                    gr.DrawLines(advancedChart.HistoryType == ChartSeriesKind.BEST_ASK_OR_BID_LINE ? lastPriceLinePen : bidLinePen, points2.ToArray());
                }
            }

            gr.SmoothingMode = smOld;
        }

        /// <summary>
        /// Draws a histogram of vertical lines from a horizontal baseline at the last numeric close
        /// to each bar's close. UpdateForestGradient first fits the shared forest pen's gradient to
        /// the visible price range and this baseline. The per-bar loop then strokes scaled copies
        /// of that pen and adds a translucent column for the hovered bar.
        /// </summary>
        private void DrawForest(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            var priceData = cashItemSeries.Bars;

            double lastClosePrice = Double.NaN;

            int counter = priceData.Count - 1;
            // Scans from the last bar toward the first until a close is a number; bars with NaN
            // closes are passed over.
            while (counter >= 0 && Double.IsNaN(lastClosePrice))
            {
                lastClosePrice = priceData[counter].Close;
                counter--;
            }

            // The baseline is drawn across the full window width only when its y is within the
            // same −1000 to 10000 range used for the bars.
            int priceY = (int)window.Scaler.PriceToValue(lastClosePrice);
            if (priceY >= -1000 && priceY <= 10000)
            {
                gr.DrawLine(histogramLinePen, window.ClientRectangle.Left, priceY, window.ClientRectangle.Right, priceY);
            }

            // Must run before GetScaledPen copies forestPen below. In Forest style GetScaledPen
            // builds its copy from the pen's current brush, so the copy carries this frame's
            // gradient.
            UpdateForestGradient(priceY, window);

            Pen v = GetScaledPen(window, forestPen);
            Pen v2 = GetScaledPen(window, forestPen, 127);

            for (int i = priceData.Count - 1; i >= 0; i--)
            {
                double closePrice = priceData[i].Close;

                if (Double.IsNaN(closePrice))
                {
                    curX -= scX;
                    continue;
                }

                int closeY = (int)window.Scaler.PriceToValue(closePrice);

                if (!Double.IsNaN(closePrice))
                {
                    if (closeY < -1000 || closeY > 10000)
                    {
                        curX -= scX;
                        continue;
                    }
                }

                int barMiddle = (int)(curX + leftBorder + (barW / 2));
                if (barW == 1)
                {
                    barMiddle = (int)curX;
                }

                // A hovered bar also gets a filled column between baseline and close, whose
                // rectangle starts at whichever of the two is higher on screen.
                if (IsHovered(barMiddle, barW))
                {
                    if (closeY < priceY)
                    {
                        gr.FillRectangle(v2.Brush, new Rectangle(barMiddle - barW / 2, closeY, barW, Math.Abs(priceY - closeY)));
                    }
                    else
                    {
                        gr.FillRectangle(v2.Brush, new Rectangle(barMiddle - barW / 2, priceY, barW, Math.Abs(priceY - closeY)));
                    }
                }

                gr.DrawLine(v, barMiddle, priceY, barMiddle, closeY);

                curX -= scX;
            }
        }

        /// <summary>
        /// Point-and-figure drawing, only when the history source is a PointAndFigureSeries2. Each
        /// bar with a non-zero close becomes a column of boxes, one per box size between high and
        /// low, counted from the high downward. When the open is above the close the boxes are
        /// ellipses in the down border pen; otherwise each box is an X of two diagonals in the up
        /// border pen.
        /// </summary>
        private void DrawTicTac(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            if (!(cashItemSeries.CashItem is Charting3.PointAndFigureSeries2 historySource))
            {
                return;
            }
            var priceData = cashItemSeries.Bars;

            // Box size of the point-and-figure source. It sets both how many boxes a column holds
            // and the price edges of each box.
            double step = (double)historySource.BoxSize;

            // The left margin is added to curX once, so every column's left edge X includes it.
            curX += leftBorder;
            for (int i = priceData.Count - 1; i >= 0; i--)
            {
                double closePrice = priceData[i].Close;
                // This test is false both for zero and for NaN, so either value skips the bar
                // while its slot still advances.
                if (closePrice > 0 || closePrice < 0)
                {
                    double openPrice = priceData[i].Open;
                    // The round trip through decimal limits the high to at most 15 significant
                    // digits before the box arithmetic below.
                    double highPrice = (double)(decimal)priceData[i].High;
                    double lowPrice = priceData[i].Low;

                    int X = (int)curX;
                    // Example: high 105, low 100 and box size 1 give Math.Round(5) = 5 boxes, the
                    // first running from 105 down to 104.
                    int count = (int)Math.Round((highPrice - lowPrice) / step);
                    int middle = (int)curX + (barW / 2);
                    for (int j = 0; j < count; j++)
                    {
                        // Box edges are computed in decimal from the high, so a box size such as
                        // 0.1 gives exact multiples rather than accumulating binary rounding error
                        // over many boxes.
                        double highP = (double)((decimal)highPrice - (decimal)step * j);
                        double lowP = (double)((decimal)highPrice - (decimal)step * (j + 1));

                        int highY = (int)window.Scaler.PriceToValue(highP);
                        int lowY = (int)window.Scaler.PriceToValue(lowP);

                        if (openPrice > closePrice)
                        {
                            if (downBorderPen != null)
                            {
                                int height = Math.Abs(highY - lowY);
                                // Hover is tested for each box around the column centre, so a
                                // hovered column fills every one of its boxes at alpha 51.
                                if (IsHovered(middle, barW))
                                {
                                    gr.FillRectangle(GetScaledPen(window, downBorderPen, 51).Brush, new Rectangle(X, highY, barW, height));
                                }

                                // A box under 2 px tall is drawn as a horizontal line at its top
                                // instead of an ellipse.
                                if (height < 2)
                                {
                                    gr.DrawLine(downBorderPen, X, highY, X + barW, highY);
                                }
                                else
                                {
                                    gr.DrawEllipse(downBorderPen, X, highY, barW, height);
                                }
                            }
                        }
                        else
                        {
                            if (upBorderPen != null)
                            {
                                int height = Math.Abs(highY - lowY);
                                if (IsHovered(middle, barW))
                                {
                                    gr.FillRectangle(GetScaledPen(window, upBorderPen, 51).Brush, new Rectangle(X, highY, barW, height));
                                }

                                if (height < 2)
                                {
                                    gr.DrawLine(upBorderPen, X, highY, X + barW, highY);
                                }
                                else
                                {
                                    gr.DrawLine(upBorderPen, X, highY, X + barW, lowY);
                                    gr.DrawLine(upBorderPen, X, lowY, X + barW, highY);
                                }
                            }
                        }

                    }
                }

                curX -= scX;
            }
        }

        /// <summary>
        /// Draws a kagi line in two passes. The first assigns each bar a direction. The second
        /// walks from the last bar to the first, emitting points. Whenever the direction flips, it
        /// draws the accumulated polyline with the pen of the direction it was built in and starts
        /// a new polyline from the joint. Rising stretches use upBorderPen at four times its width
        /// and falling stretches use downBorderPen. finally restores the up pen's width even if
        /// drawing throws.
        /// </summary>
        private void DrawKagi(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            var priceData = cashItemSeries.Bars;
            if (priceData.Count == 0)
            {
                return;
            }

            // Direction for each bar index, true for rising, sized for every bar up front.
            Dictionary<int, bool> v = new Dictionary<int, bool>(priceData.Count);

            float origWidth = upBorderPen.Width;
            try
            {
                if (priceData.Count > 0)
                {
                    // The first bar counts as rising when its close is above its open.
                    v[0] = priceData[0].Close > priceData[0].Open;
                }

                // A later bar rises when it closes above the previous bar's high, falls when it
                // closes below the previous bar's low, and otherwise keeps the previous direction.
                // Example: previous high 10 and low 8; a close of 11 rises, 7 falls and 9 keeps
                // the previous direction.
                for (int i = 1; i < priceData.Count; i++)
                {
                    double currClose = priceData[i].Close;
                    if (currClose > priceData[i - 1].High)
                    {
                        v[i] = true;
                    }
                    else
                    {
                        if (currClose < priceData[i - 1].Low)
                        {
                            v[i] = false;
                        }
                        else
                        {
                            v[i] = v[i - 1];
                        }
                    }

                }

                // Widens the shared up pen in place. Anything that reads upBorderPen during this
                // method sees the wider width, until finally puts the original back.
                upBorderPen.Width *= 4;
                Pen boldPen = downBorderPen;
                List<Point> points = new List<Point>();

                // Starts with the last bar's direction, because the walk begins at the last bar.
                bool isUp = v[priceData.Count - 1];
                for (int i = priceData.Count - 1; i >= 0; i--)
                {
                    double closePrice = priceData[i].Close;
                    if (closePrice > 0 || closePrice < 0)
                    {
                        double openPrice = priceData[i].Open;
                        double highPrice = priceData[i].High;
                        double lowPrice = priceData[i].Low;

                        int openY = (int)window.Scaler.PriceToValue(openPrice);
                        int closeY = (int)window.Scaler.PriceToValue(closePrice);
                        int highY = (int)window.Scaler.PriceToValue(highPrice);
                        int lowY = (int)window.Scaler.PriceToValue(lowPrice);

                        bool currUp = v[i];
                        // On a flip, the last point is moved to this bar's open y and the run is
                        // drawn. The new run starts with that joint followed by the original
                        // point, so consecutive runs connect.
                        if (isUp != currUp)
                        {
                            if (points.Count > 0)
                            {
                                Point p = points[points.Count - 1];
                                points.RemoveAt(points.Count - 1);
                                Point p2 = new Point(p.X, openY);
                                points.Add(p2);
                                gr.DrawLines(isUp ? upBorderPen : boldPen, points.ToArray());
                                points = new List<Point>(new Point[] { p2, p });
                            }
                            isUp = currUp;
                        }
                        // Here barMiddle is the slot's left edge plus margin; the hover test spans
                        // from it to barMiddle + barW inclusive.
                        int barMiddle = (int)(curX + leftBorder);
                        if (!IsHoverSuppressed && CursorLocation.X >= barMiddle && CursorLocation.X <= barMiddle + barW)
                        {
                            // The hover fill starts at closeY with height openY − highY when that
                            // difference is positive; otherwise it covers the range from high to
                            // low.
                            if (openY - highY > 0)
                            {
                                gr.FillRectangle(isUp ? GetScaledPen(window, upBorderPen, 51).Brush : GetScaledPen(window, downBorderPen, 51).Brush,
                                    new Rectangle(barMiddle, closeY, barW, openY - highY));
                            }
                            else
                            {
                                gr.FillRectangle(isUp ? GetScaledPen(window, upBorderPen, 51).Brush : GetScaledPen(window, downBorderPen, 51).Brush,
                                    new Rectangle(barMiddle, highY, barW, lowY - highY));
                            }
                        }

                        // Each bar adds a horizontal point at the next slot's x (curX plus one
                        // spacing) at the close, then a vertical stroke at curX between high and
                        // low. When that next x is negative, the point goes to x 1 at the previous
                        // point's height, and a bar with no previous point is skipped.
                        double dX = curX + scX;
                        if (dX < 0)
                        {
                            if (points.Count == 0)
                            {
                                continue;
                            }
                            Point p = points[points.Count - 1];
                            points.Add(new Point(1, p.Y));

                        }
                        else
                        {
                            points.Add(new Point((int)dX, closeY));
                        }

                        // When the open is above the close the stroke runs from low to high,
                        // otherwise from high to low.
                        if (openPrice - closePrice > 0)
                        {
                            points.Add(new Point((int)curX, lowY));
                            points.Add(new Point((int)curX, highY));
                        }
                        else
                        {
                            points.Add(new Point((int)curX, highY));
                            points.Add(new Point((int)curX, lowY));
                        }
                    }

                    curX -= scX;
                }

                // The final run is drawn with the direction reached last.
                if (points.Count > 0)
                {
                    gr.DrawLines(isUp ? upBorderPen : boldPen, points.ToArray());
                }
            }
            finally
            {
                upBorderPen.Width = origWidth;
            }
        }

        /// <summary>
        /// Draws volume clusters. For each non-empty bar, prices are rounded to the profile pip
        /// size and DrawClusterRows draws the bar's text rows. The method then draws an outline
        /// around all rows and a thick body line from open to close at the slot's left edge. The
        /// row price height is written into settings on every call. For a history type 0 source,
        /// high and low collapse onto the close and no body line is drawn.
        /// </summary>
        private void DrawClusters(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            var priceData = cashItemSeries.Bars;
            Rectangle clientRect = window.ClientRectangle;

            // "x" is the separator drawn between cluster values; its width spaces those values and
            // half its height centres each row's text on its price.
            SizeF textSize = gr.MeasureString("x", clusterFont);
            int mulSignWidth = (int)textSize.Width;
            int textHeightHalf = (int)(textSize.Height / 2);

            // Publishes, on every call, the price span covered by one line of text, as the
            // difference of two scaler conversions.
            settings.ClusterRowPriceHeight = window.Scaler.PriceToPixel(0.0) - window.Scaler.PriceToPixel((double)textSize.Height);
            var historyOptions = cashItemSeries.CashItem;
            bool isFakeChart = historyOptions != null && historyOptions.HistoryType == 0;

            for (int serieIndex = priceData.Count - 1; serieIndex >= 0; serieIndex--)
            {
                var currentPoint = priceData[serieIndex];
                if (currentPoint.IsEmpty)
                {
                    curX -= scX;
                    continue;
                }
                // Close, open, high and low are rounded to the nearest profile pip size step, so
                // they line up with the cluster price keys.
                double v = global::Charting3.VolumeStatistics.RoundPrice(currentPoint.Close, settings.LastCalculatedProfilePipSize, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
                double openPrice = global::Charting3.VolumeStatistics.RoundPrice(currentPoint.Open, settings.LastCalculatedProfilePipSize, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
                // For a history type 0 source, high and low are replaced by the close before
                // rounding, so the outline spans only the cluster rows.
                double highPrice = global::Charting3.VolumeStatistics.RoundPrice(isFakeChart ? v : currentPoint.High, settings.LastCalculatedProfilePipSize, Charting3.VolumeStatistics.RoundingMode.Nearest, null);
                double lowPrice = global::Charting3.VolumeStatistics.RoundPrice(isFakeChart ? v : currentPoint.Low, settings.LastCalculatedProfilePipSize, Charting3.VolumeStatistics.RoundingMode.Nearest, null);

                int closeY = (int)window.Scaler.PriceToValue(v);
                int openY = (int)window.Scaler.PriceToValue(openPrice);
                int highY = (int)window.Scaler.PriceToValue(highPrice);
                int lowY = (int)window.Scaler.PriceToValue(lowPrice);

                // Bars wholly outside the client area are skipped; partly visible bars are clamped
                // to its edges.
                if (!ClipToRect(clientRect, ref closeY, ref openY, ref highY, ref lowY))
                {
                    curX -= scX;
                    continue;
                }

                // Pixel height of one pip-size row. halfIntervalHeight rounds half of it and adds
                // 1: a 12-px row gives 6 + 1 = 7.
                float intervalHeight = (float)(window.Scaler.PriceToValue(v) - window.Scaler.PriceToValue(v + settings.LastCalculatedProfilePipSize));
                int halfIntervalHeight = (int)Math.Round((double)(intervalHeight / 2)) + 1;

                // The same convention as DrawCandle: isUpBar means the open is above the close,
                // and it is drawn with clusterDownPen below.
                bool isUpBar = openPrice > v;
                bool isDownBar = openPrice < v;
                bool isDoji = openPrice == v;
                var clusters = currentPoint.Clusters;
                // Vertical style is taken from the first cluster and applies to this bar's outline
                // and body line.
                bool isVerticalClusterStyle = clusters != null && clusters.Count > 0 && clusters[0].IsVerticalStyle;

                if (clusters != null && clusters.Count > 0)
                {
                    float clusterMiddle = (float)(curX + leftBorder);
                    List<double> sortedPrices = DrawClusterRows(gr, window, barW, clusters, textHeightHalf, intervalHeight, mulSignWidth, clusterMiddle);
                    // The rows come back sorted with the highest price first, so their two ends
                    // extend the outline whenever cluster rows reach beyond the rounded high or
                    // low.
                    if (sortedPrices.Count > 0)
                    {
                        double maxPrice = sortedPrices[0];
                        double minPrice = sortedPrices[sortedPrices.Count - 1];
                        if (maxPrice > highPrice)
                        {
                            highY = (int)window.Scaler.PriceToValue(maxPrice);
                        }
                        if (minPrice < lowPrice)
                        {
                            lowY = (int)window.Scaler.PriceToValue(minPrice);
                        }
                    }

                    // The outline grows by about half a row above and below so that it encloses
                    // the text rows centred on the top and bottom prices; the top edge moves one
                    // pixel less than the bottom.
                    highY -= (halfIntervalHeight - 1);
                    lowY += halfIntervalHeight;

                    // The body line also extends half a row past the open and the close. When the
                    // open is above the close, openY moves up and closeY moves down; the other
                    // case mirrors this.
                    if (isUpBar)
                    {
                        openY -= halfIntervalHeight;
                        closeY += halfIntervalHeight;
                    }
                    else if (isDownBar)
                    {
                        openY += halfIntervalHeight;
                        closeY -= halfIntervalHeight;
                    }

                    // The outline starts at the slot's left edge plus margin and is barW wide,
                    // which is the same column DrawClusterRows fills.
                    gr.DrawRectangle(clusterBorderPen.ForStyle(isVerticalClusterStyle), (int)clusterMiddle, highY, barW, lowY - highY);
                    if (!isFakeChart)
                    {
                        if (isUpBar)
                        {
                            gr.DrawLine(clusterDownPen.ForStyle(isVerticalClusterStyle), clusterMiddle, openY, clusterMiddle, closeY);
                        }
                        else if (isDownBar)
                        {
                            gr.DrawLine(clusterUpPen.ForStyle(isVerticalClusterStyle), clusterMiddle, openY, clusterMiddle, closeY);
                        }
                        else if (isDoji)
                        {
                            // A doji draws a body line one row tall, centred on the close.
                            gr.DrawLine(clusterDojiPen.ForStyle(isVerticalClusterStyle), clusterMiddle, closeY - (intervalHeight / 2), clusterMiddle, closeY + (intervalHeight / 2));
                        }
                    }
                }
                curX -= scX;
            }
        }

        /// <summary>
        /// Draws every price row of one bar's clusters side by side. Prices come from the first
        /// cluster's text keys, sorted in descending order. Each row measures all clusters' texts
        /// at that price and centres them in the bar, falling back to "..." for every value when
        /// they do not fit. Backgrounds, an optional Delta border and the texts follow. Every
        /// cluster must have a text for each price key of the first cluster, because Texts[price]
        /// is read directly.
        /// </summary>
        private List<double> DrawClusterRows(Graphics gr, ChartWindow window, int barW, IList<BarData.PriceCluster> clusters, int textHeightHalf, float boxHeight, int mulSignWidth, float left)
        {
            // Descending order puts the highest price first; DrawClusters relies on this to read
            // the highest price from the first element and the lowest from the last.
            List<double> sorted = new List<double>(clusters[0].Texts.Keys);
            sorted.Sort((double e1, double e2) => e2.CompareTo(e1));
            foreach (var price in sorted)
            {
                float priceY = (float)window.Scaler.PriceToValue(price);
                float textY = priceY - textHeightHalf;
                float boxTop = (float)(priceY - (boxHeight / 2));
                IList<float> valueWidthList = new List<float>();

                float clustersWidth = MeasureClusters(gr, clusters, price, mulSignWidth, out float clusterTextWidth, valueWidthList);
                // The texts fit when their total width is at most barW − 2 pixels. Otherwise the
                // row is measured again with "..." as every value.
                bool drawElipsis = barW - 2 < clustersWidth;
                if (drawElipsis)
                {
                    clustersWidth = MeasureClusters(gr, clusters, price, mulSignWidth, out clusterTextWidth, valueWidthList, true);
                }
                // Half of the unused width goes on each side: barW 40 with clustersWidth 30 leaves
                // 5 px per side.
                float emptySpaceHalf = (float)(barW - clustersWidth) / 2;
                // Without ellipses, the first value is right-aligned in its column by offsetting
                // the start by the widest width minus its own width.
                float curTextStart = left + emptySpaceHalf + (drawElipsis ? 0 : (clusterTextWidth - valueWidthList[0]));

                for (int ci = 0; ci < clusters.Count; ci++)
                {
                    BarData.PriceCluster cluster = clusters[ci];

                    var backBrush = GetBackBrush(cluster, price, colorScheme)?.ForStyle(cluster.IsVerticalStyle);
                    if (backBrush != null)
                    {
                        // Background extents: a single cluster fills the whole bar width; the
                        // first of several runs from the bar's left edge to the end of its column;
                        // the last runs from its column to the bar's right edge; middle clusters
                        // cover only their column.
                        if (clusters.Count == 1)
                        {
                            gr.FillRectangle(backBrush, left, boxTop, barW, boxHeight);
                        }
                        else if (ci == 0)
                        {
                            gr.FillRectangle(backBrush, left, boxTop, clusterTextWidth + (curTextStart - left), boxHeight);
                        }
                        else if (ci == clusters.Count - 1)
                        {
                            gr.FillRectangle(backBrush, curTextStart, boxTop, clusterTextWidth + barW - (curTextStart + clusterTextWidth - left), boxHeight);
                        }
                        else
                        {
                            gr.FillRectangle(backBrush, curTextStart, boxTop, clusterTextWidth, boxHeight);
                        }
                    }

                    Pen pen = GetBorderPen(cluster, price);
                    // The Delta border is inset one pixel on the left and by the pen width on the
                    // right and bottom.
                    if (pen != null && settings.VolumeOptions.MainDataType == VolumeMode.Delta)
                    {
                        gr.DrawRectangle(pen, left + 1, boxTop, barW - (int)pen.Width - 1, boxHeight - (int)pen.Width);
                    }

                    // DrawClusterText advances curTextStart past each value and separator, so the
                    // clusters must be drawn in index order.
                    DrawClusterText(gr, cluster, drawElipsis, price, ref curTextStart, textY, clusterTextWidth, valueWidthList[ci], clusters.Count, ci, mulSignWidth);
                }
            }

            return sorted;
        }

        /// <summary>
        /// Computes a row's total width: one column of the widest text per cluster, plus the
        /// separator width and 2 px between neighbours. In ellipsis mode the width of "..." is used
        /// for every column and valuesWidthList is not touched, so the caller keeps the widths from
        /// the first measurement.
        /// </summary>
        private float MeasureClusters(Graphics gr, IList<BarData.PriceCluster> clusters, double price, int mulSignWidth, out float clusterTextWidth, IList<float> valuesWidthList, bool elipsis = false)
        {
            clusterTextWidth = 0f;
            if (elipsis)
            {
                clusterTextWidth = gr.MeasureString("...", clusterFont).Width;
            }
            else
            {
                foreach (var cluster in clusters)
                {
                    var text = cluster.Texts[price];
                    var w = gr.MeasureString(text, clusterFont).Width;
                    valuesWidthList.Add(w);
                    if (clusterTextWidth < w)
                    {
                        clusterTextWidth = w;
                    }
                }
            }

            // Example: 3 clusters, a widest text of 20 px and a separator of 7 px give 20 × 3 + (2
            // + 7) × 2 = 78 px.
            float clustersWidth = clusterTextWidth * clusters.Count + (2 + mulSignWidth) * (clusters.Count - 1);
            return clustersWidth;
        }

        /// <summary>
        /// Delta data always uses the regular font brush; otherwise a price among the cluster's max
        /// levels uses the max text brush while highlighting is on.
        /// </summary>
        private ChartStyles.ClusterBrush GetTextBrush(BarData.PriceCluster cluster, double price)
        {
            if (this.settings.VolumeOptions.MainDataType == VolumeMode.Delta)
            {
                return this.clusterFontBrush;
            }

            if (!this.highlightMax || !cluster.MaxLevels.Contains(price))
            {
                return this.clusterFontBrush;
            }

            return this.maxTextBrush;
        }

        /// <summary>
        /// Chooses a row's background, or null for no fill. For Delta data it uses the strong-buy,
        /// strong-sell or neutral brush, testing green, red and none levels in that order. For
        /// other data, max levels get the max background while highlighting is on. Otherwise the
        /// colour scheme supplies a base colour whose alpha ChartDrawingUtils.ColorWithScaledAlpha
        /// derives from the row's value and two bounds. The same schemeBrush instance is recoloured
        /// and returned for every row, so a caller must finish using it before the next call.
        /// </summary>
        private ChartStyles.ClusterBrush GetBackBrush(BarData.PriceCluster cluster, double price, ClusterColorScheme colorScheme)
        {
            if (this.settings.VolumeOptions.MainDataType == VolumeMode.Delta)
            {
                if (cluster.GreenLevels != null && cluster.GreenLevels.Contains(price))
                {
                    return this.strongBuyBrush;
                }
                else if (cluster.RedLevels != null && cluster.RedLevels.Contains(price))
                {
                    return this.strongSellBrush;
                }
                else if (cluster.NoneLevels != null && cluster.NoneLevels.Contains(price))
                {
                    return this.neutralBrush;
                }

                return null;
            }

            // The max highlight takes precedence over the colour scheme for non-Delta data.
            if (this.highlightMax && cluster.MaxLevels.Contains(price))
            {
                return this.maxBackBrush;
            }

            Color backColor = Color.Empty;
            double maxVol = 0;
            double buyVol = 0;
            double delta = 0;

            switch (colorScheme)
            {
                // By delta: the value is the row's delta, the lower bound is 0, and the upper
                // bound is the largest delta for a non-negative value or the magnitude of the most
                // negative delta otherwise; a negative value is then made positive. A zero delta
                // leaves the colour empty, so that row gets no background. Example: a delta of −30
                // with a minimum of −60 is scaled as 30 between 0 and 60.
                case ClusterColorScheme.ByDelta:
                    var dvd = cluster.SummaryVolumeByVBidVolumeData;
                    if (dvd != null)
                    {
                        delta = dvd.Values[price];
                        bool isPositiveDelt = delta >= 0;
                        maxVol = 0;
                        buyVol = isPositiveDelt ? dvd.Max : System.Math.Abs(dvd.Min);
                        if (delta > 0)
                        {
                            backColor = deltaBuyBrush.Color;
                        }
                        else if (delta < 0)
                        {
                            backColor = deltaSellBrush.Color;
                        }

                        if (!isPositiveDelt)
                        {
                            delta = System.Math.Abs(delta);
                        }
                    }

                    break;
                // By selected volume and by trades, the row's value is scaled between the data's
                // minimum and maximum in the single scheme colour.
                case ClusterColorScheme.BySelectedVolume:
                    var dv = cluster.SummaryVolumeByHBidVolumeData;
                    if (dv != null)
                    {
                        delta = dv.Values[price];
                        maxVol = dv.Min;
                        buyVol = dv.Max;
                        backColor = volumeSchemeBrush.Color;
                    }

                    break;
                case ClusterColorScheme.ByTradesVolume:
                    var iv = cluster.SummaryVolumeByVerticalVolumeData;
                    if (iv != null)
                    {
                        delta = iv.Values[price];
                        maxVol = iv.Min;
                        buyVol = iv.Max;
                        backColor = tradesSchemeBrush.Color;
                    }

                    break;
            }

            // Any other scheme, no scheme included, and any missing data leave the colour empty
            // and give the row no background.
            if (backColor == Color.Empty)
            {
                return null;
            }

            this.schemeBrush.SetColor(ChartDrawingUtils.ColorWithScaledAlpha(maxVol, buyVol, delta, backColor, 51));

            return this.schemeBrush;
        }

        /// <summary>
        /// A border only for Delta data, with highlighting on, when the price is among the
        /// cluster's max-both levels.
        /// </summary>
        private Pen GetBorderPen(BarData.PriceCluster cluster, double price)
        {
            if (this.highlightMax && (this.settings.VolumeOptions.MainDataType == VolumeMode.Delta && cluster.MaxBothLevels != null && cluster.MaxBothLevels.Contains(price)))
            {
                return maxDeltaBorderPen;
            }

            return null;
        }

        /// <summary>
        /// Draws one cluster's text at startTextX and moves startTextX on: by the ellipsis width
        /// when abbreviating, otherwise by this value's own measured width, as DrawClusterRows
        /// passes them. After every value except the last, it adds 2 px, draws an "x" separator in
        /// the regular font brush, and adds the separator width plus another 2 px.
        /// </summary>
        protected virtual void DrawClusterText(Graphics gr, BarData.PriceCluster cluster, bool drawElipsis, double price, ref float startTextX, float textYTop, float valueWidth, float clusterWidth, int clustersCount, int index, int mulSignWidth)
        {
            gr.DrawString(drawElipsis ? "..." : cluster.Texts[price], this.clusterFont, GetTextBrush(cluster, price).ForStyle(cluster.IsVerticalStyle), startTextX, textYTop);
            startTextX += drawElipsis ? valueWidth : clusterWidth;
            if (index + 1 < clustersCount)
            {
                startTextX += 2;
                gr.DrawString("x", this.clusterFont, ChartStyles.ClusterBrush.ToBrush(clusterFontBrush), startTextX, textYTop);
                startTextX += mulSignWidth;
                startTextX += 2;
            }
        }

        /// <summary>
        /// Draws a market profile for each non-empty bar that has one, starting at the slot's x. It
        /// may draw a point-of-control line with a triangle marker, a value area as a vertical bar
        /// with optional horizontal edges and a fading fill, and singles lines. It then draws each
        /// price level's string, whole or letter by letter, with brushes from GetProfileBrush.
        /// Horizontal extents are measured from the bar spacing: with a 100-px spacing the
        /// point-of-control line ends 15 px before the next slot.
        /// </summary>
        private void DrawProfile(Graphics gr, ChartWindow window, int scX, double curX, int leftBorder, int barW, ChartSeries2 cashItemSeries)
        {
            float textHeigh = gr.MeasureString("A", profileFont).Height;
            // Publishes the price span covered by one line of the profile font before any profile
            // is drawn.
            settings.ProfileRowPriceHeight = window.Scaler.PriceToPixel(0.0) - window.Scaler.PriceToPixel((double)textHeigh);
            var priceData = cashItemSeries.Bars;

            CashSettings profile = cashItemSeries.Settings;

            for (int i = priceData.Count - 1; i >= 0; i--)
            {
                BarData priceElement = priceData[i];
                // Bars without a profile still take up their slot.
                if (priceElement.IsEmpty || priceElement.Profile == null)
                {
                    curX -= scX;
                    continue;
                }

                BarData.ProfileLevel profData = priceElement.Profile;

                float dX = (float)curX;
                bool needLETTERSS = profile.ShowLetters;

                // Only the line type of point of control draws here: a line at the middle level's
                // price to 15 px before the next slot, and a small filled triangle ending 5 px
                // before it.
                if (profile.PointOfControl == CashSettings.PointOfControlType.Line)
                {
                    float Y = (float)window.Scaler.PriceToValue(profData.middleLevelVolume);
                    gr.DrawLine(pocPen, (float)dX, Y, (float)dX + scX - 15, Y);
                    SmoothingMode sm = gr.SmoothingMode;
                    gr.SmoothingMode = SmoothingMode.HighQuality;

                    // The triangle path is disposed right after filling, and smoothing is raised
                    // only for the marker, then restored.
                    GraphicsPath trianglePath = new GraphicsPath();
                    trianglePath.AddLine(dX + scX - 10, Y, dX + scX - 5, Y - 4);
                    trianglePath.AddLine(dX + scX - 5, Y, dX + scX - 5, Y + 3);
                    trianglePath.AddLine(dX + scX - 5, Y + 3, dX + scX - 10, Y);
                    trianglePath.CloseFigure();
                    gr.FillPath(pocMarkerBrush, trianglePath);
                    trianglePath.Dispose();

                    gr.SmoothingMode = sm;
                }

                if (profile.ValueArea != CashSettings.ValueAreaType.None)
                {
                    // The value area runs from the above-level price to the below-level price,
                    // extended by half a text height at each end so that the letters on those two
                    // rows are enclosed.
                    float valueAreaY0 = (float)window.Scaler.PriceToValue(profData.abovePriceLevel) - textHeigh / 2;
                    float valueAreaY1 = (float)window.Scaler.PriceToValue(profData.belowPriceLevel) + textHeigh / 2;

                    // The vertical type draws only the bar at the slot's left edge; the horizontal
                    // types add edges and a fill.
                    if (profile.ValueArea == CashSettings.ValueAreaType.Vertical)
                    {
                        gr.DrawLine(valueAreaVerticalPen, dX, valueAreaY1, dX, valueAreaY0);
                    }
                    else if (profile.ValueArea == CashSettings.ValueAreaType.Horizontal)
                    {
                        gr.DrawLine(valueAreaVerticalPen, dX, valueAreaY1, dX, valueAreaY0);
                        gr.DrawLine(valueAreaHorizontalPen, dX, valueAreaY0, dX + scX - 5, valueAreaY0);
                        gr.DrawLine(valueAreaHorizontalPen, dX, valueAreaY1, dX + scX - 5, valueAreaY1);

                    }
                    else if (profile.ValueArea == CashSettings.ValueAreaType.ToNextProfile)
                    {
                        gr.DrawLine(valueAreaVerticalPen, dX, valueAreaY1, dX, valueAreaY0);
                        // ToNextProfile extends the edges to 5 px before the slot after next
                        // (twice the spacing), reaching into the neighbouring profile's slot.
                        gr.DrawLine(valueAreaHorizontalPen, dX, valueAreaY0, dX + 2 * scX - 5, valueAreaY0);
                        gr.DrawLine(valueAreaHorizontalPen, dX, valueAreaY1, dX + 2 * scX - 5, valueAreaY1);
                    }

                    if (profile.ValueArea == CashSettings.ValueAreaType.Horizontal || profile.ValueArea == CashSettings.ValueAreaType.ToNextProfile)
                    {
                        // The fill fades horizontally from the gradient colour to fully
                        // transparent over one spacing; the brush is created and disposed for each
                        // bar.
                        LinearGradientBrush v = new LinearGradientBrush(new PointF(dX, valueAreaY0), new PointF(dX + scX, valueAreaY0), valueAreaGradientColor, Color.FromArgb(0, valueAreaGradientColor));
                        gr.FillRectangle(v, dX, valueAreaY0, scX, valueAreaY1 - valueAreaY0);
                        v.Dispose();
                    }
                }

                // Each singles price gets a line across the slot, ending 5 px before the next
                // slot.
                if (profData.levelsReversalIndices != null && profData.levelsReversalIndices.Count > 0)
                {
                    foreach (double sinPrice in profData.levelsReversalIndices)
                    {
                        float singleLineY = (float)window.Scaler.PriceToValue(sinPrice);
                        gr.DrawLine(singlesPen, dX, singleLineY, dX + scX - 5, singleLineY);
                    }
                }

                foreach (KeyValuePair<double, string> needToDrawPair in profData.ProfilePriceLevels)
                {
                    double needToDrawPrice = needToDrawPair.Key;
                    float needToDrawY = (float)window.Scaler.PriceToValue(needToDrawPrice);
                    string needToDrawString = needToDrawPair.Value;
                    // In letters mode each character is drawn at its own x with its own brush, and
                    // GetProfileBrush receives the letter index j. Otherwise the whole string uses
                    // the brush for index 0.
                    if (needLETTERSS)
                    {
                        float currX = (float)curX;
                        for (int j = 0; j < needToDrawString.Length; j++)
                        {
                            Brush brushS = GetProfileBrush(profile, profData, needToDrawPrice, j);
                            string simpleLetter = needToDrawString.Substring(j, 1);
                            var pointStr = new PointF(currX, needToDrawY - textHeigh / 2);
                            gr.DrawString(simpleLetter, profileFont, brushS, pointStr);
                            // Measuring with StringFormat.GenericTypographic leaves out the extra
                            // padding of default measurement, so consecutive letters sit close
                            // together.
                            currX += gr.MeasureString(simpleLetter, profileFont, pointStr, StringFormat.GenericTypographic).Width;
                        }
                    }
                    else
                    {
                        Brush brushS = GetProfileBrush(profile, profData, needToDrawPrice, 0);
                        gr.DrawString(needToDrawString, profileFont, brushS, (float)curX, needToDrawY - (textHeigh / 2));
                    }
                }

                curX -= scX;
            }

        }

        /// <summary>
        /// Any mouse move ends a drag for hover purposes and records the position that every hover
        /// test uses at the next Draw; the base class supplies the return value.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            isDragging = false;
            cursorLocation = e.Location;
            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Marks a drag, which suppresses hover highlights until the next mouse move.
        /// </summary>
        public override bool ProcessChartDragging(ChartHitMouseEventArgs e)
        {
            isDragging = true;
            return base.ProcessChartDragging(e);
        }

        /// <summary>
        /// Returns false, with min and max at their extreme sentinels, when the series is not
        /// ChartSeries2.
        /// </summary>
        /// <summary>The lowest and highest price of the bars in view (-1 before the first autoscale).</summary>
        public double MinPrice { get; set; } = -1d;
        public double MaxPrice { get; set; } = -1d;
        /// <summary>The day's high and low of the instrument (drawn as day range lines).</summary>
        public double DayHigh { get; set; } = double.NaN;
        public double DayLow { get; set; } = double.NaN;

        /// <summary>
        /// Reads the lowest and highest price from the series' bar collection and caches them in
        /// MinPrice and MaxPrice. UpdateForestGradient calls this on every Forest frame to span its
        /// gradient.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = Double.MaxValue;
            max = Double.MinValue;
            ChartSeries2 advancedSeries = Series as ChartSeries2;
            if (advancedSeries == null)
            {
                return false;
            }

            min = advancedSeries.Bars.MinPrice;
            max = advancedSeries.Bars.MaxPrice;
            MinPrice = min;
            MaxPrice = max;

            return true;
        }

        /// <summary>
        /// Splits a bar slot of BarSpacing pixels into a left margin and a drawn width. Common
        /// spacings have fixed entries. Other spacings below 50 use width spacing − 1 when even, or
        /// width spacing − 2 with a 1-px margin when odd. From 50 up, the margin is 5 px and the
        /// width is spacing − 9 or spacing − 10. Examples: 10 gives width 9 and margin 0, 11 gives
        /// 9 and 1, 16 gives 9 and 4, and 60 gives 51 and 5.
        /// </summary>
        public static void CalculateBarMetrics(ChartWindow window, out int barW, out int leftBorder)
        {
            int scrollPix = (int)window.BarSpacing;
            barW = 1;
            leftBorder = 0;
            switch (scrollPix)
            {
                case 0:
                    barW = 1;
                    break;
                case 1:
                    barW = 1;
                    break;
                case 2:
                    barW = 1;
                    leftBorder = 1;
                    break;
                case 3:
                    barW = 3;
                    break;
                case 4:
                    barW = 3;
                    leftBorder = 1;
                    break;
                case 5:
                    leftBorder = 1;
                    barW = 3;
                    break;
                case 6:
                    leftBorder = 2;
                    barW = 3;
                    break;
                case 8:
                    leftBorder = 2;
                    barW = 5;
                    break;
                case 12:
                    leftBorder = 3;
                    barW = 7;
                    break;
                case 16:
                    leftBorder = 4;
                    barW = 9;
                    break;
                case 25:
                    leftBorder = 4;
                    barW = 17;
                    break;
                case 50:
                    leftBorder = 6;
                    barW = 39;
                    break;
                case 100:
                    leftBorder = 6;
                    barW = 89;
                    break;
                case 200:
                    leftBorder = 6;
                    barW = 189;
                    break;
                default:

                    // Both branches keep the width odd, as every fixed entry does, so integer
                    // halves of barW sit evenly on both sides of a bar's middle pixel.
                    if (scrollPix < 50)
                    {
                        if (scrollPix % 2 == 0)
                        {
                            barW = scrollPix - 1;
                        }
                        else
                        {
                            leftBorder = 1;
                            barW = scrollPix - 2;
                        }
                    }
                    else
                    {
                        if (scrollPix % 2 == 0)
                        {
                            leftBorder = 5;
                            barW = scrollPix - 5 - 4;
                        }
                        else
                        {
                            leftBorder = 5;
                            barW = scrollPix - 5 - 5;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// With y growing downward, returns false when the bar lies wholly above the top (its low
        /// is above it) or wholly below the bottom (its high is below it). For a partly visible
        /// bar, it raises the high to the top and lowers close, open and low to the bottom where
        /// they cross it. A bar that fits is returned unchanged. Example: top 0, bottom 300, high
        /// −40, open −10, close 50, low 120 become high 0 and open 0, with the others kept.
        /// </summary>
        private static bool ClipToRect(Rectangle clientRect, ref int closeY, ref int openY, ref int highY, ref int lowY)
        {
            int top = clientRect.Top;
            int bottom = clientRect.Bottom;
            if (highY < top || lowY > bottom)
            {
                if (lowY < top || highY > bottom)
                {
                    return false;
                }

                // Close and open are raised to the top only when at least one of them is on or
                // below it. When both lie above the top they are left unchanged, and the clip set
                // in Draw hides that part.
                if (closeY >= top || openY >= top)
                {
                    if (closeY < top)
                    {
                        closeY = top;
                    }

                    if (openY < top)
                    {
                        openY = top;
                    }
                }

                if (highY < top)
                {
                    highY = top;
                }

                if (closeY > bottom)
                {
                    closeY = bottom;
                }

                if (openY > bottom)
                {
                    openY = bottom;
                }

                if (lowY > bottom)
                {
                    lowY = bottom;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks the brush for one profile row or letter. Missing settings, data or cell data give
        /// the regular brush. Whole-profile modes unbox CellDeltas as a single int, per-price modes
        /// cast it to a price-to-int dictionary, and per-letter modes cast it to a price-to-list
        /// dictionary indexed by letter. A missing price or index falls back to the regular brush.
        /// Volume modes and delta bars create a new SolidBrush on each call, using the value as
        /// alpha.
        /// </summary>
        private Brush GetProfileBrush(CashSettings settings, BarData.ProfileLevel data, double price, int index)
        {
            if (settings == null || data == null)
            {
                return profileBrush;
            }

            if (data.CellDeltas == null)
            {
                return profileBrush;
            }

            List<int> lvc;
            switch (settings.ColoringType)
            {
                case CashSettings.ProfileColoringType.Single:
                    return profileBrush;

                case CashSettings.ProfileColoringType.DeltaProfile:
                case CashSettings.ProfileColoringType.UpdownProfile:
                    // Whole-profile modes colour every letter by the sign of one total, with zero
                    // counted as negative.
                    if ((int)data.CellDeltas > 0)
                    {
                        return positiveBrush;
                    }

                    return negativeBrush;

                case CashSettings.ProfileColoringType.DeltaPrice:
                    // Per-price delta: positive uses the positive brush and zero or negative the
                    // negative brush; a price with no entry gets the regular brush.
                    if (((Dictionary<double, int>)data.CellDeltas).TryGetValue(price, out int delta))
                    {
                        if (delta > 0)
                        {
                            return positiveBrush;
                        }

                        return negativeBrush;
                    }

                    return profileBrush;

                case CashSettings.ProfileColoringType.VolumePrice:
                    if (((Dictionary<double, int>)data.CellDeltas).TryGetValue(price, out int volume))
                    {
                        // The volume at a price becomes the alpha of the volume colour.
                        // Color.FromArgb throws for values outside 0 to 255.
                        return new SolidBrush(Color.FromArgb(volume, profileVolumeColor));
                    }

                    return profileBrush;

                case CashSettings.ProfileColoringType.DeltaBars:
                    if (!((Dictionary<double, List<int>>)data.CellDeltas).TryGetValue(price, out lvc) || index >= lvc.Count)
                    {
                        return profileBrush;
                    }

                    // The magnitude becomes the alpha and the sign picks the colour, zero counting
                    // as negative. Example: −120 gives the negative colour at alpha 120.
                    return new SolidBrush(Color.FromArgb(Math.Abs(lvc[index]), lvc[index] <= 0 ? negativeBrush.Color : positiveBrush.Color));

                case CashSettings.ProfileColoringType.UpdownBars:
                    if (!((Dictionary<double, List<int>>)data.CellDeltas).TryGetValue(price, out lvc))
                    {
                        return profileBrush;
                    }

                    if (index >= lvc.Count)
                    {
                        return profileBrush;
                    }

                    // Up/down bars: a positive value for this letter uses the positive brush; zero
                    // or negative uses the negative brush.
                    if (lvc[index] > 0)
                    {
                        return positiveBrush;
                    }

                    return negativeBrush;

                case CashSettings.ProfileColoringType.VolumeBars:
                    if (!((Dictionary<double, List<int>>)data.CellDeltas).TryGetValue(price, out lvc))
                    {
                        return profileBrush;
                    }

                    if (index >= lvc.Count)
                    {
                        return profileBrush;
                    }

                    return new SolidBrush(Color.FromArgb(lvc[index], profileVolumeColor));
            }

            return profileBrush;
        }

        /// <summary>
        /// Stretches the forest gradient over the bars' price range in screen space, from the y of
        /// the maximum price to the y of the minimum, and moves the blend's middle stop to the
        /// baseline's relative position. Example: the maximum at y 100, the minimum at y 300 and
        /// the baseline at y 250 put the stop at 150 / 200 = 0.75. When both ends map to the same y
        /// nothing changes, which avoids a zero-length gradient and a division by zero.
        /// </summary>
        private void UpdateForestGradient(int curIntY, ChartWindow window)
        {
            FindMinMax(out double min, out double max, window);

            float minFloatY = (float)window.Scaler.PriceToValue(max);
            float maxFloatY = (float)window.Scaler.PriceToValue(min);

            PointF ptBottom = new PointF(0, minFloatY);
            PointF ptUp = new PointF(0, maxFloatY);

            if (ptBottom != ptUp)
            {
                forestBrush = new LinearGradientBrush(ptBottom, ptUp, forestBrush.LinearColors[0], forestBrush.LinearColors[1]);
                forestBlend.Positions[1] = (curIntY - minFloatY) / (maxFloatY - minFloatY);
                forestBrush.InterpolationColors = forestBlend;
                forestPen.Brush = forestBrush;
            }
        }

        /// <summary>
        /// Returns a new pen for every call, never the original, so the caller owns it. The width
        /// depends on bar spacing: below 16 it keeps the original width; from 16 to 25 it is 1 in
        /// candle style, 3 for style value 0 and solid, and 2 otherwise; from 50 to 200 it is 3;
        /// other spacings keep the original width. Forest style builds the pen from the original's
        /// brush and returns before any alpha is applied. Other styles use the original's colour,
        /// with its alpha replaced when alpha is 0 or more.
        /// </summary>
        private Pen GetScaledPen(ChartWindow window, Pen originalPen, int alpha = -1)
        {
            int scrollPixs = (int)window.BarSpacing;
            float newWidth = originalPen.Width;
            Pen newPen = null;

            // Example: in candle style a spacing of 20 gives width 1, a spacing of 100 gives width
            // 3, and a spacing of 30 keeps the original pen's width.
            if (scrollPixs < 16)
            {
                newPen = originalPen;
            }
            else if (scrollPixs >= 16 && scrollPixs <= 25)
            {
                if (drawingType == AdvancedChartDrawingType.Candle)
                {
                    newWidth = 1;
                }
                else
                {
                    newWidth = (int)drawingType == 0 || drawingType == AdvancedChartDrawingType.Solid ? 3 : 2;
                }
            }
            else if (scrollPixs >= 50 && scrollPixs <= 200)
            {
                newWidth = 3;
            }

            if (drawingType == AdvancedChartDrawingType.Forest)
            {
                newPen = new Pen(originalPen.Brush, newWidth);
                return newPen;
            }

            if (alpha > -1)
            {
                newPen = new Pen(Color.FromArgb(alpha, originalPen.Color), newWidth);
            }
            else
            {
                newPen = new Pen(originalPen.Color, newWidth);
            }

            return newPen;
        }

        /// <summary>
        /// Lists the chart style numbers for which a given colour property is shown, based on the
        /// timeframe's data kind. Properties compares the current chart style against each list to
        /// decide an item's visibility. A null timeframe, or a data kind with no case, gives an
        /// empty list, which hides the item for every style.
        /// </summary>
        private int[] GetVisibleDataStyles(Charting3.TimeFrameInfo historyItem, ChartPropertyKind prop)
        {
            List<int> result = new List<int>();
            if (historyItem == null)
            {
                return result.ToArray();
            }

            if (prop == ChartPropertyKind.chart_barsColor)
            {
                switch (historyItem.GetSeriesDataKind())
                {
                    case ChartDataType.Interval:
                        result.AddRange(new int[] { 2, 3, 4 });
                        break;
                    case ChartDataType.Intraday:
                    case ChartDataType.UnfixedInterval:
                        result.AddRange(new int[] { 3, 4, historyItem.GetSeriesDataKind() == ChartDataType.Intraday ? 12 : 11 });
                        break;
                    case ChartDataType.Tick:
                    case ChartDataType.TicFromTime:
                    case ChartDataType.TicFromHistory:
                        result.AddRange(new int[] { 2 });
                        break;
                }
            }
            else if (prop == ChartPropertyKind.chart_wickColor)
            {
                switch (historyItem.GetSeriesDataKind())
                {
                    case ChartDataType.Interval:
                        result.AddRange(new int[] { 1, 2 });
                        break;
                    case ChartDataType.Intraday:
                    case ChartDataType.UnfixedInterval:
                        result.AddRange(new int[] { historyItem.GetSeriesDataKind() == ChartDataType.Intraday ? 12 : 11 });
                        break;
                    case ChartDataType.Range:
                        result.AddRange(new int[] { 10 });
                        break;
                    case ChartDataType.TicFromTime:
                        result.AddRange(new int[] { 9, 2 });
                        break;
                    case ChartDataType.Tick:
                    case ChartDataType.TicFromHistory:
                        result.AddRange(new int[] { 2 });
                        break;
                }
            }
            else if (prop == ChartPropertyKind.chart_bodyColor)
            {
                switch (historyItem.GetSeriesDataKind())
                {
                    case ChartDataType.Interval:
                        result.AddRange(new int[] { 2 });
                        break;
                    case ChartDataType.Intraday:
                        result.AddRange(new int[] { 12 });
                        break;
                    case ChartDataType.Tick:
                    case ChartDataType.TicFromTime:
                    case ChartDataType.TicFromHistory:
                        result.AddRange(new int[] { 2 });
                        break;
                }

            }
            else if (prop == ChartPropertyKind.chart_dojiColor)
            {
                switch (historyItem.GetSeriesDataKind())
                {
                    case ChartDataType.Interval:
                        {
                            if (historyItem.GetKind() == SelectionKind.TimeTick)
                            {
                                result.AddRange(new int[] { 13 });
                            }
                            else if (historyItem.Period != 2011)
                            {
                                result.AddRange(new int[] { 1, 2 });
                            }
                        }

                        break;
                    case ChartDataType.TicFromHistory:
                        result.Add(2);
                        break;
                }
            }
            else if (prop == ChartPropertyKind.chart_solidPriceColor)
            {
                var chartOption = historyItem.GetSeriesDataKind();
                if (chartOption == ChartDataType.Interval || chartOption == ChartDataType.Intraday || chartOption == ChartDataType.UnfixedInterval)
                {
                    if (historyItem.GetSeriesDataKind() != ChartDataType.Interval ||
                        historyItem.Period != 0)
                    {
                        result.AddRange(new int[] { 0, 6 });
                    }
                }
            }
            else if (prop == ChartPropertyKind.chart_lastPriceLineColor)
            {
                var chartOption = historyItem.GetSeriesDataKind();
                if (chartOption == ChartDataType.Interval || chartOption == ChartDataType.Intraday || chartOption == ChartDataType.UnfixedInterval)
                {
                    result.AddRange(new int[] { 6 });
                }
            }
            else if (prop == ChartPropertyKind.chart_BidLineColor || prop == ChartPropertyKind.chart_AskLineColor)
            {
                // Bid and ask colours apply only to period 0 interval data; an instrument whose
                // default history type is 1 or 2 also adds style 0.
                if (historyItem.Period == 0 &&
                    historyItem.GetSeriesDataKind() == ChartDataType.Interval)
                {
                    result.AddRange(new int[] { 2 });
                    var instrument = advancedChart.CurrentInstrument;
                    if (instrument != null &&
                        (instrument.DefaultChartHistoryType == 1 ||
                         instrument.DefaultChartHistoryType == 2))
                    {
                        result.Add(0);
                    }
                }
            }
            else if (prop == ChartPropertyKind.chart_forestLatestPeriodLineColor)
            {
                if (historyItem.Period == 0 &&
                    historyItem.GetSeriesDataKind() == ChartDataType.Interval)
                {
                    result.AddRange(new int[] { 3 });
                    if (advancedChart.CurrentInstrument != null && advancedChart.CurrentInstrument.DefaultChartHistoryType == 4)
                    {
                        result.Add(0);
                    }
                }
            }
            else if (prop == ChartPropertyKind.chart_histogramLineColor)
            {
                result.Add(5);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds the property list for the editor on each read. It starts with the base
        /// properties, then adds the cluster and market-profile groups when settings exist, then
        /// the price-bar colour items. Each item carries its current value, a category order
        /// number, and, when conditional, the controlling value in CompareValue and its current
        /// visibility in ConditionalProp. DependentNames, together with HideandShowProps, lists the
        /// items whose visibility follows this one. callBack looks the items up by the same names,
        /// so the names must match in both places.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properities = base.Properties;
                ChartStyles.PropertyItem obj = null;
                string type;

                if (this.settings != null)
                {
                    // The cluster items sit in the data style category only in cluster style;
                    // otherwise they are marked hidden while still carrying their current values.
                    type = drawingType == AdvancedChartDrawingType.Cluster ? "property.Data Style" : "property.hidden";
                    obj = new ChartStyles.PropertyItem("property.Cluster.ShowValueFilter", this.settings.ShowValueFilter, 4, type);
                    obj.CategoryType = 0;
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                    obj.DependentNames = new List<string> { "property.Cluster.Operator", "property.Cluster.FilterValue" };
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.Operator", (int)this.settings.FilterOperator, 185, type);
                    obj.CategoryType = 2;
                    obj.CompareValue = true;
                    obj.VisibilityOpenRoot = 0;
                    // Each combo item pairs an operator sign with its stored enum value, listed in
                    // display order rather than value order.
                    obj.ArgAsObject = new object[] { new Utils.ComboItem("=", 4), new Utils.ComboItem(">", 2), new Utils.ComboItem(">=", 3), new Utils.ComboItem("<", 0), new Utils.ComboItem("<=", 1) };
                    obj.ConditionalProp = this.settings.ShowValueFilter;
                    properities.Add(obj);

                    int scale = 2;
                    double step = 0.01;

                    // Precision and increment of the filter value come from the current
                    // instrument.
                    ChartDrawingUtils.GetPrecisionAndIncrement(this.advancedChart.CurrentInstrument, out scale, out step, ProductType.General);

                    obj = new ChartStyles.PropertyItem("property.Cluster.FilterValue", this.settings.FilterValue, 1, type);
                    obj.CategoryType = 3;
                    obj.CompareValue = true;
                    obj.ConditionalProp = this.settings.ShowValueFilter;
                    obj.SetDoubleLimits(0);
                    obj.Increment = step;
                    obj.SetPointsCount(scale);
                    properities.Add(obj);

                    string useBodyColorText;
                    if (this.settings.VolumeOptions != null)
                    {
                        // Without additional data types, only the main data type is tested; the
                        // similar-delta option appears only for delta-percent, level-delta-percent
                        // or buy-sell data.
                        IList<VolumeMode> collection = this.settings.VolumeOptions.AdditionalDataTypes;
                        if (collection == null)
                        {
                            collection = new List<VolumeMode>();
                            (collection as List<VolumeMode>).Add(this.settings.VolumeOptions.MainDataType);
                        }

                        if (collection != null && collection.Count > 0)
                        {
                            if (collection.Contains(VolumeMode.DeltaPercent) || collection.Contains(VolumeMode.LevelDeltaPercent) || collection.Contains(VolumeMode.BuySell))
                            {
                                obj = new ChartStyles.PropertyItem("property.Cluster.ShowOnlySimilarDelta", this.settings.ShowOnlySimilarDelta, 4, type);
                                obj.CategoryType = 4;
                                properities.Add(obj);
                            }
                        }
                    }

                    obj = new ChartStyles.PropertyItem("property.Cluster.HighlightMax", this.highlightMax, 4, type);
                    obj.CategoryType = 6;
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;

                    if (this.settings.VolumeOptions != null)
                    {
                        // The highlight toggle controls the max text/back colour pair for
                        // non-Delta data and the max border colour for Delta data.
                        obj.DependentNames = new List<string> { this.settings.VolumeOptions.MainDataType == VolumeMode.Delta ? "property.Cluster.BorderBuySellMaxValue.Colors" : "property.Cluster.HighlightMax.Colors" };
                    }

                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.HighlightMax.Colors", new global::Charting.ColorPair(this.maxTextBrush.GetColor(), this.maxBackBrush.GetColor()), 183, type);
                    obj.CategoryType = 8;
                    obj.CompareValue = true;
                    obj.ConditionalProp = this.highlightMax && this.settings.VolumeOptions != null && this.settings.VolumeOptions.MainDataType != VolumeMode.Delta;
                    properities.Add(obj);

                    var rodName = "property.Cluster.BorderBuySellMaxValue.Colors";
                    var rodPair = new global::Charting.ColorPair(maxDeltaBorderPen.Color, Color.Empty);
                    rodPair.IsVisible = true;
                    rodPair.Title = Localization2.Translate("property.borderColor");
                    obj = new ChartStyles.PropertyItem(rodName, rodPair, 183, type);
                    obj.CategoryType = 9;
                    obj.CompareValue = true;
                    obj.ConditionalProp = this.highlightMax && this.settings.VolumeOptions != null && this.settings.VolumeOptions.MainDataType == VolumeMode.Delta;
                    properities.Add(obj);

                    string clusterName = "property.Cluster.ClusterUpDownColors";
                    global::Charting.ColorPair clusterPair = new global::Charting.ColorPair(clusterUpPen.GetColor(), clusterDownPen.GetColor());
                    clusterPair.Title = Localization2.Translate("property.Cluster.Up");
                    clusterPair.Subtitle = Localization2.Translate("property.Cluster.Down");
                    obj = new ChartStyles.PropertyItem(clusterName, clusterPair, 183, type);
                    obj.CategoryType = 10;
                    properities.Add(obj);

                    // Single colours travel as ARGB integers, and callBack converts them back with
                    // Color.FromArgb.
                    obj = new ChartStyles.PropertyItem("property.Cluster.DojiColor", clusterDojiPen.GetColor().ToArgb(), 2, type);
                    obj.CategoryType = 11;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.FontColor", clusterFontBrush.GetColor().ToArgb(), 2, type);
                    obj.CategoryType = 14;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.ColorScheme", (int)this.colorScheme, 185, type);
                    obj.CategoryType = 16;
                    obj.VisibilityOpenRoot = 0;
                    obj.ArgAsObject = new object[] {
                        new Utils.ComboItem(Localization2.Translate("property.Cluster.ColorScheme.None"), 0),
                        new Utils.ComboItem(Localization2.Translate("property.Cluster.ColorScheme.ByVolume"), 1),
                        new Utils.ComboItem(Localization2.Translate("property.Cluster.ColorScheme.ByTrades"), 2),
                        new Utils.ComboItem(Localization2.Translate("property.Cluster.ColorScheme.ByDelta"), 3)
                    };
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                    obj.DependentNames = new List<string> { "property.Cluster.ColorScheme.Color", "property.Cluster.ColorScheme.ByDelta.Colors" };
                    obj.Enabled = this.settings.VolumeOptions != null && this.settings.VolumeOptions.MainDataType != VolumeMode.Delta;
                    properities.Add(obj);

                    string colorComboName = "property.Cluster.ColorScheme.ByDelta.Colors";
                    global::Charting.ColorPair deltaPair = new global::Charting.ColorPair(deltaBuyBrush.Color, deltaSellBrush.Color);
                    deltaPair.Title = Localization2.Translate("property.Cluster.ColorScheme.ByDelta.Colors.BuyColor");
                    deltaPair.Subtitle = Localization2.Translate("property.Cluster.ColorScheme.ByDelta.Colors.SellColor");
                    obj = new ChartStyles.PropertyItem(colorComboName, deltaPair, 183, type);
                    obj.CategoryType = 18;
                    // 3 is the combo value of the by-delta entry, so the buy/sell colour pair
                    // shows only for that scheme.
                    obj.CompareValue = 3;
                    obj.ConditionalProp = this.colorScheme == ClusterColorScheme.ByDelta;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.ColorScheme.Color", volumeSchemeBrush.Color.ToArgb(), 2, type);
                    obj.CategoryType = 19;
                    obj.CompareValue = new int[] { 2, 1 };
                    // The single scheme colour shows for the by-volume and by-trades combo values
                    // 1 and 2 and is hidden for the by-delta scheme and for no scheme.
                    obj.ConditionalProp = this.colorScheme != ClusterColorScheme.ByDelta && this.colorScheme != ClusterColorScheme.NoSchema;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.PriceStep", (int)this.settings.StepMode, 185, type);
                    obj.CategoryType = 20;
                    obj.VisibilityOpenRoot = 0;
                    obj.ArgAsObject = new object[] { new Utils.ComboItem(Localization2.Translate("property.Cluster.PriceStep.MinTick"), 0), new Utils.ComboItem(Localization2.Translate("property.Cluster.PriceStep.Custom"), 1) };
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.None;
                    obj.DependentNames = new List<string> { "property.Cluster.CustomStep" };
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.Cluster.CustomStep", this.settings.CustomStep, 1, type);
                    obj.CategoryType = 22;
                    obj.Increment = 0.00001;
                    obj.SetDoubleLimits(0.00001);
                    obj.CompareValue = 1;
                    // The custom step is editable only in custom step mode, which is combo value
                    // 1; its minimum and increment are both 0.00001.
                    obj.Enabled = this.settings.StepMode == PriceStepMode.StepType_Custom;
                    properities.Add(obj);

                    useBodyColorText = Localization2.Translate("PairColorSelector.SecondText");

                    string PairColorSelectName = "property.Cluster.StrongBuy.Colors";
                    var fromNow = new global::Charting.ColorPair(this.strongBuyBrush.GetColor(), Color.Empty);
                    fromNow.IsVisible = true;
                    fromNow.Title = useBodyColorText;
                    obj = new ChartStyles.PropertyItem(PairColorSelectName, fromNow, 183, type);
                    obj.CategoryType = 25;
                    obj.ConditionalProp = this.settings.VolumeOptions != null && this.settings.VolumeOptions.MainDataType == VolumeMode.Delta;
                    properities.Add(obj);

                    string strongSellNanme = "property.Cluster.StrongSell.Colors";
                    var fromNow2 = new global::Charting.ColorPair(this.strongSellBrush.GetColor(), Color.Empty);
                    fromNow2.IsVisible = true;
                    fromNow2.Title = useBodyColorText;
                    obj = new ChartStyles.PropertyItem(strongSellNanme, fromNow2, 183, type);
                    obj.CategoryType = 26;
                    obj.ConditionalProp = this.settings.VolumeOptions != null && this.settings.VolumeOptions.MainDataType == VolumeMode.Delta;
                    properities.Add(obj);

                    string neutralNanme = "property.Cluster.Neutral.Colors";
                    var fromNow3 = new global::Charting.ColorPair(this.neutralBrush.GetColor(), Color.Empty);
                    fromNow3.IsVisible = true;
                    fromNow3.Title = useBodyColorText;
                    obj = new ChartStyles.PropertyItem(neutralNanme, fromNow3, 183, type);
                    obj.CategoryType = 27;
                    obj.ConditionalProp = this.settings.VolumeOptions != null && this.settings.VolumeOptions.MainDataType == VolumeMode.Delta;
                    properities.Add(obj);

                    // From here on, the profile items sit in the data style category only in
                    // profile style.
                    type = drawingType == AdvancedChartDrawingType.Profile ? "property.Data Style" : "property.hidden";

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.Font", profileFont, 26, type);
                    obj.CategoryType = 2;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.PointOfControl", (int)this.settings.PointOfControl, 185, type);
                    obj.CategoryType = 6;
                    obj.VisibilityOpenRoot = 0;
                    obj.ArgAsObject = new object[] { new Utils.ComboItem(Localization2.Translate("property.POCTypes.None"), 0), new Utils.ComboItem(Localization2.Translate("property.POCTypes.Marker"), 1), new Utils.ComboItem(Localization2.Translate("property.POCTypes.Line"), 2) };
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                    obj.DependentNames = new List<string> { "property.MarketProfile.PointOfControlStyle" };
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.PointOfControlStyle", new ChartStyles.LineStyle(pocPen.Color, (int)pocPen.DashStyle, (int)pocPen.Width), 187, type);
                    obj.CategoryType = 8;
                    // The style editor for the point of control shows only for the line type,
                    // combo value 2.
                    obj.CompareValue = new int[] { 2 };
                    obj.ConditionalProp = settings.PointOfControl == CashSettings.PointOfControlType.Line;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ValueArea", (int)this.settings.ValueArea, 185, type);
                    obj.CategoryType = 10;
                    obj.VisibilityOpenRoot = 0;
                    obj.ArgAsObject = new object[] { new Utils.ComboItem(Localization2.Translate("property.VATypes.None"), 0), new Utils.ComboItem(Localization2.Translate("property.VATypes.Vertical"), 1), new Utils.ComboItem(Localization2.Translate("property.VATypes.Horizontal"), 2), new Utils.ComboItem(Localization2.Translate("property.VATypes.ToNextProfile"), 3) };
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                    obj.DependentNames = new List<string> { "property.MarketProfile.ValuePercents", "property.MarketProfile.ValueAreaStyleVertical", "property.MarketProfile.ValueAreaStyleHorisontal", "property.MarketProfile.ColorScheme.GradientColor" };
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ValuePercents", (double)this.settings.ValuePercent, 1, type);
                    obj.CategoryType = 12;
                    obj.SetDoubleLimits(0);
                    // The value-area percent is a whole number from 0 to 100; callBack truncates
                    // it to an int.
                    obj.MaxValue = 100;
                    obj.Increment = 1;
                    obj.SetPointsCount(0);
                    obj.CompareValue = new int[] { 1, 2, 3 };
                    obj.ConditionalProp = this.settings.ValueArea != CashSettings.ValueAreaType.None;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ValueAreaStyleVertical", new ChartStyles.LineStyle(valueAreaVerticalPen.Color, (int)valueAreaVerticalPen.DashStyle, (int)valueAreaVerticalPen.Width), 187, type);
                    obj.CategoryType = 14;
                    obj.CompareValue = new int[] { 1, 2, 3 };
                    obj.ConditionalProp = this.settings.ValueArea != CashSettings.ValueAreaType.None;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ValueAreaStyleHorisontal", new ChartStyles.LineStyle(valueAreaHorizontalPen.Color, (int)valueAreaHorizontalPen.DashStyle, (int)valueAreaHorizontalPen.Width), 187, type);
                    obj.CategoryType = 15;
                    obj.CompareValue = new int[] { 2, 3 };
                    obj.ConditionalProp = this.settings.ValueArea != CashSettings.ValueAreaType.None && this.settings.ValueArea != CashSettings.ValueAreaType.Vertical;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ColorScheme.GradientColor", valueAreaGradientColor.ToArgb(), 2, type);
                    obj.CategoryType = 16;
                    obj.CompareValue = new int[] { 2, 3 };
                    obj.ConditionalProp = this.settings.ValueArea != CashSettings.ValueAreaType.None && this.settings.ValueArea != CashSettings.ValueAreaType.Vertical;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ShowSingles", this.settings.ShowSingles, 4, type);
                    obj.CategoryType = 17;
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                    obj.DependentNames = new List<string> { "property.MarketProfile.SinglesStyle" };
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.SinglesStyle", new ChartStyles.LineStyle(singlesPen.Color, (int)singlesPen.DashStyle, (int)singlesPen.Width), 187, type);
                    obj.CategoryType = 18;
                    obj.CompareValue = true;
                    obj.ConditionalProp = this.settings.ShowSingles;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ColorScheme", (int)this.settings.ColoringType, 185, type);
                    obj.CategoryType = 20;
                    obj.VisibilityOpenRoot = 0;
                    obj.ArgAsObject = new object[] {
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.Single"), 0),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.DeltaProfile"), 1),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.DeltaPrice"), 2),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.DeltaBars"), 3),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.UpdownProfile"), 4),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.UpdownBars"), 5),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.VolumePrice"), 6),
                        new Utils.ComboItem(Localization2.Translate("property.ProfileColoringTypes.VolumeBars"), 7)
                    };
                    obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                    obj.DependentNames = new List<string> { "property.MarketProfile.ColorScheme.Color", "property.MarketProfile.ColorScheme.PairColor.Color", "property.MarketProfile.ColorScheme.VolumeColor" };
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ColorScheme.Color", profileBrush.Color.ToArgb(), 2, type);
                    obj.CategoryType = 22;
                    obj.CompareValue = new int[] { 0 };
                    obj.ConditionalProp = settings.ColoringType == CashSettings.ProfileColoringType.Single;
                    properities.Add(obj);

                    obj = new ChartStyles.PropertyItem("property.MarketProfile.ColorScheme.VolumeColor", profileVolumeColor.ToArgb(), 2, type);
                    obj.CategoryType = 23;
                    obj.CompareValue = new int[] { 6, 7 };
                    obj.ConditionalProp = this.settings.ColoringType == CashSettings.ProfileColoringType.VolumePrice || this.settings.ColoringType == CashSettings.ProfileColoringType.VolumeBars;
                    properities.Add(obj);

                    string nameBPP = "property.MarketProfile.ColorScheme.PairColor.Color";
                    var pairColor = new global::Charting.ColorPair(positiveBrush.Color, negativeBrush.Color);
                    pairColor.Title = Localization2.Translate("propery.MainPriceRenderer.Positive");
                    pairColor.Subtitle = Localization2.Translate("propery.MainPriceRenderer.Negative");
                    obj = new ChartStyles.PropertyItem(nameBPP, pairColor, 183, type);
                    obj.CategoryType = 24;
                    obj.CompareValue = new int[] { 1, 2, 3, 4, 5 };
                    obj.ConditionalProp = settings.ColoringType != CashSettings.ProfileColoringType.Single && settings.ColoringType != CashSettings.ProfileColoringType.VolumePrice && settings.ColoringType != CashSettings.ProfileColoringType.VolumeBars;
                    properities.Add(obj);
                }

                // Price-bar colour items are hidden in cluster and profile styles and shown in
                // every other style.
                type = drawingType == AdvancedChartDrawingType.Cluster || drawingType == AdvancedChartDrawingType.Profile ? "property.hidden" : "property.Data Style";

                string name324 = "property.bodyColor";
                var pair32 = new global::Charting.ColorPair(UpBrush.Color, DownBrush.Color);
                pair32.Title = Localization2.Translate("propery.MainPriceRenderer.Up");
                pair32.Subtitle = Localization2.Translate("propery.MainPriceRenderer.Down");
                obj = new ChartStyles.PropertyItem(name324, pair32, 183, type);
                obj.CategoryType = 2;
                // Each bar colour item is visible only when the current chart style is in the list
                // returned for its property kind and timeframe.
                int[] arrrr = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_barsColor);
                obj.CompareValue = arrrr;
                obj.ConditionalProp = arrrr.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                string name33 = "property.borderColor";
                global::Charting.ColorPair pair33 = new global::Charting.ColorPair(upBorderPen.Color, downBorderPen.Color);
                pair33.Title = Localization2.Translate("propery.MainPriceRenderer.Up");
                pair33.Subtitle = Localization2.Translate("propery.MainPriceRenderer.Down");
                obj = new ChartStyles.PropertyItem(name33, pair33, 183, type);
                obj.CategoryType = 3;
                int[] arrr = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_wickColor);
                obj.CompareValue = arrr;
                obj.ConditionalProp = arrr.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                string name34 = "property.wickColor";
                global::Charting.ColorPair pair34 = new global::Charting.ColorPair(wickUpPen.Color, wickDownPen.Color);
                pair34.Title = Localization2.Translate("propery.MainPriceRenderer.Up");
                pair34.Subtitle = Localization2.Translate("propery.MainPriceRenderer.Down");
                obj = new ChartStyles.PropertyItem(name34, pair34, 183, type);
                obj.CategoryType = 4;
                int[] arrr2 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_bodyColor);
                obj.CompareValue = arrr2;
                obj.ConditionalProp = arrr2.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                obj = new ChartStyles.PropertyItem("property.Doji", dojiPen.Color.ToArgb(), 2, type);
                obj.CategoryType = 5;
                int[] arrr3 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_dojiColor);
                obj.CompareValue = arrr3;
                obj.ConditionalProp = arrr3.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                obj = new ChartStyles.PropertyItem("property.barsHiLowColor", linePen.Color.ToArgb(), 2, type);
                obj.CategoryType = 6;
                int[] arrr4 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_solidPriceColor);
                obj.CompareValue = arrr4;
                obj.ConditionalProp = arrr4.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);


                // The solid price colour is read from the gradient brush's first colour, so it
                // carries alpha 127 from the GradientColor setter or from ThemeChanged.
                obj = new ChartStyles.PropertyItem("property.solidPriceColor", solidGradientBrush.LinearColors[0].ToArgb(), 2, type);
                obj.CategoryType = 7;
                int[] arrr5 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_lastPriceLineColor);
                obj.CompareValue = arrr5;
                obj.ConditionalProp = arrr5.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                obj = new ChartStyles.PropertyItem("property.AskLineColor", askLinePen.Color.ToArgb(), 2, type);
                obj.CategoryType = 5;
                int[] arr5 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_AskLineColor);
                obj.CompareValue = arr5;
                // Ask and bid line colours show only when their style list is non-empty and the
                // timeframe's history type is not 4.
                obj.ConditionalProp = arr5.Length > 0 && advancedChart.CurrentTimeFrame.HistoryType != 4;
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                obj = new ChartStyles.PropertyItem("property.BidLineColor", bidLinePen.Color.ToArgb(), 2, type);
                obj.CategoryType = 6;
                obj.CompareValue = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_BidLineColor);
                obj.ConditionalProp = arr5.Length > 0 && advancedChart.CurrentTimeFrame.HistoryType != 4;
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                obj = new ChartStyles.PropertyItem("property.LastPriceLineColor", lastPriceLinePen.Color.ToArgb(), 2, type);
                obj.CategoryType = 5;
                int[] arr6 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_forestLatestPeriodLineColor);
                obj.CompareValue = arr6;
                // The last-price line colour uses the opposite condition to ask and bid and shows
                // only for history type 4.
                obj.ConditionalProp = arr6.Length > 0 && advancedChart.CurrentTimeFrame.HistoryType == 4;
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                obj = new ChartStyles.PropertyItem("property.HistogramLineColor", histogramLinePen.Color.ToArgb(), 2, type);
                obj.CategoryType = 5;
                int[] arr7 = GetVisibleDataStyles(advancedChart.CurrentTimeFrame, ChartPropertyKind.chart_histogramLineColor);
                obj.CompareValue = arr7;
                obj.ConditionalProp = arr7.Contains((int)advancedChart.ChartStyle);
                obj.RefreshMode = ChartStyles.PropertyEditorKind.HideandShowProps;
                properities.Add(obj);

                return properities;
            }
        }

        /// <summary>
        /// Applies edited values back, by property name, to settings and to the renderer's pens and
        /// brushes. Cluster and profile items change something only when present. The body, border
        /// and wick items are read through GetValue with the active theme's colours as defaults,
        /// and the solid price item with the theme's solid price colour. A changed profile
        /// colouring also asks the current series to reload if needed.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            ChartStyles.PropertyItem obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.ShowValueFilter");
            if (obj != null)
            {
                this.settings.ShowValueFilter = (bool)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.Operator");
            if (obj != null)
            {
                this.settings.FilterOperator = (ComparingSymbols)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.FilterValue");
            if (obj != null)
            {
                // The unboxing casts require exact boxed types: FilterValue must arrive as a
                // double, and any other type throws InvalidCastException, as it does for the other
                // direct casts below.
                this.settings.FilterValue = (double)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.ShowOnlySimilarDelta");
            if (obj != null)
            {
                this.settings.ShowOnlySimilarDelta = (bool)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.HighlightMax");
            if (obj != null)
            {
                this.highlightMax = (bool)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.HighlightMax.Colors");
            if (obj != null)
            {
                var selector1 = (global::Charting.ColorPair)obj.Value;
                this.maxTextBrush.SetColor(selector1.FirstColor);
                this.maxBackBrush.SetColor(selector1.SecondColor);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.BorderBuySellMaxValue.Colors");
            if (obj != null)
            {
                var selector1 = (global::Charting.ColorPair)obj.Value;
                this.maxDeltaBorderPen.Color = selector1.FirstColor;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.ClusterUpDownColors");
            if (obj != null)
            {
                var selector = (global::Charting.ColorPair)obj.Value;
                clusterUpPen.SetColor(selector.FirstColor);
                clusterDownPen.SetColor(selector.SecondColor);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.DojiColor");
            if (obj != null)
            {
                int clr = (int)(obj.Value);
                clusterDojiPen.SetColor(System.Drawing.Color.FromArgb(clr));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.FontColor");
            if (obj != null)
            {
                int clrInt = (int)obj.Value;
                clusterFontBrush.SetColor(System.Drawing.Color.FromArgb(clrInt));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.ColorScheme");
            if (obj != null)
            {
                this.colorScheme = ((ClusterColorScheme)obj.Value);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.ColorScheme.ByDelta.Colors");
            if (obj != null)
            {
                var delta = (global::Charting.ColorPair)obj.Value;
                deltaBuyBrush.Color = delta.FirstColor;
                deltaSellBrush.Color = delta.SecondColor;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.ColorScheme.Color");
            if (obj != null)
            {
                volumeSchemeBrush.Color = tradesSchemeBrush.Color = System.Drawing.Color.FromArgb((int)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.PriceStep");
            if (obj != null)
            {
                this.settings.StepMode = (PriceStepMode)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.CustomStep");
            if (obj != null)
            {
                this.settings.CustomStep = (double)obj.Value;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.Font");
            if (obj != null)
            {
                System.Drawing.Font f = (System.Drawing.Font)obj.Value;
                this.profileFont = f;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.PointOfControl");
            if (obj != null)
            {
                this.settings.PointOfControl = ((CashSettings.PointOfControlType)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.PointOfControlStyle");
            if (obj != null)
            {
                ChartStyles.LineStyle x = (ChartStyles.LineStyle)obj.Value;
                pocPen.Color = x.lineColor;
                // ApplyLineStyle returns the pen to keep, so the field is reassigned, and the
                // width is set after the style has been applied.
                pocPen = Utils.ApplyLineStyle(pocPen, x.dashStyle);
                pocPen.Width = (float)x.width;
            }
            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ValueArea");
            if (obj != null)
            {
                this.settings.ValueArea = ((CashSettings.ValueAreaType)(obj.Value));
            }
            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ValuePercents");
            if (obj != null)
            {
                // ValuePercent arrives as a double and is truncated toward zero: 70.9 becomes 70.
                this.settings.ValuePercent = (int)((double)obj.Value);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ValueAreaStyleVertical");
            if (obj != null)
            {
                ChartStyles.LineStyle x = (ChartStyles.LineStyle)obj.Value;
                valueAreaVerticalPen.Color = x.lineColor;
                valueAreaVerticalPen = Utils.ApplyLineStyle(valueAreaVerticalPen, x.dashStyle);
                valueAreaVerticalPen.Width = (float)x.width;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ValueAreaStyleHorisontal");
            if (obj != null)
            {
                ChartStyles.LineStyle x = (ChartStyles.LineStyle)obj.Value;
                valueAreaHorizontalPen.Color = x.lineColor;
                valueAreaHorizontalPen = Utils.ApplyLineStyle(valueAreaHorizontalPen, x.dashStyle);
                valueAreaHorizontalPen.Width = (float)x.width;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ColorScheme.GradientColor");
            if (obj != null)
            {
                valueAreaGradientColor = System.Drawing.Color.FromArgb((int)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ShowSingles");
            if (obj != null)
            {
                this.settings.ShowSingles = ((bool)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.SinglesStyle");
            if (obj != null)
            {
                ChartStyles.LineStyle x = (ChartStyles.LineStyle)obj.Value;
                singlesPen.Color = x.lineColor;
                singlesPen = Utils.ApplyLineStyle(singlesPen, x.dashStyle);
                singlesPen.Width = (float)x.width;
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ColorScheme");
            if (obj != null)
            {
                this.settings.ColoringType = ((CashSettings.ProfileColoringType)obj.Value);
                // The colouring type decides which per-price data the profile needs, so the
                // current series is asked to reload if needed.
                advancedChart.CurrentSeries?.ReloadIfNeeded(true);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ColorScheme.Color");
            if (obj != null)
            {
                profileBrush.Color = System.Drawing.Color.FromArgb(((int)(obj.Value)));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ColorScheme.VolumeColor");
            if (obj != null)
            {
                profileVolumeColor = System.Drawing.Color.FromArgb((int)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.MarketProfile.ColorScheme.PairColor.Color");
            if (obj != null)
            {
                var friendlyPair = (global::Charting.ColorPair)obj.Value;
                positiveBrush.Color = friendlyPair.FirstColor;
                negativeBrush.Color = friendlyPair.SecondColor;
            }

            object resultSmth1;

            resultSmth1 = ChartStyles.PropertyItem.GetValue(properties, "property.bodyColor", new global::Charting.ColorPair(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsUpColor, ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsDownColor));
            if (resultSmth1 is global::Charting.ColorPair)
            {
                // The dot pens follow the body colours here, while ThemeChanged gives them the
                // border colours.
                UpBrush = new System.Drawing.SolidBrush(((global::Charting.ColorPair)resultSmth1).FirstColor);
                DownBrush = new System.Drawing.SolidBrush(((global::Charting.ColorPair)resultSmth1).SecondColor);
                dotUpPen.Color = ((global::Charting.ColorPair)resultSmth1).FirstColor;
                dotDownPen.Color = ((global::Charting.ColorPair)resultSmth1).SecondColor;
            }

            resultSmth1 = ChartStyles.PropertyItem.GetValue(properties, "property.borderColor", new global::Charting.ColorPair(ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsUpBorderColor, ThemeManager.Instance.ActiveTheme.Colors.Chart_BarsDownBorderColor));
            if (resultSmth1 is global::Charting.ColorPair)
            {
                upBorderPen = new System.Drawing.Pen(((global::Charting.ColorPair)resultSmth1).FirstColor);
                downBorderPen = new System.Drawing.Pen(((global::Charting.ColorPair)resultSmth1).SecondColor);
            }

            resultSmth1 = ChartStyles.PropertyItem.GetValue(properties, "property.wickColor", new global::Charting.ColorPair(ThemeManager.Instance.ActiveTheme.Colors.Chart_WickUpBorderColor, ThemeManager.Instance.ActiveTheme.Colors.Chart_WickDownBorderColor));
            if (resultSmth1 is global::Charting.ColorPair)
            {
                wickUpPen = new System.Drawing.Pen(((global::Charting.ColorPair)resultSmth1).FirstColor);
                wickDownPen = new System.Drawing.Pen(((global::Charting.ColorPair)resultSmth1).SecondColor);
            }

            // This item has no default, so a missing or non-int value leaves the doji colour
            // unchanged.
            resultSmth1 = ChartStyles.PropertyItem.GetValue(properties, "property.Doji");
            if (resultSmth1 is int)
            {
                dojiPen.Color = System.Drawing.Color.FromArgb((int)resultSmth1);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.barsHiLowColor");
            if (obj != null)
            {
                linePen = new System.Drawing.Pen(System.Drawing.Color.FromArgb((int)(obj.Value)), 2);
            }

            resultSmth1 = ChartStyles.PropertyItem.GetValue(properties, "property.solidPriceColor", ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor.ToArgb());
            if (resultSmth1 is int)
            {
                // Goes through the GradientColor setter, which rebuilds the solid gradient from
                // the colour at alpha 127 fading to transparent.
                GradientColor = System.Drawing.Color.FromArgb((int)resultSmth1);
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.BidLineColor");
            if (obj != null)
            {
                bidLinePen.Color = System.Drawing.Color.FromArgb((int)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.AskLineColor");
            if (obj != null)
            {
                askLinePen.Color = System.Drawing.Color.FromArgb((int)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.LastPriceLineColor");
            if (obj != null)
            {
                lastPriceLinePen.Color = System.Drawing.Color.FromArgb((int)(obj.Value));
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.HistogramLineColor");
            if (obj != null)
            {
                histogramLinePen.Color = System.Drawing.Color.FromArgb((int)(obj.Value));
                // A histogram colour edit also recolours the forest gradient stops, with the same
                // alphas ThemeChanged uses.
                forestBlend.Colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(230, histogramLinePen.Color), System.Drawing.Color.FromArgb(90, histogramLinePen.Color), System.Drawing.Color.FromArgb(230, histogramLinePen.Color) };
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.StrongBuy.Colors");
            if (obj != null)
            {
                // These three items use as-casts, so a value of another type is ignored rather
                // than throwing.
                var selector2 = obj.Value as global::Charting.ColorPair;
                if (selector2 != null)
                {
                    this.strongBuyBrush.SetColor(selector2.FirstColor);
                }
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.StrongSell.Colors");
            if (obj != null)
            {
                var selector2 = obj.Value as global::Charting.ColorPair;
                if (selector2 != null)
                {
                    this.strongSellBrush.SetColor(selector2.FirstColor);
                }
            }

            obj = ChartStyles.PropertyItem.Find(properties, "property.Cluster.Neutral.Colors");
            if (obj != null)
            {
                var selector2 = obj.Value as global::Charting.ColorPair;
                if (selector2 != null)
                {
                    this.neutralBrush.SetColor(selector2.FirstColor);
                }
            }
        }

        /// <summary>
        /// Drops the chart reference, then disposes and clears the series, so a second call does
        /// not dispose it again, before disposing the base class.
        /// </summary>
        public override void Dispose()
        {
            advancedChart = null;
            if (Series != null)
            {
                Series.Dispose();
                Series = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// For Delta data the scheme is forced to none, which matches Properties disabling the
        /// scheme combo for Delta; other data types keep their scheme. settings and its
        /// VolumeOptions must be set, or this dereference throws.
        /// </summary>
        public void ResetColorScheme()
        {
            if (this.settings.VolumeOptions.MainDataType == VolumeMode.Delta)
            {
                colorScheme = ClusterColorScheme.NoSchema;
            }
        }

        /// <summary>
        /// Cluster and profile settings shared with the series. Properties adds its cluster and
        /// profile groups only when this is set, but callBack, DrawClusters, DrawProfile and
        /// ResetColorScheme dereference it directly, so it must be assigned before any of them
        /// runs.
        /// </summary>
        public CashItemSettings Settings { get => settings; set => settings = value; }
        /// <summary>
        /// The owning chart control, source of the current instrument, account, timeframe and chart
        /// style; Dispose sets it to null.
        /// </summary>
        protected internal AdvancedChartControl advancedChart;
        protected internal ClusterColorScheme colorScheme;
        protected internal CashItemSettings settings;
        #region Fields the code above uses

        protected internal Pen askLinePen;
        protected internal double askPrice;
        protected internal MainTypes? bidAskSessionFlag;
        protected internal Pen bidLinePen;
        protected internal double bidPrice;
        protected internal ChartStyles.ClusterPen clusterBorderPen;
        protected internal ChartStyles.ClusterPen clusterDojiPen;
        protected internal ChartStyles.ClusterPen clusterDownPen;
        protected internal Font clusterFont;
        protected internal ChartStyles.ClusterBrush clusterFontBrush;
        protected internal ChartStyles.ClusterPen clusterUpPen;
        protected internal Point cursorLocation;
        protected internal SolidBrush deltaBuyBrush;
        protected internal SolidBrush deltaSellBrush;
        protected internal Pen dojiPen;
        protected internal Pen dotDownPen;
        protected internal Pen dotUpPen;
        protected internal Pen downBorderPen;
        protected internal SolidBrush downBrush;
        protected internal SolidBrush downHoverBrush;
        /// <summary>
        /// When true, Draw returns before drawing anything.
        /// </summary>
        protected internal bool drawingSuspended;
        /// <summary>
        /// Selects the style routine in Draw, and also affects pen widths in GetScaledPen and the
        /// wick pens in DrawCandle.
        /// </summary>
        protected internal AdvancedChartDrawingType drawingType;
        protected internal ColorBlend forestBlend;
        protected internal LinearGradientBrush forestBrush;
        protected internal Pen forestPen;
        protected internal bool hasMousePoint;
        protected internal bool highlightMax;
        protected internal Pen histogramLinePen;
        /// <summary>
        /// Index into the points of the run being collected in DrawLines, or -1 when no dot is
        /// hovered.
        /// </summary>
        protected internal int hoveredDotIndex;
        protected internal bool isCrosshairLocked;
        protected internal bool isDragging;
        protected internal bool isOverObject;
        protected internal double lastPrice;
        protected internal Pen lastPriceLinePen;
        protected internal MainTypes? lastSessionFlag;
        protected internal Pen linePen;
        // The overlay controller's names of the series' style and line pen.
        protected internal AdvancedChartDrawingType dhv { get { return drawingType; } set { drawingType = value; } }
        protected internal Pen dhx { get { return linePen; } set { linePen = value; } }
        protected internal ChartStyles.ClusterBrush maxBackBrush;
        protected internal Pen maxDeltaBorderPen;
        protected internal ChartStyles.ClusterBrush maxTextBrush;
        protected internal SolidBrush negativeBrush;
        protected internal ChartStyles.ClusterBrush neutralBrush;
        protected internal SolidBrush pocMarkerBrush;
        protected internal Pen pocPen;
        protected internal SolidBrush positiveBrush;
        protected internal SolidBrush profileBrush;
        protected internal Font profileFont;
        protected internal Color profileVolumeColor;
        protected internal ChartStyles.ClusterBrush schemeBrush;
        protected internal Pen singlesPen;
        /// <summary>
        /// Replaced on every solid-style frame by DrawLinePoints and by the GradientColor setter;
        /// only its two colours carry over from one brush to the next.
        /// </summary>
        protected internal LinearGradientBrush solidGradientBrush;
        protected internal ChartStyles.ClusterBrush strongBuyBrush;
        protected internal ChartStyles.ClusterBrush strongSellBrush;
        protected internal SolidBrush tradesSchemeBrush;
        protected internal Pen upBorderPen;
        protected internal SolidBrush upBrush;
        protected internal SolidBrush upHoverBrush;
        protected internal Color valueAreaGradientColor;
        protected internal Pen valueAreaHorizontalPen;
        protected internal Pen valueAreaVerticalPen;
        protected internal SolidBrush volumeSchemeBrush;
        protected internal Pen wickDownPen;
        protected internal Pen wickUpPen;

        #endregion
    }
}
