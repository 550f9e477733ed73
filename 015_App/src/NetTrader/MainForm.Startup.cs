/*
 * Runs the main form's startup steps in order. Once the user's connection is initialized, it
 * settles a default trade account, refreshes accounts and positions, and refills the form from
 * cache. It then makes sure instruments are available and copies the cache's user onto the
 * profile. Next it rebuilds menus, caption, alerts, configuration and optional panels, and finally
 * refreshes feeds off the UI thread. Two small helpers pass a workspace tab's Tag to the action
 * dispatcher under named actions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using LeftRightEventArgs = com.TalnoNor.Trading.util.LeftRightEventArgs;
using TradingProject;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.settings;
using com.TalnoNor.Trading.cache.Instruments;
using com.TalnoNor.Trading.util;
using AccountLookup;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using AppSettings;
using Calendar;
using Configuration;
using InstrumentCache;
using Localization;
using AlertUi;
using RssManagement;
using AppContext = AppContext2.AppContext;
namespace NetTrader
{
    [ControlName("NewNetTrader")]
    public partial class MainForm : MainFormBase, IGlobalApp
    {
        /// <summary>
        /// Startup runs as async void, so no caller can await it or see its errors. Every failure
        /// is reported to the user here, and the finally block always marks startup as finished.
        /// </summary>
        private async void RunStartupSequence()
        {
            try
            {
                await AppContext.CurrentUser().Connection.InitializeAsync();
                Account tradeDefaultAccount = null;
                // The stored default is looked up only when one is set; otherwise
                // tradeDefaultAccount stays null and the fallback below runs.
                if (!String.IsNullOrEmpty(Utils.DefaultAccount))
                {
                    tradeDefaultAccount = AppContext.CurrentUser().Connection.GetAccounts().Find(Utils.DefaultAccount);
                }
                // The stored default is replaced unless it named a trade account, or MAM is
                // enabled and it names a master account. For example, a name that matches only a
                // master account while MAM is off is still replaced.
                if (tradeDefaultAccount == null &&
                    !(AppContext.CurrentUser().Connection.IsFunctionEnabled("FUNCTION_MAM", (Account)null) &&
                      AppContext.CurrentUser().Connection.GetMasterAccounts().Find(Utils.DefaultAccount) != null))
                {
                    List<Account> tradeAccounts = await AppContext.CurrentUser().Connection.GetTradeAccountsAsync(true, true);
                    // With no trade accounts the stored default is left as it was.
                    if (tradeAccounts.Count > 0)
                    {
                        Utils.DefaultAccount = tradeAccounts[0].ToString();
                    }
                }

                AppContext.CurrentUser().Connection.RefreshAccounts();
                AppContext.CurrentUser().Connection.RefreshPositions();
                RepopulateFromCache(null);
                // Instruments load only when a cache exists and its repository reports not loaded.
                // Even then, the full load runs only if the default instrument can't be found.
                if ((AppContext.CurrentUser().Connection.DCache != null) &&
                    !((AppContext.CurrentUser().Connection.DCache.Instruments as InstrumentRepository).IsLoaded()))
                {
                    Instrument2 instr = await (AppContext.CurrentUser().Connection.GetInstruments() as InstrumentRepository).FindAsync(InstrumentDescription.DefaultInstrumentDescription);
                    if (instr == null)
                    {
                        // The full load runs on a thread-pool thread and is awaited, so the UI
                        // thread is not blocked while it runs.
                        await Task.Run(() =>
                            ((AppContext.CurrentUser().Connection.GetInstruments() as InstrumentRepository).LoadAll(InstrumentLoadMode.All)));
                    }
                }
                // The profile's user name is always taken from the cache, but its User is replaced
                // only when the cache finds a matching user.
                if (AppContext.CurrentUser().Connection.DCache != null)
                {
                    AppContext.CurrentUser().GetProfile().SetUserName(AppContext.CurrentUser().Connection.DCache.GetUserName());
                    User dcacheDefaultUser = AppContext.CurrentUser().Connection.DCache.FindUser(AppContext.CurrentUser().Connection.DCache.GetUserName());
                    if (dcacheDefaultUser != null)
                        AppContext.CurrentUser().GetProfile().User = dcacheDefaultUser;
                }
                // Everything from here runs only if the steps above did not throw, since any
                // exception skips straight to the catch block.
                Reinitialize();

                AddPluginMenuItems();
                RefreshCaptionLayout();

                AlertManager.LoadAlerts();

                ConfigurationHolder.GetInstance().Apply();

                if (forexPairsOpenToShow)
                {
                    WorkspaceSettings.ForexPairsPanel.Open();
                }

                // The refresh is awaited, so its exceptions reach the catch block and the finished
                // flag is set only after it ends.
                await Task.Run(() =>
                {
                    RssFeedManager.Refresh(false);
                });
            }
            catch (Exception ex)
            {
                //report the failure so the user knows startup did not complete
                MessageBox.Show(ex.Message, "Startup", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The flag is set after a failure too, so it marks that startup ended, not that it
                // succeeded.
                isStartupFinished = true;
            }
        }

        /// <summary>
        /// As async void, any exception from the dispatcher is not caught here.
        /// </summary>
        private async void LockWorkspace(TabPage tabItem)
        {
            await ActionDispatcher.Instance.ExecuteAsync("WORKSPACE_LOCK", tabItem.Tag);
        }

        private async void RenameWorkspace(TabPage tabItem)
        {
            // When renaming is disabled the method returns without dispatching anything.
            if (Localizer.IsDisabled("workspace.Rename"))
            {
                return;
            }
            await ActionDispatcher.Instance.ExecuteAsync("WORKSPACE_RENAME", tabItem.Tag);
        }
    }
}
