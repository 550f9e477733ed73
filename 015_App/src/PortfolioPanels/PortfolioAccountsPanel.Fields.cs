namespace PortfolioPanels
{
	partial class PortfolioAccountsPanel
	{
		// The parts the constructor builds: the groups-and-accounts list on the left, the positions grid on the
		// right, the performance blotter below them, the two splitters and the left/right hosts.
		private App.PortfolioManagement.PortfolioGroupsAndAccountsPanel groupsAndAccountsPanel;
		private PositionPanels.PositionsPanel positionsPanel;
		private PortfolioBlotter.PortfolioPerformanceBlotter performanceBlotter;
		private Controls2.AdvancedSplitter blotterSplitter;
		private Controls2.AdvancedSplitter groupsSplitter;
		private AdvancedPanel leftPanel;
		private AdvancedPanel rightPanel;
	}
}
