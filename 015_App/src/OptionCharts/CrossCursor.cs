using System.Drawing;
using PenSettings = ChartStyles.LineStyle;

namespace OptionCharts
{
	/// <summary>
	/// The chart's cursor lines: a vertical line at the underlying's price now (the base price), and the cross under
	/// the mouse with its price below the plot and its value on the right.
	/// </summary>
	public class CrossCursor : ChartElement
	{
		private double basePrice;

		/// <summary>The mouse position in the chart; null while the mouse is outside the plot.</summary>
		public Point? Location { get; set; }

		public double BasePrice
		{
			get { return basePrice; }
		}

		public void SetBasePrice(double price)
		{
			basePrice = price;
		}

		protected internal override void Draw(Graphics gr, PriceChart chart, Rectangle plot)
		{
			using (Pen pen = CreatePen())
			using (var brush = new SolidBrush(chart.ForeColor))
			{
				if (basePrice > 0)
				{
					float x = chart.GetX(basePrice);
					if (x >= plot.Left && x <= plot.Right)
					{
						gr.DrawLine(pen, x, plot.Top, x, plot.Bottom);
					}
				}
				if (Location == null || !plot.Contains(Location.Value))
				{
					return;
				}
				Point p = Location.Value;
				gr.DrawLine(pen, p.X, plot.Top, p.X, plot.Bottom);
				gr.DrawLine(pen, plot.Left, p.Y, plot.Right, p.Y);
				DrawLabel(gr, chart, chart.FormatPrice(chart.GetPrice(p.X)), new PointF(p.X, plot.Bottom + 2), true, brush);
				DrawLabel(gr, chart, chart.FormatValue(chart.GetValue(p.Y)), new PointF(plot.Right + 2, p.Y), false, brush);
			}
		}

		private static void DrawLabel(Graphics gr, PriceChart chart, string text, PointF at, bool centred, Brush textBrush)
		{
			SizeF size = gr.MeasureString(text, chart.Font);
			var box = new RectangleF(centred ? at.X - size.Width / 2 : at.X, centred ? at.Y : at.Y - size.Height / 2, size.Width, size.Height);
			using (var back = new SolidBrush(chart.BackColor))
			{
				gr.FillRectangle(back, box);
			}
			gr.DrawString(text, chart.Font, textBrush, box.Location);
		}
	}
}
