/*
 * Draws current-price markers for one chart window. It picks either the last price or the bid and
 * ask of the series and maps them onto the window's price scale. It then queues scale labels on
 * the draw parameters and paints price lines, spread lines, a spread area or spread text straight
 * onto the Graphics. Each price comes from the window's chart renderer when that holds a non-NaN
 * value, and from the instrument's Level1 data otherwise. Properties builds the items the user
 * edits, and callBack reads them back into the modes and colours. The colour setters retint the
 * pens and brushes that ThemeChanged creates, so ThemeChanged must run first, as the constructor
 * does.
 */
using System;
using System.Collections;
using System.Drawing;
using ChartStyles;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;

namespace Charting
{
	public class LastPriceIndicator : ChartIndicatorBase
	{
		/// <summary>
		/// Host chart that supplies the scale type, the extended-hours switch, the chart style and
		/// the action state that gates Properties; Dispose sets it to null.
		/// </summary>
		private AdvancedChartControl advancedChart;

		/// <summary>
		/// Fill for the spread area when askY is not greater than bidY. ThemeChanged creates it
		/// with alpha 40, but SpreadIndicatorColor later assigns its colour exactly as given.
		/// </summary>
		private SolidBrush spreadBrush;

		private Pen askPen;

		private SolidBrush askBrush;

		private Pen bidPen;

		private SolidBrush bidBrush;

		private Pen lastPen;

		private SolidBrush lastBrush;

		/// <summary>
		/// Theme brush used for the spread area when askY is greater than bidY.
		/// </summary>
		private Brush spreadAreaBrush;

		/// <summary>
		/// Starts with a scale marker plus a full-width price line; callBack replaces it.
		/// </summary>
		private PriceIndicatorDrawingType drawingType = PriceIndicatorDrawingType.ScaleMarkerWithLine;

		/// <summary>
		/// With None, no spread line, area or text is drawn until the user picks another spread
		/// type.
		/// </summary>
		private SpreadType spreadType = SpreadType.None;

		/// <summary>
		/// These colour fields start from the active theme. ThemeChanged rebuilds the pens and
		/// brushes from the theme without reading or changing these fields.
		/// </summary>
		private Color bidColor = ThemeManager.Instance.ActiveTheme.Colors.BuyColor;

		private Color askColor = ThemeManager.Instance.ActiveTheme.Colors.SellColor;

		private Color lastColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_lastPrice_LastIndicatorColor;

		private Color spreadColor = Color.FromArgb(40, ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScalePlateBackgroundColor);

		/// <summary>
		/// Chart font in regular style, used only for the spread text drawn at the right edge of
		/// the window.
		/// </summary>
		private Font labelFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetChartFont(), FontStyle.Regular);

		public Color BidIndicatorColor
		{
			get
			{
				return this.bidColor;
			}
			set
			{
				// Retints the existing brush and pen in place, so both must already exist; the
				// constructor ensures this by calling ThemeChanged first.
				this.bidColor = value;
				this.bidBrush.Color = this.bidColor;
				this.bidPen.Color = this.bidColor;
			}
		}

		public Color AskIndicatorColor
		{
			get
			{
				return this.askColor;
			}
			set
			{
				this.askColor = value;
				this.askBrush.Color = this.askColor;
				this.askPen.Color = this.askColor;
			}
		}

		public Color LastIndicatorColor
		{
			get
			{
				return this.lastColor;
			}
			set
			{
				this.lastColor = value;
				this.lastBrush.Color = this.lastColor;
				this.lastPen.Color = this.lastColor;
			}
		}

		public Color SpreadIndicatorColor
		{
			get
			{
				return this.spreadColor;
			}
			set
			{
				// Only the brush is updated, because the spread colour is never drawn with a pen.
				this.spreadColor = value;
				this.spreadBrush.Color = this.spreadColor;
			}
		}

		public LastPriceIndicator(AdvancedChartControl AdvancedChart)
		{
			this.advancedChart = AdvancedChart;
			// Must precede any colour setter, because the setters dereference the pens and brushes
			// created here.
			this.ThemeChanged();
			this.Localize();
		}

		/// <summary>
		/// Nothing here depends on language, since Properties translates its labels each time it is
		/// read.
		/// </summary>
		public override void Localize()
		{
		}

