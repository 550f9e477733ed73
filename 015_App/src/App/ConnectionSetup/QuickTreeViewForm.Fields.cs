namespace App.ConnectionSetup
{
	partial class QuickTreeViewForm
	{
		// The panels InitializeComponent makes.
		private AdvancedControls.AdvancedPanel bottomPanel;
		private AdvancedControls.AdvancedPanel clipboardPanel;
	}
}
