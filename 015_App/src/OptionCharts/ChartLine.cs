using System.Collections.Generic;
using System.Drawing;
using PricingModels;

namespace OptionCharts
{
	/// <summary>A curve of the chart: its data's values joined point to point, clipped to the plot area.</summary>
	public class ChartLine : ChartElement
	{
		public PriceModel Data { get; set; }

		protected internal override void Draw(Graphics gr, PriceChart chart, Rectangle plot)
		{
			if (Data == null || Data.Count < 2)
			{
				return;
			}
			var points = new List<PointF>(Data.Count);
			for (int i = 0; i < Data.Count; i++)
			{
				if (!double.IsNaN(Data.Values[i]) && !double.IsInfinity(Data.Values[i]))
				{
					points.Add(new PointF(chart.GetX(Data.Prices[i]), chart.GetY(Data.Values[i])));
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
