/*
 * Draws, for each bar date of a returns chart, one column or dot per asset whose height is that
 * asset's return measured from the zero line. It can also draw a strip of percent cells under the
 * columns and a header cell in the price-scale area. SetSeries supplies the date-keyed returns and
 * the per-asset legend brushes, and derives the faded brushes and the widest asset count; Draw
 * reads all of these on every paint, and ClearSeries empties them so Draw returns early. Mouse
 * move and leave record the cursor position that Draw uses to pick which bar keeps full-strength
 * colours. Properties exposes the colours, the table toggle and the drawing style as items, and
 * callBack writes edited values back under the same keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using AdvancedCharts;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using ChartStyles;
using AppHost;
using Rendering;
// The return of one asset at a date (the renderer's series: the asset and its return).
using InstrumentInfo = Charting.AssetReturnPoint;

namespace Charting
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

	internal class AssetReturnsRenderer : ChartIndicatorBase
	{
		/// <summary>
		/// Only Forest (filled column) and Dot are offered in Properties, and Draw paints nothing
		/// for any other value.
		/// </summary>
		private AdvancedChartDrawingType drawingType;

		/// <summary>
		/// Returns keyed by bar date, null until SetSeries. Draw looks up each bar's time here, so
		/// a bar whose date is missing or maps to an empty list draws nothing.
		/// </summary>
		private Dictionary<DateTime, List<InstrumentInfo>> instrumentSeries;

		/// <summary>
		/// Used for the hovered bar. Every asset in the series needs an entry here, or the lookup
		/// in Draw throws.
		/// </summary>
		private Dictionary<Trading.Orders.IInstrument, Brush> legendBrushes;

		/// <summary>
		/// Copies of the legend brushes at alpha 80 of 255, drawn for every bar other than the
		/// hovered one. This renderer owns them: SetSeries and ClearSeries dispose and rebuild
		/// them.
		/// </summary>
		private Dictionary<Trading.Orders.IInstrument, Brush> fadedLegendBrushes;

		/// <summary>
		/// Largest number of assets on any one date, and never less than 1, because Draw divides
		/// the bar width by it.
		/// </summary>
		private int maxInstrumentCount;

		private bool assetReturnsVisible;

		private Font font;

		private StringFormat stringFormat;

		private Brush positiveBrush;

		private Color positiveColor;

		private Brush negativeBrush;

		private Color negativeColor;

		private Pen gridPen;

		private Color gridColor;

		private Brush headerFontBrush;

		private Color headerFontColor;

		private Pen headerGridPen;

		private Color headerGridColor;

		private string headerText;

		/// <summary>
		/// Point.Empty means the cursor is outside the chart, and then every bar is drawn at full
		/// strength.
		/// </summary>
		private Point mouseLocation;

		/// <summary>
		/// Raised only when AssetReturnsVisible actually changes value.
		/// </summary>
		public event Action AssetStatisticsVisibleChanged;

		public bool AssetReturnsVisible
		{
			get
			{
				return assetReturnsVisible;
			}
			set
			{
				if (value != assetReturnsVisible)
				{
					assetReturnsVisible = value;
					AssetStatisticsVisibleChanged?.Invoke();
				}
			}
		}

		/// <summary>
		/// Each colour setter disposes the previous brush or pen and builds a new one, so the
		/// drawing objects always match the stored colour. ThemeChanged and callBack both go
		/// through these setters.
		/// </summary>
		public Color PositiveColor
		{
			get
			{
				return positiveColor;
			}
			set
			{
				positiveColor = value;
				positiveBrush?.Dispose();
				positiveBrush = new SolidBrush(positiveColor);
			}
		}

		public Color NegativeColor
		{
			get
			{
				return negativeColor;
			}
			set
			{
				negativeColor = value;
				negativeBrush?.Dispose();
				negativeBrush = new SolidBrush(negativeColor);
			}
		}

		public Color GridColor
		{
			get
			{
				return gridColor;
			}
			set
			{
				gridColor = value;
				gridPen?.Dispose();
				gridPen = new Pen(gridColor);
			}
		}

		public Color HeaderFontColor
		{
			get
			{
				return headerFontColor;
			}
			set
			{
				headerFontColor = value;
				headerFontBrush?.Dispose();
				headerFontBrush = new SolidBrush(headerFontColor);
			}
		}

		public Color HeaderGridColor
		{
			get
			{
				return headerGridColor;
			}
			set
			{
				headerGridColor = value;
				headerGridPen?.Dispose();
				headerGridPen = new Pen(headerGridColor);
			}
		}

		/// <summary>
		/// The table toggle lists the three colour items and the returns-colour pair as dependents,
		/// and those items are enabled only while the table is visible. Single colours are passed
		/// as ARGB ints, which callBack turns back into colours with Color.FromArgb.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				PropertyItem value = new PropertyItem("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.AssetReturnsVisible", AssetReturnsVisible, 4, "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
				{
					SortIndex = 0,
					DependentNames = 
					{
						"panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.GridColor", "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderFontColor", "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderGridColor", "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor"
					}
				};
				properties.Add(value);
				value = new PropertyItem("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.GridColor", GridColor.ToArgb(), 2, "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
				{
					Enabled = AssetReturnsVisible,
					SortIndex = 5
				};
				properties.Add(value);
				value = new PropertyItem("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderFontColor", HeaderFontColor.ToArgb(), 2, "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
				{
					Enabled = AssetReturnsVisible,
					SortIndex = 10
				};
				properties.Add(value);
				value = new PropertyItem("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderGridColor", HeaderGridColor.ToArgb(), 2, "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
				{
					Enabled = AssetReturnsVisible,
					SortIndex = 15
				};
				properties.Add(value);
				// The positive and negative colours are edited as one pair; callBack reads
				// FirstColor as positive and SecondColor as negative.
				ColorPair colorPair = new ColorPair(PositiveColor, NegativeColor);
				colorPair.Title = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor.Positive");
				colorPair.Subtitle = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor.Negative");
				ColorPair value2 = colorPair;
				value = new PropertyItem("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor", value2, 183, "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
				{
					ParentGroup = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor.SeparatorGroup"),
					SortIndex = 20,
					Enabled = AssetReturnsVisible
				};
				properties.Add(value);
				string text = "#2#" + Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.SeparatorGroup.AssetReturn");
				value = new PropertyItem("AssetRetursDrawingType", (int)drawingType, 185, "property.Data Style");
				value.Caption = Localization2.Translate("property.gr_type");
				value.ParentGroup = text;
				AdvancedChartDrawingType[] value3 = new AdvancedChartDrawingType[2]
				{
					AdvancedChartDrawingType.Forest,
					AdvancedChartDrawingType.Dot
				};
				// Each combo entry shows the translated lower-case style name and stores the
				// enum's int value, which callBack casts back to the drawing type.
				value.Items = new object[value3.Length];
				for (int i = 0; i < value3.Length; i++)
				{
					value.Items[i] = new Utils.ComboItem(Localization2.Translate("chart.tool." + value3[i].ToString().ToLower()), (int)value3[i]);
				}
				value.SortIndex = 0;
				value.GroupIndex = 0;
				properties.Add(value);
				return properties;
			}
		}

		/// <summary>
		/// Defaults are the Forest style and one asset per date until SetSeries runs. The string
		/// format is a private copy of the shared centred format. ThemeChanged runs here so the
		/// font, brushes and pens exist before the first Draw.
		/// </summary>
		public AssetReturnsRenderer()
		{
			drawingType = AdvancedChartDrawingType.Forest;
			fadedLegendBrushes = new Dictionary<Trading.Orders.IInstrument, Brush>();
			maxInstrumentCount = 1;
			headerText = string.Empty;
			mouseLocation = Point.Empty;
			stringFormat = (StringFormat)StringFormats.Centered.Clone();
			Localize();
			ThemeChanged();
			UseInAutoscale = true;
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!Visible)
			{
				return;
			}
			DrawParams drawParams = advParams as DrawParams;
			// Nothing is drawn until SetSeries has supplied both the returns and the legend.
			if (drawParams == null || drawParams.SeriesRenderer == null || instrumentSeries == null || legendBrushes == null)
			{
				return;
			}
			ChartSeries2 series = drawParams.SeriesRenderer.MainSeries;
			Rectangle clientRectangle = window.ClientRectangle;
			List<BarInfo> bars = series.Bars;
			gr.SetClip(clientRectangle);
			AdvancedChartRenderer.CalculateBarMetrics(window, out var barWidth, out var barSpacing);
			// Each asset gets an equal share of the bar width, less one pixel per asset for the
			// gap left after each column. Example: barWidth 20 and 3 assets give (20 - 3) / 3 = 5
			// in integer division, so columns are 5 pixels wide and 6 apart.
			int columnWidth = (barWidth - maxInstrumentCount) / maxInstrumentCount;
			// Anti-aliasing is switched on for the round dots, and the earlier mode is restored at
			// the end.
			SmoothingMode smoothingMode = gr.SmoothingMode;
			gr.SmoothingMode = SmoothingMode.AntiAlias;
			for (int i = 0; i < bars.Count; i++)
			{
				BarInfo bar = bars[i];
				List<InstrumentInfo> instruments;
				if (!instrumentSeries.TryGetValue(DateTime.FromBinary(bar.Time), out instruments) || instruments == null || instruments.Count <= 0)
				{
					continue;
				}
				// While the cursor is inside the chart, only the bar whose start time matches the
				// bar under the cursor keeps the full legend brushes; every other bar uses the
				// faded ones. If the cursor maps to no valid index, every bar stays highlighted.
				bool highlighted = true;
				if (mouseLocation != Point.Empty)
				{
					int hoverIndex = (int)series.TimeToIndex(window.Scaler.PixelToTime(mouseLocation.X), null);
					decimal barStart = 0m;
					decimal barEnd = 0m;
					series.GetBarBounds(hoverIndex, ref barStart, ref barEnd);
					if (hoverIndex >= 0 && hoverIndex < series.Count)
					{
						highlighted = bar.Time == (long)barStart;
					}
				}
				// The first column starts half a bar width right of the bar's time pixel, shifted
				// left by half the asset count (integer division) times the column width. Example:
				// bar at pixel 100, barWidth 20, 3 assets of width 5 give x = 100 + 10 - 1 * 5 =
				// 105.
				int x = (int)window.Scaler.TimeToPixel(bar.Time, null) + barWidth / 2 - instruments.Count / 2 * columnWidth;
				// Pixel row of a zero return. Columns grow up or down from this row.
				int zeroY = (int)window.Scaler.PriceToValue(0.0);
				// When a bar is too narrow for even a one-pixel column, that date's assets are
				// skipped. Example: barWidth 5 and 3 assets give (5 - 3) / 3 = 0.
				if (columnWidth == 0)
				{
					continue;
				}
				for (int j = 0; j < instruments.Count; j++)
				{
					Brush brush = (highlighted ? legendBrushes[instruments[j].Asset] : fadedLegendBrushes[instruments[j].Asset]);
					double assetReturn = instruments[j].Return;
					int valueY = (int)window.Scaler.PriceToValue(assetReturn);
					// The rectangle spans from the zero line to the return's row for either sign:
					// its top is the higher of the two rows and its height is the pixel distance
					// between them.
					Rectangle rectangle = new Rectangle(x, Math.Min(zeroY, valueY), columnWidth, Math.Abs(zeroY - valueY));
					switch (drawingType)
					{
					case AdvancedChartDrawingType.Dot:
					{
						// An 8 by 8 dot centred horizontally in the column and vertically on the
						// return's row.
						Rectangle dotRectangle = new Rectangle(x + columnWidth / 2 - 4, valueY - 4, 8, 8);
						gr.FillEllipse(brush, dotRectangle);
						break;
					}
					case AdvancedChartDrawingType.Forest:
						gr.FillRectangle(brush, rectangle);
						break;
					}
					// The next column starts after this one plus a one-pixel gap.
					x += columnWidth + 1;
					// The value cells appear only when the table is enabled and the window reports
					// that it cannot zoom in further.
					if (AssetReturnsVisible && !window.CanZoomIn)
					{
						// Negative returns use the negative colour; zero and positive returns use
						// the positive colour.
						Brush textBrush = ((assetReturn < 0.0) ? negativeBrush : positiveBrush);
						// Each column gets a 15-pixel cell along the bottom of the client area,
						// starting one pixel left of the column.
						Rectangle cellRectangle = new Rectangle(rectangle.X - 1, clientRectangle.Bottom - 15, rectangle.Width, 15);
						int penWidth = (int)gridPen.Width;
						// A grid line runs down the column's left edge from the zero line to the
						// cell. The last column of the date also gets a line on its right edge,
						// which closes the group.
						gr.DrawLine(gridPen, rectangle.X - penWidth, zeroY, rectangle.X - penWidth, cellRectangle.Y);
						if (j == instruments.Count - 1)
						{
							gr.DrawLine(gridPen, rectangle.Right - penWidth, zeroY, rectangle.Right - penWidth, cellRectangle.Y);
						}
						gr.DrawRectangle(gridPen, cellRectangle);
						string s = FormatPercent(assetReturn);
						gr.DrawString(s, font, textBrush, cellRectangle, stringFormat);
					}
				}
			}
			// The header cell sits in the price-scale column at the same height as the value cells
			// and shows the localized header text.
			if (AssetReturnsVisible && !window.CanZoomIn)
			{
				Rectangle scaleRectangle = window.PriceScale.Rectangle;
				Rectangle headerRectangle = new Rectangle(scaleRectangle.X, clientRectangle.Bottom - 15, scaleRectangle.Width, 15);
				gr.SetClip(headerRectangle);
				gr.DrawRectangle(headerGridPen, headerRectangle.X, headerRectangle.Y, headerRectangle.Width - (int)headerGridPen.Width - 1, headerRectangle.Height - (int)headerGridPen.Width);
				gr.DrawString(headerText, font, headerFontBrush, headerRectangle, stringFormat);
			}
			// Smoothing and clip are restored so that later renderers draw unaffected.
			gr.SmoothingMode = smoothingMode;
			gr.ResetClip();
		}

		/// <summary>
		/// While autoscaling, the range covers every return on every date, not only the visible
		/// bars. Without data it falls back to -100 to 100. Example: returns 3.2, -1.5 and 7 give
		/// min -1.5 and max 7.
		/// </summary>
		public override bool FindMinMax(out double min, out double max, ChartWindow window)
		{
			if (UseInAutoscale)
			{
				if (instrumentSeries != null)
				{
					min = double.MaxValue;
					max = double.MinValue;
					foreach (KeyValuePair<DateTime, List<InstrumentInfo>> item in instrumentSeries)
					{
						foreach (InstrumentInfo item2 in item.Value)
						{
							min = Math.Min(item2.Return, min);
							max = Math.Max(item2.Return, max);
						}
					}
				}
				else
				{
					min = -100.0;
					max = 100.0;
				}
				return true;
			}
			return base.FindMinMax(out min, out max, window);
		}

		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			// The position is only stored here; the highlight changes on the next Draw.
			mouseLocation = e.Location;
			return base.ProcessMouseMove(e);
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			mouseLocation = Point.Empty;
			base.ProcessMouseLeave(e);
		}

		/// <summary>
		/// Replaces the data and the legend, disposes the old faded brushes and builds new ones
		/// from the new legend; the legend brushes themselves are not disposed here. Each legend
		/// brush must be a SolidBrush, because its colour is read through a cast.
		/// maxInstrumentCount becomes the length of the longest list, so lists of 2, 3 and 1 assets
		/// give 3; with no data it is 1.
		/// </summary>
		public void SetSeries(Dictionary<DateTime, List<InstrumentInfo>> instrumentInfoSeries, Dictionary<Trading.Orders.IInstrument, Brush> legend)
		{
			instrumentSeries = instrumentInfoSeries;
			legendBrushes = legend;
			foreach (Brush fadedBrush in fadedLegendBrushes.Values)
			{
				fadedBrush.Dispose();
			}
			fadedLegendBrushes.Clear();
			foreach (KeyValuePair<Trading.Orders.IInstrument, Brush> item in legendBrushes)
			{
				fadedLegendBrushes.Add(item.Key, new SolidBrush(Color.FromArgb(80, ((SolidBrush)item.Value).Color)));
			}
			maxInstrumentCount = ((instrumentInfoSeries == null || instrumentInfoSeries.Values.Count <= 0) ? 1 : instrumentInfoSeries.Values.Max((List<InstrumentInfo> instruments) => instruments.Count));
		}

		/// <summary>
		/// Drops the data so that Draw returns early, releases the faded brushes and resets the
		/// column divisor to 1.
		/// </summary>
		public void ClearSeries()
		{
			instrumentSeries = null;
			legendBrushes = null;
			foreach (Brush fadedBrush in fadedLegendBrushes.Values)
			{
				fadedBrush.Dispose();
			}
			fadedLegendBrushes.Clear();
			maxInstrumentCount = 1;
		}

		/// <summary>
		/// Reapplies the table font and all five colours from the active theme through the property
		/// setters, replacing any colours the user had set.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			font = AppContext2.GetInstance().FontList.TableFont();
			PositiveColor = ThemeManager.Instance.ActiveTheme.Colors.TableValueUpForeColor;
			NegativeColor = ThemeManager.Instance.ActiveTheme.Colors.TableValueDownForeColor;
			GridColor = ThemeManager.Instance.ActiveTheme.Colors.TableGridColor;
			HeaderFontColor = ThemeManager.Instance.ActiveTheme.Colors.TableHeaderForeColor;
			HeaderGridColor = ThemeManager.Instance.ActiveTheme.Colors.TableGridColor;
		}

		public override void Localize()
		{
			base.Localize();
			// The header cell reuses the label of the returns-colour setting.
			headerText = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor");
		}

		/// <summary>
		/// Each setting is applied only when it is present with the expected type. The table toggle
		/// goes through its setter, so it raises AssetStatisticsVisibleChanged when the value
		/// changes.
		/// </summary>
		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			PropertyItem item = PropertyItem.Find(v, "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.AssetReturnsVisible");
			if (item != null && item.Value is bool flag)
			{
				AssetReturnsVisible = flag;
			}
			item = PropertyItem.Find(v, "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.GridColor");
			if (item != null && item.Value is int argb)
			{
				GridColor = Color.FromArgb(argb);
			}
			item = PropertyItem.Find(v, "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderFontColor");
			if (item != null && item.Value is int argb2)
			{
				HeaderFontColor = Color.FromArgb(argb2);
			}
			item = PropertyItem.Find(v, "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.HeaderGridColor");
			if (item != null && item.Value is int argb3)
			{
				HeaderGridColor = Color.FromArgb(argb3);
			}
			item = PropertyItem.Find(v, "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.ReturnsColor");
			if (item?.Value is ColorPair colorPair)
			{
				PositiveColor = colorPair.FirstColor;
				NegativeColor = colorPair.SecondColor;
			}
			item = PropertyItem.Find(v, "AssetRetursDrawingType");
			if (item != null && item.Value is int value)
			{
				drawingType = (AdvancedChartDrawingType)value;
			}
		}

		/// <summary>
		/// Prints two decimals in the current culture plus a percent sign, with no scaling, so 0.5
		/// gives "0.50%" and 12.5 gives "12.50%". NaN gives the translated not-available text.
		/// LevelIndicatorRenderer also uses this for its default label.
		/// </summary>
		public static string FormatPercent(double val)
		{
			if (double.IsNaN(val))
			{
				return Localization2.Translate("general.N_A");
			}
			return val.ToString("N2") + "%";
		}
	}
}
