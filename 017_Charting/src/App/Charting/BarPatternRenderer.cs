/*
 * Overlays a bar-pattern forecast on a chart. A draggable range marks the recent bars whose closes
 * form the pattern. A worker thread passes those closes, with the correlation, prediction-bar and
 * example-count settings, to a matcher that fills a down list and an up list of moves, and Draw
 * turns the two lists into percentage boxes and horizontal lines to the right of the last bar.
 * Changes to the series, the range or the settings all lead into StartCalculation, which replaces
 * the move array so that an older worker cannot publish its result. Clicking the square beside a
 * box adds a horizontal line tool at that box's price.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using App.Charts.Drawings;
using ChartTools;
using Charting;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;

namespace App.Charting
{
    public class BarPatternRenderer : ChartElement
    {
        private static Image upArrowImage;
        private static Image downArrowImage;
        private static Image addLineImage;

        private AdvancedChart2 chart;
        /// <summary>
        /// Hit areas for the add-line squares, rebuilt on each Draw that shows the boxes and tested
        /// by the mouse, cursor and tooltip handlers.
        /// </summary>
        private Rectangle downAddLineRect;
        private Rectangle upAddLineRect;
        private long rangeStartTime;
        private int firstBarIndex;
        private int lastBarIndex;
        private DateRangeController rangeController;
        private TimeUtils.DepthSeries series;
        /// <summary>
        /// Index 0 collects down moves and index 1 up moves, matching how Draw and ProcessMouseDown
        /// read them; StartCalculation swaps in a fresh array for each run.
        /// </summary>
        private List<double>[] moves;
        /// <summary>
        /// Set only by the worker whose move array is still current, and cleared at the start of
        /// each run so Draw shows nothing while the lists are still filling.
        /// </summary>
        private bool isCalculated;
        /// <summary>
        /// Closes copied from the selected range on the calling thread, so the worker reads a fixed
        /// snapshot.
        /// </summary>
        private double[] closePrices;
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
        /// Stored as a fraction; the Correlation property exposes it as a whole percentage.
        /// </summary>
        private double correlation;
        private int predictionBars;
        private int examplesCount;
        private AppCore.ServiceLocator application;
        /// <summary>
        /// The worker of the most recent run, aborted when a new run starts.
        /// </summary>
        private Thread calculationThread;

        /// <summary>
        /// Loads the arrow and add-line bitmaps once for all instances and hands LoadImages to the
        /// theme manager as a delegate.
        /// </summary>
        static BarPatternRenderer()
        {
            LoadImages();
            AppCore.ThemeProvider.ThemeManager().__naa0a04637a9eb5b5fda4c24b(new AppCore.__n5949edb3306e872cd581b403(LoadImages));
        }

        public BarPatternRenderer(AppCore.ServiceLocator application, AdvancedChart2 chart)
        {
			// The defaults are 80% correlation, one prediction bar and one example.
			correlation = 0.8;
			predictionBars = 1;
			examplesCount = 1;
            this.chart = chart;
			rangeController = new DateRangeController(this.chart, new DateRangeStickGroup());
			// Range edits made by the user arrive in OnRangeChanged, which restarts the
			// calculation.
			rangeController.gte += new Action<double, double>(OnRangeChanged);
			rangeController.bdw.fbi = true;
			moves = new List<double>[2];
			Visible = false;
			textBrush = new SolidBrush(Color.White);
			separatorPen = new Pen(Color.White);
			// upColor and downColor are still default here; ThemeChanged at the end sets them
			// through UpColor and DownColor, and those setters recolour these pens and brushes.
			downBrush = new SolidBrush(downColor);
			downPen = new Pen(downColor);
			upBrush = new SolidBrush(upColor);
			upPen = new Pen(upColor);
			daySeparatorPen = com.TalnoNor.Trading.util.Utils.__n226d5675621a7d5a6c8fbc05(new Pen(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_DaySeparateColor), 1);
			Localize();
			ThemeChanged();
        }

		public TimeUtils.DepthSeries CurrentSeries
		{
			get
			{
				return series;
			}
			set
			{
				series = value;
				// Assigning a series recomputes the bar indexes and, when the element is visible,
				// restarts the calculation.
				UpdateRange();
			}
		}

		public bool HasEnoughData
		{
			get
			{
				if (moves[0] == null)
				{
					return false;
				}
				if (moves[1] == null)
				{
					return false;
				}
				// The counts are widened to long before they are added. Example: 3 up moves and 1
				// down move with examplesCount 5 give 4 < 5, so no boxes are drawn.
				if ((long)moves[1].Count + (long)moves[0].Count < examplesCount)
				{
					return false;
				}
				return true;
			}
		}

		public bool IsUnsupportedChart
		{
			get
			{
				// A chart is unsupported when a time frame exists and either its data type isn't
				// the default, or its selection kind isn't PRICE while the third accessor returns
				// 2011.
				return (chart.CurrentTimeFrame != null
					&& (chart.CurrentTimeFrame.__nb3758287b257deb1c2b85861() != default(ChartDataType) || (chart.CurrentTimeFrame.__nf48ae6c9365a6d67f784fa08() != TimeUtils.SelectionKind.PRICE
					&& chart.CurrentTimeFrame.__na83610a9039fdec995a391af() == 2011)));
			}
		}

		public Color UpColor
		{
			get
			{
				return upColor;
			}
			set
			{
				// The pen and brush are touched only when the colour actually changes.
				if (!(upColor == value))
				{
					upColor = value;
					upPen.Color = upColor;
					upBrush.Color = upColor;
				}
			}
		}

		public Color DownColor
		{
			get
			{
				return downColor;
			}
			set
			{
				if (!(downColor == value))
				{
					downColor = value;
					downPen.Color = downColor;
					downBrush.Color = downColor;
				}
			}
		}

		public int Correlation
		{
			get
			{
				// Example: 0.8 reads back as 80; setting 75 stores 0.75.
				return (int)Math.Round(correlation * 100.0);
			}
			set
			{
				correlation = (double)value / 100.0;
			}
		}

		public AppCore.ServiceLocator Application
		{
			get
			{
				return application;
			}
			set
			{
				application = value;
			}
		}

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
			try
			{
				if (!Visible || IsUnsupportedChart)
				{
					return;
				}
				// The range sticks are drawn whenever the element is visible, even before any
				// results exist.
				rangeController.Draw(gr, window, windowsContainer, advParams);
				gr.SetClip(window.ContentRectangle);
				if (isCalculated && HasEnoughData)
				{
					// Share of up moves among all moves, rounded to two places. Example: 3 up and
					// 1 down give 75.00 and 25.00.
					double upPercent = Math.Round(100.0 * (double)moves[1].Count / ((double)moves[1].Count + (double)moves[0].Count), 2);
					double upAverage = (moves[1].Count == 0) ? 0.0 : moves[1].Average();
					double downPercent = 100.0 - upPercent;
					double downAverage = (moves[0].Count == 0) ? 0.0 : moves[0].Average();
					// The instrument details looked up for the series supply PointSize; without
					// them the boxes are skipped and the clip is reset before returning.
					ChartModel.AggregationOptions instrument = ((Localization.Level2Instrument)AppCore.ServiceLocator.__n88ab9878d443cf91a51bc8a9().__n9da5bb750a8199ca7dc13853.__n3c0722cb62edbfa459e07457()).__nfd7b26c009fd9c4803a1583d(series.__n1b32495baa51f098776234bc());
					if (instrument == null)
					{
						gr.ResetClip();
						return;
					}
					// x is the screen position of the last bar's close time; the forecast lines
					// start there and run to the content width.
					int x = (int)window.fee.__nf150b91e8901d368895080ec((decimal)series.GetCloseTime(lastBarIndex), (FormatOptions)null);
					// The average moves are in points, so they are scaled by PointSize and offset
					// from the last stored close, then passed through ConvertPriceValue before
					// being mapped to y.
					int upY = (int)window.fee.__nb1b9867f6b74830f1d1a6602(ConvertPriceValue(closePrices.Last() + upAverage * instrument.PointSize));
					int downY = (int)window.fee.__nb1b9867f6b74830f1d1a6602(ConvertPriceValue(closePrices.Last() - downAverage * instrument.PointSize));
					string upText = upPercent.ToString("N2") + "%    " + Math.Ceiling(upAverage).ToString() + Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.barPattern.Pips");
					string downText = downPercent.ToString("N2") + "%    " + Math.Ceiling(downAverage).ToString() + Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.barPattern.Pips");
					// The up box uses the wider of the two text widths plus 10 pixels; the down
					// box further down uses only its own text width.
					int textWidth = (int)Math.Max(gr.MeasureString(upText, font).Width, gr.MeasureString(downText, font).Width) + 10;
					int boxHeight = font.Height + 4;
					// The up box sits just above its line and the down box just below its line;
					// both start one font height right of x, which leaves room for the arrow
					// image.
					Rectangle upRect = new Rectangle(x + font.Height, upY - boxHeight, textWidth, boxHeight);
					Rectangle downRect = new Rectangle(x + font.Height, downY, (int)gr.MeasureString(downText, font).Width + 10, font.Height + 4);
					// Each add-line square has the box height as its side and sits right after its
					// text rect.
					upAddLineRect = new Rectangle(upRect.Right, upRect.Top, upRect.Height, upRect.Height);
					downAddLineRect = new Rectangle(downRect.Right, downRect.Top, downRect.Height, downRect.Height);
					gr.DrawLine(daySeparatorPen, x, window.ContentRectangle.Top, x, window.ContentRectangle.Bottom);
					gr.DrawLine(upPen, x, upY, window.ContentRectangle.Width, upY);
					gr.DrawLine(downPen, x, downY, window.ContentRectangle.Width, downY);
					// The coloured fill runs from x to the square's right edge, covering the
					// arrow, the text and the square.
					gr.FillRectangle(upBrush, new Rectangle(x, upY - boxHeight, upAddLineRect.Right - x, boxHeight));
					gr.DrawImageUnscaled(upArrowImage, x + boxHeight / 2 - upArrowImage.Width / 2, upY - boxHeight / 2 - upArrowImage.Height / 2);
					gr.DrawString(upText, font, textBrush, upRect, com.TalnoNor.Trading.util.Utils.__n86287cf51494c64963f280f9);
					gr.DrawLine(separatorPen, upAddLineRect.Left - 1, upAddLineRect.Top + 1, upAddLineRect.Left - 1, upAddLineRect.Bottom - 2);
					gr.DrawImageUnscaled(addLineImage, upAddLineRect.Left + upAddLineRect.Width / 2 - addLineImage.Width / 2, upAddLineRect.Top + upAddLineRect.Height / 2 - addLineImage.Height / 2);
					gr.FillRectangle(downBrush, new Rectangle(x, downY, downAddLineRect.Right - x, boxHeight));
					gr.DrawImageUnscaled(downArrowImage, x + boxHeight / 2 - upArrowImage.Width / 2, downY + boxHeight / 2 - upArrowImage.Height / 2);
					gr.DrawString(downText, font, textBrush, downRect, com.TalnoNor.Trading.util.Utils.__n86287cf51494c64963f280f9);
					gr.DrawLine(separatorPen, downAddLineRect.Left - 1, downAddLineRect.Top + 1, downAddLineRect.Left - 1, downAddLineRect.Bottom - 2);
					gr.DrawImageUnscaled(addLineImage, downAddLineRect.Left + downAddLineRect.Width / 2 - addLineImage.Width / 2, downAddLineRect.Top + downAddLineRect.Height / 2 - addLineImage.Height / 2);
				}
				gr.ResetClip();
			}
			catch
			{
			}
        }

		/// <summary>
		/// Adjusts a raw price for the chart's MAJOR_FIXED or MINOR_FIXED display mode using the
		/// data series' converters; any other mode returns the price unchanged.
		/// </summary>
		private double ConvertPriceValue(double value)
		{
			switch (chart.ehc.eds)
			{
			case PriceDisplayMode.MAJOR_FIXED:
				value = chart.DataSeries.dyt.edu.__n98b6cfa9acad9b0e86223c39(value);
				break;
			case PriceDisplayMode.MINOR_FIXED:
				value = chart.DataSeries.dyt.edv.__n98b6cfa9acad9b0e86223c39(value);
				break;
			}
			return value;
		}

        /// <summary>
        /// Runs only when the element is visible on a supported chart. It aborts any running
        /// worker, takes lastBarIndex from the current bar count and copies closes from
        /// firstBarIndex up to but not including lastBarIndex. Example: 100 bars with the default
        /// range give lastBarIndex 99, firstBarIndex 94 and five closes from bars 94 to 98.
        /// </summary>
        private void StartCalculation()
		{
			if (!Visible || IsUnsupportedChart)
			{
				return;
			}
			try
			{
				if (calculationThread != null)
				{
					try {
						calculationThread.Abort();
					}
					catch
					{
					}
				}
				lastBarIndex = series.__n51004b621d1087515750b2e1().Count - 1;
				// A new array makes the check in CalculateData fail for any older worker that
				// still finishes.
				moves = new List<double>[2];
				closePrices = new double[lastBarIndex - firstBarIndex];
				for (int i = firstBarIndex; i < lastBarIndex; i++)
				{
					// Column 2 of the series is read for each bar.
					closePrices[i - firstBarIndex] = series[i, 2];
				}
				isCalculated = false;
				chart.egw.eqf();
                // The application's helper returns the Thread, so it can be named here and aborted
                // by the next run.
                calculationThread = AppCore.__nd3cb769a7300f9fdd4892e0c.__n19e8843cf4bd126d51be3a15(new WaitCallback(CalculateData), null);
                calculationThread.Name = "AdvancedChartBarPatternRenderer::CalculateData()";
            }
			catch
			{
			}
		}

        /// <summary>
        /// Worker body. It puts fresh down and up lists into the array captured at its start, then
        /// passes them with the closes and settings to the matcher, bounded by a fixed start tick
        /// value and the close time of the range's first bar.
        /// </summary>
        private void CalculateData(object obj)
		{
			try
			{
				if (series == null)
				{
					return;
				}
				List<double>[] target = moves;
				target[0] = new List<double>();
				target[1] = new List<double>();
				__n0c183cfbaa51540f9579ccf3.__n5d50633e569b8b9a00bd6b95 parms = new __n0c183cfbaa51540f9579ccf3.__n5d50633e569b8b9a00bd6b95(closePrices, target[1], target[0], correlation, predictionBars, examplesCount);
				new __n7fcb77d7df02f850cf374b92.__n87fd39c5a972d6a440f00a79(application).__n9aec27e3eddb044981cdca10(CurrentSeries, parms, chart.CurrentInstrument, new DateTime(1970, 1, 1).Ticks, CurrentSeries.GetCloseTime(firstBarIndex));
				// Only the run whose array is still current marks the results ready; a run
				// superseded by StartCalculation leaves isCalculated false.
				if (target == moves)
				{
					calculationThread = null;
					isCalculated = true;
				}
				chart.egw.eqf();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resets the range to the default window of five bars before the last bar, placing both
		/// sticks at its start time. The guard needs at least six bars, since firstBarIndex is
		/// lastBarIndex minus 5.
		/// </summary>
		public void UpdateRange()
		{
			UpdateBarIndexes();
			if (rangeStartTime >= 0L && firstBarIndex >= 0 && lastBarIndex >= 0)
			{
				rangeController.SetRange(rangeStartTime, rangeStartTime, null);
				if (Visible)
				{
					StartCalculation();
				}
			}
		}

		private void UpdateBarIndexes()
		{
			if (series != null)
			{
				lastBarIndex = series.__n51004b621d1087515750b2e1().Count - 1;
				firstBarIndex = lastBarIndex - 5;
				rangeStartTime = series.GetOpenTime(firstBarIndex);
			}
		}

        /// <summary>
        /// A click on an add-line square creates a horizontal line tool at the last bar's close
        /// time and the forecast price, built with chart.CurrentInstrument's PointSize and without
        /// ConvertPriceValue, and adds it to the shared drawing cache. Other clicks go to the range
        /// controller.
        /// </summary>
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			if (!Visible)
			{
				return base.ProcessMouseDown(e);
			}
			if (isCalculated && HasEnoughData && upAddLineRect.Contains(e.Location))
			{
				ChartDrawingTool upTool = ChartDrawingTool.Create(DataCacheToolToolType.HorizontalLine);
				upTool.ahn = (chart.eho == cv.SUBWINDOW);
				upTool.Symbol = chart.CurrentInstrument?.InstrumentDescription;
				upTool.ChartId = chart.ChartID;
				upTool.agi[0][0] = series.GetCloseTime(lastBarIndex);
				upTool.agi[0][1] = closePrices.Last() + ((moves[1].Count == 0) ? 0.0 : moves[1].Average()) * chart.CurrentInstrument.PointSize;
				(upTool as HorizontalLineTool).acm = true;
				DrawingToolsCache.Instance.AddTool(upTool);
				return true;
			}
			if (isCalculated && HasEnoughData && downAddLineRect.Contains(e.Location))
			{
				ChartDrawingTool downTool = ChartDrawingTool.Create(DataCacheToolToolType.HorizontalLine);
				downTool.ahn = (chart.eho == cv.SUBWINDOW);
				downTool.Symbol = chart.CurrentInstrument?.InstrumentDescription;
				downTool.ChartId = chart.ChartID;
				downTool.agi[0][0] = series.GetCloseTime(lastBarIndex);
				downTool.agi[0][1] = closePrices.Last() - ((moves[0].Count == 0) ? 0.0 : moves[0].Average()) * chart.CurrentInstrument.PointSize;
				(downTool as HorizontalLineTool).acm = true;
				DrawingToolsCache.Instance.AddTool(downTool);
				return true;
			}
			return rangeController.ProcessMouseDown(e);
		}

		/// <summary>
		/// Mouse moves are handled only by the range controller, and only while the element is
		/// visible.
		/// </summary>
		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			return Visible && rangeController.ProcessMouseMove(e);
		}

		public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
			return Visible && rangeController.ProcessMouseUp(e);
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			rangeController.ProcessMouseLeave(e);
		}

        /// <summary>
        /// Shows a hand cursor over the add-line squares, otherwise the range controller's cursor
        /// while the element is visible.
        /// </summary>
        internal override Cursor GetCursor(ChartMouseEventArgs e)
		{
			if (upAddLineRect.Contains(e.Location) || downAddLineRect.Contains(e.Location))
			{
				return Cursors.Hand;
			}
			if (Visible && rangeController != null)
			{
				return rangeController.GetCursor(e);
			}
			return base.GetCursor(e);
		}

		internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
		{
			// Tooltips need a window on the event with its fdd flag set.
			if (e.eww == null || !e.eww.fdd || !Visible)
			{
				return base.GetTooltip(e);
			}
			if (upAddLineRect.Contains(e.Location) || downAddLineRect.Contains(e.Location))
			{
				return new TooltipInfo(Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.BarPaternRenderer.AddLine"), DrawingEnums.TooltipIcon.Info, default(Rectangle));
			}
			if (Visible && rangeController != null)
			{
				return rangeController.GetTooltip(e);
			}
			return base.GetTooltip(e);
		}

		/// <summary>
		/// Called by the range controller: the series maps the new start time to a bar index, and
		/// the calculation restarts.
		/// </summary>
		private void OnRangeChanged(double from, double to)
		{
			if (series == null)
			{
				return;
			}
			rangeStartTime = (long)from;
			firstBarIndex = series.__nf653c4905d7bce8f18220736((long)from);
			StartCalculation();
		}

		public override void Localize()
		{
			base.Localize();
			rangeController.bdx = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.barPattern.Name");
		}

        /// <summary>
        /// Each theme change resets the font, the white text, the green up colour, the red down
        /// colour and the range group colour, replacing any line colours set through callBack.
        /// </summary>
        public override void ThemeChanged()
		{
			base.ThemeChanged();
			font = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Font_9px_regular;
			textBrush.Color = Color.White;
			UpColor = Color.Green;
			DownColor = Color.Red;
			rangeController.bdw.GroupColor = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.Chart_BarPatternSelectionColor;
		}

		/// <summary>
		/// Fetches the three 7x7 bitmaps from the current theme into the shared static fields.
		/// </summary>
		private static void LoadImages()
		{
			upArrowImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.7x7_bar_patern_arrow_up.png", false);
			downArrowImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.7x7_bar_patern_arrow_down.png", false);
			addLineImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.advanced_chart.7x7_bar_patern_add_line.png", false);
		}

		/// <summary>
		/// Unhooks the range event so later range changes no longer reach this element, and drops
		/// the series reference.
		/// </summary>
		public override void Dispose()
		{
			series = null;
			if (rangeController != null)
			{
				rangeController.gte -= new Action<double, double>(OnRangeChanged);
				rangeController = null;
			}
			base.Dispose();
		}

		/// <summary>
		/// Adds a visibility toggle that lists the five dependent settings, then those settings,
		/// each enabled only while the pattern is visible and ordered by SortIndex 0 to 5.
		/// Correlation is offered in percent from -100 to 100.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				DynProperty dynProperty = new DynProperty("property.BarPattern.Visible", Visible, 4, "property.BarPattern");
				dynProperty.SortIndex = 0;
				dynProperty.AssignedProperty.AddRange(new string[]
				{
					"property.BarPattern.Correlation",
					"property.BarPattern.PredictionBars",
					"property.BarPattern.ExamplesCount",
					"property.BarPattern.UpLine",
					"property.BarPattern.DownLine"
				});
				properties.Add(dynProperty);
				dynProperty = new DynProperty("property.BarPattern.Correlation", Correlation, 0, "property.BarPattern");
				dynProperty.Enabled = Visible;
				dynProperty.SortIndex = 1;
				dynProperty.Maximal = 100.0;
				dynProperty.Minimal = -100.0;
				dynProperty.Increment = 1.0;
				properties.Add(dynProperty);
				// Prediction bars range from 1 to 10 and examples from 1 to 10000, in steps of 1.
				dynProperty = new DynProperty("property.BarPattern.PredictionBars", predictionBars, 0, "property.BarPattern");
				dynProperty.Enabled = Visible;
				dynProperty.SortIndex = 2;
				dynProperty.Maximal = 10.0;
				dynProperty.Minimal = 1.0;
				dynProperty.Increment = 1.0;
				properties.Add(dynProperty);
				dynProperty = new DynProperty("property.BarPattern.ExamplesCount", examplesCount, 0, "property.BarPattern");
				dynProperty.Enabled = Visible;
				dynProperty.SortIndex = 3;
				dynProperty.Maximal = 10000.0;
				dynProperty.Minimal = 1.0;
				dynProperty.Increment = 1.0;
				properties.Add(dynProperty);

				// The line settings are built from the current pen colour, dash style and width.
				dynProperty = new DynProperty("property.BarPattern.UpLine", new Localization.LineStyle(upPen.Color, (int)upPen.DashStyle, (int)upPen.Width), 187, "property.BarPattern");
				dynProperty.Enabled = Visible;
				dynProperty.SortIndex = 4;
				dynProperty.PropertyComment = Localization.Localizer.__n8d65d341c7c2363f50df522e("property.BarPattern.UpLine");

				properties.Add(dynProperty);
				dynProperty = new DynProperty("property.BarPattern.DownLine", new Localization.LineStyle(downPen.Color, (int)downPen.DashStyle, (int)downPen.Width), 187, "property.BarPattern");
				dynProperty.Enabled = Visible;
				dynProperty.SortIndex = 5;
				dynProperty.PropertyComment = Localization.Localizer.__n8d65d341c7c2363f50df522e("property.BarPattern.DownLine");
				properties.Add(dynProperty);
				return properties;
			}
		}

		/// <summary>
		/// Applies each property found by name and skips absent ones, then restarts the
		/// calculation, which returns at once unless the element is visible. Because one try covers
		/// the whole body, an exception stops the remaining properties from being applied.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			try
			{
				base.callBack(properties);
				DynProperty propertyByName = DynProperty.FindProperty(properties, "property.BarPattern.Visible");
				if (propertyByName != null)
				{
					Visible = (bool)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(properties, "property.BarPattern.Correlation");
				if (propertyByName != null)
				{
					Correlation = (int)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(properties, "property.BarPattern.PredictionBars");
				if (propertyByName != null)
				{
					predictionBars = (int)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(properties, "property.BarPattern.ExamplesCount");
				if (propertyByName != null)
				{
					examplesCount = (int)propertyByName.Value;
				}
				propertyByName = DynProperty.FindProperty(properties, "property.BarPattern.UpLine");
				if (propertyByName != null)
				{
					Localization.LineStyle lineValue = propertyByName.Value as Localization.LineStyle;
					if (lineValue != null)
					{
						// The colour goes through UpColor so the pen and brush change together;
						// width and dash style are set on the pen directly.
						UpColor = lineValue.__nd7469847d4a82525fd292092;
						upPen.Width = (float)lineValue.__nc3b8be9ac60668ca119aaeed;
						com.TalnoNor.Trading.util.Utils.__n226d5675621a7d5a6c8fbc05(upPen, lineValue.__n2324d59275d775ae6f1cb62b);
					}
				}
				propertyByName = DynProperty.FindProperty(properties, "property.BarPattern.DownLine");
				if (propertyByName != null)
				{
					Localization.LineStyle lineValue2 = propertyByName.Value as Localization.LineStyle;
					if (lineValue2 != null)
					{
						DownColor = lineValue2.__nd7469847d4a82525fd292092;
						downPen.Width = (float)lineValue2.__nc3b8be9ac60668ca119aaeed;
						com.TalnoNor.Trading.util.Utils.__n226d5675621a7d5a6c8fbc05(downPen, lineValue2.__n2324d59275d775ae6f1cb62b);
					}
				}
				StartCalculation();
			}
			catch
			{
			}
		}
    }
}
