using System.Collections.Generic;
using AccountColumns;
using com.TalnoNor.Trading;

namespace Accounts
{
	/// <summary>
	/// The account table's columns that show what a rule of the user's rules set grants, with that rule's name:
	/// the power-of-attorney column (its function), the volume limits per instrument type (the instrument type
	/// limit value) and the daily profit target. The table hides such a column when the rules do not allow it.
	/// </summary>
	public static class ColumnRuleMap
	{
		private static readonly Dictionary<AccountValueId, string> rules = new Dictionary<AccountValueId, string>
		{
			{ AccountValueId.PowerOfAttorney, RulesSet.FUNCTION_POWER_OF_ATTORNEY },
			{ AccountValueId.VolumeLimitForEquities, RulesSet.VALUE_INSTRUMENT_TYPE_LIMIT },
			{ AccountValueId.VolumeLimitForFutures, RulesSet.VALUE_INSTRUMENT_TYPE_LIMIT },
			{ AccountValueId.VolumeLimitForOptions, RulesSet.VALUE_INSTRUMENT_TYPE_LIMIT },
			{ AccountValueId.VolumeLimitForAll, RulesSet.VALUE_INSTRUMENT_TYPE_LIMIT },
			{ AccountValueId.VolumeLimitPerInstrumentType, RulesSet.VALUE_INSTRUMENT_TYPE_LIMIT },
			{ AccountValueId.MaxDailyProfit, RulesSet.VALUE_DAILY_PROFIT_TARGET },
		};

		/// <summary>True, with the rule's name, when the column is tied to a rule.</summary>
		public static bool TryGetRule(AccountValueId column, ref string rule)
		{
			string name;
			if (!rules.TryGetValue(column, out name))
				return false;
			rule = name;
			return true;
		}
	}
}
