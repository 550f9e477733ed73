using System;
using System.Collections.Generic;
using System.Drawing;

namespace OptionCharts
{
	/// <summary>
	/// The box in the option chart's upper left corner that shows, for the price under the mouse, the value of each
	/// curve drawn, in the colours the chart's controller keeps for each kind of row.
	/// </summary>
	public class InfoWindow : ChartElement
	{
		/// <summary>The kinds of rows (and lines) the window colours.</summary>
		public enum InfoWindowItemType
		{
			/// <summary>The asset's line (the chart type shown besides the calculated one).</summary>
			PointedLines,
			/// <summary>The main curve's value.</summary>
			OptionPLPair,
			OptionPrices,
			/// <summary>The price under the mouse.</summary>
			VerticalLine,
			CustomDrawedHorizontalLine,
			BigLine,
			BlueZeroLine,
			/// <summary>The analyzer's extra lines, one colour each in the order they are shown.</summary>
			CustomLines
		}

		protected internal override void Draw(Graphics gr, PriceChart chart, Rectangle plot)
		{
			var optionChart = chart as OptionChart;
			Point? mouse = optionChart?.GetCrossCursor().Location;
			if (optionChart == null || mouse == null || !plot.Contains(mouse.Value))
			{
				return;
			}
			var controller = (OptionChartController)optionChart.Controller;
			double price = chart.GetPrice(mouse.Value.X);
			var rows = new List<KeyValuePair<string, Color>>();
			rows.Add(new KeyValuePair<string, Color>(chart.FormatPrice(price), controller.GetLineColor(InfoWindowItemType.VerticalLine, 0, chart.ForeColor)));
			AddRow(rows, chart, optionChart.ChartType.ToString(), optionChart.GetPlot(), price, controller.GetLineColor(InfoWindowItemType.OptionPLPair, 0, chart.ForeColor));
			int shown = 0;
			List<ChartLine> lines = optionChart.GetLines();
			for (int i = 0; i < lines.Count; i++)
			{
				if (lines[i].Data != null)
				{
					AddRow(rows, chart, "#" + (i + 1), lines[i], price, controller.GetLineColor(InfoWindowItemType.CustomLines, shown++, lines[i].ColorStyleWidth.lineColor));
				}
			}
			if (optionChart.IsAssetPriceLineShown)
			{
				AddRow(rows, chart, "", optionChart.GetAssetPlot(), price, controller.GetLineColor(InfoWindowItemType.PointedLines, 0, chart.ForeColor));
			}

			float rowHeight = chart.Font.Height + 2;
			float width = 0;
			foreach (KeyValuePair<string, Color> row in rows)
			{
				width = Math.Max(width, gr.MeasureString(row.Key, chart.Font).Width);
			}
			var box = new RectangleF(plot.Left + 4, plot.Top + 4, width + 8, rows.Count * rowHeight + 4);
			using (var back = new SolidBrush(Color.FromArgb(200, chart.BackColor)))
			using (var border = new Pen(chart.ForeColor))
			{
				gr.FillRectangle(back, box);
				gr.DrawRectangle(border, box.X, box.Y, box.Width, box.Height);
			}
			for (int i = 0; i < rows.Count; i++)
			{
				using (var brush = new SolidBrush(rows[i].Value))
				{
					gr.DrawString(rows[i].Key, chart.Font, brush, box.Left + 4, box.Top + 2 + i * rowHeight);
				}
			}
		}

		private static void AddRow(List<KeyValuePair<string, Color>> rows, PriceChart chart, string caption, ChartLine line, double price, Color color)
		{
			if (line.Data == null)
			{
				return;
			}
			double value = line.ValueAt(price);
			if (double.IsNaN(value))
			{
				return;
			}
			rows.Add(new KeyValuePair<string, Color>((caption.Length > 0 ? caption + ": " : "") + chart.FormatValue(value), color));
		}
	}
}
