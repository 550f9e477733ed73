/*
 * Runs the main form's startup sequence, moving heavy cache and filter loads onto worker tasks and
 * reporting each stage to an optional startup screen. StartSession initializes the user session
 * and settles the current account. It then reloads data, rebuilds menus and layout, and starts
 * alerts, recovery, procedures, filters and an RSS refresh, in that order. The isInitialized flag
 * is shared state: the startup screen is given its earlier value both at the start and at the
 * finish.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Data2;
using Instruments2;
using Resources;
using LorbeVik.Cache.Instruments;
using InstrumentSortType = SymbolOptions.SymbolOptions2;

namespace Screens
{
	[ScreenName("NewNetTrader")]
	public partial class MainForm : MainFormBase
	{
		private async Task LoadLanguageAsync(ArrayList properties)
		{
			string language = (string)PropertyItem.GetValue(properties, "Language");
			// A null or empty Language property falls back to "en", and the locale is set before
			// the static properties load.
			SetLocale(string.IsNullOrEmpty(language) ? "en" : language);
			await LoadStaticPropertiesAsync(properties);
		}

		internal async void StartSession()
		{
			// Captured before any await, so OnStarting and OnFinished both see the state from
			// before this run even though finally sets the flag to true.
			bool wasInitialized = isInitialized;
			try
			{
				FilterDataLoader filterDataLoader = new FilterDataLoader();
				startupScreen?.OnStarting(wasInitialized);
				await global::Charting.UserSession.Current.InitializeAsync();
				Account account = null;
				if (!string.IsNullOrEmpty(Utils.CurrentAccountLogin))
				{
					account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(Utils.CurrentAccountLogin);
				}

				// Reached when no login is stored or the stored login has no cached account; the
				// first filtered account becomes current, and with none the login stays unchanged.
				if (account == null)
				{
					List<Account> accounts = await Task.Run(() => global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false));
					if (accounts.Count > 0)
					{
						Utils.CurrentAccountLogin = accounts[0].AccountLogin;
					}
				}

				global::Charting.UserSession.Current.PrepareSession();
				global::Charting.UserSession.Current.ProcessProgramIniAutoSave();
				await Task.Run(() => ReloadAsync());
				OnDataCacheUpdated(null);

				startupScreen?.OnDataLoaded();
				// Instruments are preloaded by type only when lookup is local and the default
				// instrument is missing.
				if (global::Charting.UserSession.Current.DCache != null && !global::Charting.UserSession.Current.DCache.Instruments.UseRemoteLookup && (await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(InstrumentDescription.DefaultInstrumentDescription)) == null)
				{
					await Task.Run(() => global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentsByType(default(InstrumentSortType)));
				}

				Reinitialize();
				RebuildExternalMenus();
				RefreshLayout();
				AlertManagement.AlertManager.Instance.Load();
				Telemetry.UsageStatistics.GetInstance().MarkStarted();
				startupScreen?.OnReady();
				if (playStartupSound)
				{
					App.Sounds.SoundManager.PlayStartupSound();
				}

				Recovery.RecoveryService.StartRecovery();
				TableItems.ProcedureRunner.Run();
				if (ActionGate.IsMultiAccountMode() && ActionGate.IsMultiAccountMode() && Positions.PositionsView.GetCurrent() == null)
				{
					filterDataLoader.filterDataProvider = global::Charting.UserSession.Current.GetFilterDataProvider();
					if (filterDataLoader.filterDataProvider != null)
					{
						FilterMode filterMode = ActionGate.GetFilterMode();
						switch (filterMode)
						{
						// Both modes clear the filter text before loading; any other mode loads
						// nothing.
						case FilterMode.Account:
						case FilterMode.Group:
							filterDataLoader.filterDataProvider.SetFilter(string.Empty);
							await Task.Run(() => filterDataLoader.LoadFilterData());
							break;
						case FilterMode.All:
							filterDataLoader.filterDataProvider.SetAccountIds(new ConcurrentBag<long>
							{
								-1L
							});
							await Task.Run(() => filterDataLoader.LoadFilterDataCopy());
							break;
						}
					}
				}

				await Task.Run(delegate
				{
					RssManagement.RssFeeds.Refresh(false);
				});
			}
			catch (Exception ex)
			{
				// An async void method has no caller for its exceptions, so failures are reported
				// only through the startup screen.
				startupScreen?.OnError(ex);
			}
			finally
			{
				isInitialized = true;
				startupScreen?.OnFinished(wasInitialized);
			}
		}

		private async void RenameWorkspace(TabPage tabItem)
		{
			// The rename action is dispatched with the tab's Tag only when the rename item is not
			// hidden.
			if (!Localizer.IsHidden("workspace.Rename"))
			{
				await AccountLookup.ActionRegistry.ActionDispatcher.Execute("WORKSPACE_RENAME", tabItem.Tag);
			}
		}
	}
}
