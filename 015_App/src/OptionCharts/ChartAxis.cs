using System;
using System.Drawing;

namespace OptionCharts
{
	/// <summary>
	/// The chart's grid and scales: grid lines at round prices (labelled below the plot) and round values (labelled
	/// on its right), and the zero line drawn solid.
	/// </summary>
	public class ChartAxis : ChartElement
	{
		protected internal override void Draw(Graphics gr, PriceChart chart, Rectangle plot)
		{
			XYModel view = chart.View;
			using (Pen pen = CreatePen())
			using (var zeroPen = new Pen(ColorStyleWidth != null ? ColorStyleWidth.lineColor : Color.Gray, 1))
			using (var brush = new SolidBrush(chart.ForeColor))
			{
				double step = NiceStep((view.MaxX - view.MinX) / Math.Max(1, plot.Width / 90));
				for (double price = Math.Ceiling(view.MinX / step) * step; price <= view.MaxX; price += step)
				{
					float x = chart.GetX(price);
					gr.DrawLine(pen, x, plot.Top, x, plot.Bottom);
					string text = chart.FormatPrice(price);
					SizeF size = gr.MeasureString(text, chart.Font);
					gr.DrawString(text, chart.Font, brush, x - size.Width / 2, plot.Bottom + 3);
				}
				step = NiceStep((view.MaxY - view.MinY) / Math.Max(1, plot.Height / 40));
				for (double value = Math.Ceiling(view.MinY / step) * step; value <= view.MaxY; value += step)
				{
					float y = chart.GetY(value);
					gr.DrawLine(pen, plot.Left, y, plot.Right, y);
					string text = chart.FormatValue(value);
					SizeF size = gr.MeasureString(text, chart.Font);
					gr.DrawString(text, chart.Font, brush, plot.Right + 3, y - size.Height / 2);
				}
				if (view.MinY <= 0 && view.MaxY >= 0)
				{
					float y = chart.GetY(0);
					gr.DrawLine(zeroPen, plot.Left, y, plot.Right, y);
				}
				gr.DrawRectangle(zeroPen, plot);
			}
		}

		/// <summary>The round step (1, 2 or 5 times a power of ten) nearest above the given one.</summary>
		private static double NiceStep(double rough)
		{
			if (rough <= 0 || double.IsNaN(rough) || double.IsInfinity(rough))
			{
				return 1;
			}
			double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
			double fraction = rough / power;
			return (fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10) * power;
		}
	}
}
