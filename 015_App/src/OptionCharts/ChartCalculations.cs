using System.Collections.Generic;
using com.TalnoNor.Trading.commons.options;
using App.Pricing;
using Trading.Orders;

namespace OptionCharts
{
	/// <summary>The inputs of the option chart's last calculation: the analysed papers, the line settings, the chart type.</summary>
	public class ChartCalculations
	{
		public List<PaperOrder> Positions { get; private set; } = new List<PaperOrder>();

		public QuoteSnapshot Settings { get; private set; } = new QuoteSnapshot();

		public ChartTypeModel ChartType { get; private set; }

		public void Update(List<PaperOrder> positions, QuoteSnapshot settings, ChartTypeModel chartType)
		{
			Positions = positions != null ? new List<PaperOrder>(positions) : new List<PaperOrder>();
			Settings = settings != null ? settings.Clone() : new QuoteSnapshot();
			ChartType = chartType;
		}
	}
}
