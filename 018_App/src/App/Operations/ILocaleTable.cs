/*
 * Supplies an integer-keyed string table and formats one AccountOperationItem as text.
 */
using System.Collections.Generic;

namespace App.Operations
{
	public interface ILocaleTable
	{
		Dictionary<int, string> GetTable();

		string FormatOperationItem(AccountOperationItem accountOperationItemData);
	}
}
