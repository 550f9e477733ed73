using System;
using System.Drawing;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.util;

namespace OptionCharts
{
	/// <summary>
	/// The probability range drawn over the option chart: two crosslines the user drags, each labelled with its price
	/// and the probability found for it, the price range between them shaded. SINGLE (one level) shows only the first
	/// line.
	/// </summary>
	public class OptionAnalyzerControl : ChartElement
	{
		private readonly CursorInterval cursorInterval = new CursorInterval();

		public OptionAnalyzerControl()
		{
			ColorStyleWidth = new ChartStyles.LineStyle(Color.SteelBlue, 0, 1);
		}

		public event Action<double, double> RangePricesChanged;

		/// <summary>The underlying's price now.</summary>
		public double BasePrice { get; set; }

		public ProbabilityCalculationType ProbabilityType { get; set; }

		public CursorInterval CursorInterval
		{
			get { return cursorInterval; }
		}

		/// <summary>
		/// Places the crosslines at the two prices (lower first); a text other than null is shown beside both. The
		/// range change is told to the listeners when the user moves a line, not here.
		/// </summary>
		public void SetRange(double price1, double price2, string additionalText)
		{
			cursorInterval.Crosslines[0].Data = Math.Min(price1, price2);
			cursorInterval.Crosslines[1].Data = Math.Max(price1, price2);
			if (additionalText != null)
			{
				cursorInterval.Crosslines[0].AdditionalText = additionalText;
				cursorInterval.Crosslines[1].AdditionalText = additionalText;
			}
		}

		/// <summary>Tells the listeners the range the crosslines bound now.</summary>
		public void RaiseRangePricesChanged()
		{
			RangePricesChanged?.Invoke(cursorInterval.Crosslines[0].Data, cursorInterval.Crosslines[1].Data);
		}

		/// <summary>The crossline within a few pixels of x (-1 for none).</summary>
		public int HitTest(PriceChart chart, int x)
		{
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(chart.GetX(cursorInterval.Crosslines[i].Data) - x) <= 4)
				{
					return i;
				}
			}
			return -1;
		}

		protected internal override void Draw(Graphics gr, PriceChart chart, Rectangle plot)
		{
			float x1 = Clamp(chart.GetX(cursorInterval.Crosslines[0].Data), plot);
			float x2 = Clamp(chart.GetX(cursorInterval.Crosslines[1].Data), plot);
			using (Pen pen = CreatePen())
			using (var shade = new SolidBrush(Color.FromArgb(40, pen.Color)))
			using (var brush = new SolidBrush(chart.ForeColor))
			{
				if (ProbabilityType != ProbabilityCalculationType.SINGLE)
				{
					gr.FillRectangle(shade, Math.Min(x1, x2), plot.Top, Math.Abs(x2 - x1), plot.Height);
				}
				int count = ProbabilityType == ProbabilityCalculationType.SINGLE ? 1 : 2;
				for (int i = 0; i < count; i++)
				{
					DateRangeStick line = cursorInterval.Crosslines[i];
					float x = i == 0 ? x1 : x2;
					gr.DrawLine(pen, x, plot.Top, x, plot.Bottom);
					string text = chart.FormatPrice(line.Data) + (string.IsNullOrEmpty(line.AdditionalText) ? "" : " " + line.AdditionalText);
					gr.DrawString(text, chart.Font, brush, x + 2, plot.Top + 2 + i * (chart.Font.Height + 2));
				}
			}
		}

		private static float Clamp(float x, Rectangle plot)
		{
			return Math.Max(plot.Left, Math.Min(plot.Right, x));
		}
	}
}
