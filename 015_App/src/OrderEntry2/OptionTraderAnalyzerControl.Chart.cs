using OptionCharts;

namespace OrderEntry2
{
	partial class OptionTraderAnalyzerControl
	{
		/// <summary>The analyzer's option chart (the panel hands it its owner panel).</summary>
		public OptionChart Chart
		{
			get { return optionChart; }
		}
	}
}
