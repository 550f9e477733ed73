namespace App.ConnectionSetup
{
	partial class StrategyPropertiesForm
	{
		// The controls InitializeComponent makes.
		private AdvancedControls.AdvancedPanel mainPanel;
		private AdvancedControls.AdvancedPanel buttonsPanel;
		private Forms2.ScrollablePanel mainParams;
		private Forms2.ScrollablePanel inputParams;
		// The strategy whose parameters the form edits.
		private Indicators.CustomColumnFactory strategy;
	}
}
