namespace OrderEntry2
{
	/// <summary>
	/// The order entry's lookups and inputs under the names other pieces give them: the symbol lookup
	/// (symbolsLookup), the account lookup (cmbAccount) and the transfer target lookup (toUsersLookup),
	/// the quantity input (quantityNumeric; amountNumeric, edAmount, advancedNumericAmount) and the disclosed-quantity input (disclosedQtyNumeric).
	/// </summary>
	public partial class NewStyleOrderEntryPanel2
	{
		protected AccountLookup.AdvancedSymbolLookup symbolSelector => symbolsLookup;

		protected AccountLookup.AdvancedSymbolLookup instrumentSelector => symbolsLookup;

		protected AccountLookup.AdvancedSymbolLookup instrumentLookup => symbolsLookup;

		protected AccountLookup.AccountLookup2 accountsList => cmbAccount;

		protected AccountLookup.AccountLookup2 accountSelector => cmbAccount;

		protected AccountLookup.UserLookup toAccountsList => toUsersLookup;

		protected AccountLookup.UserLookup toAccountsLookup => toUsersLookup;

		protected OrderEntry.NumericComboControl amountNumeric => quantityNumeric;

		protected OrderEntry.NumericComboControl edAmount => quantityNumeric;

		protected OrderEntry.NumericComboControl advancedNumericAmount => quantityNumeric;

		protected NumericInput disclosedNumeric => disclosedQtyNumeric;

		protected NumericInput disclosedQtyControl => disclosedQtyNumeric;
	}
}
