using System.Collections.Generic;
using com.TalnoNor.Trading;
using ColumnKind = WatchlistColumns.ColumnKind;

namespace Accounts
{
	/// <summary>
	/// The watchlist's columns that show what a rule of the user's rules set grants, with that rule's name: the
	/// advanced chart column (the chart function). The watchlist disables such a column when the rules do not
	/// allow it.
	/// </summary>
	public static class ColumnRules
	{
		private static readonly Dictionary<ColumnKind, string> rules = new Dictionary<ColumnKind, string>
		{
			{ ColumnKind.WatchList_ITAdvancedChart, RulesSet.FUNCTION_CHART },
		};

		/// <summary>True, with the rule's name, when the column is tied to a rule.</summary>
		public static bool TryGetRule(ColumnKind column, ref string rule)
		{
			string name;
			if (!rules.TryGetValue(column, out name))
				return false;
			rule = name;
			return true;
		}
	}
}
