/*
 * Decides whether a terminal panel type may be opened and checks lists of panel descriptors for a
 * given type. ResolvePanelAccess turns a panel-type string into PanelMode.Allowed or
 * PanelMode.Denied. Most types ask Rules.isAllowedRule whether the given user holds one named
 * function rule. Some types return a fixed result, and a few also consult the current user
 * session. ContainsPanelType searches a list of PanelDescriptor instances by their PanelType
 * string, which is the only state an instance holds.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace App.PanelAccess
{
	// Inside the namespace, so it wins over the namespace Rules (018 Rules/Contracts.cs).
	using Rules = com.TalnoNor.Trading.cache.Rules;

	public class PanelDescriptor
	{
		public string PanelType = "CHARTPANEL";

		/// <summary>
		/// The constructor replaces the "CHARTPANEL" initial value with the given type as passed,
		/// null included, so every instance built here carries the caller's string.
		/// </summary>
		public PanelDescriptor(string type)
		{
			PanelType = type;
		}

		/// <summary>
		/// Matching is exact and case-sensitive because a C# string switch compares ordinally, so
		/// "gridpanel" hits no case and ends Denied. A null type also matches no case and then
		/// throws at StartsWith, so callers must pass a value.
		/// </summary>
		public static PanelMode ResolvePanelAccess(string terminalActionType, User user)
		{
			switch (terminalActionType)
			{
			case "GRIDPANEL":
			{
				// The grid panel needs two rules: FUNCTION_CHART sets flag, and the result is
				// Allowed only if FUNCTION_GRID also passes. For example, chart granted but grid
				// refused gives Denied.
				bool flag = false;
				if (Rules.isAllowedRule("FUNCTION_CHART", user))
				{
					flag = true;
				}
				return ((Rules.isAllowedRule("FUNCTION_GRID", user) && flag) ? PanelMode.Allowed : PanelMode.Denied);
			}
			case "SCALPERPANEL":
				return (Rules.isAllowedRule("FUNCTION_SCALPER", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NEW_TRADEPERFORMANCEPANEL":
				return (Rules.isAllowedRule("FUNCTION_ACC_PERF", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "TRADEPERFORMANCEPANEL":
				// Several types return a fixed Denied or Allowed with no rule lookup, so no rule
				// held by the user changes their outcome here.
				return PanelMode.Denied;
			case "NEWREPORTSPANEL":
				return (Rules.isAllowedRule("FUNCTION_REPORT", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "ECONOMICCALENDARPANEL":
				return (Rules.isAllowedRule("FUNCTION_ECONOMIC_CALENDAR", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "ACCOUNTDETAILSPANEL":
				return PanelMode.Allowed;
			case "INSTRUMENTDETAILSPANEL":
				return (Rules.isAllowedRule("FUNCTION_SYMBOL_INFO", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAMEMAMMANAGERPANEL":
				// This type depends on TradeHistory.TradeAllowance.IsMamUser instead of a function
				// rule.
				return (TradeHistory.TradeAllowance.IsMamUser(user) ? PanelMode.Allowed : PanelMode.Denied);
			case "SYSTEMMONITORPANEL":
				return (Rules.isAllowedRule("TERMINAL_HTML", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "PORTFOLIOINSTRUMENTPANEL":
				return (Rules.isAllowedRule("FUNCTION_INSTRUMENT_PORTFOLIO", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "EXPORTERPANEL":
				return (Rules.isAllowedRule("FUNCTION_ROUTESADMIN", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "SCRIPTEXPLORER":
				return (Rules.isAllowedRule("FUNCTION_BUILDER", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "GENINFOPANEL":
			case "ACCOUNTSPANEL":
			case "USERSPANEL":
				// These three types share one test. The user parameter must hold
				// FUNCTION_ACCOUNTS, and the session's current user, not the parameter, must have
				// more than one account or the broker role. A session user with one account and no
				// broker role gives Denied.
				return ((Rules.isAllowedRule("FUNCTION_ACCOUNTS", user) && (global::Charting.UserSession.Current.GetCurrentUser().Accounts.Count > 1 || global::Charting.UserSession.Current.GetCurrentUser().IsRoleBroker())) ? PanelMode.Allowed : PanelMode.Denied);
			case "ASSET_BALANCES_PANEL":
				return (Rules.isAllowedRule("FUNCTION_ACCOUNTS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "CHARTPANEL":
				return PanelMode.Denied;
			case "NAME_ORDERCOMPOSIT_PANEL":
				return PanelMode.Denied;
			case "NAME_ADVANCED_ORDER_ENTRY_PANEL":
				// The checks run in order: a disabled PROTECTIVE_ORDERS feature denies before any
				// rule is read. After that, either the user's FUNCTION_TRADING rule or a session
				// grant of FUNCTION_POSITIONSADMIN is enough. For example, no trading rule but a
				// positions-admin grant gives Allowed.
				if (global::Charting.UserSession.Current.isFeatureDisabled("PROTECTIVE_ORDERS"))
				{
					return PanelMode.Denied;
				}
				if (!Rules.isAllowedRule("FUNCTION_TRADING", user) && !global::Charting.UserSession.Current.isGranted("FUNCTION_POSITIONSADMIN", null))
				{
					return PanelMode.Denied;
				}
				return PanelMode.Allowed;
			case "LEVEL2PANEL":
				return (Rules.isAllowedRule("FUNCTION_LEVEL2", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "INFORMERPANEL":
				return (Rules.isAllowedRule("FUNCTION_WATCHLIST", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "BALANCEPANEL":
				return (Rules.isAllowedRule("FUNCTION_POSITION_BALANCE", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "EXPOSITIONPANEL":
				return (Rules.isAllowedRule("FUNCTION_CUR_EXP", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "OPTIONTRADERPANEL":
				return (Rules.isAllowedRule("FUNCTION_OPTION_TRADER", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "POSITIONSPANEL":
				return (Rules.isAllowedRule("FUNCTION_SHOW_POSITIONS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "ORDERSPANEL":
				return (Rules.isAllowedRule("FUNCTION_SHOW_ORDERS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "OPTIONSPANEL":
				return PanelMode.Denied;
			case "OPTION_STRATEGY_PANEL":
				return PanelMode.Denied;
			case "BASKETPANEL":
				return (Rules.isAllowedRule("FUNCTION_BASKET", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NEW_MATRIXPANEL":
			case "MATRIXPANEL":
				return (Rules.isAllowedRule("FUNCTION_MATRIX", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "LADDER_VIEW":
				return (Rules.isAllowedRule("FUNCTION_SUPER_DOM", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_ORDERHISTORY_PANEL":
				return (Rules.isAllowedRule("FUNCTION_ORDER_BOOK", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "EVENTSPANEL":
				return (Rules.isAllowedRule("FUNCTION_EVENT_LOG", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NEWSPANEL":
			case "NEWS_BLOTTER_PANEL":
				return (Rules.isAllowedRule("FUNCTION_NEWS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NEWTRADESPANEL":
				return (Rules.isAllowedRule("FUNCTION_TRADES", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "AUTOTRADINGPANEL":
				// AUTOTRADINGPANEL and SCRIPTEXPLORER both depend on FUNCTION_BUILDER, so granting
				// that rule opens both.
				return (Rules.isAllowedRule("FUNCTION_BUILDER", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "AUTOBROKERPANEL":
				return PanelMode.Denied;
			case "TRADESPANEL":
				// TRADESPANEL checks FUNCTION_LEVEL3 while NEWTRADESPANEL checks FUNCTION_TRADES,
				// so the two are granted separately.
				return (Rules.isAllowedRule("FUNCTION_LEVEL3", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAMEACCOUNTOPERATIONPANEL":
				return (Rules.isAllowedRule("FUNCTION_FUNDING", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_PRODUCTS_PANEL":
				return (Rules.isAllowedRule("FUNCTION_PRODUCTS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "BLOTTERPANEL":
				return PanelMode.Denied;
			case "NAME_VIEW_BINARY_DB_PANEL":
			case "NAME_FULL_LOGS_PANEL":
			case "NAME_VIEW_SERVER_HISTORY_PANEL":
				return PanelMode.Allowed;
			case "NAME_TERCERACHART_PANEL":
				return (Rules.isAllowedRule("FUNCTION_CHART", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "ASSETS_PANEL":
				return (Rules.isAllowedRule("FUNCTION_ASSETS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_AGGRESSOR_BALANCE_PANEL_NEW":
				return (Rules.isAllowedRule("FUNCTION_AGGRESSOR_BALANCE", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "TRADING_IDEAS_PANEL_V2":
				return (Rules.isAllowedRule("FUNCTION_MARKET_SIGNALS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "RSS_PANEL":
				return PanelMode.Allowed;
			case "NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL":
				return (Rules.isAllowedRule("FUNCTION_OMNIBUS_ACCOUNT_MANAGEMENT", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "BROWSERPANEL":
				return PanelMode.Allowed;
			case "NAME_TRADING_CENTRAL_PANEL":
				return (Rules.isAllowedRule("FUNCTION_TRADING_CENTRAL", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL":
			case "NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL":
				return (Rules.isAllowedRule("FUNCTION_PORTFOLIO_MANAGER", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "ALERTS_PANEL":
				return (Rules.isAllowedRule("FUNCTION_ALERTS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_ALGORITHM_MARKET_CONSENSUS_PANEL":
				return (Rules.isAllowedRule("FUNCTION_CONSENSUS_ALGORITHM", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL":
				return (Rules.isAllowedRule("FUNCTION_HIGH_LOW_ALGORITHM", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL":
				return (Rules.isAllowedRule("FUNCTION_GAINERS_LOSERS_ALGORITHM", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_IPO_CALENDAR_PANEL":
				return (Rules.isAllowedRule("FUNCTION_IPO", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_DIVIDENDS_CALENDAR_PANEL":
				return (Rules.isAllowedRule("FUNCTION_DIVIDENDS", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_HEATMAP_PANEL":
				return (Rules.isAllowedRule("FUNCTION_HEATMAP", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_RISK_CALCULATOR_PANEL":
				return (Rules.isAllowedRule("FUNCTION_RISK_CALCULATOR", user) ? PanelMode.Allowed : PanelMode.Denied);
			case "NAME_NOTIFICATIONS_PANEL":
				return (Rules.isAllowedRule("FUNCTION_NOTIFICATIONS", user) ? PanelMode.Allowed : PanelMode.Denied);
			}
			// Types missing from the switch land here, and any name beginning with "BUILDER" is
			// allowed without a rule check. For example, "BUILDER_X" gives Allowed and "XBUILDER"
			// gives Denied. StartsWith with a single string argument compares using the current
			// culture.
			if (terminalActionType.StartsWith("BUILDER"))
			{
				return PanelMode.Allowed;
			}
			// Any other unlisted type is denied by default.
			return PanelMode.Denied;
		}

		/// <summary>
		/// A linear scan with string ==, returning true at the first exact, case-sensitive match.
		/// An empty list gives false, duplicates make no difference, and a null list throws at
		/// arr.Count.
		/// </summary>
		public static bool ContainsPanelType(List<PanelDescriptor> arr, string type)
		{
			for (int num = 0; num < arr.Count; num++)
			{
				if (arr[num].PanelType == type)
				{
					return true;
				}
			}
			return false;
		}
	}
}
