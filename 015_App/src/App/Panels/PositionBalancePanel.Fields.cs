using System.Collections.Generic;
using System.Windows.Forms;
using AccountSelection;
using Accounts;

namespace App.Panels
{
	/// <summary>
	/// The state of the position balance panel: its rows by balance key, the account picker (a user selector in
	/// a panel of its own above the table) and the logins of the linked accounts (null: no account filter), the
	/// aggregation switch, the toolbar's "create panel" items, and the loading flags (the table is being
	/// filled; the user list is being filled, so its change events are ignored; the history has been loaded).
	/// </summary>
	public partial class PositionBalancePanel
	{
		private Dictionary<BalanceKey, PositionBalanceRow> balanceRows;
		private UserSelector userSelector;
		private Panel accountPanel;
		private List<string> linkedAccountLogins;
		private bool aggregateBySymbol;
		private ToolStripMenuItem chartMenuItem;
		private ToolStripMenuItem level2MenuItem;
		private ToolStripMenuItem tradesMenuItem;
		private ToolStripMenuItem orderEntryMenuItem;
		private bool IsPopulating;
		private bool isPopulatingUsers;
		private bool isLoaded;
	}
}
