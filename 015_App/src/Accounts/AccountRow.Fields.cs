using AccountSelection;
using Core2;
using Resources;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading;

namespace Accounts
{
	/// <summary>
	/// The fields of AccountRow that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class AccountRow
	{
		private bool useAccountCurrency;
		private System.Collections.ArrayList listeners;
		private string headerValues;
		private string currencyName;
		private ColumnParams columns;
		private bool disposed;
		private QuickTableComparingType columnTypes;
		private bool showAllColumns;
		private System.Collections.Generic.HashSet<AccountValueId> currentStateColumns;
		private System.Collections.Generic.Dictionary<string, int> menuIndexes;
		private System.Collections.Generic.HashSet<AccountValueId> summaryColumns;
	}
}
