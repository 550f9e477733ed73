using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The order entry's inputs under the names this compact panel gives them: the account and symbol
	/// lookups, the buy/sell switches, the quantity and disclosed-quantity inputs.
	/// </summary>
	public partial class NewStyleOrderPanel
	{
		private AccountLookup.AccountLookup2 accountInput => cmbAccount;
		private AccountLookup.AdvancedSymbolLookup symbolInput => symbolsLookup;
		private AdvancedRadioButton buySideButton => buySideCheckBox;
		private AdvancedRadioButton sellSideButton => sellSideCheckBox;
		private OrderEntry.NumericComboControl quantityInput => quantityNumeric;
		private NumericInput disclosedInput => disclosedQtyNumeric;
	}
}
