using System.Collections.Generic;
using System.Drawing;
using App.Pricing;

namespace OptionCharts
{
	/// <summary>A curve of the chart: its data's values joined point to point, clipped to the plot area.</summary>
	public class ChartLine : ChartElement
	{
		/// <summary>The curve's points: the underlying price (X, ascending) and the value there (Y).</summary>
		public PlotSeries Data { get; set; }

		/// <summary>The value at a price between two computed points, by straight-line interpolation; NaN outside.</summary>
		public double ValueAt(double price)
		{
			List<PlotPoint> points = Data.Points;
			if (points.Count == 0 || price < points[0].X || price > points[points.Count - 1].X)
			{
				return double.NaN;
			}
			int i = points.FindIndex(p => p.X >= price);
			if (points[i].X == price || i == 0)
			{
				return points[i].Y;
			}
			PlotPoint a = points[i - 1], b = points[i];
			return a.Y + (b.Y - a.Y) * (price - a.X) / (b.X - a.X);
		}

		protected internal override void Draw(Graphics gr, PriceChart chart, Rectangle plot)
		{
			if (Data == null || Data.Points.Count < 2)
			{
				return;
			}
			var points = new List<PointF>(Data.Points.Count);
			foreach (PlotPoint point in Data.Points)
			{
				if (!double.IsNaN(point.Y) && !double.IsInfinity(point.Y))
				{
					points.Add(new PointF(chart.GetX(point.X), chart.GetY(point.Y)));
				}
			}
			if (points.Count < 2)
			{
				return;
			}
			Region clip = gr.Clip;
			gr.SetClip(plot);
			using (Pen pen = CreatePen())
			{
				gr.DrawLines(pen, points.ToArray());
			}
			gr.Clip = clip;
		}
	}
}
