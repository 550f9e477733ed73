namespace App.ConnectionSetup
{
	partial class QuickTreeViewForm
	{
		// The panels InitializeComponent makes.
		private Forms2.PanelControl bottomPanel;
		private Forms2.PanelControl clipboardPanel;
	}
}
