/*
 * Draws the current day's high and low as horizontal lines on a chart window and tags day-high and
 * day-low bars with clickable price labels. It can also add previous close, settlement and
 * previous settlement lines, each with its own label. Each Draw clears and rebuilds the labels
 * list, draws the lines, then walks the labels to hide ones that would overlap and paints the
 * rest. The hover flags it sets there are read by the next mouse-down and cursor query, using the
 * position saved by the last mouse move. Pens and brushes come from the active theme and are
 * rebuilt on theme change, or when the property editor sends new line styles through callBack,
 * which reads back the entries the Properties getter builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using AppCore;
using ChartModel;
using Localization;
using Math = System.Math;

namespace Charting {
	
	/// <summary>
	/// Chart element whose visibility also requires the parent chart to have a current time frame;
	/// every Show getter adds that same condition.
	/// </summary>
	public class HighLowOverlay : ChartElement {
		private string highLabel;
		private string lowLabel;
		private string closeLabel;
		private string settlementLabel;
		private string prevSettlementLabel;
		private SolidBrush highLowBrush;
		private Pen highLowPen;
		private int highLowLineStyle;
		private int highLowLineWidth;
		private SolidBrush prevCloseBrush;
		private Pen prevClosePen;
		private int prevCloseLineStyle;
		private int prevCloseLineWidth;
		private SolidBrush settlementBrush;
		private Pen settlementPen;
		private int settlementLineStyle;
		private int settlementLineWidth;
		private SolidBrush prevSettlementBrush;
		private Pen prevSettlementPen;
		private int prevSettlementLineStyle;
		private int prevSettlementLineWidth;
		/// <summary>
		/// Labels built during the current Draw, in the order they are filtered, drawn and
		/// hit-tested; cleared at the start of each Draw.
		/// </summary>
		private List<PriceLabel> labels;
		/// <summary>
		/// Set while drawing labels when the saved mouse position lies inside a shown High or Low
		/// label; read by ProcessMouseDown and GetCursor until the next Draw resets them.
		/// </summary>
		private bool isOverHighLabel;
		private bool isOverLowLabel;
		/// <summary>
		/// Gate only the horizontal day high and day low lines; clicking a label flips them, while
		/// the bar labels are still built and drawn.
		/// </summary>
		private bool showHighLine;
		private bool showLowLine;
		/// <summary>
		/// Last pointer position from ProcessMouseMove, used by the next Draw to pick label opacity
		/// and set the hover flags.
		/// </summary>
		private Point mousePosition;
		private bool useInAutoscale;
		/// <summary>
		/// Supplies the data series, instrument, scale settings and day range; assigned in the
		/// constructor and cleared on Dispose.
		/// </summary>
		private AdvancedChart2 parentChart;
		private bool showPrevClose;
		private bool showSettlement;
		private bool showPrevSettlement;

		public override bool UseInAutoscale {
			get { return useInAutoscale; }
			set { useInAutoscale = value; }
		}

		/// <summary>
		/// Reported visible only when switched on and the chart has a current time frame; the
		/// setter stores just the switch.
		/// </summary>
		public override bool Visible {
			get {
				return base.Visible && IsEnabledForChart;
			}
			set {
				base.Visible = value;
			}
		}
		
		public bool ShowPrevCloseLine {
			get {
				return showPrevClose && IsEnabledForChart;
			}
			
			set {
				showPrevClose = value;
			}
		}
		
		/// <summary>
		/// Dereferences parentChart, so it must not be read before the constructor assigns the
		/// chart.
		/// </summary>
		public bool IsEnabledForChart {
			get {
                return parentChart.CurrentTimeFrame != null;
			}
		}
		
		public bool ShowSettlementPrice {
			get {
				return showSettlement && IsEnabledForChart;
			}
			
			set {
				showSettlement = value;
			}
		}
		
		public bool ShowPrevSettlementPrice {
			get {
				return showPrevSettlement && IsEnabledForChart;
			}
			
			set {
				showPrevSettlement = value;
			}
		}

		public HighLowOverlay(AdvancedChart2 chart) {
			// All four lines start with style code 4 and width 1.
			highLowLineStyle = 4;
			highLowLineWidth = 1;
			prevCloseLineStyle = 4;
			prevCloseLineWidth = 1;
			settlementLineStyle = 4;
			settlementLineWidth = 1;
			prevSettlementLineStyle = 4;
			prevSettlementLineWidth = 1;
			labels = new List<PriceLabel>();
			showHighLine = true;
			showLowLine = true;
			// ThemeChanged and Localize run before parentChart is assigned; neither of them reads
			// it.
			ThemeChanged();
			Localize();
			parentChart = chart;
			// Starts hidden; the Visible setter only writes base.Visible, so it does not read the
			// chart.
			Visible = false;
		}

		public override void Localize() {
			// Label prefixes are cached here and joined with the formatted price as "Title: price"
			// during Draw; call again after a language change.
			highLabel = Localizer.Translate("chart.ShowHighLow.High");
			lowLabel = Localizer.Translate("chart.ShowHighLow.Low");
			closeLabel = Localizer.Translate("chart.ShowHighLow.Close");
			settlementLabel = Localizer.Translate("chart.ShowHighLow.Settlement");
			prevSettlementLabel = Localizer.Translate("chart.ShowHighLow.PrevSettlement");
		}

		public override void ThemeChanged() {
			DisposeDrawingObjects();
			highLowBrush = new SolidBrush(ThemeProvider.ThemeManager().ActiveTheme.Chart_HighLow);
			highLowPen = new Pen(ThemeProvider.ThemeManager().ActiveTheme.Chart_HighLow);
			// Only the stored style code is reapplied; colors come fresh from the active theme, so
			// colors chosen through callBack are replaced here.
			Utils.lineType2Pen(highLowPen, highLowLineStyle);
			prevCloseBrush = new SolidBrush(ThemeProvider.ThemeManager().ActiveTheme.PrevCloseLineColor);
			prevClosePen = new Pen(ThemeProvider.ThemeManager().ActiveTheme.PrevCloseLineColor);
			Utils.lineType2Pen(prevClosePen, prevCloseLineStyle);
			settlementBrush = new SolidBrush(ThemeProvider.ThemeManager().ActiveTheme.SettlementPriceLineColor);
			settlementPen = new Pen(ThemeProvider.ThemeManager().ActiveTheme.SettlementPriceLineColor);
			Utils.lineType2Pen(settlementPen, settlementLineStyle);
			prevSettlementBrush = new SolidBrush(ThemeProvider.ThemeManager().ActiveTheme.PrevSettlementPriceLineColor);
			prevSettlementPen = new Pen(ThemeProvider.ThemeManager().ActiveTheme.PrevSettlementPriceLineColor);
			Utils.lineType2Pen(prevSettlementPen, prevSettlementLineStyle);
		}

		public override bool ProcessMouseMove(ChartMouseEventArgs e) {
			// Stores the pointer only while the overlay or the previous close line is shown;
			// otherwise the event passes to the base untouched.
			if (!Visible && !ShowPrevCloseLine) {
				return base.ProcessMouseMove(e);
			}

			mousePosition = new Point(e.X, e.Y);
			e.Handled = true;
			return base.ProcessMouseMove(e);
		}

		/// <summary>
		/// Maps a raw price into the units of the active display mode and builds its label text.
		/// Default rounds to the instrument precision; Percent converts and shows two decimals plus
		/// a percent sign, so a converted 1.2345 reads "1.23%"; Log converts to the log scale but
		/// formats the text from FromScale of that value, so the label still reads as a price. An
		/// unknown mode leaves price unchanged and returns an empty string.
		/// </summary>
		private void ConvertAndFormatPrice(CashSeries cashItemSeries, ref double price, out string priceStr) {
			switch (parentChart.ScaleSettings.DisplayMode) {
				case PriceDisplayMode.Default:
					price = Math.Round(price, parentChart.CurrentInstrument.getPrecision());
					priceStr = parentChart.CurrentInstrument.formatPrice(price, true);
					break;
				case PriceDisplayMode.Percent:
					price = cashItemSeries.ScaleSettings.PercentConverter.ToScale(price);
					priceStr = price.ToString("N2") + "%";
					break;
				case PriceDisplayMode.Log:
					price = cashItemSeries.ScaleSettings.LogConverter.ToScale(price);
					priceStr = parentChart.CurrentInstrument.formatPrice(cashItemSeries.ScaleSettings.LogConverter.FromScale(price), true);
					break;
				default:
					priceStr = string.Empty;
					break;
			}
		}

		/// <summary>
		/// Same conversion as ConvertAndFormatPrice with the text discarded; used where only a
		/// pixel position is needed.
		/// </summary>
		private void ConvertPrice(CashSeries cashItemSeries, ref double price) {
			string priceStr;
			ConvertAndFormatPrice(cashItemSeries, ref price, out priceStr);
		}

		/// <summary>
		/// Flips the high or low line when the last Draw left the pointer over that label; the
		/// event is marked handled whether or not a label was hit.
		/// </summary>
		public override bool ProcessMouseDown(ChartMouseEventArgs e) {
			if (isOverHighLabel) {
				showHighLine = !showHighLine;
			}

			if (isOverLowLabel) {
				showLowLine = !showLowLine;
			}

			e.Handled = true;
			return base.ProcessMouseDown(e);
		}

		/// <summary>
		/// Hand cursor over a clickable high or low label, based on the hover flags from the last
		/// Draw.
		/// </summary>
		internal override Cursor GetCursor(ChartMouseEventArgs e) {
			if (isOverHighLabel || isOverLowLabel) {
				return Cursors.Hand;
			} else {
				return base.GetCursor(e);
			}
		}

		/// <summary>
		/// Runs in three phases: horizontal day lines, label collection, then overlap filtering and
		/// painting of labels and dots. advParams must be a DrawParams with a day range and an
		/// instrument; a non-null object of another type throws on the cast, and null returns
		/// without drawing.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null) {
			// Nothing to do when the overlay and every day-price line are off.
			if (!Visible && !ShowPrevCloseLine && !ShowSettlementPrice && !ShowPrevSettlementPrice) {
				return;
			}

			DrawParams tag = (DrawParams)advParams;
			if (tag == null) {
				return;
			}

			// Hover flags are recomputed from scratch while labels are drawn below.
			isOverHighLabel = false;
			isOverLowLabel = false;
			AdvancedChartRenderer settlementPriceToDraw = tag.DayHighLow;
			CashSeries cashItemSeries = parentChart.DataSeries;
			if (settlementPriceToDraw == null || tag.Instrument == null || cashItemSeries == null) {
				return;
			}

			Rectangle windowRect = window.ContentRectangle;
			labels.Clear();
			int lineY = 0;
			int lineTrueSize = 1;
			// Bar width and offset, used to put a label's left edge at the centre of its bar.
			AdvancedChartRenderer.CalculateBarWidths(window, out lineTrueSize, out lineY);
			List<BarData> cashItemSeriesPoints = cashItemSeries.Items;
			// Every drawing step after this is clipped to the content area; the clip and smoothing
			// mode are restored at the end.
			gr.SetClip(windowRect);

			if (Visible) {
				int xPos;
				if (showLowLine) {
					// -1 and NaN both mean the day low is unknown, and no line is drawn.
					if (settlementPriceToDraw.Low != -1 && !double.IsNaN(settlementPriceToDraw.Low)) {
						double lowPriceToDraw = settlementPriceToDraw.Low;
						ConvertPrice(cashItemSeries, ref lowPriceToDraw);
						// The price is converted to display-mode units before toPixel2 turns it
						// into a y pixel.
						int lowLineY = (int)window.Scale.toPixel2(lowPriceToDraw);
						gr.DrawLine(highLowPen, windowRect.X + 1, lowLineY, windowRect.Right, lowLineY);
					}
                }

				if (showHighLine) {
					if (settlementPriceToDraw.High != -1 && !double.IsNaN(settlementPriceToDraw.High)) {
						double highPriceToDraw = settlementPriceToDraw.High;
						ConvertPrice(cashItemSeries, ref highPriceToDraw);
						int highLineY = (int)window.Scale.toPixel2(highPriceToDraw);
						gr.DrawLine(highLowPen, windowRect.X + 1, highLineY, windowRect.Right, highLineY);
					}
                }

				// Walks bars from newest to oldest, so with time increasing along the series
				// labels are collected right to left, which the overlap check below assumes.
				for (int i = cashItemSeriesPoints.Count - 1; i >= 0; i--) {
					// A bar can be both day high and day low, giving two labels at the same x.
					if (cashItemSeriesPoints[i].IsDayHigh) {
						double priceToDraw = cashItemSeriesPoints[i].High;
						string priceString = parentChart.CurrentInstrument.formatPrice(priceToDraw, true);
						// In Log mode the label text comes from FromScale of the bar's High, while
						// the y pixel below uses the bar's High as it is.
						if (parentChart.ScaleSettings.DisplayMode == PriceDisplayMode.Log) {
							priceString = parentChart.CurrentInstrument.formatPrice(cashItemSeries.ScaleSettings.LogConverter.FromScale(priceToDraw), true);
						}

						priceString = highLabel + ": " + priceString;
						// Label width from the rendered text; Left is the bar centre and Right is
						// Left plus that width.
						xPos = TextRenderer.MeasureText(priceString, tag.Font).Width;
						int xPosTmp = (int)window.Scale.toPixel((decimal)cashItemSeriesPoints[i].Time) + lineTrueSize / 2 + lineY;
						labels.Add(new PriceLabel(LabelKind.High, xPosTmp, xPosTmp + xPos, priceString, (int)window.Scale.toPixel2(priceToDraw)));
						// Height is the measured text height plus 3 pixels of padding, set on the
						// label just added.
						int lastItemHeight = (int)gr.MeasureString(priceString, tag.Font).Height + 3;
						labels.Last().Height = lastItemHeight;
					}

					if (cashItemSeriesPoints[i].IsDayLow) {
						double priceToDraw = cashItemSeriesPoints[i].Low;
						string priceString = parentChart.CurrentInstrument.formatPrice(priceToDraw, true);
						if (parentChart.ScaleSettings.DisplayMode == PriceDisplayMode.Log) {
							priceString = parentChart.CurrentInstrument.formatPrice(cashItemSeries.ScaleSettings.LogConverter.FromScale(priceToDraw), true);
						}

						priceString = lowLabel + ": " + priceString;
						xPos = TextRenderer.MeasureText(priceString, tag.Font).Width;
						int xPosTmp = (int)window.Scale.toPixel((decimal)cashItemSeriesPoints[i].Time) + lineTrueSize / 2 + lineY;
						labels.Add(new PriceLabel(LabelKind.Low, xPosTmp, xPosTmp + xPos, priceString, (int)window.Scale.toPixel2(priceToDraw)));
						int lastItemHeight = (int)gr.MeasureString(priceString, tag.Font).Height + 3;
						labels.Last().Height = lastItemHeight;
					}
				}
			}

			// Day-price labels are added after all bar labels, so they are handled last and can be
			// nudged away from bar labels already in the list.
			if (ShowPrevCloseLine && !double.IsNaN(DayStatistics.GetPrevClosePrice(tag.Instrument))) {
				AddDayPriceLine(LabelKind.PrevClose, gr, window, tag);
			}

			if (ShowSettlementPrice && !double.IsNaN(tag.Instrument.InstrumentDayInfo.GetSettlementPrice())) {
				AddDayPriceLine(LabelKind.Settlement, gr, window, tag);
			}

			if (showPrevSettlement && !double.IsNaN(tag.Instrument.InstrumentDayInfo.GetPrevSettlementPrice())) {
				AddDayPriceLine(LabelKind.PrevSettlement, gr, window, tag);
			}

			// Antialiasing for the rounded labels and dots; the caller's mode is put back
			// afterwards.
			SmoothingMode sm = gr.SmoothingMode;
			gr.SmoothingMode = SmoothingMode.AntiAlias;
			// Left edges of the last drawn High and Low labels; -1 means none yet, so the first
			// label of each kind is always shown.
			int lastLeftX = -1;
			int lastRightX = -1;
			foreach (PriceLabel item in labels) {
				bool flag = false;
				switch (item.Kind) {
					case LabelKind.High:
						flag = CanShowLabel(lastLeftX, item);
						break;
					case LabelKind.Low:
						flag = CanShowLabel(lastRightX, item);
						break;
					case LabelKind.PrevClose:
					case LabelKind.Settlement:
					case LabelKind.PrevSettlement:
						// Both calls run the same vertical nudge, since lastX is not used for
						// these kinds; the second call checks again from wherever the first may
						// have moved the label.
						flag = CanShowLabel(lastLeftX, item) && CanShowLabel(lastRightX, item);
						break;
				}

				if (flag) {
					DrawLabel(gr, item, tag.Font);
					if (item.Kind == LabelKind.High) {
						// Only drawn labels move the limit, so a hidden label does not push later
						// ones further left.
						lastLeftX = item.Left;
					} else if (item.Kind == LabelKind.Low) {
						lastRightX = item.Left;
					}
				}

				// A 6-pixel dot marks the bar's price at the label's left edge for every High and
				// Low label, shown or hidden.
				if (item.Kind != LabelKind.PrevClose && item.Kind != LabelKind.Settlement && item.Kind != LabelKind.PrevSettlement) {
					gr.FillEllipse(highLowBrush, item.Left - 3, item.Y - 3, 6, 6);
				}
			}

			gr.SmoothingMode = sm;
			gr.ResetClip();
		}

		/// <summary>
		/// Adds one day-price line and its label. The price comes from DayStatistics or the
		/// instrument's day info, is converted to display-mode units for the y pixel and formatted
		/// for the text. The line spans the window bounds inset by one pixel on each side.
		/// </summary>
		private void AddDayPriceLine(LabelKind type, Graphics gr, ChartWindow2 window, DrawParams p) {
			CashSeries cashItemSeries = parentChart.DataSeries;
			double priceToDraw = Double.NaN;
			string priceString = string.Empty;
			string priceTitle = string.Empty;
			Pen p2 = Pens.Transparent;
			switch (type) {
				case LabelKind.PrevClose:
					priceToDraw = DayStatistics.GetPrevClosePrice(p.Instrument);
					priceTitle = closeLabel;
					p2 = prevClosePen;
					break;
				case LabelKind.Settlement:
					priceToDraw = p.Instrument.InstrumentDayInfo.GetSettlementPrice();
					priceTitle = settlementLabel;
					p2 = settlementPen;
					break;
				case LabelKind.PrevSettlement:
					priceToDraw = p.Instrument.InstrumentDayInfo.GetPrevSettlementPrice();
					priceTitle = prevSettlementLabel;
					p2 = prevSettlementPen;
					break;
			}

            ConvertAndFormatPrice(cashItemSeries, ref priceToDraw, out priceString);
            priceString = priceTitle + ": " + priceString;
			double priceY = window.Scale.toPixel2(priceToDraw);
			int xPos = TextRenderer.MeasureText(priceString, p.Font).Width;
			int lineXStart = 1;
			// When an overlay is selected, active and has a label area, the label starts right of
			// that area so the two do not cover each other; otherwise it starts one pixel in.
			if (parentChart.SelectedOverlay != null && parentChart.SelectedOverlay.IsActive && parentChart.SelectedOverlay.LabelArea != null) {
				lineXStart = parentChart.SelectedOverlay.LabelArea.Rectangle.Width;
			}

			labels.Add(new PriceLabel(type, window.Bounds.X + lineXStart, window.Bounds.X + lineXStart + xPos, priceString, (int)priceY));
			// Same padding as bar labels: measured height plus 3.
			int lastItemHeight = (int)gr.MeasureString(priceString, p.Font).Height + 3;
			labels.Last().Height = lastItemHeight;
			gr.DrawLine(p2, window.Bounds.X + 1, (int)priceY, window.Bounds.Right - 1, (int)priceY);
		}

		/// <summary>
		/// Decides whether a label is drawn. High and Low labels are shown when none of that kind
		/// was drawn yet or when the label ends more than 5 pixels left of the last one's left
		/// edge: with lastX 300, Right 294 passes and Right 296 fails. Day-price labels always
		/// return true but may be moved vertically first.
		/// </summary>
		private bool CanShowLabel(int lastX, PriceLabel item) {
			if (item.Kind == LabelKind.PrevClose || item.Kind == LabelKind.Settlement || item.Kind == LabelKind.PrevSettlement) {
				foreach (PriceLabel item2 in labels) {
					item.GetTop();
					item.GetBottom();
					item2.GetBottom();
					item2.GetTop();
					// Only labels whose left edge is less than 5 pixels past this label's right
					// edge are compared; the loop also meets the label itself, which never matches
					// because its top is not greater than itself.
					if (item.Right > item2.Left - 5) {
						// Top inside another label: Y grows by the gap between that label's bottom
						// and this label's top, so top 100 against a label spanning 90 to 110 adds
						// 10. The method returns after the first move.
						if (item.GetTop() > item2.GetTop() && item.GetTop() < item2.GetBottom()) {
							item.Y += item2.GetBottom() - item.GetTop();
							return true;
						}

						// Bottom inside another label: Y shrinks by how far this label's bottom
						// reaches past that label's top.
						if (item.GetBottom() > item2.GetTop() && item.GetBottom() < item2.GetBottom()) {
							item.Y -= item.GetBottom() - item2.GetTop();
							return true;
						}
					}
				}

				item.IsShown = true;
				return true;
			}

			if (lastX == -1 || item.Right < lastX - 5) {
				item.IsShown = true;
				return true;
			}

			item.IsShown = false;
			return false;
		}

		/// <summary>
		/// Paints one label as a rounded button with white text. Opacity is 255 under the pointer
		/// and 179 otherwise; the alpha is written into all four shared brushes, so the last label
		/// drawn leaves its alpha on them, including for the dots filled afterwards.
		/// </summary>
		private void DrawLabel(Graphics gr, PriceLabel item, Font font) {
			int num = 0;
			// IsMouseOverLabel also sets the hover flags as a side effect, which is how Draw feeds
			// ProcessMouseDown and GetCursor.
			if (IsMouseOverLabel(item, mousePosition.X, mousePosition.Y)) {
				num = 255;
			} else {
				num = 179;
			}

			using (StringFormat stringFormat = new StringFormat()) {
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			highLowBrush.Color = Color.FromArgb(num, (int)highLowBrush.Color.R, (int)highLowBrush.Color.G, (int)highLowBrush.Color.B);
			prevCloseBrush.Color = Color.FromArgb(num, (int)prevCloseBrush.Color.R, (int)prevCloseBrush.Color.G, (int)prevCloseBrush.Color.B);
			settlementBrush.Color = Color.FromArgb(num, (int)settlementBrush.Color.R, (int)settlementBrush.Color.G, (int)settlementBrush.Color.B);
			prevSettlementBrush.Color = Color.FromArgb(num, (int)prevSettlementBrush.Color.R, (int)prevSettlementBrush.Color.G, (int)prevSettlementBrush.Color.B);
			switch (item.Kind) {
				default:
					return;
				case LabelKind.High: {
					// High labels sit above the point with a right arrow, Low labels below it;
					// each rectangle is 6 pixels wider than the text span.
					Rectangle lineY10 = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
					ThemeProvider.DrawMainButton(gr, lineY10, 5, item.Text, highLowBrush, Color.White, null, false, stringFormat, font, LabelArrowDirection.Right, new Point(0, 0), 1, 0);
					break;
				}
				case LabelKind.Low: {
					Rectangle lineY6 = new Rectangle(item.Left, item.Y + item.Offset, item.Right - item.Left + 6, item.Height);
					ThemeProvider.DrawMainButton(gr, lineY6, 5, item.Text, highLowBrush, Color.White, null, false, stringFormat, font, LabelArrowDirection.LeftTop, new Point(0, 0), 1, 0);
					break;
				}
				// Day-price labels sit above their line like High labels but have no arrow.
				case LabelKind.PrevClose: {
					Rectangle lineY7 = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
					ThemeProvider.DrawMainButton(gr, lineY7, 5, item.Text, prevCloseBrush, Color.White, null, false, stringFormat, font, LabelArrowDirection.None, new Point(0, 0), 0, 0);
					break;
				}
				case LabelKind.Settlement: {
					Rectangle lineY8 = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
					ThemeProvider.DrawMainButton(gr, lineY8, 5, item.Text, settlementBrush, Color.White, null, false, stringFormat, font, LabelArrowDirection.None, new Point(0, 0), 0, 0);
					break;
				}
				case LabelKind.PrevSettlement: {
					Rectangle lineY9 = new Rectangle(item.Left, item.Y - item.Height - item.Offset, item.Right - item.Left + 6, item.Height);
					ThemeProvider.DrawMainButton(gr, lineY9, 5, item.Text, prevSettlementBrush, Color.White, null, false, stringFormat, font, LabelArrowDirection.None, new Point(0, 0), 0, 0);
					break;
				}
			}
			}
		}

		/// <summary>
		/// Hit test against the label's span from Left to Right and GetTop to GetBottom, inclusive.
		/// Day-price labels report false, so they never get the full-opacity highlight and are not
		/// clickable.
		/// </summary>
		private bool IsMouseOverLabel(PriceLabel item, int x, int y) {
			if (x <= item.Right && x >= item.Left && y >= item.GetTop() && y <= item.GetBottom()) {
				switch (item.Kind) {
					case LabelKind.High:
						isOverHighLabel = true;
						break;
					case LabelKind.Low:
						isOverLowLabel = true;
						break;
					case LabelKind.PrevClose:
					case LabelKind.Settlement:
					case LabelKind.PrevSettlement:
						return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the day range in the units of the active display mode, so autoscale compares it
		/// with the other series on the same scale. It reports failure when either day value is
		/// unknown (-1 or NaN).
		/// </summary>
		public override bool FindMinMax(out double min, out double max, ChartWindow2 window) {
			switch (parentChart.ScaleSettings.DisplayMode) {
				case PriceDisplayMode.Default:
					min = parentChart.DayHighLow.Low;
					max = parentChart.DayHighLow.High;
					break;
				case PriceDisplayMode.Percent:
					min = parentChart.ScaleSettings.PercentConverter.ToScale(parentChart.DayHighLow.Low);
					max = parentChart.ScaleSettings.PercentConverter.ToScale(parentChart.DayHighLow.High);
					break;
				case PriceDisplayMode.Log:
					min = parentChart.ScaleSettings.LogConverter.ToScale(parentChart.DayHighLow.Low);
					max = parentChart.ScaleSettings.LogConverter.ToScale(parentChart.DayHighLow.High);
					break;
				// Unknown modes fall back to raw prices like Default.
				default:
					min = parentChart.DayHighLow.Low;
					max = parentChart.DayHighLow.High;
					break;
			}

			// The out values are assigned even when the result is false, so callers must check the
			// return value before using them.
			return parentChart.DayHighLow.Low != -1 && !double.IsNaN(parentChart.DayHighLow.Low) && parentChart.DayHighLow.High != -1 && !double.IsNaN(parentChart.DayHighLow.High);
		}

		/// <summary>
		/// Releases the pens and brushes, then drops the chart reference before the base cleanup.
		/// </summary>
		public override void Dispose() {
			DisposeDrawingObjects();
			parentChart = null;
			base.Dispose();
		}

		/// <summary>
		/// Null checks let this run from the first ThemeChanged call, before any pen or brush
		/// exists.
		/// </summary>
		private void DisposeDrawingObjects() {
			if (highLowBrush != null) highLowBrush.Dispose();
			if (highLowPen != null) highLowPen.Dispose();
			if (prevCloseBrush != null) prevCloseBrush.Dispose();
			if (prevClosePen != null) prevClosePen.Dispose();
			if (settlementBrush != null) settlementBrush.Dispose();
			if (settlementPen != null) settlementPen.Dispose();
			if (prevSettlementBrush != null) prevSettlementBrush.Dispose();
			if (prevSettlementPen != null) prevSettlementPen.Dispose();
		}

		/// <summary>
		/// Builds one line-style entry with a checkbox for each line kind whose action state is
		/// visible; the names given here are the keys callBack looks up. SortIndex orders them
		/// previous close, high/low, settlement, previous settlement.
		/// </summary>
		public override ArrayList Properties {
			get {
				ArrayList properties = base.Properties;
				ActionState brushDrawingState = parentChart.ActionStateProvider.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.AllowDrawingAndModification, ActionId.HighlightHighLowPriceDrawing, true));
				if (brushDrawingState.IsVisible) {
					string separatorIcon = "#4#" + Localizer.Translate("property.SeparatorGroup.HighlightPrices");
					LineStyle value = new LineStyle(highLowPen.Color, highLowLineStyle, highLowLineWidth);
					value.ShowCheckBox = true;
					// The high/low checkbox mirrors Visible, which is false without a time frame;
					// the other three take IsChecked from their action state rather than the
					// element's own switches.
					value.Checked = Visible;
					DynProperty item = new DynProperty("ShowHighLow", value, 187, "property.Price Scale") {
						Enabled = brushDrawingState.IsEnabled,
						SeparatorGroup = separatorIcon,
						SortIndex = 60
					};
					properties.Add(item);
				}

				ActionState prevCloseState = parentChart.ActionStateProvider.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.AllowDrawingAndModification, ActionId.HighlightPrevClosePriceDrawing, true));
				if (prevCloseState.IsVisible) {
					string separatorIcon = "#4#" + Localizer.Translate("property.SeparatorGroup.HighlightPrices");
					LineStyle value2 = new LineStyle(prevClosePen.Color, prevCloseLineStyle, prevCloseLineWidth);
					value2.ShowCheckBox = true;
					value2.Checked = prevCloseState.IsChecked;
					DynProperty item2 = new DynProperty("ShowPrevCloseLine", value2, 187, "property.Price Scale") {
						Enabled = prevCloseState.IsEnabled,
						SeparatorGroup = separatorIcon,
						SortIndex = 50
					};
					properties.Add(item2);
				}

				ActionState priceState = parentChart.ActionStateProvider.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.AllowDrawingAndModification, ActionId.HighlightSettlementPriceDrawing, true));
				if (priceState.IsVisible) {
					string separatorIcon = "#4#" + Localizer.Translate("property.SeparatorGroup.HighlightPrices");
					LineStyle value3 = new LineStyle(settlementPen.Color, settlementLineStyle, settlementLineWidth);
					value3.ShowCheckBox = true;
					value3.Checked = priceState.IsChecked;
					DynProperty item3 = new DynProperty("ShowSettlementPrice", value3, 187, "property.Price Scale") {
						Enabled = priceState.IsEnabled,
						SeparatorGroup = separatorIcon,
						SortIndex = 70
					};
					properties.Add(item3);
				}

				ActionState state = parentChart.ActionStateProvider.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.AllowDrawingAndModification, ActionId.HighlightPrevSettlementPriceDrawing, true));
				if (state.IsVisible) {
					string separatorIcon = "#4#" + Localizer.Translate("property.SeparatorGroup.HighlightPrices");
					LineStyle value4 = new LineStyle(prevSettlementPen.Color, prevSettlementLineStyle, prevSettlementLineWidth);
					value4.ShowCheckBox = true;
					value4.Checked = state.IsChecked;
					DynProperty item4 = new DynProperty("ShowPrevSettlementPrice", value4, 187, "property.Price Scale") {
						Enabled = state.IsEnabled,
						SeparatorGroup = separatorIcon,
						SortIndex = 80
					};
					properties.Add(item4);
				}

				return properties;
			}
		}

		/// <summary>
		/// Applies edited line styles. For each entry found with a LineStyle value, the old pen and
		/// brush are disposed and replaced with ones built from the chosen color, width and style
		/// code, and the checkbox sets the matching switch; missing entries leave that line as it
		/// was.
		/// </summary>
		public override void callBack(ArrayList properties) {
			DynProperty propertyByName = DynProperty.FindProperty(properties, "ShowHighLow");
			if (propertyByName != null && propertyByName.Value is LineStyle) {
				highLowBrush.Dispose();
				highLowPen.Dispose();
				highLowBrush = new SolidBrush(((LineStyle)propertyByName.Value).Color);
				highLowLineStyle = ((LineStyle)propertyByName.Value).LineType;
				highLowLineWidth = ((LineStyle)propertyByName.Value).Width;
				highLowPen = Utils.lineType2Pen(((LineStyle)propertyByName.Value).Color, highLowLineWidth, highLowLineStyle);
				// Goes through the Visible setter, which stores the switch without the time-frame
				// condition.
				Visible = ((LineStyle)propertyByName.Value).Checked;
			}
            
			propertyByName = DynProperty.FindProperty(properties, "ShowPrevCloseLine");
			if (propertyByName != null && propertyByName.Value is LineStyle) {
				prevCloseBrush.Dispose();
				prevClosePen.Dispose();
				prevCloseBrush = new SolidBrush(((LineStyle)propertyByName.Value).Color);
				prevCloseLineStyle = ((LineStyle)propertyByName.Value).LineType;
				prevCloseLineWidth = ((LineStyle)propertyByName.Value).Width;
				prevClosePen = Utils.lineType2Pen(((LineStyle)propertyByName.Value).Color, prevCloseLineWidth, prevCloseLineStyle);
				ShowPrevCloseLine = ((LineStyle)propertyByName.Value).Checked;
			}

			propertyByName = DynProperty.FindProperty(properties, "ShowSettlementPrice");
			if (propertyByName != null && propertyByName.Value is LineStyle) {
				settlementBrush.Dispose();
				settlementPen.Dispose();
				settlementBrush = new SolidBrush(((LineStyle)propertyByName.Value).Color);
				settlementLineStyle = ((LineStyle)propertyByName.Value).LineType;
				settlementLineWidth = ((LineStyle)propertyByName.Value).Width;
				settlementPen = Utils.lineType2Pen(((LineStyle)propertyByName.Value).Color, settlementLineWidth, settlementLineStyle);
				// Written to the field directly; the ShowSettlementPrice setter would store the
				// same value.
				showSettlement = ((LineStyle)propertyByName.Value).Checked;
			}

			propertyByName = DynProperty.FindProperty(properties, "ShowPrevSettlementPrice");
			if (propertyByName != null && propertyByName.Value is LineStyle) {
				prevSettlementBrush.Dispose();
				prevSettlementPen.Dispose();
				prevSettlementBrush = new SolidBrush(((LineStyle)propertyByName.Value).Color);
				prevSettlementLineStyle = ((LineStyle)propertyByName.Value).LineType;
				prevSettlementLineWidth = ((LineStyle)propertyByName.Value).Width;
				prevSettlementPen = Utils.lineType2Pen(((LineStyle)propertyByName.Value).Color, prevSettlementLineWidth, prevSettlementLineStyle);
				showPrevSettlement = ((LineStyle)propertyByName.Value).Checked;
			}
		}
	}
}
