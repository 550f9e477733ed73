using System;

namespace Screens
{
	public partial class MainForm
	{
		/// <summary>
		/// The ribbon entries that act on the user's accounts (close all positions, close all orders, the
		/// strategy manager and the asset balances panel; InitializeMenuStrip looks them up right before it
		/// calls ShowScripts): they are enabled only while the session holds accounts.
		/// </summary>
		private static class ScriptMenu
		{
			public static void ShowScripts()
			{
				MainForm form = instance;
				if (form == null)
				{
					return;
				}
				bool hasAccounts = (global::Charting.UserSession.Current.GetAccountCache()?.AccountCount ?? 0) > 0;
				if (form.closeAllPositionsItem != null)
				{
					form.closeAllPositionsItem.Enabled = hasAccounts;
				}
				if (form.closeAllOrdersItem != null)
				{
					form.closeAllOrdersItem.Enabled = hasAccounts;
				}
				if (form.strategyManagerItem != null)
				{
					form.strategyManagerItem.Enabled = hasAccounts;
				}
				if (form.assetBalancesItem != null)
				{
					form.assetBalancesItem.Enabled = hasAccounts;
				}
			}
		}

		/// <summary>
		/// The first step of the main window's fast tick: a change of the display settings (another screen,
		/// resolution or scaling; OnDisplaySettingsChanged only marks it) fits the panels into the window
		/// again, on the window's thread.
		/// </summary>
		private static class DataRefresher
		{
			public static void Tick()
			{
				MainForm form = instance;
				if (form == null || !form.displaySettingsChanged || !form.IsHandleCreated)
				{
					return;
				}
				form.displaySettingsChanged = false;
				form.BeginInvoke(new Action(form.RefreshPanelBounds));
			}
		}
	}
}
