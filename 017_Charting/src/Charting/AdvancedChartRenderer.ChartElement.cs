/*
 * Draws one price series in one of many styles: candles, OHLC bars, lines, dots, a filled area, a
 * histogram, point-and-figure columns, Kagi lines, footprint clusters or market-profile letters.
 * The current drawing type picks the style. Draw reads the live quote and derives bar width and
 * inset from the horizontal scale. It then hands off to a per-style routine, which walks the bars
 * from newest to oldest and steps one column left per bar. Mouse events and UpdateHoverState keep
 * a shared mouse position and a set of flags, and every routine reads them to highlight the bar
 * under the cursor. ThemeChanged builds the default pens and brushes, Properties exposes colours
 * and settings as editable entries, and callBack writes the edited values back into the same
 * fields and into the shared chart settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using AppCore;
using ChartHistory;
using ChartModel;
using Localization;
using TimeUtils;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;

namespace Charting
{
	/// <summary>
	/// The series to draw comes from the inherited _cashItemSeries and must be a CashSeries. With
	/// any other type, Draw paints nothing and FindMinMax reports failure.
	/// </summary>
	public class AdvancedChartRenderer : ChartElement
	{
		/// <summary>
		/// Owning chart. It supplies the current instrument, account, time frame, drawing type,
		/// history mode and data series. Dispose sets it to null.
		/// </summary>
		private AdvancedChart2 _advancedChart;

		/// <summary>
		/// Shared settings for the cluster and profile styles: price step, value filter, volume
		/// options, value area and colour scheme. The draw routines and callBack write to it as
		/// well. Properties skips the cluster and profile entries while it is null. DrawCluster,
		/// DrawVolumeProfile and callBack read it without a check, so it has to be assigned before
		/// they run.
		/// </summary>
		internal IChartSettings chartSettings;

		/// <summary>
		/// Chooses which routine Draw calls. It also changes the pen widths picked in
		/// chartColoringInited and which property folder the cluster, profile and price-style
		/// entries go to.
		/// </summary>
		internal AdvancedChartDrawingType _drawingType;

		/// <summary>
		/// While true, Draw returns at once and paints nothing.
		/// </summary>
		internal bool drawingSuspended;

		/// <summary>
		/// Colour source for bars whose open equals close. DrawCandle never draws with it directly;
		/// it draws with sized copies made by chartColoringInited. DrawCurvedLines also requires it
		/// to be non-null before drawing any styled line.
		/// </summary>
		private Pen dojiPen;

		private Pen linePen;

		private Pen wickUpPen;

		private Pen wickDownPen;

		private Pen askPen;

		private Pen bidPen;

		private Pen lastPricePen;

		private Pen forestLinePen;

		private Pen dotUpPen;

		private Pen dotDownPen;

		/// <summary>
		/// Pen for the Forest histogram. Its brush is the gradient below, and
		/// recalculateGradientDrawingParameters replaces that brush on every Forest draw.
		/// </summary>
		private Pen forestPen;

		/// <summary>
		/// Vertical gradient that spans from the highest to the lowest visible price. It is rebuilt
		/// on every Forest draw, and its two linear colours are carried over each time.
		/// </summary>
		private LinearGradientBrush forestGradientBrush;

		/// <summary>
		/// Three colour stops with alpha 230, 90 and 230. The middle position is moved to the
		/// baseline on each draw, so histogram bars are faintest at the last close and strongest
		/// toward the extremes of the range.
		/// </summary>
		private ColorBlend forestColorBlend;

		/// <summary>
		/// Fill for the Solid style. Only its two linear colours persist, because DrawCurvedLines
		/// rebuilds the brush with new end points on every paint.
		/// </summary>
		private LinearGradientBrush solidGradientBrush;

		/// <summary>
		/// Fill for a hovered rising candle body. The UpBodyBrush setter derives it at alpha 51.
		/// </summary>
		private SolidBrush upBodyHoverBrush;

		private SolidBrush upBodyBrush;

		private SolidBrush downBodyBrush;

		private SolidBrush downBodyHoverBrush;

		private Pen downBorderPen;

		private Pen upBorderPen;

		/// <summary>
		/// Cluster frame pen and the open/close marker pens that follow. Get(isHighlighted) returns
		/// the variant for a highlighted cluster.
		/// </summary>
		private ColoredPen clusterBorderPen;

		private ColoredPen clusterUpPen;

		private ColoredPen clusterDownPen;

		private ColoredPen clusterDojiPen;

		private Font clusterFont;

		private ColorHolder clusterFontColor;

		private ColorHolder clusterMaxTextColor;

		private ColorHolder clusterMaxBackColor;

		private SolidBrush deltaBuyBrush;

		private SolidBrush deltaSellBrush;

		private SolidBrush volumeSchemeBrush;

		private SolidBrush tradesSchemeBrush;

		/// <summary>
		/// Scratch holder that getClusterColor reuses for every gradient cell. Its colour is
		/// overwritten on each call, so the caller has to use the result before calling again, as
		/// DrawClusters does.
		/// </summary>
		private ColorHolder clusterGradientColor;

		private Pen clusterMaxBorderPen;

		private ColorHolder strongBuyColor;

		private ColorHolder strongSellColor;

		private ColorHolder neutralColor;

		/// <summary>
		/// Chooses the gradient source in getClusterColor: volume, trades, delta or none.
		/// ResetClusterColorScheme forces None in volume mode 20.
		/// </summary>
		private ColoringScheme clusterColorScheme;

		/// <summary>
		/// Enables the max-value text colour, background and border in the cluster colour helpers.
		/// </summary>
		private bool highlightMaxValue;

		private Font profileFont;

		private Pen pocPen;

		private Pen vaVerticalPen;

		private Pen vaHorizontalPen;

		private Pen singlesPen;

		private SolidBrush profileTextBrush;

		private SolidBrush profilePositiveBrush;

		private SolidBrush profileNegativeBrush;

		private SolidBrush pocMarkerBrush;

		/// <summary>
		/// Base colour for the VolumePrice and VolumeBars profile schemes. getBarColor replaces its
		/// alpha with a value looked up for each price or letter.
		/// </summary>
		private Color profileVolumeColor;

		/// <summary>
		/// Start colour of the value-area fill. The fill fades from this colour to fully
		/// transparent across one column.
		/// </summary>
		private Color vaGradientColor;

		/// <summary>
		/// Position of the hovered point in the current run of close points, or -1 for none.
		/// DrawLine sets it and passes it to DrawCurvedLines only when it still lies inside the
		/// list.
		/// </summary>
		private int hoveredDotIndex;

		/// <summary>
		/// Last location seen by ProcessMouseMove. The hit tests compare only its X with bar column
		/// ranges.
		/// </summary>
		private Point mousePosition;

		/// <summary>
		/// Set by UpdateHoverState at each Draw. With the crosshair and drag flags, it decides
		/// isNeedStopChecking.
		/// </summary>
		private bool isMouseOverChart;

		private bool isMouseInAutoScaleCorner;

		/// <summary>
		/// Set by ProcessChartDragging and cleared by the next ProcessMouseMove, so highlighting
		/// stops while the chart is being dragged.
		/// </summary>
		private bool isChartDragging;

		private bool isContextMenuOpen;

		private bool isCrosshairEnabled;

		/// <summary>
		/// The quote values start as NaN. Draw refreshes them from the instrument's Level1 data
		/// only when an instrument is set, so without one they keep their last values.
		/// </summary>
		private double askPrice;

		private double bidPrice;

		private double lastPrice;

		/// <summary>
		/// Session flags read together with the quotes. A MainType set on the series takes the
		/// place of the Level1 last-price flag.
		/// </summary>
		private MainTypes? bidAskSessionFlag;

		private MainTypes? lastSessionFlag;

		public Color SolidPriceColor
		{
			get
			{
				// Returns the first gradient colour, which carries alpha 127 rather than the
				// colour that was assigned. For example, setting opaque blue reads back as blue at
				// alpha 127.
				return solidGradientBrush.LinearColors[0];
			}
			set
			{
				// The end points are placeholders. DrawCurvedLines rebuilds the brush from these
				// two colours, with real end points, before it fills.
				solidGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(127, value), Color.FromArgb(0, value));
			}
		}

		public SolidBrush UpBodyBrush
		{
			get
			{
				return upBodyBrush;
			}
			set
			{
				upBodyBrush = value;
				// Assigning a body brush also rebuilds the hover brush at alpha 51, about a fifth
				// of full opacity, so both always share one base colour.
				upBodyHoverBrush = new SolidBrush(Color.FromArgb(51, value.Color));
			}
		}

		public SolidBrush DownBodyBrush
		{
			get
			{
				return downBodyBrush;
			}
			set
			{
				downBodyBrush = value;
				// Same pairing as UpBodyBrush, here for falling bodies.
				downBodyHoverBrush = new SolidBrush(Color.FromArgb(51, value.Color));
			}
		}

		public Point MousePosition
		{
			get
			{
				return mousePosition;
			}
			private set
			{
				mousePosition = value;
			}
		}

		/// <summary>
		/// True when hover highlighting must be suppressed: the crosshair is off, the chart is
		/// being dragged, the mouse is outside the chart or in the autoscale corner, or a context
		/// menu is open. Every hit test returns false while it is true.
		/// </summary>
		private bool isNeedStopChecking
		{
			get
			{
				return !IsCrosshairEnabled || isChartDragging || !isMouseOverChart || isMouseInAutoScaleCorner || isContextMenuOpen;
			}
		}

		public bool IsCrosshairEnabled
		{
			get
			{
				return isCrosshairEnabled;
			}
			set
			{
				isCrosshairEnabled = value;
			}
		}

		public double AskPrice
		{
			get
			{
				return askPrice;
			}
			private set
			{
				askPrice = value;
			}
		}

		public double BidPrice
		{
			get
			{
				return bidPrice;
			}
			private set
			{
				bidPrice = value;
			}
		}

		public double LastPrice
		{
			get
			{
				return lastPrice;
			}
			private set
			{
				lastPrice = value;
			}
		}

		public MainTypes? BidAskSessionFlag
		{
			get
			{
				return bidAskSessionFlag;
			}
			private set
			{
				bidAskSessionFlag = value;
			}
		}

		public MainTypes? LastSessionFlag
		{
			get
			{
				return lastSessionFlag;
			}
			private set
			{
				lastSessionFlag = value;
			}
		}

		/// <summary>
		/// Creates the cluster holders and pens, the profile pens and brushes, and the forest blend
		/// before calling ThemeChanged. ThemeChanged recolours clusterDojiPen and the other holders
		/// in place and assigns forestColorBlend.Colors, so that call must stay after these lines.
		/// </summary>
		public AdvancedChartRenderer(AdvancedChart2 advancedChart)
		{
			_drawingType = AdvancedChartDrawingType.Candle;
			clusterBorderPen = new ColoredPen(Color.Gray, 1, 2d);
			clusterUpPen = new ColoredPen(Color.Green, 3, 2d);
			clusterDownPen = new ColoredPen(Color.Red, 3, 2d);
			clusterDojiPen = new ColoredPen(Color.White, 3, 2d);
			clusterFont = new Font(ThemeProvider.ThemeManager().Colors.Font_12px_regular, FontStyle.Regular);
			clusterFontColor = new ColorHolder(Color.Blue, 2d);
			clusterMaxTextColor = new ColorHolder(Color.White, 2d);
			clusterMaxBackColor = new ColorHolder(Color.Violet, 2d);
			deltaBuyBrush = new SolidBrush(Color.LightGreen);
			deltaSellBrush = new SolidBrush(Color.Tomato);
			volumeSchemeBrush = new SolidBrush(Color.LightGreen);
			tradesSchemeBrush = new SolidBrush(Color.LightGreen);
			clusterGradientColor = new ColorHolder(Color.Empty, 2d);
			clusterMaxBorderPen = new Pen(Color.Empty);
			strongBuyColor = new ColorHolder(Color.White, 2d);
			strongSellColor = new ColorHolder(Color.White, 2d);
			neutralColor = new ColorHolder(Color.White, 2d);
			clusterColorScheme = ColoringScheme.ByVolume;
			highlightMaxValue = true;
			profileFont = new Font(FontFamily.GenericSansSerif, 12f);
			vaVerticalPen = new Pen(Color.Black, 3f);
			profileTextBrush = new SolidBrush(Color.Blue);
			profilePositiveBrush = new SolidBrush(Color.Red);
			profileNegativeBrush = new SolidBrush(Color.Green);
			pocMarkerBrush = new SolidBrush(Color.Red);
			// -1 means that no point is hovered.
			hoveredDotIndex = -1;
			isCrosshairEnabled = true;
			askPrice = double.NaN;
			bidPrice = double.NaN;
			lastPrice = double.NaN;
			_advancedChart = advancedChart;
			// The profile line pens get their dash style through Utils.setPenDashType. callBack
			// later replaces it with the style the user picks.
			vaHorizontalPen = Utils.setPenDashType(new Pen(Color.Black, 1f), 4);
			pocPen = Utils.setPenDashType(new Pen(Color.Blue, 1f), 4);
			singlesPen = Utils.setPenDashType(new Pen(Color.Gray, 1f), 4);
			// Placeholder gradient. Draw3Lines rebuilds it from the visible price range before any
			// Forest bar is drawn.
			forestGradientBrush = new LinearGradientBrush(new PointF(0f, 1f), new PointF(0f, 10f), Color.Empty, Color.Empty);
			forestPen = new Pen(forestGradientBrush);
			forestColorBlend = new ColorBlend();
			// 0.5 is only the starting middle stop. recalculateGradientDrawingParameters moves it
			// to the baseline's relative height.
			forestColorBlend.Positions = new float[3] { 0f, 0.5f, 1f };
			UseInAutoscale = true;
			ThemeChanged();
		}

		/// <summary>
		/// Reapplies the theme colours. Line pens, the solid brush and the body brushes are
		/// replaced with new objects. The cluster holders, the ColoredPens and the profile brushes
		/// are recoloured in place. Colours applied earlier through callBack are overwritten.
		/// </summary>
		public override void ThemeChanged()
		{
			wickUpPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_WickUpBorderColor);
			wickDownPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_WickDownBorderColor);
			dojiPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_BarsHiLowColor);
			clusterDojiPen.SetColor(ThemeProvider.ThemeManager().Colors.Chart_BarsHiLowColor);
			linePen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_SolidPriceColor, 2f);
			solidGradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(1, 1), Color.FromArgb(127, ThemeProvider.ThemeManager().Colors.Chart_SolidPriceColor), Color.FromArgb(25, ThemeProvider.ThemeManager().Colors.Chart_SolidPriceColor));
			// Goes through the property setters so the hover brushes are rebuilt at alpha 51 as
			// well.
			UpBodyBrush = new SolidBrush(ThemeProvider.ThemeManager().Colors.Chart_BarsUpColor);
			DownBodyBrush = new SolidBrush(ThemeProvider.ThemeManager().Colors.Chart_BarsDownColor);
			upBorderPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_BarsUpBorderColor);
			downBorderPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_BarsDownBorderColor);
			// One theme colour at alpha 230, 90 and 230, so histogram lines fade near the baseline
			// and grow stronger toward both ends of the range.
			forestColorBlend.Colors = new Color[3]
			{
				Color.FromArgb(230, ThemeProvider.ThemeManager().Colors.Chart_BarsForestColor),
				Color.FromArgb(90, ThemeProvider.ThemeManager().Colors.Chart_BarsForestColor),
				Color.FromArgb(230, ThemeProvider.ThemeManager().Colors.Chart_BarsForestColor)
			};
			clusterFontColor.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterRegularFontColor);
			clusterMaxTextColor.SetColor(Color.White);
			clusterBorderPen.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterBorderColor);
			deltaSellBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_ClusterColorSchemeDeltaSellSourceColor;
			deltaBuyBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_ClusterColorSchemeDeltaBuySourceColor;
			clusterMaxBackColor.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterMaxBackColor);
			clusterMaxTextColor.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterMaxTextColor);
			clusterMaxBorderPen.Color = ThemeProvider.ThemeManager().Colors.Chart_ClusterMaxBackColor;
			strongBuyColor.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterStrongBuyTextColor);
			strongSellColor.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterStrongSellTextColor);
			neutralColor.SetColor(ThemeProvider.ThemeManager().Colors.Chart_ClusterNeturalTextColor);
			// One theme colour serves both the volume and trades schemes, the same way callBack
			// sets both from one property.
			tradesSchemeBrush.Color = (volumeSchemeBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_ClusterVolumeSchemeColor);
			profileTextBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_MarketProfileRegularColor;
			vaVerticalPen.Color = (vaHorizontalPen.Color = ThemeProvider.ThemeManager().Colors.Chart_MarketProfileVAColor);
			pocPen.Color = (pocMarkerBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_MarketProfilePocColor);
			singlesPen.Color = ThemeProvider.ThemeManager().Colors.Chart_MarketProfileSingleColor;
			profilePositiveBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_MarketProfilePositiveColor;
			profileNegativeBrush.Color = ThemeProvider.ThemeManager().Colors.Chart_MarketProfileNegativeColor;
			profileVolumeColor = ThemeProvider.ThemeManager().Colors.Chart_MarketProfileVolumeColor;
			vaGradientColor = ThemeProvider.ThemeManager().Colors.Chart_MarketProfileGradientColor;
			bidPen = new Pen(ThemeProvider.ThemeManager().Colors.BuyColor, 2f);
			askPen = new Pen(ThemeProvider.ThemeManager().Colors.SellColor, 2f);
			lastPricePen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_SolidPriceColor, 2f);
			forestLinePen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_BarsForestColor, 2f);
			dotUpPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_BarsUpBorderColor);
			dotDownPen = new Pen(ThemeProvider.ThemeManager().Colors.Chart_BarsDownBorderColor);
		}

		/// <summary>
		/// Derives the hover flags from the draw parameters. A mouse location equal to Point.Empty,
		/// which is (0,0), counts as outside the chart. The autoscale-corner test runs only when a
		/// tracker is present.
		/// </summary>
		public void UpdateHoverState(ChartWindow2 window, DrawParams param)
		{
			isMouseOverChart = param.MouseState.Location != Point.Empty;
			if (param.MouseState.Tracker != null && param.MouseState.Tracker.IsInAutoScaleCorner(param.MousePoint))
			{
				isMouseInAutoScaleCorner = true;
			}
			else
			{
				isMouseInAutoScaleCorner = false;
			}
			// The context-menu state is read only when the whole window, host and menu chain
			// exists. Otherwise the menu counts as closed.
			if (window != null && window.Host != null && window.Host.ContextMenu != null)
			{
				isContextMenuOpen = window.Host.ContextMenu.IsOpen;
				return;
			}
			isContextMenuOpen = false;
		}

		/// <summary>
		/// Entry point for painting this element. It validates the series, records the draw,
		/// refreshes hover and quote state, and clips to the content area. It then picks the style
		/// routine and removes the clip afterwards.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			// Returns before the clip is set, so nothing is painted when the element is hidden,
			// drawing is suspended or the series is not a CashSeries.
			if (!Visible || _cashItemSeries == null || !(_cashItemSeries is CashSeries) || drawingSuspended)
			{
				return;
			}
			// advParams must be a DrawParams. The cast throws for any other type, and null fails
			// on the next line.
			DrawParams drawParams = (DrawParams)advParams;
			// Marks the price renderer as drawn in the shared draw parameters before any painting
			// starts.
			drawParams.Values[DrawParamKey.PriceRenderer] = RendererState.Drawn;
			UpdateHoverState(window, drawParams);
			Rectangle clientRect = window.ContentRectangle;
			gr.SetClip(clientRect);
			CashSeries cashItemSeries = _cashItemSeries as CashSeries;
			// ScaleX, truncated to whole pixels, is the column width per bar. curX starts one
			// column left of the right edge, so the newest bar fills the last column. For example,
			// with a right edge at 800 and ScaleX 8, the newest column starts at 792 and the next
			// one at 784.
			int scX = (int)window.ScaleX;
			double curX = clientRect.Right - scX;
			int leftBorder = 0;
			int barW = 1;
			// barW is the drawn width of a bar and leftBorder is its inset inside the column. See
			// CalculateBarWidths for the mapping.
			CalculateBarWidths(window, out barW, out leftBorder);
			if (_advancedChart.CurrentInstrument != null)
			{
				AskPrice = _advancedChart.CurrentInstrument.Level1.getAsk(_advancedChart.CurrentAccount);
				BidPrice = _advancedChart.CurrentInstrument.Level1.getBid(_advancedChart.CurrentAccount);
				// A price limit on the series, when set, takes the place of the Level1 last price.
				LastPrice = cashItemSeries.PriceLimit ?? _advancedChart.CurrentInstrument.Level1.getLastPrice(_advancedChart.CurrentAccount);
				BidAskSessionFlag = _advancedChart.CurrentInstrument.Level1.getBidAskSessionFlag;
				LastSessionFlag = cashItemSeries.MainType ?? _advancedChart.CurrentInstrument.Level1.getLastSessionFlag;
			}
			// Every style routine walks the bars itself from curX leftward. The cluster and
			// profile styles draw from their own per-bar data rather than from OHLC lines.
			switch (_drawingType)
			{
				case AdvancedChartDrawingType.Bar:
				case AdvancedChartDrawingType.Candle:
					DrawOHLCOnlyOnLoading(gr, window, clientRect, cashItemSeries);
					DrawBars(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.LinesBreak:
				case AdvancedChartDrawingType.Renko:
					DrawBars(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.Line:
				case AdvancedChartDrawingType.Dot:
				case AdvancedChartDrawingType.DotLine:
					DrawOHLCOnlyOnLoading(gr, window, clientRect, cashItemSeries);
					DrawLine(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.Solid:
					DrawOHLCOnlyOnLoading(gr, window, clientRect, cashItemSeries);
					DrawLine(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.Forest:
					DrawOHLCOnlyOnLoading(gr, window, clientRect, cashItemSeries);
					Draw3Lines(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.Kagi:
					DrawKagi(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					DrawOHLCOnlyOnLoading(gr, window, clientRect, cashItemSeries);
					break;
				case AdvancedChartDrawingType.TicTac:
					DrawOHLCOnlyOnLoading(gr, window, clientRect, cashItemSeries);
					DrawTicTac(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.Cluster:
					DrawCluster(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
				case AdvancedChartDrawingType.Profile:
					DrawVolumeProfile(gr, window, scX, curX, leftBorder, barW, cashItemSeries);
					break;
			}
			gr.ResetClip();
		}

		private static void DrawOHLCOnlyOnLoading(Graphics gr, ChartWindow2 window, Rectangle clientRect, CashSeries cashItemSeries)
		{
		}

		/// <summary>
		/// Walks the bars newest to oldest. Empty bars still use up a column but draw nothing, so
		/// time gaps stay visible as blank columns.
		/// </summary>
		private void DrawBars(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			List<BarData> candles = cashItemSeries.Bars;
			for (int i = candles.Count - 1; i >= 0; i--)
			{
				double closePrice = candles[i].Close;
				double openPrice = candles[i].Open;
				double highPrice = candles[i].High;
				double lowPrice = candles[i].Low;
				if (candles[i].IsEmpty)
				{
					curX -= scX;
				}
				else
				{
					DrawCandle(gr, window, curX, closePrice, openPrice, highPrice, lowPrice);
					curX -= scX;
				}
			}
		}

		/// <summary>
		/// Draws one candle or OHLC bar at column curX. Twelve temporary pens are sized for the
		/// current scale from the theme pens: plain copies, 153-alpha copies for hovered lines, and
		/// 51- and 127-alpha copies for hover fills and borders. All of them are disposed in
		/// finally. The bar under the cursor is found by X alone and is drawn with the translucent
		/// variants.
		/// </summary>
		public void DrawCandle(Graphics gr, ChartWindow2 window, double curX, double closePrice, double openPrice, double highPrice, double lowPrice)
		{
			Pen pen = chartColoringInited(window, dojiPen, -1);
			Pen pen2 = chartColoringInited(window, downBorderPen, -1);
			Pen pen3 = chartColoringInited(window, upBorderPen, -1);
			// In LinesBreak style the border pens take the place of the wick pens, so line-break
			// blocks use one colour for both body and lines.
			Pen pen4 = chartColoringInited(window, (_drawingType == AdvancedChartDrawingType.LinesBreak) ? downBorderPen : wickDownPen, -1);
			Pen pen5 = chartColoringInited(window, (_drawingType == AdvancedChartDrawingType.LinesBreak) ? upBorderPen : wickUpPen, -1);
			Pen pen6 = chartColoringInited(window, downBorderPen, 51);
			Pen pen7 = chartColoringInited(window, upBorderPen, 51);
			Pen pen8 = chartColoringInited(window, downBorderPen, 127);
			Pen pen9 = chartColoringInited(window, upBorderPen, 127);
			Pen pen10 = chartColoringInited(window, dojiPen, 153);
			Pen pen11 = chartColoringInited(window, (_drawingType == AdvancedChartDrawingType.LinesBreak) ? downBorderPen : wickDownPen, 153);
			Pen pen12 = chartColoringInited(window, (_drawingType == AdvancedChartDrawingType.LinesBreak) ? upBorderPen : wickUpPen, 153);
			try
			{
			int leftBorder = 0;
			int barW = 1;
			// DrawCandle takes no width arguments, so it derives barW and leftBorder from the
			// window again.
			CalculateBarWidths(window, out barW, out leftBorder);
			// CalcY maps prices to pixels against the content bottom. A higher price gives a
			// smaller Y, so a rising bar has closeY smaller than openY.
			int num = window.ContentRectangle.Bottom;
			int num2 = (int)window.PriceScale.CalcY(closePrice, num);
			int num3 = (int)window.PriceScale.CalcY(openPrice, num);
			int num4 = (int)window.PriceScale.CalcY(highPrice, num);
			int num5 = (int)window.PriceScale.CalcY(lowPrice, num);
			bool flag = false;
			bool drawLineEenSkipBody = false;
			// Bars entirely above or below the content area are skipped. Partly visible bars are
			// clamped to its edges.
			if (!CheckAndRecalculateBarPrices(window.ContentRectangle, ref num2, ref num3, ref num4, ref num5))
			{
				return;
			}
			bool flag2 = openPrice > closePrice;
			// Only exact equality of close and open selects the doji path. Any difference, however
			// small, draws a body.
			bool flag3 = closePrice - openPrice == 0.0;
			// When close and open land on the same pixel row, the body gets one extra pixel of
			// height so it is never zero tall.
			int num6 = (num2 - num3 == 0) ? 1 : 0;
			Rectangle rectangle = Rectangle.Empty;
			bool isClearHighLowAllowed = true;
			// Horizontal centre of the bar, where the wicks go. For example, with curX 792,
			// leftBorder 2 and barW 5, the centre is 792 + 2 + 2 = 796. A one-pixel bar uses curX
			// + leftBorder instead.
			int barMIddle = (int)(curX + leftBorder + barW / 2);
			if (barW == 1)
			{
				barMIddle = (int)curX + leftBorder;
			}
			Brush brush = null;
			Pen pen13 = null;
			if (flag3)
			{
				// The doji tick runs from the bar's left edge to a right edge trimmed to an even
				// span, so it is symmetric about the centre. For example, left 794 and barW 5 give
				// a right edge of 799. The odd span of 5 trims it to 798, so the tick covers 794
				// to 798 around centre 796.
				int num7 = (int)curX + leftBorder;
				int num8 = (int)(curX + leftBorder + barW);
				if ((num8 - num7) % 2 != 0)
				{
					num8--;
				}
				if (num7 == num8)
				{
					num8++;
				}
				if (barW == 1)
				{
					num7 = (num8 = barMIddle);
				}
				// The hit rectangle covers high to low. Only hovering clears isClearHighLowAllowed
				// here, so a doji that is not hovered ends after its two lines and gets no fill.
				rectangle = new Rectangle(num7, num4, Math.Abs(num7 - num8) + 1, Math.Abs(num4 - num5));
				if (isBarMouseStopper(rectangle))
				{
					isClearHighLowAllowed = false;
					flag = true;
					brush = chartColoringInited(window, dojiPen, 77).Brush;
				}
				gr.DrawLine(flag ? pen10 : pen, barMIddle, num4, barMIddle, num5);
				gr.DrawLine(flag ? pen10 : pen, num7, num3, num8, num3);
			}
			else if (flag2)
			{
				brush = DownBodyBrush;
				pen13 = pen2;
				// OHLC style: a vertical high-low line with an open tick on the left and a close
				// tick on the right. Hovering switches to the 127-alpha pen and fills the hit
				// rectangle. drawLineEenSkipBody prevents the body outline.
				if (_drawingType == AdvancedChartDrawingType.Bar)
				{
					// The hit rectangle extends one pixel above the high and one below the low.
					rectangle = new Rectangle(barMIddle - barW / 2, num4 - 1, barW, num5 - num4 + 2);
					if (isBarMouseStopper(rectangle))
					{
						brush = pen6.Brush;
						drawLineEenSkipBody = true;
						flag = true;
						isClearHighLowAllowed = false;
					}
					gr.DrawLine(flag ? pen8 : pen13, barMIddle, num4, barMIddle, num5);
					gr.DrawLine(flag ? pen8 : pen13, (int)curX + leftBorder, num3, barMIddle, num3);
					int num9 = (int)curX + leftBorder + barW;
					if (barW == 1)
					{
						num9 = barMIddle;
					}
					gr.DrawLine(flag ? pen8 : pen13, barMIddle, num2, num9, num2);
				}
				else
				{
					// One-pixel candles draw only an open-to-close line with the border pen forced
					// to width 1, then restore the width. The rectangle stays empty, so no body is
					// filled.
					if (barW == 1)
					{
						int width = (int)downBorderPen.Width;
						downBorderPen.Width = 1f;
						gr.DrawLine(downBorderPen, barMIddle, num3, barMIddle, num2);
						downBorderPen.Width = width;
					}
					else
					{
						// A falling body runs from the open at the top down to the close, plus the
						// one-pixel minimum. For example, openY 100 and closeY 140 give a height
						// of 40.
						int num10 = num2 - num3 + num6;
						rectangle = new Rectangle((int)curX + leftBorder, num3, barW, num10);
						isClearHighLowAllowed = false;
					}
					// When hovered, the body uses the 51-alpha hover brush and the 127-alpha
					// border pen.
					if (isBarMouseStopper(rectangle))
					{
						flag = true;
						brush = downBodyHoverBrush;
						pen13 = pen8;
					}
					// Wicks go from the high down to the body top (the open) and from the low up
					// to the body bottom (the close).
					gr.DrawLine(flag ? pen11 : pen4, barMIddle, num4, barMIddle, num3);
					gr.DrawLine(flag ? pen11 : pen4, barMIddle, num5, barMIddle, num2);
				}
			}
			else
			{
				brush = UpBodyBrush;
				pen13 = pen3;
				if (_drawingType == AdvancedChartDrawingType.Bar)
				{
					rectangle = new Rectangle(barMIddle - barW / 2, num4 - 1, barW, num5 - num4 + 2);
					if (isBarMouseStopper(rectangle))
					{
						brush = pen7.Brush;
						drawLineEenSkipBody = true;
						flag = true;
						isClearHighLowAllowed = false;
					}
					gr.DrawLine(flag ? pen9 : pen13, barMIddle, num4, barMIddle, num5);
					gr.DrawLine(flag ? pen9 : pen13, (int)curX + leftBorder, num3, barMIddle, num3);
					int num11 = (int)curX + leftBorder + barW;
					if (barW == 1)
					{
						num11 = barMIddle;
					}
					gr.DrawLine(flag ? pen9 : pen13, barMIddle, num2, num11, num2);
				}
				else
				{
					if (barW == 1)
					{
						int width2 = (int)upBorderPen.Width;
						upBorderPen.Width = 1f;
						gr.DrawLine(upBorderPen, barMIddle, num3, barMIddle, num2);
						upBorderPen.Width = width2;
					}
					else
					{
						int num12 = num3 - num2 + num6;
						// A rising body starts at the close, which is its top edge on screen.
						rectangle = new Rectangle((int)curX + leftBorder, num2, barW, num12);
						isClearHighLowAllowed = false;
					}
					if (isBarMouseStopper(rectangle))
					{
						flag = true;
						brush = upBodyHoverBrush;
						pen13 = pen9;
					}
					// For a rising bar, the upper wick ends at the close and the lower wick at the
					// open.
					gr.DrawLine(flag ? pen12 : pen5, barMIddle, num4, barMIddle, num2);
					gr.DrawLine(flag ? pen12 : pen5, barMIddle, num5, barMIddle, num3);
				}
			}
			// Bars made of lines only end here. Only candles with a body, or hovered bars, go on
			// to the fill and outline.
			if (isClearHighLowAllowed)
			{
				return;
			}
			if (brush != null)
			{
				gr.FillRectangle(brush, rectangle);
			}
			// The outline is drawn inside the filled area. A pen of width 1 keeps X and Y and
			// shrinks width and height by 1, because GDI+ DrawRectangle covers one extra pixel. A
			// pen of width 2 moves in by 1, and shrinks width by 2 and height by 3.
			if (pen13 != null && !rectangle.IsEmpty && !drawLineEenSkipBody)
			{
				Pen pen14 = pen13;
				Rectangle r = rectangle;
				float num13 = pen14.Width;
				r.X += (int)num13 / 2;
				r.Y += (int)num13 / 2;
				r.Width -= (int)num13;
				r.Height -= (int)(num13 - num13 % 2f) + 1;
				gr.DrawRectangle(pen13, r);
				// If the inset leaves no height, a hovered body is filled with the border colour
				// so the bar stays visible.
				if (r.Height <= 0 && flag)
				{
					gr.FillRectangle(pen13.Brush, rectangle);
				}
			}
			}
			finally
			{
				pen.Dispose();
				pen2.Dispose();
				pen3.Dispose();
				pen4.Dispose();
				pen5.Dispose();
				pen6.Dispose();
				pen7.Dispose();
				pen8.Dispose();
				pen9.Dispose();
				pen10.Dispose();
				pen11.Dispose();
				pen12.Dispose();
			}
		}

		/// <summary>
		/// Hit test on X only, inclusive of both edges of the rectangle. It returns false whenever
		/// highlighting is suppressed.
		/// </summary>
		private bool isBarMouseStopper(Rectangle barRect)
		{
			if (MousePosition.X >= barRect.X && MousePosition.X <= barRect.Right)
			{
				return !isNeedStopChecking;
			}
			return false;
		}

		/// <summary>
		/// Column variant of the hit test, centred on barMIddle with half-width barW/2. For
		/// example, centre 796 and barW 5 match X from 794 to 798.
		/// </summary>
		private bool isBarMouseStopper(int barMIddle, int barW)
		{
			if (MousePosition.X >= barMIddle - barW / 2 && MousePosition.X <= barMIddle + barW / 2)
			{
				return !isNeedStopChecking;
			}
			return false;
		}

		/// <summary>
		/// Collects screen points for close prices, plus open prices when the period is 0, from
		/// newest to oldest. It then hands them to DrawCurvedLines. Dot size grows with column
		/// width: 2 below 3 px, 4 below 6, 6 below 16 and 8 otherwise. Dot and DotLine styles also
		/// record one rectangle and one direction per close point, kept in step with the point
		/// list.
		/// </summary>
		private void DrawLine(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			List<BarData> cashItems = cashItemSeries.Bars;
			int period = cashItemSeries.Source.GetPeriod();
			List<Point> list = new List<Point>();
			List<Point> list2 = new List<Point>();
			List<Rectangle> list3 = new List<Rectangle>();
			List<bool> list4 = new List<bool>();
			int num;
			if (scX < 3)
			{
				num = 2;
			}
			else if (scX < 6)
			{
				num = 4;
			}
			else if (scX < 16)
			{
				num = 6;
			}
			else
			{
				num = 8;
			}
			// Becomes true once a bar whose Index equals CurrentCount minus RequestBarsCount is
			// reached. DrawCurvedLines then marks points[0], which is the newest point.
			bool flag = false;
			for (int num2 = cashItems.Count - 1; num2 >= 0; num2--)
			{
				// An empty bar breaks the line. The run collected so far is drawn and a new run
				// starts, so no curve is bridged across a gap. The second point list is not
				// cleared here.
				if (cashItems[num2].IsEmpty)
				{
					DrawCurvedLines(gr, window, list, list2, period, list3, list4, num, flag, -1);
					list.Clear();
					list3.Clear();
					list4.Clear();
					hoveredDotIndex = -1;
				}
				else if (!flag && cashItems[num2].Index == cashItemSeries.CurrentCount - cashItemSeries.RequestBarsCount)
				{
					flag = true;
				}
				double num3 = cashItems[num2].Close;
				double num4 = cashItems[num2].Open;
				// A close or open counts as present when it is a number or, in Continuous display
				// mode, when the bar is not empty. A bar with neither value only advances curX.
				bool flag2 = !double.IsNaN(num3) || (cashItemSeries.Settings.DisplayMode == PriceDisplayMode.Continuous && !cashItems[num2].IsEmpty);
				bool flag3 = !double.IsNaN(num4) || (cashItemSeries.Settings.DisplayMode == PriceDisplayMode.Continuous && !cashItems[num2].IsEmpty);
				if (!flag2 && !flag3)
				{
					curX -= scX;
					continue;
				}
				int num5 = (int)window.PriceScale.PriceToY(num3);
				int num6 = (int)window.PriceScale.PriceToY(num4);
				// Points whose Y falls outside -1000 to 10000 are dropped, which keeps far
				// off-screen prices out of the curve.
				if ((!double.IsNaN(num3) && (num5 < -1000 || num5 > 10000)) || (flag3 && (num6 < -1000 || num6 > 10000)))
				{
					curX -= scX;
					continue;
				}
				// The point sits at the bar centre. One-pixel bars use curX itself, without
				// leftBorder.
				int num7 = (int)(curX + leftBorder + barW / 2);
				if (barW == 1)
				{
					num7 = (int)curX;
				}
				if (flag2)
				{
					list.Add(new Point(num7, num5));
				}
				// Open points are collected only for period 0 series. In the plain branch of
				// DrawCurvedLines they become the bid line.
				if (flag3 && period == 0)
				{
					list2.Add(new Point(num7, num6));
				}
				// The hovered index is the close point just added. When highlighting is suppressed
				// it resets to -1; otherwise it keeps its previous value.
				if (isBarMouseStopper(num7, barW))
				{
					hoveredDotIndex = list.Count - 1;
				}
				else if (isNeedStopChecking)
				{
					hoveredDotIndex = -1;
				}
				if (_drawingType == AdvancedChartDrawingType.Dot || _drawingType == AdvancedChartDrawingType.DotLine)
				{
					if (flag2)
					{
						// The dot is centred on the point. For example, size 6 at (796, 200) gives
						// the rectangle 793, 197, 6, 6. A direction of true means open is above
						// close, and the dot gets the down colour.
						list3.Add(new Rectangle(num7 - num / 2, num5 - num / 2, num, num));
						list4.Add(num4 > num3);
					}
				}
				else if (_drawingType == AdvancedChartDrawingType.Solid)
				{
					// In Solid style, list2[0] holds the highest close on screen, which has the
					// smallest Y. Its X anchors the gradient in DrawCurvedLines.
					if (list2.Count == 0)
					{
						list2.Add(new Point(num7, num5));
					}
					else if (num5 < list2[0].Y)
					{
						list2[0] = new Point(num7, num5);
					}
				}
				curX -= scX;
			}
			// hoveredDotIndex can refer to a run cleared at an empty bar, so it is passed on only
			// while it lies inside the list.
			DrawCurvedLines(gr, window, list, list2, period, list3, list4, num, flag, (hoveredDotIndex < list.Count) ? hoveredDotIndex : -1);
		}

		/// <summary>
		/// Draws one run of points with high-quality smoothing and restores the previous smoothing
		/// mode afterwards. Data type 1, data type 4 with a non-zero drawing type, or any non-zero
		/// period use the styled branch: curve, dots, dot-line or filled area. Other series draw
		/// straight polylines, with the close points as the ask line and the open points as the bid
		/// line. In strategy-results history both use the last-price pen.
		/// </summary>
		private void DrawCurvedLines(Graphics gr, ChartWindow2 window, List<Point> points, List<Point> points2, int period, List<Rectangle> rects, List<bool> barDirection, int dotW, bool isLastBarVisible, int hovederDotNumber = -1)
		{
			SmoothingMode smoothingMode = gr.SmoothingMode;
			gr.SmoothingMode = SmoothingMode.HighQuality;
			if (_advancedChart.CurrentTimeFrame.Descriptor.ChartDataType == (ChartDataType)1 || (_advancedChart.CurrentTimeFrame.Descriptor.ChartDataType == (ChartDataType)4 && _drawingType != 0 || period != 0))
			{
				// Dots need at least one point; curves need two.
				int num = (_drawingType == AdvancedChartDrawingType.Dot || _drawingType == AdvancedChartDrawingType.DotLine) ? 1 : 2;
				if (points.Count >= num && dojiPen != null)
				{
					switch (_drawingType)
					{
						case AdvancedChartDrawingType.Line:
							// A tension of 0.25 keeps the curve close to straight segments between
							// neighbouring points.
							gr.DrawCurve(chartColoringInited(window, linePen, -1), points.ToArray(), 0.25f);
							if (isLastBarVisible)
							{
								// points[0] is the newest point. Its marker is a 127-alpha halo of
								// twice dotW around an inner dot of dotW. For example, dotW 6
								// gives a 12×12 halo around a 6×6 dot.
								gr.FillEllipse(chartColoringInited(window, linePen, 127).Brush, points[0].X - dotW, points[0].Y - dotW, dotW * 2, dotW * 2);
								gr.FillEllipse(chartColoringInited(window, linePen, -1).Brush, points[0].X - dotW / 2, points[0].Y - dotW / 2, dotW, dotW);
							}
							if (hovederDotNumber != -1)
							{
								gr.FillEllipse(chartColoringInited(window, linePen, 127).Brush, points[hovederDotNumber].X - dotW, points[hovederDotNumber].Y - dotW, dotW * 2, dotW * 2);
								gr.FillEllipse(linePen.Brush, points[hovederDotNumber].X - dotW / 2, points[hovederDotNumber].Y - dotW / 2, dotW, dotW);
							}
							break;
						case AdvancedChartDrawingType.Dot:
							for (int k = 0; k < rects.Count; k++)
							{
								if (hovederDotNumber > -1 && hovederDotNumber == k)
								{
									// The hovered dot's halo doubles the rectangle around its
									// centre. For example, 6×6 at (793, 197) becomes 790, 194, 12,
									// 12.
									Rectangle rect = new Rectangle(rects[k].X - rects[k].Width / 2, rects[k].Y - rects[k].Height / 2, rects[k].Width * 2, rects[k].Height * 2);
									gr.FillEllipse(barDirection[k] ? chartColoringInited(window, dotDownPen, 127).Brush : chartColoringInited(window, dotUpPen, 127).Brush, rect);
								}
								gr.FillEllipse(barDirection[k] ? dotDownPen.Brush : dotUpPen.Brush, rects[k]);
							}
							break;
						case AdvancedChartDrawingType.DotLine:
							{
								Pen pen = chartColoringInited(window, dotDownPen, -1);
								Pen pen2 = chartColoringInited(window, dotUpPen, -1);
								for (int j = 0; j < rects.Count; j++)
								{
									if (j > 0)
									{
										// Index 0 is the newest point, so each segment takes its
										// colour from the direction of the newer bar of the pair.
										// Points and rects are filled together, so their indexes
										// match.
										gr.DrawLine(barDirection[j - 1] ? pen : pen2, points[j - 1], points[j]);
									}
									if (hovederDotNumber != -1 && hovederDotNumber == j)
									{
										Rectangle rect2 = new Rectangle(rects[j].X - rects[j].Width / 2, rects[j].Y - rects[j].Height / 2, rects[j].Width * 2, rects[j].Height * 2);
										gr.FillEllipse(barDirection[j] ? chartColoringInited(window, dotDownPen, 127).Brush : chartColoringInited(window, dotUpPen, 127).Brush, rect2);
									}
									gr.FillEllipse(barDirection[j] ? dotDownPen.Brush : dotUpPen.Brush, rects[j]);
								}
								break;
							}
						case AdvancedChartDrawingType.Solid:
							{
								int bottom = window.ContentRectangle.Bottom;
								float tension = 0.25f;
								using (GraphicsPath graphicsPath = new GraphicsPath())
								{
									// The area is closed by a line along the content bottom from
									// the oldest point back under the newest, which encloses the
									// region below the curve.
									graphicsPath.AddCurve(points.ToArray(), tension);
									// The gradient runs straight down from the top of the curve to
									// the content bottom, at the X of the highest close. The fill
									// therefore fades the same way however high the curve sits.
									// Reusing the previous linear colours keeps the colour chosen
									// through SolidPriceColor.
									solidGradientBrush = new LinearGradientBrush(new Point(points2[0].X, (int)graphicsPath.PathPoints.Min((PointF point) => point.Y)), new Point(points2[0].X, bottom), solidGradientBrush.LinearColors[0], solidGradientBrush.LinearColors[1]);
									graphicsPath.AddLine(new Point(points[points.Count - 1].X, bottom), new Point(points[0].X, bottom));
									gr.FillPath(solidGradientBrush, graphicsPath);
								}
								Pen pen4 = chartColoringInited(window, linePen, -1);
								gr.DrawCurve(pen4, points.ToArray(), tension);
								if (isLastBarVisible)
								{
									gr.FillEllipse(chartColoringInited(window, linePen, 127).Brush, points[0].X - dotW, points[0].Y - dotW, dotW * 2, dotW * 2);
									gr.FillEllipse(chartColoringInited(window, linePen, -1).Brush, points[0].X - dotW / 2, points[0].Y - dotW / 2, dotW, dotW);
								}
								if (hovederDotNumber != -1)
								{
									gr.FillEllipse(chartColoringInited(window, linePen, 127).Brush, points[hovederDotNumber].X - dotW, points[hovederDotNumber].Y - dotW, dotW * 2, dotW * 2);
									gr.FillEllipse(chartColoringInited(window, linePen, -1).Brush, points[hovederDotNumber].X - dotW / 2, points[hovederDotNumber].Y - dotW / 2, dotW, dotW);
								}
								break;
							}
					}
				}
			}
			else
			{
				if (points.Count > 1)
				{
					// In strategy-results history, both lines use the last-price pen instead of
					// the ask and bid pens.
					gr.DrawLines(_advancedChart.HistoryType == HistoryMode.StrategyResults ? lastPricePen : askPen, points.ToArray());
				}
				if (points2.Count > 1)
				{
					gr.DrawLines(_advancedChart.HistoryType == HistoryMode.StrategyResults ? lastPricePen : bidPen, points2.ToArray());
				}
			}
			gr.SmoothingMode = smoothingMode;
		}

		/// <summary>
		/// Forest style. A horizontal baseline sits at the newest close that is a number. Each bar
		/// draws a vertical line from the baseline to its own close, using the gradient pen, and a
		/// hovered bar also gets a filled column.
		/// </summary>
		private void Draw3Lines(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			List<BarData> cashItems = cashItemSeries.Bars;
			double num = double.NaN;
			int num2;
			// Scans from the newest bar and stops at the first close that is not NaN.
			for (num2 = cashItems.Count - 1; num2 >= 0 && double.IsNaN(num); num2--)
			{
				num = cashItems[num2].Close;
			}
			int num3 = (int)window.PriceScale.PriceToY(num);
			if (num3 >= -1000 && num3 <= 10000)
			{
				gr.DrawLine(forestLinePen, window.ContentRectangle.Left, num3, window.ContentRectangle.Right, num3);
			}
			// The gradient must be rebuilt before the pens are derived. In Forest style
			// chartColoringInited copies forestPen's brush, not its colour.
			recalculateGradientDrawingParameters(num3, window);
			// Both pens carry the same gradient brush. The alpha argument is ignored in Forest
			// style, so the hover fill paints with the gradient as well.
			Pen pen = chartColoringInited(window, forestPen, -1);
			Pen pen2 = chartColoringInited(window, forestPen, 127);
			for (int num4 = cashItems.Count - 1; num4 >= 0; num4--)
			{
				double num5 = cashItems[num4].Close;
				if (double.IsNaN(num5))
				{
					curX -= scX;
					continue;
				}
				int num6 = (int)window.PriceScale.PriceToY(num5);
				if (!double.IsNaN(num5) && (num6 < -1000 || num6 > 10000))
				{
					curX -= scX;
					continue;
				}
				int num7 = (int)(curX + leftBorder + barW / 2);
				if (barW == 1)
				{
					num7 = (int)curX;
				}
				if (isBarMouseStopper(num7, barW))
				{
					// The hover fill spans from the close to the baseline, on whichever side of it
					// the bar extends.
					if (num6 < num3)
					{
						gr.FillRectangle(pen2.Brush, new Rectangle(num7 - barW / 2, num6, barW, Math.Abs(num3 - num6)));
					}
					else
					{
						gr.FillRectangle(pen2.Brush, new Rectangle(num7 - barW / 2, num3, barW, Math.Abs(num3 - num6)));
					}
				}
				gr.DrawLine(pen, num7, num3, num7, num6);
				curX -= scX;
			}
		}

		/// <summary>
		/// Point-and-figure style. It draws nothing unless the source is a PointAndFigureSeries.
		/// curX moves by leftBorder once, so every column starts at its inset.
		/// </summary>
		private void DrawTicTac(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			PointAndFigureSeries pointAndFigureSeries = cashItemSeries.Source as PointAndFigureSeries;
			if (pointAndFigureSeries == null)
			{
				return;
			}
			List<BarData> cashItems = cashItemSeries.Bars;
			double boxSize = (double)pointAndFigureSeries.GetBoxSize();
			curX += leftBorder;
			for (int num = cashItems.Count - 1; num >= 0; num--)
			{
				double num2 = cashItems[num].Close;
				// The non-zero test rejects both zero and NaN closes, because NaN fails both
				// comparisons.
				if (num2 > 0.0 || num2 < 0.0)
				{
					double openPrice = cashItems[num].Open;
					double num3 = (double)(decimal)cashItems[num].High;
					double lowPrice = cashItems[num].Low;
					int num4 = (int)curX;
					// Number of boxes in the column. For example, high 105, low 100 and a box size
					// of 1 give 5 boxes. Rounding absorbs floating error in the difference.
					int num5 = (int)Math.Round((num3 - lowPrice) / boxSize);
					int num6 = (int)curX + barW / 2;
					for (int i = 0; i < num5; i++)
					{
						// Box edges are computed in decimal so repeated steps do not build up
						// binary rounding error. For example, high 105 with a box of 0.1 yields
						// exactly 105.0, 104.9, 104.8 and so on.
						double num7 = (double)((decimal)num3 - (decimal)boxSize * i);
						double num8 = (double)((decimal)num3 - (decimal)boxSize * (i + 1));
						int num9 = (int)window.PriceScale.PriceToY(num7);
						int num10 = (int)window.PriceScale.PriceToY(num8);
						// A column with open above close is falling and draws ellipses. Otherwise
						// the column draws two crossing diagonals per box.
						if (openPrice > num2)
						{
							if (downBorderPen == null)
							{
								continue;
							}
							int num11 = Math.Abs(num9 - num10);
							// Hovering fills every box of the column at alpha 51.
							if (isBarMouseStopper(num6, barW))
							{
								gr.FillRectangle(chartColoringInited(window, downBorderPen, 51).Brush, new Rectangle(num4, num9, barW, num11));
							}
							// Boxes shorter than 2 px are drawn as a single horizontal line.
							if (num11 < 2)
							{
								gr.DrawLine(downBorderPen, num4, num9, num4 + barW, num9);
							}
							else
							{
								gr.DrawEllipse(downBorderPen, num4, num9, barW, num11);
							}
						}
						else if (upBorderPen != null)
						{
							int num12 = Math.Abs(num9 - num10);
							if (isBarMouseStopper(num6, barW))
							{
								gr.FillRectangle(chartColoringInited(window, upBorderPen, 51).Brush, new Rectangle(num4, num9, barW, num12));
							}
							if (num12 < 2)
							{
								gr.DrawLine(upBorderPen, num4, num9, num4 + barW, num9);
							}
							else
							{
								gr.DrawLine(upBorderPen, num4, num9, num4 + barW, num10);
								gr.DrawLine(upBorderPen, num4, num10, num4 + barW, num9);
							}
						}
					}
				}
				curX -= scX;
			}
		}

		/// <summary>
		/// Kagi style. It first sets each bar's direction from oldest to newest, then draws from
		/// newest to oldest as one polyline per run of equal direction. Up runs use the border pen
		/// widened four times. The finally block restores its width even if drawing throws.
		/// </summary>
		private void DrawKagi(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			List<BarData> cashItems = cashItemSeries.Bars;
			if (cashItems.Count == 0)
			{
				return;
			}
			Dictionary<int, bool> dictionary = new Dictionary<int, bool>(cashItems.Count);
			float width = upBorderPen.Width;
			try
			{
				if (cashItems.Count > 0)
				{
					// The oldest bar's direction comes from its own open and close.
					dictionary[0] = cashItems[0].Close > cashItems[0].Open;
				}
				for (int i = 1; i < cashItems.Count; i++)
				{
					double num = cashItems[i].Close;
					// Direction changes only when the close breaks out of the previous bar's
					// range; otherwise it is inherited. For example, with a previous high of 110
					// and low of 100, a close of 112 is up, 95 is down and 105 keeps the previous
					// direction.
					if (num > cashItems[i - 1].High)
					{
						dictionary[i] = true;
					}
					else if (num < cashItems[i - 1].Low)
					{
						dictionary[i] = false;
					}
					else
					{
						dictionary[i] = dictionary[i - 1];
					}
				}
				upBorderPen.Width *= 4f;
				Pen pen = downBorderPen;
				List<Point> list = new List<Point>();
				bool flag = dictionary[cashItems.Count - 1];
				for (int num2 = cashItems.Count - 1; num2 >= 0; num2--)
				{
					double num3 = cashItems[num2].Close;
					if (num3 > 0.0 || num3 < 0.0)
					{
						double openPrice = cashItems[num2].Open;
						double highPrice = cashItems[num2].High;
						double lowPrice = cashItems[num2].Low;
						int num4 = (int)window.PriceScale.PriceToY(openPrice);
						int num5 = (int)window.PriceScale.PriceToY(num3);
						int num6 = (int)window.PriceScale.PriceToY(highPrice);
						int num7 = (int)window.PriceScale.PriceToY(lowPrice);
						bool flag2 = dictionary[num2];
						// When the direction changes, the run's last point is moved to the open's
						// Y at the same X, and the run is drawn with the old direction's pen. The
						// new run starts at that junction and the replaced point, so the two lines
						// connect.
						if (flag != flag2)
						{
							if (list.Count > 0)
							{
								Point point = list[list.Count - 1];
								list.RemoveAt(list.Count - 1);
								Point point2 = new Point(point.X, num4);
								list.Add(point2);
								gr.DrawLines(flag ? upBorderPen : pen, list.ToArray());
								list = new List<Point>(new Point[2]
								{
									point2,
									point
								});
							}
							flag = flag2;
						}
						int num9 = (int)(curX + leftBorder);
						// Inline hover test over the column from its inset edge across barW.
						if (!isNeedStopChecking && MousePosition.X >= num9 && MousePosition.X <= num9 + barW)
						{
							if (num4 - num6 > 0)
							{
								gr.FillRectangle(flag ? chartColoringInited(window, upBorderPen, 51).Brush : chartColoringInited(window, downBorderPen, 51).Brush, new Rectangle(num9, num5, barW, num4 - num6));
							}
							else
							{
								gr.FillRectangle(flag ? chartColoringInited(window, upBorderPen, 51).Brush : chartColoringInited(window, downBorderPen, 51).Brush, new Rectangle(num9, num6, barW, num7 - num6));
							}
						}
						// Each bar starts with a horizontal connector from the right neighbour's
						// column at the close's Y. If that X is negative, the point is pinned to x
						// = 1 at the previous Y, or skipped when no run has started yet.
						double num10 = curX + scX;
						if (num10 < 0.0)
						{
							if (list.Count == 0)
							{
								continue;
							}
							Point point3 = list[list.Count - 1];
							list.Add(new Point(1, point3.Y));
						}
						else
						{
							list.Add(new Point((int)num10, num5));
						}
						// The walk runs backward in time, so a falling bar adds low then high and
						// a rising bar adds high then low.
						if (openPrice - num3 > 0.0)
						{
							list.Add(new Point((int)curX, num7));
							list.Add(new Point((int)curX, num6));
						}
						else
						{
							list.Add(new Point((int)curX, num6));
							list.Add(new Point((int)curX, num7));
						}
					}
					curX -= scX;
				}
				// The last run in progress is drawn with the pen of its direction.
				if (list.Count > 0)
				{
					gr.DrawLines(flag ? upBorderPen : pen, list.ToArray());
				}
			}
			finally
			{
				upBorderPen.Width = width;
			}
		}

		/// <summary>
		/// Footprint cluster style. It measures the font once, then for each bar rounds prices to
		/// the cluster step and clamps them to the view. It draws the per-price value rows, then a
		/// frame around them and an open-close marker on the frame's left edge.
		/// </summary>
		private void DrawCluster(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			List<BarData> cashItems = cashItemSeries.Bars;
			Rectangle clientRect = window.ContentRectangle;
			SizeF sizeF = gr.MeasureString("x", clusterFont);
			int num = (int)sizeF.Width;
			int num2 = (int)((int)sizeF.Height / 2f);
			// Stores the price span of one text line, measured at the top of the scale, in the
			// shared settings.
			chartSettings.ClusterTextPriceHeight = window.PriceScale.YToPrice(0.0) - window.PriceScale.YToPrice(sizeF.Height);
			DepthSeries depthSeries = cashItemSeries.Source;
			// Cluster mode 0 collapses high and low onto the rounded close. The frame then fits
			// only the drawn levels, and no open-close marker is drawn.
			bool isDataRulesForDeltaSelect = depthSeries != null && depthSeries.ClusterMode == 0;
			for (int num3 = cashItems.Count - 1; num3 >= 0; num3--)
			{
				BarData val = cashItems[num3];
				if (val.IsEmpty)
				{
					curX -= scX;
					continue;
				}
				// Rounds to the nearest step. For example, a step of 0.25 turns a close of 100.13
				// into 100.25.
				double num4 = PriceMath.RoundPrice(val.Close, chartSettings.ClusterPriceStep, PriceMath.RoundingMode.Nearest, null);
				double num5 = PriceMath.RoundPrice(val.Open, chartSettings.ClusterPriceStep, PriceMath.RoundingMode.Nearest, null);
				double num6 = PriceMath.RoundPrice(isDataRulesForDeltaSelect ? num4 : val.High, chartSettings.ClusterPriceStep, PriceMath.RoundingMode.Nearest, null);
				double num7 = PriceMath.RoundPrice(isDataRulesForDeltaSelect ? num4 : val.Low, chartSettings.ClusterPriceStep, PriceMath.RoundingMode.Nearest, null);
				int num8 = (int)window.PriceScale.PriceToY(num4);
				int num9 = (int)window.PriceScale.PriceToY(num5);
				int num10 = (int)window.PriceScale.PriceToY(num6);
				int num11 = (int)window.PriceScale.PriceToY(num7);
				if (!CheckAndRecalculateBarPrices(clientRect, ref num8, ref num9, ref num10, ref num11))
				{
					curX -= scX;
					continue;
				}
				// num12 is the pixel height of one price step, and num13 is half of it plus one.
				// For example, 20 px per step gives a num13 of 11.
				float num12 = (float)(window.PriceScale.PriceToY(num4) - window.PriceScale.PriceToY(num4 + chartSettings.ClusterPriceStep));
				int num13 = (int)Math.Round((double)(num12 / 2f)) + 1;
				bool flag = num5 > num4;
				bool flag2 = num5 < num4;
				bool flag3 = num5 == num4;
				IList<BarData.Cluster> clusters = val.Clusters;
				// The whole bar is treated as highlighted when its first cluster is.
				bool isHighlighted = clusters != null && clusters.Count > 0 && clusters[0].IsHighlighted;
				if (clusters != null && clusters.Count > 0)
				{
					float num14 = (float)(curX + leftBorder);
					List<double> prices = DrawClusters(gr, window, barW, clusters, num2, num12, num, num14);
					if (prices.Count > 0)
					{
						double num15 = prices[0];
						double num16 = prices[prices.Count - 1];
						// The levels come back sorted high to low. A drawn level beyond the bar's
						// high or low stretches the frame to include it.
						if (num15 > num6)
						{
							num10 = (int)window.PriceScale.PriceToY(num15);
						}
						if (num16 < num7)
						{
							num11 = (int)window.PriceScale.PriceToY(num16);
						}
					}
					// The frame reaches half a box past the outer levels. For example, with num13
					// at 11 the top moves up 10 px and the bottom moves down 11 px.
					num10 -= num13 - 1;
					num11 += num13;
					// The marker ends move outward by half a box so the marker spans whole boxes
					// at the open and close.
					if (flag)
					{
						num9 -= num13;
						num8 += num13;
					}
					else if (flag2)
					{
						num9 += num13;
						num8 -= num13;
					}
					gr.DrawRectangle(clusterBorderPen.Get(isHighlighted), (int)num14, num10, barW, num11 - num10);
					if (!isDataRulesForDeltaSelect)
					{
						if (flag)
						{
							gr.DrawLine(clusterDownPen.Get(isHighlighted), num14, (float)num9, num14, (float)num8);
						}
						else if (flag2)
						{
							gr.DrawLine(clusterUpPen.Get(isHighlighted), num14, (float)num9, num14, (float)num8);
						}
						else if (flag3)
						{
							gr.DrawLine(clusterDojiPen.Get(isHighlighted), num14, num8 - num12 / 2f, num14, num8 + num12 / 2f);
						}
					}
				}
				curX -= scX;
			}
		}

		/// <summary>
		/// Price levels come from the first cluster's Texts keys. Every other cluster must have a
		/// text at each of those prices. For each level, the row is measured, placed, filled
		/// segment by segment and written. The sorted level list is returned so DrawCluster can
		/// size its frame.
		/// </summary>
		private List<double> DrawClusters(Graphics gr, ChartWindow2 window, int barW, IList<BarData.Cluster> clusters, int textHeightHalf, float boxHeight, int mulSignWidth, float left)
		{
			List<double> list = new List<double>(clusters[0].Texts.Keys);
			// Descending order: the highest price comes first.
			list.Sort((double e1, double e2) => e2.CompareTo(e1));
			foreach (double item in list)
			{
				float num = (float)window.PriceScale.PriceToY(item);
				float num2 = num - textHeightHalf;
				float y = num - boxHeight / 2f;
				IList<float> list2 = new List<float>();
				float clusterTextWidth = 0f;
				// The first measurement always runs and fills list2 with each cluster's own text
				// width. The ellipsis pass later relies on those widths.
				float num3 = getClustersTextWidth(gr, clusters, item, mulSignWidth, out clusterTextWidth, list2, false);
				// If the row would not fit in barW - 2 px, every value is drawn as "..." instead.
				// For example, barW 60 and a row width of 70 switch to ellipsis.
				bool flag = barW - 2 < num3;
				if (flag)
				{
					num3 = getClustersTextWidth(gr, clusters, item, mulSignWidth, out clusterTextWidth, list2, true);
				}
				// Offset that centres the row in the bar. For example, barW 100 and a row of 70
				// give 15.
				float num4 = (barW - num3) / 2f;
				// In normal mode the start moves right by the widest text minus the first text's
				// width, so the first value ends where its slot ends. For example, a widest of 30
				// and a first of 24 add 6.
				float num5 = left + num4 + (flag ? 0f : (clusterTextWidth - list2[0]));
				for (int i = 0; i < clusters.Count; i++)
				{
					BarData.Cluster cluster = clusters[i];
					// A null colour means this cell gets no fill.
					SolidBrush solidBrush = getClusterColor(cluster, item, clusterColorScheme)?.Get(cluster.IsHighlighted);
					if (solidBrush != null)
					{
						// Fill spans: a single cluster covers the whole bar; the first cluster
						// runs from the bar's left edge to the end of its slot; the last runs from
						// its text start to the right edge; middle clusters cover only their slot
						// width.
						if (clusters.Count == 1)
						{
							gr.FillRectangle(solidBrush, left, y, barW, boxHeight);
						}
						else if (i == 0)
						{
							gr.FillRectangle(solidBrush, left, y, clusterTextWidth + (num5 - left), boxHeight);
						}
						else if (i == clusters.Count - 1)
						{
							gr.FillRectangle(solidBrush, num5, y, clusterTextWidth + barW - (num5 + clusterTextWidth - left), boxHeight);
						}
						else
						{
							gr.FillRectangle(solidBrush, num5, y, clusterTextWidth, boxHeight);
						}
					}
					Pen pen = getMaxClusterBorderColor(cluster, item);
					// The max border is drawn only in volume mode 20.
					if (pen != null && chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20)
					{
						gr.DrawRectangle(pen, left + 1f, y, (float)(barW - (int)pen.Width - 1), boxHeight - (int)pen.Width);
					}
					DrawClusterText(gr, cluster, flag, item, ref num5, num2, clusterTextWidth, list2[i], clusters.Count, i, mulSignWidth);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the width of the whole row: the widest value times the cluster count, plus 2 px
		/// and one multiplication sign per gap. For example, 2 clusters, a widest text of 30 and a
		/// sign width of 8 give 60 + 10 = 70. Ellipsis mode uses the width of "..." for every slot
		/// and leaves valuesWidthList untouched.
		/// </summary>
		private float getClustersTextWidth(Graphics gr, IList<BarData.Cluster> clusters, double price, int mulSignWidth, out float clusterTextWidth, IList<float> valuesWidthList, bool elipsis = false)
		{
			clusterTextWidth = 0f;
			if (elipsis)
			{
				clusterTextWidth = gr.MeasureString("...", clusterFont).Width;
			}
			else
			{
				foreach (BarData.Cluster cluster in clusters)
				{
					string text = cluster.Texts[price];
					float width = gr.MeasureString(text, clusterFont).Width;
					valuesWidthList.Add(width);
					if (clusterTextWidth < width)
					{
						clusterTextWidth = width;
					}
				}
			}
			return clusterTextWidth * clusters.Count + (2 + mulSignWidth) * (clusters.Count - 1);
		}

		/// <summary>
		/// Volume mode 20 always uses the regular font colour. Otherwise, prices in MaxPrices use
		/// the max text colour while highlighting is on.
		/// </summary>
		private ColorHolder getClusterFontColor(BarData.Cluster cluster, double price)
		{
			if (chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20)
			{
				return clusterFontColor;
			}
			if (!highlightMaxValue || !cluster.MaxPrices.Contains(price))
			{
				return clusterFontColor;
			}
			return clusterMaxTextColor;
		}

		/// <summary>
		/// Volume mode 20 colours only by the strong buy, strong sell and neutral price sets,
		/// checked in that order, and returns null for any other price. Other modes use the max
		/// background for max prices while highlighting is on, or else a gradient built from the
		/// chosen scheme's cluster. The None scheme, or a missing cluster, returns null.
		/// </summary>
		private ColorHolder getClusterColor(BarData.Cluster cluster, double price, ColoringScheme colorScheme)
		{
			if (chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20)
			{
				if (cluster.StrongBuyPrices != null && cluster.StrongBuyPrices.Contains(price))
				{
					return strongBuyColor;
				}
				if (cluster.StrongSellPrices != null && cluster.StrongSellPrices.Contains(price))
				{
					return strongSellColor;
				}
				if (cluster.NeutralPrices != null && cluster.NeutralPrices.Contains(price))
				{
					return neutralColor;
				}
				return null;
			}
			if (highlightMaxValue && cluster.MaxPrices.Contains(price))
			{
				return clusterMaxBackColor;
			}
			Color color = Color.Empty;
			double num = 0.0;
			double num2 = 0.0;
			double num3 = 0.0;
			switch (colorScheme)
			{
				case ColoringScheme.ByDelta:
				{
					BarData.Cluster deltaCluster = cluster.DeltaCluster;
					if (deltaCluster != null)
					{
						num3 = deltaCluster.Values[price];
						bool flag = num3 >= 0.0;
						num = 0.0;
						// The delta range runs from 0 to the largest positive or the largest
						// negative magnitude, depending on the value's sign, and the value is made
						// absolute. For example, MaxValue 40, MinValue -80 and a value of -20 give
						// a range of 0 to 80 and a value of 20. A delta of zero leaves the colour
						// empty, so the cell is not filled.
						num2 = flag ? deltaCluster.MaxValue : Math.Abs(deltaCluster.MinValue);
						if (num3 > 0.0)
						{
							color = deltaBuyBrush.Color;
						}
						else if (num3 < 0.0)
						{
							color = deltaSellBrush.Color;
						}
						if (!flag)
						{
							num3 = Math.Abs(num3);
						}
					}
					break;
				}
				case ColoringScheme.ByVolume:
				{
					BarData.Cluster volumeCluster = cluster.VolumeCluster;
					if (volumeCluster != null)
					{
						num3 = volumeCluster.Values[price];
						num = volumeCluster.MinValue;
						num2 = volumeCluster.MaxValue;
						color = volumeSchemeBrush.Color;
					}
					break;
				}
				case ColoringScheme.ByTrades:
				{
					BarData.Cluster tradesCluster = cluster.TradesCluster;
					if (tradesCluster != null)
					{
						num3 = tradesCluster.Values[price];
						num = tradesCluster.MinValue;
						num2 = tradesCluster.MaxValue;
						color = tradesSchemeBrush.Color;
					}
					break;
				}
			}
			if (color == Color.Empty)
			{
				return null;
			}
			// The result is written into the shared clusterGradientColor; see that field's note on
			// reuse.
			clusterGradientColor.SetColor(RectangleHelper.GetGradientColor(num, num2, num3, color, 51));
			return clusterGradientColor;
		}

		/// <summary>
		/// Returns the border pen only when highlighting is on, the volume mode is 20 and the price
		/// is one of the cluster's MaxBuySellPrices.
		/// </summary>
		private Pen getMaxClusterBorderColor(BarData.Cluster cluster, double price)
		{
			if (highlightMaxValue && chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20 && cluster.MaxBuySellPrices != null && cluster.MaxBuySellPrices.Contains(price))
			{
				return clusterMaxBorderPen;
			}
			return null;
		}

		/// <summary>
		/// Draws one value and moves startTextX past it. In ellipsis mode it advances by
		/// valueWidth, the width of "...". Otherwise it advances by clusterWidth, this cluster's
		/// own text width. Between values it adds 2 px, an "x" sign, the sign's width and another 2
		/// px.
		/// </summary>
		protected virtual void DrawClusterText(Graphics gr, BarData.Cluster cluster, bool drawElipsis, double price, ref float startTextX, float textYTop, float valueWidth, float clusterWidth, int clustersCount, int index, int mulSignWidth)
		{
			gr.DrawString(drawElipsis ? "..." : cluster.Texts[price], clusterFont, getClusterFontColor(cluster, price).Get(cluster.IsHighlighted), startTextX, textYTop);
			startTextX += drawElipsis ? valueWidth : clusterWidth;
			if (index + 1 < clustersCount)
			{
				startTextX += 2f;
				// The separator always uses the plain font colour, ignoring both highlight and max
				// colouring.
				gr.DrawString("x", clusterFont, ColorHolder.ToBrush(clusterFontColor), startTextX, textYTop);
				startTextX += mulSignWidth;
				startTextX += 2f;
			}
		}

		/// <summary>
		/// Market-profile style. For each bar with profile data it draws, in order, the
		/// point-of-control line and marker, the value-area lines and fill, the single-trade lines,
		/// and the text rows. All positions are offsets from the column's left edge curX.
		/// </summary>
		private void DrawVolumeProfile(Graphics gr, ChartWindow2 window, int scX, double curX, int leftBorder, int barW, CashSeries cashItemSeries)
		{
			float height = gr.MeasureString("A", profileFont).Height;
			// Stores the price span of one text line in the shared settings, as DrawCluster does
			// for clusters.
			chartSettings.ProfileTextPriceHeight = window.PriceScale.YToPrice(0.0) - window.PriceScale.YToPrice(height);
			List<BarData> cashItems = cashItemSeries.Bars;
			IChartSettings profileSettings = cashItemSeries.Settings;
			for (int num = cashItems.Count - 1; num >= 0; num--)
			{
				BarData cashItem = cashItems[num];
				if (cashItem.IsEmpty || cashItem.Profile == null)
				{
					curX -= scX;
					continue;
				}
				BarData.ProfileData barProperties = cashItem.Profile;
				float num2 = (float)curX;
				// PerLetterColoring selects per-character colouring of the text rows.
				bool isShowValuesInLastBar = profileSettings.PerLetterColoring;
				if (profileSettings.PointOfControl == IChartSettings.PointOfControlType.Line)
				{
					float num3 = (float)window.PriceScale.PriceToY(barProperties.PocPrice);
					// The POC line ends 15 px before the next column. A small filled marker then
					// sits between 10 and 5 px before that column, drawn with anti-aliasing.
					gr.DrawLine(pocPen, num2, num3, num2 + scX - 15f, num3);
					SmoothingMode smoothingMode = gr.SmoothingMode;
					gr.SmoothingMode = SmoothingMode.HighQuality;
					GraphicsPath graphicsPath = new GraphicsPath();
					graphicsPath.AddLine(num2 + scX - 10f, num3, num2 + scX - 5f, num3 - 4f);
					graphicsPath.AddLine(num2 + scX - 5f, num3, num2 + scX - 5f, num3 + 3f);
					graphicsPath.AddLine(num2 + scX - 5f, num3 + 3f, num2 + scX - 10f, num3);
					graphicsPath.CloseFigure();
					gr.FillPath(pocMarkerBrush, graphicsPath);
					graphicsPath.Dispose();
					gr.SmoothingMode = smoothingMode;
				}
				if (profileSettings.ValueArea != IChartSettings.ValueAreaType.None)
				{
					// The value-area edges move outward by half a text height so the lines enclose
					// whole text rows. For example, a low at Y 300 with 14 px text becomes 307.
					float num4 = (float)window.PriceScale.PriceToY(barProperties.ValueAreaLow) + height / 2f;
					float num5 = (float)window.PriceScale.PriceToY(barProperties.ValueAreaHigh) - height / 2f;
					switch (profileSettings.ValueArea)
					{
						case IChartSettings.ValueAreaType.Vertical:
							gr.DrawLine(vaVerticalPen, num2, num5, num2, num4);
							break;
						case IChartSettings.ValueAreaType.Horizontal:
							gr.DrawLine(vaVerticalPen, num2, num5, num2, num4);
							gr.DrawLine(vaHorizontalPen, num2, num4, num2 + scX - 5f, num4);
							gr.DrawLine(vaHorizontalPen, num2, num5, num2 + scX - 5f, num5);
							break;
						case IChartSettings.ValueAreaType.ToNextProfile:
							gr.DrawLine(vaVerticalPen, num2, num5, num2, num4);
							// ToNextProfile lines run on into the next column, up to 2 × scX - 5.
							gr.DrawLine(vaHorizontalPen, num2, num4, num2 + 2 * scX - 5f, num4);
							gr.DrawLine(vaHorizontalPen, num2, num5, num2 + 2 * scX - 5f, num5);
							break;
					}
					if (profileSettings.ValueArea == IChartSettings.ValueAreaType.Horizontal || profileSettings.ValueArea == IChartSettings.ValueAreaType.ToNextProfile)
					{
						// The fill fades from the gradient colour at the column start to fully
						// transparent one column to the right. The brush is disposed right after
						// use.
						LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new PointF(num2, num4), new PointF(num2 + scX, num4), vaGradientColor, Color.FromArgb(0, vaGradientColor));
						gr.FillRectangle(linearGradientBrush, num2, num5, scX, num4 - num5);
						linearGradientBrush.Dispose();
					}
				}
				if (barProperties.SingleTradeLevels != null && barProperties.SingleTradeLevels.Count > 0)
				{
					foreach (double item in barProperties.SingleTradeLevels)
					{
						float num6 = (float)window.PriceScale.PriceToY(item);
						gr.DrawLine(singlesPen, num2, num6, num2 + scX - 5f, num6);
					}
				}
				foreach (KeyValuePair<double, string> heightValue in barProperties.Texts)
				{
					double key = heightValue.Key;
					float num7 = (float)window.PriceScale.PriceToY(key);
					string value = heightValue.Value;
					// Letter indexes select per-letter colours from the lists in getBarColor.
					if (isShowValuesInLastBar)
					{
						float num8 = (float)curX;
						for (int num9 = 0; num9 < value.Length; num9++)
						{
							Brush barColor = getBarColor(profileSettings, barProperties, key, num9);
							string text = value.Substring(num9, 1);
							PointF pointF = new PointF(num8, num7 - height / 2f);
							gr.DrawString(text, profileFont, barColor, pointF);
							// Advances by the typographic width, which GenericTypographic measures
							// without extra padding, so letters sit close together.
							num8 += gr.MeasureString(text, profileFont, pointF, StringFormat.GenericTypographic).Width;
						}
					}
					else
					{
						// Whole-string mode colours the row with the entry at index 0.
						Brush barColor2 = getBarColor(profileSettings, barProperties, key, 0);
						gr.DrawString(value, profileFont, barColor2, (float)curX, num7 - height / 2f);
					}
				}
				curX -= scX;
			}
		}

		/// <summary>
		/// A plain move ends the drag state and stores the position before the base class handles
		/// the event.
		/// </summary>
		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			isChartDragging = false;
			MousePosition = e.Location;
			return base.ProcessMouseMove(e);
		}

		public override bool ProcessChartDragging(ChartMouseEventArgs e)
		{
			isChartDragging = true;
			return base.ProcessChartDragging(e);
		}

		/// <summary>
		/// Takes min and max from the series bars. If the series is not a CashSeries, it returns
		/// false and leaves the sentinels double.MaxValue and double.MinValue.
		/// </summary>
		public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
		{
			min = double.MaxValue;
			max = double.MinValue;
			CashSeries cashSeries = _cashItemSeries as CashSeries;
			if (cashSeries == null)
			{
				return false;
			}
			min = cashSeries.Bars.MinPrice;
			max = cashSeries.Bars.MaxPrice;
			return true;
		}

		/// <summary>
		/// Maps the whole-pixel column width to a drawn bar width and left inset. Listed scales use
		/// fixed values; for example, 8 gives barW 5 and inset 2. Other scales below 50 keep a one-
		/// or two-pixel gap. Larger scales use an inset of 5 and a gap of 9 or 10.
		/// </summary>
		public static void CalculateBarWidths(ChartWindow2 window, out int barW, out int leftBorder)
		{
			int scale = (int)window.ScaleX;
			barW = 1;
			leftBorder = 0;
			switch (scale)
			{
				case 0:
					barW = 1;
					return;
				case 1:
					barW = 1;
					return;
				case 2:
					barW = 1;
					leftBorder = 1;
					return;
				case 3:
					barW = 3;
					return;
				case 4:
					barW = 3;
					leftBorder = 1;
					return;
				case 5:
					leftBorder = 1;
					barW = 3;
					return;
				case 6:
					leftBorder = 2;
					barW = 3;
					return;
				case 8:
					leftBorder = 2;
					barW = 5;
					return;
				case 12:
					leftBorder = 3;
					barW = 7;
					return;
				case 16:
					leftBorder = 4;
					barW = 9;
					return;
				case 25:
					leftBorder = 4;
					barW = 17;
					return;
				case 50:
					leftBorder = 6;
					barW = 39;
					return;
				case 100:
					leftBorder = 6;
					barW = 89;
					return;
				case 200:
					leftBorder = 6;
					barW = 189;
					return;
			}
			// Examples: 10 gives barW 9 and inset 0; 11 gives barW 9 and inset 1; 60 gives inset 5
			// and barW 51; 61 gives barW 51.
			if (scale < 50)
			{
				if (scale % 2 == 0)
				{
					barW = scale - 1;
				}
				else
				{
					leftBorder = 1;
					barW = scale - 2;
				}
			}
			else if (scale % 2 == 0)
			{
				leftBorder = 5;
				barW = scale - 5 - 4;
			}
			else
			{
				leftBorder = 5;
				barW = scale - 5 - 5;
			}
		}

		/// <summary>
		/// Returns false when the bar lies fully above or below the content area. When only part of
		/// it is outside, it clamps Y values to the edges and returns true. Open and close are
		/// pulled up to the top only when at least one of them is already inside. For example, with
		/// top 0, high -20, close -5 and open 10, close becomes 0 and high becomes 0.
		/// </summary>
		private static bool CheckAndRecalculateBarPrices(Rectangle clientRect, ref int closeY, ref int openY, ref int highY, ref int lowY)
		{
			int top = clientRect.Top;
			int bottom = clientRect.Bottom;
			if (highY < top || lowY > bottom)
			{
				if (lowY < top || highY > bottom)
				{
					return false;
				}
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

		private Brush getBarColor(IChartSettings settings, BarData.ProfileData bar, double price, int index)
		{
			// A missing settings object, bar or ColorData falls back to the plain text brush.
			if (settings == null || bar == null)
			{
				return profileTextBrush;
			}
			if (bar.ColorData == null)
			{
				return profileTextBrush;
			}
			// The type of ColorData must match the scheme: a boxed int for the Profile schemes, a
			// dictionary from price to int for DeltaPrice and VolumePrice, and a dictionary from
			// price to a list of ints for the Bars schemes. Any other type makes the cast throw.
			List<int> list;
			switch (settings.ColorScheme)
			{
				case IChartSettings.ProfileColorScheme.Single:
					return profileTextBrush;
				case IChartSettings.ProfileColorScheme.DeltaProfile:
				case IChartSettings.ProfileColorScheme.UpdownProfile:
					// Only the sign of the whole-profile value matters. Zero counts as negative.
					if ((int)bar.ColorData > 0)
					{
						return profilePositiveBrush;
					}
					return profileNegativeBrush;
				case IChartSettings.ProfileColorScheme.DeltaPrice:
				{
					int delta;
					if (((Dictionary<double, int>)bar.ColorData).TryGetValue(price, out delta))
					{
						if (delta > 0)
						{
							return profilePositiveBrush;
						}
						return profileNegativeBrush;
					}
					return profileTextBrush;
				}
				case IChartSettings.ProfileColorScheme.VolumePrice:
				{
					int alpha;
					if (((Dictionary<double, int>)bar.ColorData).TryGetValue(price, out alpha))
					{
						// The stored value is used as alpha and must be within 0 to 255, because
						// Color.FromArgb throws otherwise. A new brush is created on each call.
						return new SolidBrush(Color.FromArgb(alpha, profileVolumeColor));
					}
					return profileTextBrush;
				}
				case IChartSettings.ProfileColorScheme.DeltaBars:
					if (!((Dictionary<double, List<int>>)bar.ColorData).TryGetValue(price, out list) || index >= list.Count)
					{
						return profileTextBrush;
					}
					// The alpha is the value's magnitude. A value of zero or below takes the
					// negative colour. For example, -120 gives the negative colour at alpha 120.
					return new SolidBrush(Color.FromArgb(Math.Abs(list[index]), (list[index] <= 0) ? profileNegativeBrush.Color : profilePositiveBrush.Color));
				case IChartSettings.ProfileColorScheme.UpdownBars:
					if (!((Dictionary<double, List<int>>)bar.ColorData).TryGetValue(price, out list))
					{
						return profileTextBrush;
					}
					if (index >= list.Count)
					{
						return profileTextBrush;
					}
					if (list[index] > 0)
					{
						return profilePositiveBrush;
					}
					return profileNegativeBrush;
				case IChartSettings.ProfileColorScheme.VolumeBars:
					if (!((Dictionary<double, List<int>>)bar.ColorData).TryGetValue(price, out list))
					{
						return profileTextBrush;
					}
					if (index >= list.Count)
					{
						return profileTextBrush;
					}
					return new SolidBrush(Color.FromArgb(list[index], profileVolumeColor));
				default:
					return profileTextBrush;
			}
		}

		/// <summary>
		/// Rebuilds the Forest gradient from the Y of the highest visible price down to the Y of
		/// the lowest, and moves the middle stop to the baseline. It is skipped when both ends land
		/// on the same row, which would give the gradient zero length.
		/// </summary>
		private void recalculateGradientDrawingParameters(int curIntY, ChartWindow2 window)
		{
			double min;
			double max;
			FindMinMax(out min, out max, window);
			float num = (float)window.PriceScale.PriceToY(max);
			float height = (float)window.PriceScale.PriceToY(min);
			PointF start = new PointF(0f, num);
			PointF end = new PointF(0f, height);
			if (start != end)
			{
				forestGradientBrush = new LinearGradientBrush(start, end, forestGradientBrush.LinearColors[0], forestGradientBrush.LinearColors[1]);
				// The middle stop is the baseline's relative height within the gradient. For
				// example, max at Y 50, min at Y 450 and a baseline at 250 give 0.5.
				forestColorBlend.Positions[1] = (curIntY - num) / (height - num);
				forestGradientBrush.InterpolationColors = forestColorBlend;
				forestPen.Brush = forestGradientBrush;
			}
		}

		/// <summary>
		/// Returns a new pen that the caller owns. It copies the colour, with a new alpha when
		/// alpha is above -1. Scales from 16 to 25 set width 1 for Candle, 3 for drawing type 0 or
		/// Solid, and 2 for other styles. Scales from 50 to 200 set width 3, and other scales keep
		/// the original width. In Forest style it copies the brush instead and ignores alpha.
		/// </summary>
		private Pen chartColoringInited(ChartWindow2 window, Pen originalPen, int alpha = -1)
		{
			int scale = (int)window.ScaleX;
			float num = originalPen.Width;
			if (16 <= scale && scale <= 25)
			{
				if (_drawingType == AdvancedChartDrawingType.Candle)
				{
					num = 1f;
				}
				else
				{
					num = (_drawingType == 0 || _drawingType == AdvancedChartDrawingType.Solid) ? 3 : 2;
				}
			}
			else if (50 <= scale && scale <= 200)
			{
				num = 3f;
			}
			if (_drawingType == AdvancedChartDrawingType.Forest)
			{
				return new Pen(originalPen.Brush, num);
			}
			Pen pen = (alpha > -1) ? new Pen(Color.FromArgb(alpha, originalPen.Color), num) : new Pen(originalPen.Color, num);
			return pen;
		}

		/// <summary>
		/// Returns the drawing-type codes to which a style property applies, for the selection's
		/// data type. Properties uses the result as the enable values and shows the entry when the
		/// current drawing type is in the list. A null selection, or a data type without a case,
		/// gives an empty list.
		/// </summary>
		private int[] getNeturalChartStyleSeriesProperties(ChartSelection info, PriceXProperty prop)
		{
			List<int> list = new List<int>();
			if (ChartSelection.AreEqual(info, null))
			{
				return list.ToArray();
			}
			ChartDataType dataType;
			switch (prop)
			{
				case PriceXProperty.Body:
					switch (info.GetDataType())
					{
						case (ChartDataType)0:
							list.AddRange(new int[3] { 2, 3, 4 });
							break;
						case (ChartDataType)1:
						case (ChartDataType)4:
							list.AddRange(new int[3] { 3, 4, (info.GetDataType() == (ChartDataType)1) ? 12 : 11 });
							break;
						case (ChartDataType)2:
						case (ChartDataType)5:
						case (ChartDataType)6:
							list.AddRange(new int[1] { 2 });
							break;
					}
					break;
				case PriceXProperty.Border:
					switch (info.GetDataType())
					{
						case (ChartDataType)0:
							list.AddRange(new int[2] { 1, 2 });
							break;
						case (ChartDataType)1:
						case (ChartDataType)4:
							list.AddRange(new int[1] { (info.GetDataType() == (ChartDataType)1) ? 12 : 11 });
							break;
						case (ChartDataType)3:
							list.AddRange(new int[1] { 10 });
							break;
						case (ChartDataType)5:
							list.AddRange(new int[2] { 9, 2 });
							break;
						case (ChartDataType)2:
						case (ChartDataType)6:
							list.AddRange(new int[1] { 2 });
							break;
					}
					break;
				case PriceXProperty.Wick:
					switch (info.GetDataType())
					{
						case (ChartDataType)0:
							list.AddRange(new int[1] { 2 });
							break;
						case (ChartDataType)1:
							list.AddRange(new int[1] { 12 });
							break;
						case (ChartDataType)2:
						case (ChartDataType)5:
						case (ChartDataType)6:
							list.AddRange(new int[1] { 2 });
							break;
					}
					break;
				case PriceXProperty.Doji:
					switch (info.GetDataType())
					{
						case (ChartDataType)0:
							if (info.GetSelectionKind() == SelectionKind.Renko)
							{
								list.AddRange(new int[1] { 13 });
							}
							else if (info.GetPeriod() != 2011)
							{
								list.AddRange(new int[2] { 1, 2 });
							}
							break;
						case (ChartDataType)6:
							list.Add(2);
							break;
					}
					break;
				case PriceXProperty.Close:
					dataType = info.GetDataType();
					// Close applies to data types 0, 1 and 4, except for data type 0 with period
					// 0.
					if ((dataType == (ChartDataType)0 || dataType == (ChartDataType)1 || dataType == (ChartDataType)4) && (info.GetDataType() != (ChartDataType)0 || info.GetPeriod() != 0))
					{
						list.AddRange(new int[2] { 0, 6 });
					}
					break;
				case PriceXProperty.SolidPrice:
					dataType = info.GetDataType();
					if (dataType == (ChartDataType)0 || dataType == (ChartDataType)1 || dataType == (ChartDataType)4)
					{
						list.AddRange(new int[1] { 6 });
					}
					break;
				case PriceXProperty.Ask:
				case PriceXProperty.Bid:
					if (info.GetPeriod() == 0 && info.GetDataType() == (ChartDataType)0)
					{
						list.AddRange(new int[1] { 2 });
						AggregationOptions currentInstrument = _advancedChart.CurrentInstrument;
						// Ask and bid gain code 0 when the instrument's default history type is 1
						// or 2.
						if (currentInstrument != null && (currentInstrument.DefaultChartHistoryType == 1 || currentInstrument.DefaultChartHistoryType == 2))
						{
							list.Add(0);
						}
					}
					break;
				case PriceXProperty.StrategyLastPrice:
					if (info.GetPeriod() == 0 && info.GetDataType() == (ChartDataType)0)
					{
						list.AddRange(new int[1] { 3 });
						if (_advancedChart.CurrentInstrument != null && _advancedChart.CurrentInstrument.DefaultChartHistoryType == 4)
						{
							list.Add(0);
						}
					}
					break;
				case PriceXProperty.HistogramPen:
					list.Add(5);
					break;
			}
			return list.ToArray();
		}

		/// <summary>
		/// Builds the editable entries on top of the base list. Cluster and profile entries are
		/// added only when chartSettings is set. They go to the hidden folder unless their style is
		/// active, and the price-style entries are hidden in the Cluster and Profile styles.
		/// Visibility relations let an entry show or hide the entries named in AssignedProperty
		/// when its value changes.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList val = base.Properties;
				DynProperty val2 = null;
				string propertyFolder;
				int[] neturalChartStyleSeriesProperties;
				if (chartSettings != null)
				{
					propertyFolder = ((_drawingType == AdvancedChartDrawingType.Cluster) ? "property.Data Style" : "property.hidden");
					val2 = new DynProperty("property.Cluster.ShowValueFilter", chartSettings.ClusterShowValueFilter, 4, propertyFolder);
					val2.SortIndex = 0;
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					val2.AssignedProperty = new List<string>
					{
						"property.Cluster.Operator",
						"property.Cluster.FilterValue"
					};
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.Operator", (int)chartSettings.ClusterVolumeOperator, 185, propertyFolder);
					val2.SortIndex = 2;
					val2.EnabilityValue = true;
					val2.COMBOBOX_TYPE = 0;
					val2.ObjectVariants = new object[5]
					{
						new Utils.ComboItem("=", 4),
						new Utils.ComboItem(">", 2),
						new Utils.ComboItem(">=", 3),
						new Utils.ComboItem("<", 0),
						new Utils.ComboItem("<=", 1)
					};
					val2.Visible = chartSettings.ClusterShowValueFilter;
					val.Add(val2);
					int num = 2;
					double num2 = 0.01;
					// The instrument supplies the step and number of decimals for the filter
					// value.
					RectangleHelper.GetFilterValueStep(_advancedChart.CurrentInstrument, out num, out num2, Utils.GetClusterPrintFilterFunctions);
					val2 = new DynProperty("property.Cluster.FilterValue", chartSettings.ClusterVolumeFilterValue, 1, propertyFolder);
					val2.SortIndex = 3;
					val2.EnabilityValue = true;
					val2.Visible = chartSettings.ClusterShowValueFilter;
					val2.Minimal = 0.0;
					val2.Increment = num2;
					val2.DecimalPlaces = num;
					val.Add(val2);
					if (chartSettings.VolumeOptions != null)
					{
						IList<VolumeMode> list = chartSettings.VolumeOptions.GetVolumeModes();
						// When there is no list of modes, the single current mode takes its place.
						if (list == null)
						{
							list = new List<VolumeMode>();
							((List<VolumeMode>)list).Add(chartSettings.VolumeOptions.GetVolumeMode());
						}
						IList<VolumeMode> list2 = list;
						// ShowOnlySimilarDelta is offered only when mode 0, 1 or 17 is present.
						if (list2 != null && (list2.Contains((VolumeMode)0) || list2.Contains((VolumeMode)1) || list2.Contains((VolumeMode)17)))
						{
							val2 = new DynProperty("property.Cluster.ShowOnlySimilarDelta", chartSettings.ClusterShowOnlySimilarDelta, 4, propertyFolder);
							val2.SortIndex = 4;
							val.Add(val2);
						}
					}
					val2 = new DynProperty("property.Cluster.HighlightMax", highlightMaxValue, 4, propertyFolder);
					val2.SortIndex = 6;
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					if (chartSettings.VolumeOptions != null)
					{
						// HighlightMax controls the colour entry that fits the current mode: the
						// border colour in mode 20, and text plus background otherwise.
						val2.AssignedProperty = new List<string>
						{
							(chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20) ? "property.Cluster.BorderBuySellMaxValue.Colors" : "property.Cluster.HighlightMax.Colors"
						};
					}
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.HighlightMax.Colors", new PairColor(clusterMaxTextColor.GetColor(), clusterMaxBackColor.GetColor()), 183, propertyFolder);
					val2.SortIndex = 8;
					val2.EnabilityValue = true;
					val2.Visible = highlightMaxValue && chartSettings.VolumeOptions != null && chartSettings.VolumeOptions.GetVolumeMode() != (VolumeMode)20;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.BorderBuySellMaxValue.Colors", new PairColor(clusterMaxBorderPen.Color, Color.Empty)
					{
						DisableColor2 = true,
						ColorText1 = Localizer.GetString("property.borderColor")
					}, 183, propertyFolder);
					val2.SortIndex = 9;
					val2.EnabilityValue = true;
					val2.Visible = highlightMaxValue && chartSettings.VolumeOptions != null && chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.ClusterUpDownColors", new PairColor(clusterUpPen.GetColor(), clusterDownPen.GetColor())
					{
						ColorText1 = Localizer.GetString("property.Cluster.Up"),
						ColorText2 = Localizer.GetString("property.Cluster.Down")
					}, 183, propertyFolder);
					val2.SortIndex = 10;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.DojiColor", clusterDojiPen.GetColor().ToArgb(), 2, propertyFolder);
					val2.SortIndex = 11;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.FontColor", clusterFontColor.GetColor().ToArgb(), 2, propertyFolder);
					val2.SortIndex = 14;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.ColorScheme", (int)clusterColorScheme, 185, propertyFolder);
					val2.SortIndex = 16;
					val2.COMBOBOX_TYPE = 0;
					val2.ObjectVariants = new object[4]
					{
						new Utils.ComboItem(Localizer.GetString("property.Cluster.ColorScheme.None"), 0),
						new Utils.ComboItem(Localizer.GetString("property.Cluster.ColorScheme.ByVolume"), 1),
						new Utils.ComboItem(Localizer.GetString("property.Cluster.ColorScheme.ByTrades"), 2),
						new Utils.ComboItem(Localizer.GetString("property.Cluster.ColorScheme.ByDelta"), 3)
					};
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					val2.AssignedProperty = new List<string>
					{
						"property.Cluster.ColorScheme.Color",
						"property.Cluster.ColorScheme.ByDelta.Colors"
					};
					// Disabled in mode 20, where ResetClusterColorScheme forces None as well.
					val2.Enabled = chartSettings.VolumeOptions != null && chartSettings.VolumeOptions.GetVolumeMode() != (VolumeMode)20;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.ColorScheme.ByDelta.Colors", new PairColor(deltaBuyBrush.Color, deltaSellBrush.Color)
					{
						ColorText1 = Localizer.GetString("property.Cluster.ColorScheme.ByDelta.Colors.BuyColor"),
						ColorText2 = Localizer.GetString("property.Cluster.ColorScheme.ByDelta.Colors.SellColor")
					}, 183, propertyFolder);
					val2.SortIndex = 18;
					val2.EnabilityValue = 3;
					val2.Visible = clusterColorScheme == ColoringScheme.ByDelta;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.ColorScheme.Color", volumeSchemeBrush.Color.ToArgb(), 2, propertyFolder);
					val2.SortIndex = 19;
					val2.EnabilityValue = new int[2]
					{
						2,
						1
					};
					val2.Visible = clusterColorScheme != ColoringScheme.ByDelta && clusterColorScheme != ColoringScheme.None;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.PriceStep", (int)chartSettings.ClusterPriceStepType, 185, propertyFolder);
					val2.SortIndex = 20;
					val2.COMBOBOX_TYPE = 0;
					val2.ObjectVariants = new object[2]
					{
						new Utils.ComboItem(Localizer.GetString("property.Cluster.PriceStep.MinTick"), 0),
						new Utils.ComboItem(Localizer.GetString("property.Cluster.PriceStep.Custom"), 1)
					};
					val2.DynPropertyRelationType = DynPropertyRelation.Enabling;
					val2.AssignedProperty = new List<string>
					{
						"property.Cluster.CustomStep"
					};
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.CustomStep", chartSettings.ClusterCustomPriceStep, 1, propertyFolder);
					val2.SortIndex = 22;
					// The minimum and the increment are both 1E-05.
					val2.Minimal = (val2.Increment = 1E-05);
					val2.EnabilityValue = 1;
					val2.Enabled = chartSettings.ClusterPriceStepType == PriceStepType.Custom;
					val.Add(val2);
					string value = Localizer.GetString("PairColorSelector.SecondText");
					val2 = new DynProperty("property.Cluster.StrongBuy.Colors", new PairColor(strongBuyColor.GetColor(), Color.Empty)
					{
						DisableColor2 = true,
						ColorText1 = value
					}, 183, propertyFolder);
					val2.SortIndex = 25;
					val2.Visible = chartSettings.VolumeOptions != null && chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.StrongSell.Colors", new PairColor(strongSellColor.GetColor(), Color.Empty)
					{
						DisableColor2 = true,
						ColorText1 = value
					}, 183, propertyFolder);
					val2.SortIndex = 26;
					val2.Visible = chartSettings.VolumeOptions != null && chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20;
					val.Add(val2);
					val2 = new DynProperty("property.Cluster.Neutral.Colors", new PairColor(neutralColor.GetColor(), Color.Empty)
					{
						DisableColor2 = true,
						ColorText1 = value
					}, 183, propertyFolder);
					val2.SortIndex = 27;
					val2.Visible = chartSettings.VolumeOptions != null && chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20;
					val.Add(val2);
					propertyFolder = ((_drawingType == AdvancedChartDrawingType.Profile) ? "property.Data Style" : "property.hidden");
					val2 = new DynProperty("property.MarketProfile.Font", profileFont, 26, propertyFolder);
					val2.SortIndex = 2;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.PointOfControl", (int)chartSettings.PointOfControl, 185, propertyFolder);
					val2.SortIndex = 6;
					val2.COMBOBOX_TYPE = 0;
					val2.ObjectVariants = new object[3]
					{
						new Utils.ComboItem(Localizer.GetString("property.POCTypes.None"), 0),
						new Utils.ComboItem(Localizer.GetString("property.POCTypes.Marker"), 1),
						new Utils.ComboItem(Localizer.GetString("property.POCTypes.Line"), 2)
					};
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					val2.AssignedProperty = new List<string>
					{
						"property.MarketProfile.PointOfControlStyle"
					};
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.PointOfControlStyle", new LineStyle(pocPen.Color, (int)pocPen.DashStyle, (int)pocPen.Width), 187, propertyFolder);
					val2.SortIndex = 8;
					val2.EnabilityValue = new int[1]
					{
						2
					};
					val2.Visible = chartSettings.PointOfControl == IChartSettings.PointOfControlType.Line;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ValueArea", (int)chartSettings.ValueArea, 185, propertyFolder);
					val2.SortIndex = 10;
					val2.COMBOBOX_TYPE = 0;
					val2.ObjectVariants = new object[4]
					{
						new Utils.ComboItem(Localizer.GetString("property.VATypes.None"), 0),
						new Utils.ComboItem(Localizer.GetString("property.VATypes.Vertical"), 1),
						new Utils.ComboItem(Localizer.GetString("property.VATypes.Horizontal"), 2),
						new Utils.ComboItem(Localizer.GetString("property.VATypes.ToNextProfile"), 3)
					};
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					val2.AssignedProperty = new List<string>
					{
						"property.MarketProfile.ValuePercents",
						"property.MarketProfile.ValueAreaStyleVertical",
						"property.MarketProfile.ValueAreaStyleHorisontal",
						"property.MarketProfile.ColorScheme.GradientColor"
					};
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ValuePercents", (double)chartSettings.ValuePercents, 1, propertyFolder);
					val2.SortIndex = 12;
					val2.Minimal = 0.0;
					val2.Maximal = 100.0;
					val2.Increment = 1.0;
					val2.DecimalPlaces = 0;
					val2.EnabilityValue = new int[3]
					{
						1,
						2,
						3
					};
					val2.Visible = chartSettings.ValueArea != IChartSettings.ValueAreaType.None;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ValueAreaStyleVertical", new LineStyle(vaVerticalPen.Color, (int)vaVerticalPen.DashStyle, (int)vaVerticalPen.Width), 187, propertyFolder);
					val2.SortIndex = 14;
					val2.EnabilityValue = new int[3]
					{
						1,
						2,
						3
					};
					val2.Visible = chartSettings.ValueArea != IChartSettings.ValueAreaType.None;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ValueAreaStyleHorisontal", new LineStyle(vaHorizontalPen.Color, (int)vaHorizontalPen.DashStyle, (int)vaHorizontalPen.Width), 187, propertyFolder);
					val2.SortIndex = 15;
					val2.EnabilityValue = new int[2]
					{
						2,
						3
					};
					val2.Visible = chartSettings.ValueArea != IChartSettings.ValueAreaType.None && chartSettings.ValueArea != IChartSettings.ValueAreaType.Vertical;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ColorScheme.GradientColor", vaGradientColor.ToArgb(), 2, propertyFolder);
					val2.SortIndex = 16;
					val2.EnabilityValue = new int[2]
					{
						2,
						3
					};
					val2.Visible = chartSettings.ValueArea != IChartSettings.ValueAreaType.None && chartSettings.ValueArea != IChartSettings.ValueAreaType.Vertical;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ShowSingles", chartSettings.ShowSingles, 4, propertyFolder);
					val2.SortIndex = 17;
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					val2.AssignedProperty = new List<string>
					{
						"property.MarketProfile.SinglesStyle"
					};
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.SinglesStyle", new LineStyle(singlesPen.Color, (int)singlesPen.DashStyle, (int)singlesPen.Width), 187, propertyFolder);
					val2.SortIndex = 18;
					val2.EnabilityValue = true;
					val2.Visible = chartSettings.ShowSingles;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ColorScheme", (int)chartSettings.ColorScheme, 185, propertyFolder);
					val2.SortIndex = 20;
					val2.COMBOBOX_TYPE = 0;
					val2.ObjectVariants = new object[8]
					{
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.Single"), 0),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.DeltaProfile"), 1),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.DeltaPrice"), 2),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.DeltaBars"), 3),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.UpdownProfile"), 4),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.UpdownBars"), 5),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.VolumePrice"), 6),
						new Utils.ComboItem(Localizer.GetString("property.ProfileColoringTypes.VolumeBars"), 7)
					};
					val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
					val2.AssignedProperty = new List<string>
					{
						"property.MarketProfile.ColorScheme.Color",
						"property.MarketProfile.ColorScheme.PairColor.Color",
						"property.MarketProfile.ColorScheme.VolumeColor"
					};
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ColorScheme.Color", profileTextBrush.Color.ToArgb(), 2, propertyFolder);
					val2.SortIndex = 22;
					val2.EnabilityValue = new int[1];
					val2.Visible = chartSettings.ColorScheme == IChartSettings.ProfileColorScheme.Single;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ColorScheme.VolumeColor", profileVolumeColor.ToArgb(), 2, propertyFolder);
					val2.SortIndex = 23;
					val2.EnabilityValue = new int[2]
					{
						6,
						7
					};
					val2.Visible = chartSettings.ColorScheme == IChartSettings.ProfileColorScheme.VolumePrice || chartSettings.ColorScheme == IChartSettings.ProfileColorScheme.VolumeBars;
					val.Add(val2);
					val2 = new DynProperty("property.MarketProfile.ColorScheme.PairColor.Color", new PairColor(profilePositiveBrush.Color, profileNegativeBrush.Color)
					{
						ColorText1 = Localizer.GetString("propery.MainPriceRenderer.Positive"),
						ColorText2 = Localizer.GetString("propery.MainPriceRenderer.Negative")
					}, 183, propertyFolder);
					val2.SortIndex = 24;
					val2.EnabilityValue = new int[5]
					{
						1,
						2,
						3,
						4,
						5
					};
					val2.Visible = chartSettings.ColorScheme != IChartSettings.ProfileColorScheme.Single && chartSettings.ColorScheme != IChartSettings.ProfileColorScheme.VolumePrice && chartSettings.ColorScheme != IChartSettings.ProfileColorScheme.VolumeBars;
					val.Add(val2);
				}
				// The price-style entries are hidden in the Cluster and Profile styles.
				propertyFolder = ((_drawingType == AdvancedChartDrawingType.Cluster || _drawingType == AdvancedChartDrawingType.Profile) ? "property.hidden" : "property.Data Style");
				val2 = new DynProperty("property.bodyColor", new PairColor(UpBodyBrush.Color, DownBodyBrush.Color)
				{
					ColorText1 = Localizer.GetString("propery.MainPriceRenderer.Up"),
					ColorText2 = Localizer.GetString("propery.MainPriceRenderer.Down")
				}, 183, propertyFolder);
				val2.SortIndex = 2;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Body);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				// Shown only when the current drawing type is in the returned list.
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.borderColor", new PairColor(upBorderPen.Color, downBorderPen.Color)
				{
					ColorText1 = Localizer.GetString("propery.MainPriceRenderer.Up"),
					ColorText2 = Localizer.GetString("propery.MainPriceRenderer.Down")
				}, 183, propertyFolder);
				val2.SortIndex = 3;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Border);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.wickColor", new PairColor(wickUpPen.Color, wickDownPen.Color)
				{
					ColorText1 = Localizer.GetString("propery.MainPriceRenderer.Up"),
					ColorText2 = Localizer.GetString("propery.MainPriceRenderer.Down")
				}, 183, propertyFolder);
				val2.SortIndex = 4;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Wick);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.Doji", dojiPen.Color.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 5;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Doji);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.barsHiLowColor", linePen.Color.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 6;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Close);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				// SolidPriceColor reads back at alpha 127, and callBack reapplies its own alpha
				// anyway.
				val2 = new DynProperty("property.solidPriceColor", SolidPriceColor.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 7;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.SolidPrice);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.AskLineColor", askPen.Color.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 5;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Ask);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Length != 0 && _advancedChart.CurrentTimeFrame.DataTypeCode != 4;
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.BidLineColor", bidPen.Color.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 6;
				val2.EnabilityValue = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.Bid);
				val2.Visible = neturalChartStyleSeriesProperties.Length != 0 && _advancedChart.CurrentTimeFrame.DataTypeCode != 4;
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.LastPriceLineColor", lastPricePen.Color.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 5;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.StrategyLastPrice);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Length != 0 && _advancedChart.CurrentTimeFrame.DataTypeCode == 4;
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				val2 = new DynProperty("property.HistogramLineColor", forestLinePen.Color.ToArgb(), 2, propertyFolder);
				val2.SortIndex = 5;
				neturalChartStyleSeriesProperties = getNeturalChartStyleSeriesProperties(_advancedChart.CurrentTimeFrame, PriceXProperty.HistogramPen);
				val2.EnabilityValue = neturalChartStyleSeriesProperties;
				val2.Visible = neturalChartStyleSeriesProperties.Contains((int)_advancedChart.CurrentDrawingType);
				val2.DynPropertyRelationType = DynPropertyRelation.Visibility;
				val.Add(val2);
				return val;
			}
		}

		/// <summary>
		/// Applies edited values by name. A property that is not in the list leaves its field
		/// unchanged. Body, border, wick, Doji and solid price are read with GetValue, which
		/// receives theme colours as defaults. The cluster and profile entries write straight into
		/// chartSettings, so it must be set when they are present.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			DynProperty prList = DynProperty.FindProperty(properties, "property.Cluster.ShowValueFilter");
			if (prList != null)
			{
				chartSettings.ClusterShowValueFilter = (bool)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.Operator");
			if (prList != null)
			{
				chartSettings.ClusterVolumeOperator = (ComparingSymbols)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.FilterValue");
			if (prList != null)
			{
				chartSettings.ClusterVolumeFilterValue = (double)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.ShowOnlySimilarDelta");
			if (prList != null)
			{
				chartSettings.ClusterShowOnlySimilarDelta = (bool)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.HighlightMax");
			if (prList != null)
			{
				highlightMaxValue = (bool)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.HighlightMax.Colors");
			if (prList != null)
			{
				PairColor pairColor = (PairColor)prList.Value;
				clusterMaxTextColor.SetColor(pairColor.Color1);
				clusterMaxBackColor.SetColor(pairColor.Color2);
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.BorderBuySellMaxValue.Colors");
			if (prList != null)
			{
				PairColor pairColor2 = (PairColor)prList.Value;
				clusterMaxBorderPen.Color = pairColor2.Color1;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.ClusterUpDownColors");
			if (prList != null)
			{
				PairColor pairColor3 = (PairColor)prList.Value;
				clusterUpPen.SetColor(pairColor3.Color1);
				clusterDownPen.SetColor(pairColor3.Color2);
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.DojiColor");
			if (prList != null)
			{
				clusterDojiPen.SetColor(Color.FromArgb((int)prList.Value));
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.FontColor");
			if (prList != null)
			{
				clusterFontColor.SetColor(Color.FromArgb((int)prList.Value));
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.ColorScheme");
			if (prList != null)
			{
				clusterColorScheme = (ColoringScheme)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.ColorScheme.ByDelta.Colors");
			if (prList != null)
			{
				PairColor pairColor4 = (PairColor)prList.Value;
				deltaBuyBrush.Color = pairColor4.Color1;
				deltaSellBrush.Color = pairColor4.Color2;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.ColorScheme.Color");
			if (prList != null)
			{
				// One value sets both the volume and trades scheme colours.
				volumeSchemeBrush.Color = (tradesSchemeBrush.Color = Color.FromArgb((int)prList.Value));
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.PriceStep");
			if (prList != null)
			{
				chartSettings.ClusterPriceStepType = (PriceStepType)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.CustomStep");
			if (prList != null)
			{
				chartSettings.ClusterCustomPriceStep = (double)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.Font");
			if (prList != null)
			{
				profileFont = (Font)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.PointOfControl");
			if (prList != null)
			{
				chartSettings.PointOfControl = (IChartSettings.PointOfControlType)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.PointOfControlStyle");
			if (prList != null)
			{
				LineStyle lineProperties = (LineStyle)prList.Value;
				pocPen.Color = lineProperties.Color;
				// setPenDashType returns the pen to keep, and the width is applied to that
				// returned pen.
				pocPen = Utils.setPenDashType(pocPen, lineProperties.DashType);
				pocPen.Width = lineProperties.Width;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ValueArea");
			if (prList != null)
			{
				chartSettings.ValueArea = (IChartSettings.ValueAreaType)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ValuePercents");
			if (prList != null)
			{
				// The percentage is stored as an int, so 70.6 becomes 70.
				chartSettings.ValuePercents = (int)(double)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ValueAreaStyleVertical");
			if (prList != null)
			{
				LineStyle lineProperties2 = (LineStyle)prList.Value;
				vaVerticalPen.Color = lineProperties2.Color;
				vaVerticalPen = Utils.setPenDashType(vaVerticalPen, lineProperties2.DashType);
				vaVerticalPen.Width = lineProperties2.Width;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ValueAreaStyleHorisontal");
			if (prList != null)
			{
				LineStyle lineProperties3 = (LineStyle)prList.Value;
				vaHorizontalPen.Color = lineProperties3.Color;
				vaHorizontalPen = Utils.setPenDashType(vaHorizontalPen, lineProperties3.DashType);
				vaHorizontalPen.Width = lineProperties3.Width;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ColorScheme.GradientColor");
			if (prList != null)
			{
				vaGradientColor = Color.FromArgb((int)prList.Value);
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ShowSingles");
			if (prList != null)
			{
				chartSettings.ShowSingles = (bool)prList.Value;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.SinglesStyle");
			if (prList != null)
			{
				LineStyle lineProperties4 = (LineStyle)prList.Value;
				singlesPen.Color = lineProperties4.Color;
				singlesPen = Utils.setPenDashType(singlesPen, lineProperties4.DashType);
				singlesPen.Width = lineProperties4.Width;
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ColorScheme");
			if (prList != null)
			{
				chartSettings.ColorScheme = (IChartSettings.ProfileColorScheme)prList.Value;
				// A scheme change asks the data series, when there is one, to reload volume.
				// getBarColor expects ColorData to have the shape that matches the scheme.
				_advancedChart.DataSeries?.RequestVolumeLoad(true);
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ColorScheme.Color");
			if (prList != null)
			{
				profileTextBrush.Color = Color.FromArgb((int)prList.Value);
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ColorScheme.VolumeColor");
			if (prList != null)
			{
				profileVolumeColor = Color.FromArgb((int)prList.Value);
			}
			prList = DynProperty.FindProperty(properties, "property.MarketProfile.ColorScheme.PairColor.Color");
			if (prList != null)
			{
				PairColor pairColor5 = (PairColor)prList.Value;
				profilePositiveBrush.Color = pairColor5.Color1;
				profileNegativeBrush.Color = pairColor5.Color2;
			}
			object propValue = DynProperty.GetValue(properties, "property.bodyColor", new PairColor(ThemeProvider.ThemeManager().Colors.Chart_BarsUpColor, ThemeProvider.ThemeManager().Colors.Chart_BarsDownColor));
			if (propValue is PairColor)
			{
				// Body colours recolour the dot pens too, so the Dot and DotLine styles follow the
				// body colours.
				UpBodyBrush = new SolidBrush(((PairColor)propValue).Color1);
				DownBodyBrush = new SolidBrush(((PairColor)propValue).Color2);
				dotUpPen.Color = ((PairColor)propValue).Color1;
				dotDownPen.Color = ((PairColor)propValue).Color2;
			}
			propValue = DynProperty.GetValue(properties, "property.borderColor", new PairColor(ThemeProvider.ThemeManager().Colors.Chart_BarsUpBorderColor, ThemeProvider.ThemeManager().Colors.Chart_BarsDownBorderColor));
			if (propValue is PairColor)
			{
				// New border pens have the default width of 1.
				upBorderPen = new Pen(((PairColor)propValue).Color1);
				downBorderPen = new Pen(((PairColor)propValue).Color2);
			}
			propValue = DynProperty.GetValue(properties, "property.wickColor", new PairColor(ThemeProvider.ThemeManager().Colors.Chart_WickUpBorderColor, ThemeProvider.ThemeManager().Colors.Chart_WickDownBorderColor));
			if (propValue is PairColor)
			{
				wickUpPen = new Pen(((PairColor)propValue).Color1);
				wickDownPen = new Pen(((PairColor)propValue).Color2);
			}
			propValue = DynProperty.GetValue(properties, "property.Doji");
			if (propValue is int)
			{
				dojiPen.Color = Color.FromArgb((int)propValue);
			}
			prList = DynProperty.FindProperty(properties, "property.barsHiLowColor");
			if (prList != null)
			{
				linePen = new Pen(Color.FromArgb((int)prList.Value), 2f);
			}
			propValue = DynProperty.GetValue(properties, "property.solidPriceColor", ThemeProvider.ThemeManager().Colors.Chart_SolidPriceColor.ToArgb());
			if (propValue is int)
			{
				// The setter applies alpha 127 again, so the alpha in the read-back value does not
				// build up.
				SolidPriceColor = Color.FromArgb((int)propValue);
			}
			prList = DynProperty.FindProperty(properties, "property.BidLineColor");
			if (prList != null)
			{
				bidPen.Color = Color.FromArgb((int)prList.Value);
			}
			prList = DynProperty.FindProperty(properties, "property.AskLineColor");
			if (prList != null)
			{
				askPen.Color = Color.FromArgb((int)prList.Value);
			}
			prList = DynProperty.FindProperty(properties, "property.LastPriceLineColor");
			if (prList != null)
			{
				lastPricePen.Color = Color.FromArgb((int)prList.Value);
			}
			prList = DynProperty.FindProperty(properties, "property.HistogramLineColor");
			if (prList != null)
			{
				forestLinePen.Color = Color.FromArgb((int)prList.Value);
				// The histogram colour also rebuilds the forest blend at alpha 230, 90 and 230.
				forestColorBlend.Colors = new Color[3]
				{
					Color.FromArgb(230, forestLinePen.Color),
					Color.FromArgb(90, forestLinePen.Color),
					Color.FromArgb(230, forestLinePen.Color)
				};
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.StrongBuy.Colors");
			if (prList != null)
			{
				// Values that are not a PairColor are ignored.
				PairColor pairColor6 = prList.Value as PairColor;
				if (pairColor6 != null)
				{
					strongBuyColor.SetColor(pairColor6.Color1);
				}
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.StrongSell.Colors");
			if (prList != null)
			{
				PairColor pairColor7 = prList.Value as PairColor;
				if (pairColor7 != null)
				{
					strongSellColor.SetColor(pairColor7.Color1);
				}
			}
			prList = DynProperty.FindProperty(properties, "property.Cluster.Neutral.Colors");
			if (prList != null)
			{
				PairColor pairColor8 = prList.Value as PairColor;
				if (pairColor8 != null)
				{
					neutralColor.SetColor(pairColor8.Color1);
				}
			}
		}

		/// <summary>
		/// Drops the chart reference and disposes the series this element holds before the base
		/// cleanup.
		/// </summary>
		public override void Dispose()
		{
			_advancedChart = null;
			if (_cashItemSeries != null)
			{
				_cashItemSeries.Dispose();
				_cashItemSeries = null;
			}
			base.Dispose();
		}

		/// <summary>
		/// In volume mode 20, getClusterColor colours only from the strong buy, strong sell and
		/// neutral sets, so the scheme is set to None. Other modes keep their scheme.
		/// </summary>
		public void ResetClusterColorScheme()
		{
			if (chartSettings.VolumeOptions.GetVolumeMode() == (VolumeMode)20)
			{
				clusterColorScheme = ColoringScheme.None;
			}
		}
	}
}
