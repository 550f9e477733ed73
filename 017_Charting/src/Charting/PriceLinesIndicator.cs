/*
 * Draws the current ask, bid and last prices of the chart's main cash series as horizontal lines,
 * spread lines, a shaded spread area and text labels, and queues price labels for the price scale.
 * Draw takes each quote from the window's first AdvancedChartRenderer when that value is not NaN,
 * and otherwise from the instrument's Level1 data. It then converts the quotes for the chart's
 * price display mode and picks what to draw from the series' price and candle types, the indicator
 * drawing mode and the spread type. Properties exposes these settings as DynProperty entries and
 * callBack reads them back, with the colour setters keeping the cached pens and brushes in step.
 * ThemeChanged recreates the pens and brushes, and Dispose releases them together with the label
 * font.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using AppCore;
using ChartModel;
using Localization;

namespace Charting
{
	/// <summary>
	/// Chart element tied to one AdvancedChart2, whose price display mode, real-time flag and
	/// drawing type it reads on every Draw.
	/// </summary>
	public class PriceLinesIndicator : ChartElement
	{
		#region Properties
		/// <summary>
		/// Цвет цен "Bid"
		/// </summary>
		public Color BidIndicatorColor
		{
			get
			{
				return _BidColor;
			}
			set
			{
				// Setting the colour also recolours the cached brush and pen, so the next Draw
				// uses it at once; both must already exist, which the constructor ensures by
				// calling ThemeChanged.
				_BidColor = value;
				_BidBrush.Color = _BidColor; 
				_BidPen.Color = _BidColor; 
			}
		}
		/// <summary>
		/// Initial value comes from the current theme at construction; ThemeChanged builds the pens
		/// and brushes from the theme colours directly, not from this field.
		/// </summary>
		private Color _BidColor = ThemeProvider.ThemeManager().Current.BuyColor;
		/// <summary>
		/// Цвет цен "Ask"
		/// </summary>
		public Color AskIndicatorColor
		{
			get
			{
				return _AskColor;
			}
			set
			{
				_AskColor = value;
				_AskBrush.Color = _AskColor; 
				_AskPen.Color = _AskColor; 
			}
		}
		private Color _AskColor = ThemeProvider.ThemeManager().Current.SellColor;
		/// <summary>
		/// Цвет цен "Last"
		/// </summary>
		public Color LastIndicatorColor
		{
			get
			{
				return _LastColor;
			}
			set
			{
				_LastColor = value;
				_LastBrush.Color = _LastColor; 
				_LastPen.Color = _LastColor; 
			}
		}
		private Color _LastColor = ThemeProvider.ThemeManager().Current.Chart_lastPrice_LastIndicatorColor;
		/// <summary>
		/// Цвет цен "Spread"
		/// </summary>
		public Color SpreadIndicatorColor
		{
			get
			{
				return _SpreadColor;
			}
			set
			{
				_SpreadColor = value;
				// Only the area brush follows this colour; spread lines and labels use the bid and
				// ask pens and brushes.
				_SpreadBackgroundBrush.Color = _SpreadColor;
			}
		}
		/// <summary>
		/// Alpha 40 out of 255 keeps the spread area mostly transparent, so candles stay visible
		/// beneath it.
		/// </summary>
		private Color _SpreadColor = Color.FromArgb(40, ThemeProvider.ThemeManager().Current.Chart_TimeScaleCursorBackColor);
		#endregion

		#region internal variables
		private AdvancedChart2 _AdvancedChart;
		private SolidBrush _SpreadBackgroundBrush;
		private Pen _AskPen;
		private SolidBrush _AskBrush;
		private Pen _BidPen;
		private SolidBrush _BidBrush;
		private Pen _LastPen;
		private SolidBrush _LastBrush;
		/// <summary>
		/// Theme brush used for the spread area when the ask plots below the bid on screen.
		/// </summary>
		private Brush _IncorrectSpreadBackgroundBrush;
		/// <summary>
		/// Defaults draw a scale marker with a line and no spread; callBack overwrites both from
		/// the property list.
		/// </summary>
		private PriceIndicatorMode _PriceIndicatorDrawingType = PriceIndicatorMode.ScaleMarkerWithLine;
		private SpreadType _SpreadType = SpreadType.None;
		private Font _LabelFont;
		#endregion

		public PriceLinesIndicator(AdvancedChart2 AdvancedChart) 
		{
			// The font is created here and released in Dispose.
			_LabelFont = new Font(ThemeProvider.ThemeManager().Current.Font_9px_regular, FontStyle.Regular);
			_AdvancedChart = AdvancedChart;
			// ThemeChanged has to run before any colour setter or Draw, because it creates the
			// pens and brushes they use.
			ThemeChanged();
			Localize();
		}
		#region Overrides & impl.
		public override void Localize()
		{
		}
		public override void ThemeChanged()
		{
			// Old objects are released before new ones are made, so repeated theme changes do not
			// pile up GDI handles; on the first call they are all null and DisposeAll skips them.
			DisposeAll(_SpreadBackgroundBrush, _AskPen, _BidPen, _LastPen, _AskBrush, _BidBrush, _LastBrush);
			_SpreadBackgroundBrush = new SolidBrush(Color.FromArgb(40,ThemeProvider.ThemeManager().Current.Chart_TimeScaleCursorBackColor));
			_IncorrectSpreadBackgroundBrush = ThemeProvider.ThemeManager().Current.Chart_SpreadIncorrectBackBrush;

			_AskPen = new Pen(ThemeProvider.ThemeManager().Current.SellColor);
			_BidPen = new Pen(ThemeProvider.ThemeManager().Current.BuyColor);
			_LastPen = new Pen(ThemeProvider.ThemeManager().Current.Chart_lastPrice_LastIndicatorColor);
			_AskBrush = new SolidBrush(ThemeProvider.ThemeManager().Current.SellColor);
			_BidBrush = new SolidBrush(ThemeProvider.ThemeManager().Current.BuyColor);
			_LastBrush = new SolidBrush(ThemeProvider.ThemeManager().Current.Chart_lastPrice_LastIndicatorColor);
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			// For Price A
			double yA = 0;
			// For Price B
			double yB = 0;
			// For Last Quote
			double yLast = 0;

			// For Price A
			double yAInWindow = 0;
			// For Price B
			double yBInWindow = 0;
			// For Last Quote
			double yLastInWindow = 0;

			// For Price A
			string labelA = "";
			// For Price B
			string labelB = "";
			// For LastPrice
			string labelLast = "";

			// For Price A
			double priceA = 0;
			// For Price B
			double priceB = 0;

			if (!Visible)
				return;
			// Draw needs the caller's DrawParams for the selected instrument, the account and the
			// shared label list; without them nothing is drawn.
			DrawParams p = advParams as DrawParams;
			if (p == null)
				return;
			DrawParams ap = p;
			AggregationOptions instr = ap.select_object_by_type;
			Account account = ap.select_account_by_type;
			if ((instr == null) || (instr.Level1 == null))
				return;
			// Only a CashSeries main chart provides the scales and candle source used below.
			if ((ap.mainElement.chart == null) ||
				!(ap.mainElement.chart is CashSeries))
				return;
			PriceDisplayMode priceDisplayType = _AdvancedChart.ChartSettings.baseShowPriceType;
			Rectangle chartWindowBounds = windowsContainer.MainWindow.cyclesArea.Rectangle;
			Rectangle windowBounds = window.ContentRectangle;
			CashSeries tc = (CashSeries)ap.mainElement.chart;
			// The clip runs from the window's left and top edges to the right and bottom of the
			// main window's cycles area, so lines stay inside the plotting area; every later
			// return resets it.
			gr.SetClip(new Rectangle(windowBounds.Left, windowBounds.Top, chartWindowBounds.Right - windowBounds.Left, chartWindowBounds.Bottom - windowBounds.Top));
			// Ask and bid are shown as an upper and a lower mark only for OHLC candles; every
			// other case gets a single label.
			bool ispricesAreUpDown = tc.Source.GetCandlePartType() == CandlePartType.OHLC && tc.Source.ChartDataType == ChartDataType.Candles;
			// The PriceType codes are used as they stand; these two flags decide which quote and
			// which colour goes to each label and line.
			bool pricesAreClassic = tc.Source.PriceType != 1000;
			bool pricesAreLines = tc.Source.PriceType == 4;

            AdvancedChartRenderer lastqoute = window.FirstRenderer<AdvancedChartRenderer>();
            // A renderer value wins unless it is NaN, so the lines follow the quote the chart last
            // rendered; Level1 is used otherwise, including when the window has no
            // AdvancedChartRenderer.
            yA = (lastqoute != null && !double.IsNaN(lastqoute.AskPrice)) ? lastqoute.AskPrice : instr.Level1.getAsk(account); 
            yB = (lastqoute != null && !double.IsNaN(lastqoute.BidPrice)) ? lastqoute.BidPrice : instr.Level1.getBid(account);
            yLast = (lastqoute != null && !double.IsNaN(lastqoute.LastPrice)) ? lastqoute.LastPrice : instr.Level1.getLastPrice(account);
			// Session flags follow the same rule: the renderer's flag when it has a value, else
			// the Level1 flag.
			MainTypes? fl;
            if (lastqoute == null || !lastqoute.BidAskSessionFlag.HasValue)
                fl = instr.Level1.getBidAskSessionFlag;
            else
                fl = lastqoute.BidAskSessionFlag.Value;
			MainTypes? lfl;
            if (lastqoute == null || !lastqoute.LastSessionFlag.HasValue)
                lfl = instr.Level1.getLastSessionFlag;
            else
                lfl = lastqoute.LastSessionFlag.Value;
			// Calculate the positions of prices in the window
			switch (priceDisplayType)
			{
					// Classic
			case PriceDisplayMode.Classic:
					// Get a position in window pixels
					yAInWindow = window.coordinates.getValueYCoordInDeltaChart(yB);
					// Pixel positions are crossed: yAInWindow holds the bid's y and yBInWindow the
					// ask's, and all drawing below relies on that pairing.
					yBInWindow = window.coordinates.getValueYCoordInDeltaChart(yA);
					yLastInWindow = window.coordinates.getValueYCoordInDeltaChart(yLast);
					// Create a price and a corresponded label
					labelLast = instr.formatPrice(yLast, true);
					// In case if all line types are set to classic
					priceA = pricesAreClassic ? yB : yA;
					// With classic prices priceA is the bid and priceB the ask, otherwise the
					// reverse; for example bid 1.1000 and ask 1.1002 with classic prices give
					// priceA 1.1000 and priceB 1.1002.
					priceB = pricesAreClassic ? yA : yB;							// Label is the same - desc history charts appearance
					labelA = instr.formatPrice(priceA, true);
					labelB = instr.formatPrice(priceB, true);
					break;
					// Percents
			case PriceDisplayMode.Percents:
					// Get a position in window pixels
					yB = tc.Scales.Percents.Convert(yB);
					// In percent mode the quote variables are overwritten with percent values, so
					// yA, yB and yLast are no longer raw prices after this case.
					yA = tc.Scales.Percents.Convert(yA);
					yAInWindow = window.coordinates.getValueYCoordInDeltaChart(yB);
					yBInWindow = window.coordinates.getValueYCoordInDeltaChart(yA);
					// Create a price and a corresponded label
					yLast = tc.Scales.Percents.Convert(yLast);	//get the close value in percents to the prev candle
					yLastInWindow = window.coordinates.getValueYCoordInDeltaChart(yLast);
					// N2 gives two decimals, so a value of 0.5 is shown as 0.50 followed by a
					// percent sign.
					labelLast = yLast.ToString("N2") + "%";
					// In case if all line types are set to classic
					priceA = pricesAreClassic ? yB : yA;
					priceB = pricesAreClassic ? yA : yB;							// Label is the same - desc history charts appearance
					labelA = priceA.ToString("N2") + "%";
					labelB = priceB.ToString("N2") + "%";
					break;
					// In points
			case PriceDisplayMode.InPoints:
					// Get a position in window pixels
					yB = tc.Scales.Points.Convert(yB);							// Get the difference in ptrs 
					// As in percent mode, the quotes are replaced by their converted point values
					// before pixel positions are taken.
					yA = tc.Scales.Points.Convert(yA);							// Get the difference in ptrs 
					yAInWindow = window.coordinates.getValueYCoordInDeltaChart(yB);
					yBInWindow = window.coordinates.getValueYCoordInDeltaChart(yA);
					// In case if all line types are set to classic
					yLast = tc.Scales.Points.Convert(yLast);				
					yLastInWindow = window.coordinates.getValueYCoordInDeltaChart(yLast);
					// Labels turn the point value back with InPoints and then format it as an
					// instrument price.
					labelLast = instr.formatPrice(tc.Scales.Points.InPoints(yLast), true); 	
					priceA = pricesAreClassic ? yB : yA;
					priceB = pricesAreClassic ? yA : yB;							// Label is the same - desc history charts appearance
					labelA = instr.formatPrice(tc.Scales.Points.InPoints(priceA), true);
					labelB = instr.formatPrice(tc.Scales.Points.InPoints(priceB), true);
					break;
			}

			// Line chart, with no LAST price
			if (pricesAreLines && double.IsNaN(yLast))
			{
				// A line chart needs a last price; without one nothing is drawn.
				gr.ResetClip();
				return;
			}
			// For other charts a NaN priceA always stops drawing, while a NaN priceB stops it only
			// when both prices would be shown.
			if (!pricesAreLines)
				if (((ispricesAreUpDown) && ((double.IsNaN(priceA)) || (double.IsNaN(priceB)))) || (double.IsNaN(priceA)))
				{
					gr.ResetClip();
					return;
				}

			if (_PriceIndicatorDrawingType != PriceIndicatorMode.None)
			{
				// Outside real-time mode, nothing more is drawn when the relevant session flag
				// (the last flag for line prices, the bid/ask flag otherwise) is set and is not a
				// main session type; a null flag lets drawing go on.
				if (!_AdvancedChart.IsRealTime)
				{
					// The clip set above is reset before this return.
					MainTypes? entrySessionFlag = pricesAreLines ? lfl : fl;
					// If the current session is closed - do not draw indicators
					if (entrySessionFlag != null && !TradingSession.IsMainType(entrySessionFlag.Value))
					{
						gr.ResetClip();
						return;
					}
				}

				if (!pricesAreLines)
				{
					// Insert up and down (Bid and Ask for the default type of chart) prices indicators into a list of indicators. up - the most significant price
					if (ispricesAreUpDown)
					{
						// Labels are only queued in the shared list for later drawing on the
						// scale; each brush follows the same classic swap as its price.
						ap.curLabelsList.Add(new PriceLabel(LabelStyle.Price, priceA, pricesAreClassic ? _BidBrush : _AskBrush, labelA, null, null, null, -1));
						ap.curLabelsList.Add(new PriceLabel(LabelStyle.Price, priceB, pricesAreClassic ? _AskBrush : _BidBrush, labelB, null, null, null, -1));
					}
					else
						ap.curLabelsList.Add(new PriceLabel(LabelStyle.Price, priceA, pricesAreClassic ? _BidBrush : _AskBrush, labelA, null, null, null, -1));
				}
				else
				{
					// Insert Last price indicator into a list of indicators
					priceA = yLast;							
					// The last-price line is drawn only in ScaleMarkerWithLine mode, while its
					// scale label is queued in either mode.
					if (_PriceIndicatorDrawingType == PriceIndicatorMode.ScaleMarkerWithLine)
						gr.DrawLine(_LastPen, windowBounds.Left + 2, (int) yLastInWindow, windowBounds.Right-1, (int) yLastInWindow);
					
					ap.curLabelsList.Add(new PriceLabel(LabelStyle.Price, yLast, _LastBrush, labelLast, null, null, null, -1));
				}
				// Lines, the spread area and spread labels are skipped in the two-price OHLC
				// candle case.
				if (!ispricesAreUpDown)
				{
					// Вычисляем границы окна колонок в пиксельных координатах
					int normalizedLeft = windowBounds.Left + 2;
					int right = windowBounds.Right - 1;
					// For default or solid drawing, lines start half a bar left of the x
					// coordinate of index tc.Count, minus one pixel: x 500 with bar width 8 gives
					// 495; otherwise they start two pixels in from the window's left edge.
					if (((int)_AdvancedChart.CurrentDrawingType == (int)AdvancedChartDrawingType.Default) || (_AdvancedChart.CurrentDrawingType == AdvancedChartDrawingType.Solid))
					{
						int candleBarW, candleTailsW;
						AdvancedChartRenderer.CalculateBarWidths(window, out candleBarW, out candleTailsW);
						normalizedLeft = (int) window.coordinates.getXCoordInDeltaChart(tc.Count) - candleBarW / 2 - 1;
					}

					if (pricesAreLines)
					{
						if ((_SpreadType == SpreadType.Line) || (_SpreadType == SpreadType.LineWithLabel))
						{
							if (!double.IsNaN(yAInWindow)) gr.DrawLine(_BidPen, normalizedLeft, (int) yAInWindow, right, (int) yAInWindow);
						}
						if (((_SpreadType == SpreadType.Line) || (_SpreadType == SpreadType.LineWithLabel)) && (!double.IsNaN(yBInWindow))) gr.DrawLine(_AskPen, normalizedLeft, (int) yBInWindow, right, (int) yBInWindow);
					}
					else
						if (pricesAreClassic)
						{
							// With classic prices the bid line depends on the drawing mode and the
							// ask line on the spread type; the branch below swaps those roles.
							if ((_PriceIndicatorDrawingType == PriceIndicatorMode.ScaleMarkerWithLine) && (!double.IsNaN(yAInWindow))) gr.DrawLine(_BidPen, normalizedLeft, (int) yAInWindow, right, (int) yAInWindow);
							if (((_SpreadType == SpreadType.Line) || (_SpreadType == SpreadType.LineWithLabel)) && (!double.IsNaN(yBInWindow))) gr.DrawLine(_AskPen, normalizedLeft, (int) yBInWindow, right, (int) yBInWindow);
						}
						else
						{
							if ((_PriceIndicatorDrawingType == PriceIndicatorMode.ScaleMarkerWithLine) && (!double.IsNaN(yBInWindow))) gr.DrawLine(_AskPen, normalizedLeft, (int) yBInWindow, right, (int) yBInWindow);
							if ((_SpreadType == SpreadType.Line) || (_SpreadType == SpreadType.LineWithLabel))
							{
								if (!double.IsNaN(yAInWindow)) gr.DrawLine(_BidPen, normalizedLeft, (int) yAInWindow, right, (int) yAInWindow);
							}
						}
					// Draw a Chart spread
					if (_SpreadType == SpreadType.Area)
					{
						// Screen y grows downward, so yBInWindow above yAInWindow in value means
						// the ask plots below the bid, and that inverted band gets the
						// incorrect-spread brush; for example 120 and 100 fill a 20-pixel band
						// starting at y 100.
						if (yBInWindow > yAInWindow)
							gr.FillRectangle(_IncorrectSpreadBackgroundBrush, windowBounds.Left + 1, (int) yAInWindow, windowBounds.Width - 1, (int) (yBInWindow - yAInWindow));
						else
							gr.FillRectangle(_SpreadBackgroundBrush, windowBounds.Left + 1, (int) yBInWindow, windowBounds.Width - 1, (int) (yAInWindow - yBInWindow));
					}
					// Draw the spread labels
					if ((_SpreadType == SpreadType.LineWithLabel) || (_SpreadType == SpreadType.Label))
					{
						string s = labelB;
						// The first spread label is right-aligned to the window edge; with classic
						// prices it sits font height plus 2 pixels above the line at yBInWindow,
						// otherwise 2 pixels below the line at yAInWindow.
						gr.DrawString(s, _LabelFont, pricesAreClassic ? _AskBrush : _BidBrush, windowBounds.Right - gr.MeasureString(s,_LabelFont).Width, (int) (pricesAreClassic ? yBInWindow : yAInWindow) + (pricesAreClassic ? -(_LabelFont.Height + 2) : 2));
						if (pricesAreLines)
						{
							// This second label is formatted as a price, as a points price or as a
							// percent, following the price display mode.
							s = (_AdvancedChart.ChartSettings.baseShowPriceType == PriceDisplayMode.Classic) ? instr.formatPrice(pricesAreClassic ? yB : yA, true) : (_AdvancedChart.ChartSettings.baseShowPriceType == PriceDisplayMode.InPoints) ? instr.formatPrice(tc.Scales.Points.InPoints(pricesAreClassic ? yB : yA), true) : (pricesAreClassic ? yB : yA).ToString("N2") + "%";
							// The second label, shown only for line prices, takes the opposite
							// quote, colour and side of its line from the first.
							gr.DrawString(s, _LabelFont, pricesAreClassic ? _BidBrush : _AskBrush, windowBounds.Right - gr.MeasureString(s,_LabelFont).Width, (int) (pricesAreClassic ? yAInWindow : yBInWindow) + (pricesAreClassic ? 2 : -(_LabelFont.Height + 2)));
						}
					}
				}
			}
			gr.ResetClip();
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList arr = base.Properties;
				// These settings are offered only when the chart allows the showCropPriceSlider
				// action; otherwise only the base properties are returned.
				if (_AdvancedChart.advancedChartProcessor.GetAdvancedChartActionState(
					MenuItemFactory.Create(MenuItemKind.showCropPriceSlider, null, true))
					.actionEnable)
				{
					DynProperty prop;
					string sep="#4#"+Localizer.Translate("property.SeparatorGroup.HighlightPrices");
					prop = new DynProperty("property.PriceIndicatorDrawingType", (int)_PriceIndicatorDrawingType, 185, "property.Price Scale");
					prop.SortIndex = 10;
					// Combo values 0, 1 and 2 are cast straight to PriceIndicatorMode in callBack,
					// so each must stand for the mode its caption names.
					prop.ObjectVariants = new object[]
					{
						new Utils.ComboItem(Localizer.Translate("property.PriceIndicatorDrawingType.ScaleMarker"),0),
						new Utils.ComboItem(Localizer.Translate("property.PriceIndicatorDrawingType.ScaleMarkerWithLine"),1),
						new Utils.ComboItem(Localizer.Translate("property.PriceIndicatorDrawingType.None"),2)
					};
					prop.SeparatorGroup = sep;
					arr.Add(prop);
					prop = new DynProperty("property.lastPrice_BidIndicatorColor", ColorHelper.ToArgb(BidIndicatorColor), 2, "property.Price Scale");
					prop.SeparatorGroup = sep;
					// SortIndex sets the display order (ask 20, last 30, bid 40, spread type 42,
					// spread colour 44), whatever order the entries are added in.
					prop.SortIndex = 40;
					arr.Add(prop);
					prop = new DynProperty("property.lastPrice_AskIndicatorColor", ColorHelper.ToArgb(AskIndicatorColor), 2, "property.Price Scale");
					prop.SeparatorGroup = sep;
					prop.SortIndex = 20;
					arr.Add(prop);
					prop = new DynProperty("property.lastPrice_LastIndicatorColor", ColorHelper.ToArgb(LastIndicatorColor), 2, "property.Price Scale");
					prop.SeparatorGroup = sep;
					prop.SortIndex = 30;
					arr.Add(prop);
					prop = new DynProperty("property.lastPrice_SpreadIndicatorColor", ColorHelper.ToArgb(SpreadIndicatorColor), 2, "property.Price Scale");
					prop.SeparatorGroup = sep;
					prop.EnabilityValue = (int)SpreadType.None;
					// The spread colour entry is enabled only while the current spread type is not
					// None; the spread type entry lists it in AssignedProperty.
					prop.Enabled = _SpreadType != SpreadType.None;
					prop.SortIndex = 44;
					arr.Add(prop);
					prop = new DynProperty("property.SpreadType", (int)_SpreadType, 185, "property.Price Scale");
					prop.SortIndex = 42;
					prop.Inverse = true;
					prop.AssignedProperty.AddRange(new string[] { "property.lastPrice_SpreadIndicatorColor" });
					prop.ObjectVariants = new object[]
					{
						new Utils.ComboItem(Localizer.Translate("property.SpreadType.None"),(int)SpreadType.None),
						new Utils.ComboItem(Localizer.Translate("property.SpreadType.Area"),(int)SpreadType.Area),
						new Utils.ComboItem(Localizer.Translate("property.SpreadType.Line"),(int)SpreadType.Line),
						new Utils.ComboItem(Localizer.Translate("property.SpreadType.LineWithLabel"),(int)SpreadType.LineWithLabel),
						new Utils.ComboItem(Localizer.Translate("property.SpreadType.Label"),(int)SpreadType.Label),
					};
					prop.SeparatorGroup = sep;
					arr.Add(prop);
				}
				return arr;
			}
		}

		public override void callBack(ArrayList properties)
		{
			// Each lookup passes the current setting as its default.
			_PriceIndicatorDrawingType = (PriceIndicatorMode)Convert.ToInt32(DynProperty.GetValue(properties, "property.PriceIndicatorDrawingType", (int)_PriceIndicatorDrawingType));
			_SpreadType = (SpreadType)Convert.ToInt32(DynProperty.GetValue(properties, "property.SpreadType", (int)_SpreadType));
			// Colours go through the property setters so the cached pens and brushes are
			// recoloured as well.
			BidIndicatorColor = ColorHelper.FromArgb((int)DynProperty.GetValue(properties, "property.lastPrice_BidIndicatorColor", _BidColor.ToArgb()));
			AskIndicatorColor = ColorHelper.FromArgb((int)DynProperty.GetValue(properties, "property.lastPrice_AskIndicatorColor", _AskColor.ToArgb()));
			LastIndicatorColor = ColorHelper.FromArgb((int)DynProperty.GetValue(properties, "property.lastPrice_LastIndicatorColor", _LastColor.ToArgb()));
			SpreadIndicatorColor = Color.FromArgb((int)DynProperty.GetValue(properties, "property.lastPrice_SpreadIndicatorColor", _SpreadColor.ToArgb()));
		}

		#endregion

		#region Dispose()
		public override void Dispose()
		{
			// The label font is released only here, not in ThemeChanged, because the constructor
			// creates it once.
			DisposeAll(_SpreadBackgroundBrush, _AskPen, _BidPen, _LastPen, _AskBrush, _BidBrush, _LastBrush, _LabelFont);
			_AdvancedChart = null;
			base.Dispose();
		}

		/// <summary>
		/// Null entries are skipped, so this can run before the objects exist.
		/// </summary>
		private static void DisposeAll(params IDisposable[] items)
		{
			foreach (IDisposable d in items)
				if (d != null)
					d.Dispose();
		}
		#endregion
	}
}
