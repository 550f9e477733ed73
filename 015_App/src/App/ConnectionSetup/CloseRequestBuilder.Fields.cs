namespace App.ConnectionSetup
{
	using QuickTable = QuickTableControls.QuickTable;

	partial class CloseRequestBuilder
	{
		// The controls InitializeComponent makes: the positions table and the quantity box.
		private QuickTable positionsGrid;
		private Forms2.NumericWrapper numQuantity;
	}
}
