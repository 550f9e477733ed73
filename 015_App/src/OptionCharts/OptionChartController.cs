using System.Collections.Generic;
using System.Drawing;

namespace OptionCharts
{
	/// <summary>
	/// What the option analyzer drives its chart through: the inputs of the last calculation, the base price, the
	/// precision of the prices, and the colours of the info window's rows by kind.
	/// </summary>
	public class OptionChartController
	{
		private readonly OptionChart chart;
		private readonly ChartCalculations calculations = new ChartCalculations();
		private readonly Dictionary<InfoWindow.InfoWindowItemType, List<Color>> lineColors = new Dictionary<InfoWindow.InfoWindowItemType, List<Color>>();

		public OptionChartController(OptionChart chart)
		{
			this.chart = chart;
		}

		public ChartCalculations Calculations
		{
			get { return calculations; }
		}

		public double BasePrice { get; private set; }

		public int Precision { get; set; }

		public void SetBasePrice(double price)
		{
			BasePrice = price;
		}

		/// <summary>Sets the colours of the kinds given; the other kinds keep theirs.</summary>
		public void SetLineColors(Dictionary<InfoWindow.InfoWindowItemType, List<Color>> colors)
		{
			foreach (KeyValuePair<InfoWindow.InfoWindowItemType, List<Color>> pair in colors)
			{
				lineColors[pair.Key] = pair.Value ?? new List<Color>();
			}
			chart.RedrawState.NeedFullRedraw = true;
		}

		/// <summary>The colour of a kind's row at an index; the given fallback when none is set.</summary>
		public Color GetLineColor(InfoWindow.InfoWindowItemType type, int index, Color fallback)
		{
			List<Color> colors;
			if (lineColors.TryGetValue(type, out colors) && index < colors.Count && !colors[index].IsEmpty)
			{
				return colors[index];
			}
			return fallback;
		}
	}
}
