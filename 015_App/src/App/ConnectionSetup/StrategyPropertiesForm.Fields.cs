namespace App.ConnectionSetup
{
	partial class StrategyPropertiesForm
	{
		// The controls InitializeComponent makes.
		private Forms2.PanelControl mainPanel;
		private Forms2.PanelControl buttonsPanel;
		private Forms2.ScrollablePanelControl mainParams;
		private Forms2.ScrollablePanelControl inputParams;
		// The strategy whose parameters the form edits.
		private Indicators.CustomColumnFactory strategy;
	}
}
