using System;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace PortfolioViews
{
	/// <summary>
	/// The state of a metric card: the metric it shows, its order among the cards (from the shared counter), its
	/// hover and selection, its controls and the resources disposed with it.
	/// </summary>
	public partial class MetricCard
	{
		private static int sequenceCounter;
		private PortfolioMetrics metrics;
		private int sequence;
		private bool isHovered;
		private bool isSelectedState;
		private AdvancedPanel backgroundPanel;
		private AdvancedLabel valueLabel;
		private IDisposable disposableResources;
	}
}