		public override void ThemeChanged()
		{
			// Replaces every pen and brush with new ones built from the current theme, so colours
			// chosen through the setters are overwritten until callBack runs again.
			this.spreadBrush = new SolidBrush(Color.FromArgb(40, ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScalePlateBackgroundColor));
			this.spreadAreaBrush = ThemeManager.Instance.ActiveTheme.Brushes.ChartSpreadIncorrectBackBrush;
			this.askPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.SellColor);
			this.bidPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.BuyColor);
			this.lastPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_lastPrice_LastIndicatorColor);
			this.askBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.SellColor);
			this.bidBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.BuyColor);
			this.lastBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_lastPrice_LastIndicatorColor);
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!this.Visible)
			{
				return;
			}
			// Without chart-specific DrawParams there is no instrument, account or label list to
			// work with, so nothing is drawn.
			DrawParams drawParams = advParams as DrawParams;
			if (drawParams == null)
			{
				return;
			}
			Trading.Orders.IInstrument instrument = drawParams.Instrument;
			// Only ChartSeries2 carries the CashItem and scale settings read below, and Level1 is
			// the fallback price source.
			if (instrument == null || instrument.Level1 == null || drawParams.Chart.CurrentSeries == null || !(drawParams.Chart.CurrentSeries is ChartSeries2))
			{
				return;
			}
			DataMode dataMode = this.advancedChart.ScaleSettings.ScaleType;
			Rectangle containerRect = windowsContainer.LayoutRect;
			Rectangle windowRect = window.ClientRectangle;
			ChartSeries2 series = drawParams.Chart.CurrentSeries;
			// The clip runs from the window's top-left corner to the container's bottom-right, so
			// drawing can spill past the window into the container area on the right and below,
			// but not above or to its left.
			gr.SetClip(new Rectangle(windowRect.Left, windowRect.Top, containerRect.Right - windowRect.Left, containerRect.Bottom - windowRect.Top));
			// Bid and ask are shown as a pair only for an unaggregated (tick, period 0) series of the
			// default data type.
			bool showBidAndAsk = series.CashItem.Period == 0 && series.CashItem.ChartDataType == default(ChartDataType);
			// History type 1000 makes ask the primary price; every other value makes bid primary.
			bool bidIsPrimary = series.CashItem.HistoryType != 1000;
			// Only history type 4 switches the indicator to the last price.
			bool showLast = series.CashItem.HistoryType == 4;
			double primaryPrice = 0.0;
			double secondaryPrice = 0.0;
			double bid = 0.0;
			double ask = 0.0;
			double last = 0.0;
			double lastY = 0.0;
			double bidY = 0.0;
			double askY = 0.0;
			string primaryText = string.Empty;
			string secondaryText = string.Empty;
			string lastText = string.Empty;
			AdvancedChartRenderer renderer = window.FindRendererOfType<AdvancedChartRenderer>();
			// A NaN from the renderer means it has no price, so Level1 is asked for the given
			// account instead.
			ask = ((renderer != null && !double.IsNaN(renderer.AskPrice)) ? renderer.AskPrice : instrument.Level1.getAsk(drawParams.Account));
			bid = ((renderer != null && !double.IsNaN(renderer.BidPrice)) ? renderer.BidPrice : instrument.Level1.getBid(drawParams.Account));
			last = ((renderer != null && !double.IsNaN(renderer.LastPrice)) ? renderer.LastPrice : instrument.Level1.getLastPrice(drawParams.Account, true));
			MainTypes? sessionFlag;
			MainTypes? bidAskSessionFlag;
			if (renderer != null)
			{
				sessionFlag = renderer.BidAskSessionFlag;
			}
			else
			{
				sessionFlag = null;
			}
			// A null renderer flag falls back to the Level1 flag. A null result disables the
			// extended-hours check below.
			bidAskSessionFlag = (sessionFlag ?? instrument.Level1.getBidAskSessionFlag);
			MainTypes? lastSessionFlag;
			if (renderer != null)
			{
				sessionFlag = renderer.LastSessionFlag;
			}
			else
			{
				sessionFlag = null;
			}
			lastSessionFlag = (sessionFlag ?? instrument.Level1.getLastSessionFlag);
			// Every Y value is a pixel from PriceToValue, taken after the price is converted into
			// the scale's own units. Any DataMode not listed here leaves all Y values at 0 and all
			// texts empty.
			switch (dataMode)
			{
			case DataMode.Price:
				bidY = window.PriceScaler.PriceToValue(bid);
				askY = window.PriceScaler.PriceToValue(ask);
				lastY = window.PriceScaler.PriceToValue(last);
				lastText = instrument.formatPrice(last, true);
				primaryPrice = (bidIsPrimary ? bid : ask);
				secondaryPrice = (bidIsPrimary ? ask : bid);
				primaryText = instrument.formatPrice(primaryPrice, true);
				secondaryText = instrument.formatPrice(secondaryPrice, true);
				break;
			case DataMode.Percent:
				bid = series.Settings.RelativeScale.ToScale(bid);
				ask = series.Settings.RelativeScale.ToScale(ask);
				bidY = window.PriceScaler.PriceToValue(bid);
				askY = window.PriceScaler.PriceToValue(ask);
				last = series.Settings.RelativeScale.ToScale(last);
				lastY = window.PriceScaler.PriceToValue(last);
				// Percent labels are the scaled value with two decimals, so a relative value of
				// 2.5 prints as 2.50%.
				lastText = last.ToString("N2") + "%";
				primaryPrice = (bidIsPrimary ? bid : ask);
				secondaryPrice = (bidIsPrimary ? ask : bid);
				primaryText = primaryPrice.ToString("N2") + "%";
				secondaryText = secondaryPrice.ToString("N2") + "%";
				break;
			case DataMode.Logarithmic:
				bid = series.Settings.LogScale.ToScale(bid);
				ask = series.Settings.LogScale.ToScale(ask);
				bidY = window.PriceScaler.PriceToValue(bid);
				askY = window.PriceScaler.PriceToValue(ask);
				last = series.Settings.LogScale.ToScale(last);
				lastY = window.PriceScaler.PriceToValue(last);
				// The Y position uses the log value, but the label converts it back with FromScale
				// so it shows a real price in the instrument's format.
				lastText = instrument.formatPrice(series.Settings.LogScale.FromScale(last), true);
				primaryPrice = (bidIsPrimary ? bid : ask);
				secondaryPrice = (bidIsPrimary ? ask : bid);
				primaryText = instrument.formatPrice(series.Settings.LogScale.FromScale(primaryPrice), true);
				secondaryText = instrument.formatPrice(series.Settings.LogScale.FromScale(secondaryPrice), true);
				break;
			}
			// In last-price mode only the last price must be a number; bid and ask lines are
			// skipped one by one further down.
			if (showLast && double.IsNaN(last))
			{
				return;
			}
			// Otherwise the primary price must be a number, and in bid-and-ask mode the secondary
			// one as well.
			if (!showLast && ((showBidAndAsk && (double.IsNaN(primaryPrice) || double.IsNaN(secondaryPrice))) || double.IsNaN(primaryPrice)))
			{
				return;
			}
			if (this.drawingType != PriceIndicatorDrawingType.None)
			{
				if (!this.advancedChart.ShowExtendedHours)
				{
					// The session flag that is checked belongs to the price actually shown. Any
					// flag that is not a main session hides the indicator when extended hours are
					// off.
					MainTypes? flagToCheck = showLast ? lastSessionFlag : bidAskSessionFlag;
					if (flagToCheck != null && !SessionPeriod.IsMainType(flagToCheck.Value))
					{
						return;
					}
				}
				if (showLast)
				{
					primaryPrice = last;
					if (this.drawingType == PriceIndicatorDrawingType.ScaleMarkerWithLine)
					{
						gr.DrawLine(this.lastPen, windowRect.Left + 2, (int)lastY, windowRect.Right - 1, (int)lastY);
					}
					// Scale labels are only queued on drawParams.Labels with the scaled price;
					// this method does not draw them.
					drawParams.Labels.Add(new ChartDrawItem(MarkerKind.Price, last, this.lastBrush, lastText, null, null, null, -1));
				}
				else if (showBidAndAsk)
				{
					// Both labels are queued, and this mode draws no lines, area or spread text.
					drawParams.Labels.Add(new ChartDrawItem(MarkerKind.Price, primaryPrice, bidIsPrimary ? this.bidBrush : this.askBrush, primaryText, null, null, null, -1));
					drawParams.Labels.Add(new ChartDrawItem(MarkerKind.Price, secondaryPrice, bidIsPrimary ? this.askBrush : this.bidBrush, secondaryText, null, null, null, -1));
				}
				else
				{
					drawParams.Labels.Add(new ChartDrawItem(MarkerKind.Price, primaryPrice, bidIsPrimary ? this.bidBrush : this.askBrush, primaryText, null, null, null, -1));
				}
				// The lines, area and text below apply to last-price mode and to the single-price
				// mode.
				if (!showBidAndAsk)
				{
					int lineLeft = windowRect.Left + 2;
					int lineRight = windowRect.Right - 1;
					if (this.advancedChart.ChartStyle == default(AdvancedChartDrawingType) || this.advancedChart.ChartStyle == AdvancedChartDrawingType.Solid)
					{
						int barWidth;
						int barSpacing;
						AdvancedChartRenderer.CalculateBarMetrics(window, out barWidth, out barSpacing);
						// For the default or solid style, lines start just left of the slot after
						// the last bar. For example, a pixel of 500 and a bar width of 7 give 500
						// - 3 - 1 = 496, with integer halving.
						lineLeft = (int)window.PriceScaler.BarIndexToPixel(series.Count) - barWidth / 2 - 1;
					}
					// In last-price mode the last line was already drawn full width; bid and ask
					// get lines only for the Line and LineWithLabel spread types.
					if (showLast)
					{
						if (this.spreadType == SpreadType.Line || this.spreadType == SpreadType.LineWithLabel)
						{
							if (!double.IsNaN(bidY))
							{
								gr.DrawLine(this.bidPen, lineLeft, (int)bidY, lineRight, (int)bidY);
							}
						}
						if ((this.spreadType == SpreadType.Line || this.spreadType == SpreadType.LineWithLabel) && !double.IsNaN(askY))
						{
							gr.DrawLine(this.askPen, lineLeft, (int)askY, lineRight, (int)askY);
						}
					}
					else if (bidIsPrimary)
					{
						// The primary line follows the drawing type and the secondary line follows
						// the spread type; the else branch does the same with ask as primary.
						if (this.drawingType == PriceIndicatorDrawingType.ScaleMarkerWithLine && !double.IsNaN(bidY))
						{
							gr.DrawLine(this.bidPen, lineLeft, (int)bidY, lineRight, (int)bidY);
						}
						if ((this.spreadType == SpreadType.Line || this.spreadType == SpreadType.LineWithLabel) && !double.IsNaN(askY))
						{
							gr.DrawLine(this.askPen, lineLeft, (int)askY, lineRight, (int)askY);
						}
					}
					else
					{
						if (this.drawingType == PriceIndicatorDrawingType.ScaleMarkerWithLine && !double.IsNaN(askY))
						{
							gr.DrawLine(this.askPen, lineLeft, (int)askY, lineRight, (int)askY);
						}
						if ((this.spreadType == SpreadType.Line || this.spreadType == SpreadType.LineWithLabel) && !double.IsNaN(bidY))
						{
							gr.DrawLine(this.bidPen, lineLeft, (int)bidY, lineRight, (int)bidY);
						}
					}
					// The area spans the full window width between the bid and ask rows; its
					// height is truncated to whole pixels.
					if (this.spreadType == SpreadType.Area)
					{
						if (askY > bidY)
						{
							gr.FillRectangle(this.spreadAreaBrush, windowRect.Left + 1, (int)bidY, windowRect.Width - 1, (int)(askY - bidY));
						}
						else
						{
							gr.FillRectangle(this.spreadBrush, windowRect.Left + 1, (int)askY, windowRect.Width - 1, (int)(bidY - askY));
						}
					}
					if (this.spreadType == SpreadType.LineWithLabel || this.spreadType == SpreadType.Label)
					{
						string text = secondaryText;
						// The text is right-aligned to the window edge. With bid primary, the ask
						// text sits above its line: askY 120 and a font height of 13 give y = 120
						// - 15 = 105. With ask primary, the bid text sits 2 pixels below its line.
						gr.DrawString(text, this.labelFont, bidIsPrimary ? this.askBrush : this.bidBrush, (float)windowRect.Right - gr.MeasureString(text, this.labelFont).Width, (float)((int)(bidIsPrimary ? askY : bidY) + (bidIsPrimary ? (-(this.labelFont.Height + 2)) : 2)));
						if (showLast)
						{
							text = primaryText;
							// In last-price mode the primary text is added on the opposite side of
							// its own line, so the two labels point away from each other.
							gr.DrawString(text, this.labelFont, bidIsPrimary ? this.bidBrush : this.askBrush, (float)windowRect.Right - gr.MeasureString(text, this.labelFont).Width, (float)((int)(bidIsPrimary ? bidY : askY) + (bidIsPrimary ? 2 : (-(this.labelFont.Height + 2)))));
						}
					}
				}
			}
			// Only a complete pass reaches this reset; the early returns above leave the clip set.
			gr.ResetClip();
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				// The price settings are offered only while the HighlightPrices chart action is
				// enabled; otherwise only the base properties are returned.
				if (this.advancedChart.ActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.CreateAction(MenuAction.HighlightPrices, null, true)).Enabled)
				{
					string group = "#4#" + Localization2.Translate("property.SeparatorGroup.HighlightPrices");
					// The combo values 0 to 2 are cast straight back to PriceIndicatorDrawingType
					// in callBack, so they must match the enum's integer values.
					PropertyItem item = new PropertyItem("property.PriceIndicatorDrawingType", (int)this.drawingType, 185, "property.Price Scale");
					item.SortIndex = 10;
					item.Items = new object[]
					{
						new Utils.ComboItem(Localization2.Translate("property.PriceIndicatorDrawingType.ScaleMarker"), 0),
						new Utils.ComboItem(Localization2.Translate("property.PriceIndicatorDrawingType.ScaleMarkerWithLine"), 1),
						new Utils.ComboItem(Localization2.Translate("property.PriceIndicatorDrawingType.None"), 2)
					};
					item.Group = group;
					properties.Add(item);
					// The sort indices order this group as drawing type 10, ask 20, last 30, bid
					// 40, spread type 42 and spread colour 44.
					item = new PropertyItem("property.lastPrice_BidIndicatorColor", this.BidIndicatorColor.ToArgb(), 2, "property.Price Scale");
					item.Group = group;
					item.SortIndex = 40;
					properties.Add(item);
					item = new PropertyItem("property.lastPrice_AskIndicatorColor", this.AskIndicatorColor.ToArgb(), 2, "property.Price Scale");
					item.Group = group;
					item.SortIndex = 20;
					properties.Add(item);
					item = new PropertyItem("property.lastPrice_LastIndicatorColor", this.LastIndicatorColor.ToArgb(), 2, "property.Price Scale");
					item.Group = group;
					item.SortIndex = 30;
					properties.Add(item);
					item = new PropertyItem("property.lastPrice_SpreadIndicatorColor", this.SpreadIndicatorColor.ToArgb(), 2, "property.Price Scale");
					item.Group = group;
					// The spread colour is editable only while a spread type is set. Its
					// DisabledValue of 4 matches the value of the None combo item below.
					item.DisabledValue = 4;
					item.Enabled = (this.spreadType != SpreadType.None);
					item.SortIndex = 44;
					properties.Add(item);
					item = new PropertyItem("property.SpreadType", (int)this.spreadType, 185, "property.Price Scale");
					item.SortIndex = 42;
					// Listing the spread colour as a dependent ties its state to this selection.
					item.HasDependents = true;
					item.DependentNames.AddRange(new string[]
					{
						"property.lastPrice_SpreadIndicatorColor"
					});
					// As with the drawing type, these values are cast straight back to SpreadType,
					// so None must be 4 and Area to Label must be 0 to 3.
					item.Items = new object[]
					{
						new Utils.ComboItem(Localization2.Translate("property.SpreadType.None"), 4),
						new Utils.ComboItem(Localization2.Translate("property.SpreadType.Area"), 0),
						new Utils.ComboItem(Localization2.Translate("property.SpreadType.Line"), 1),
						new Utils.ComboItem(Localization2.Translate("property.SpreadType.LineWithLabel"), 2),
						new Utils.ComboItem(Localization2.Translate("property.SpreadType.Label"), 3)
					};
					item.Group = group;
					properties.Add(item);
				}
				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			// Each value falls back to the current setting, so a missing key leaves that setting
			// unchanged.
			this.drawingType = (PriceIndicatorDrawingType)Convert.ToInt32(PropertyItem.GetValue(properties, "property.PriceIndicatorDrawingType", (int)this.drawingType));
			this.spreadType = (SpreadType)Convert.ToInt32(PropertyItem.GetValue(properties, "property.SpreadType", (int)this.spreadType));
			// Colours pass through the setters, so the pens and brushes pick up the new values at
			// once. The stored value must be a boxed int for the direct cast.
			this.BidIndicatorColor = Color.FromArgb((int)PropertyItem.GetValue(properties, "property.lastPrice_BidIndicatorColor", this.bidColor.ToArgb()));
			this.AskIndicatorColor = Color.FromArgb((int)PropertyItem.GetValue(properties, "property.lastPrice_AskIndicatorColor", this.askColor.ToArgb()));
			this.LastIndicatorColor = Color.FromArgb((int)PropertyItem.GetValue(properties, "property.lastPrice_LastIndicatorColor", this.lastColor.ToArgb()));
			this.SpreadIndicatorColor = Color.FromArgb((int)PropertyItem.GetValue(properties, "property.lastPrice_SpreadIndicatorColor", this.spreadColor.ToArgb()));
		}

		public override void Dispose()
		{
			// Draw and Properties both dereference advancedChart, so neither may run after this.
			this.advancedChart = null;
			base.Dispose();
		}
	}
}
