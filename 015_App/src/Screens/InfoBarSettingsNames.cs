using LorbeVik.Cache.Instruments;
using InfoBarSettings = global::Trading.Orders.InfoBarSettingsCollection;
using InfoBarGroup = global::Trading.Orders.InfoBarGroup;
using InfoBarEntry = global::Trading.Orders.InfoBarItem;
using AccountInfoBarGroup = global::Trading.Orders.AccountInfoBarGroup;
using AccountFieldEntry = global::Trading.Orders.AccountInfoBarItem;
using SymbolInfoBarGroup = global::Trading.Orders.SymbolInfoBarGroup;

namespace Screens
{
	/// <summary>
	/// The info bar settings screen's names for what the info bar's settings hold (Trading.Orders): the groups'
	/// visibility and whether a group can be shown in the session.
	/// </summary>
	internal static class InfoBarSettingsNames
	{
		/// <summary>Every group of the bar is made visible (or hidden) at once.</summary>
		public static void ResetVisibility(this InfoBarSettings settings, bool visible)
		{
			if (settings?.Items == null)
			{
				return;
			}
			foreach (InfoBarGroup group in settings.Items)
			{
				group.Visible = visible;
			}
		}

		/// <summary>
		/// Whether the group can be shown in this session: the account group only when the user's rights include
		/// the accounts (FUNCTION_ACCOUNTS, as the info bar itself shows it), the others always.
		/// </summary>
		public static bool IsPossible(this InfoBarGroup group)
		{
			if (group is AccountInfoBarGroup)
			{
				return global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_ACCOUNTS");
			}
			return true;
		}
	}
}
