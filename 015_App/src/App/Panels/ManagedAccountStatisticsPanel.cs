/*
 * Shows managed-account statistics in a sortable QuickTable with totals, filled by date-range
 * searches and kept current from live account operations. A date selector in a top panel raises
 * ReloadRequested, and OnSearchTriggered clears the table and loads statistics for that range on a
 * background task. accountChanged, subscribed in the constructor, adds or removes single rows as
 * operations arrive, and both paths insert rows through ProcessManagedAccountStatistic. destroy
 * undoes the constructor: it unsubscribes from account operations, cancels any running search, and
 * detaches and disposes the selector and builder before the base teardown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using Builders;
using Controls2;
using MarketDepth;
using OrderEntry2;
using QuickTableControls;
using Resources;
using LorbeVik.MAM;

namespace App.Panels
{
    [ScreenName("ManagedAccountStatisticsPanel")]
    internal class ManagedAccountStatisticsPanel : ApplicationPanelBase
    {
        public override string PanelHeader => Localizer.GetString("ManagedAccountStatisticsPanel.Header");
        
        public override string ToString()
        {
            return "NAME_MANAGED_ACCOUNT_STATISTICS_PANEL";
        }

        /// <summary>
        /// The table is bound to an AccountStatisticsItem template before any column setup. The
        /// BooleanBuilder wraps it so searches can bracket bulk loads with BuildBegin and BuildEnd.
        /// </summary>
        public ManagedAccountStatisticsPanel(Core2.AppContext app) : base(app, false)
        {
            table = new QuickTable();
            table.BindTable(new AccountStatisticsItem(FeatureToggles.CurrentSessionSettings), this);
            table.isGloballyUnique = true;
            table.ColoringRowsEnabled = false;
            table.AllowSorting = true;

            table.ToolBar = toolBar;
            

            table.Dock = DockStyle.Fill;
            table.AllowTotal = true;
            table.AllowReorder = true;

            Controls.Add(table);

            table.CollectUpdateColumns();
            table.SortColumns();

            builder = new BooleanBuilder(table);

            settingsContol = new Panel
            {
                Dock = DockStyle.Top,
                Height = 26,
                Visible = true
            };

            dateSearchControl = new NewTradeSelector(false, true) {Dock = DockStyle.Top};
            dateSearchControl.ReloadRequested += OnSearchTriggered;
            settingsContol.Controls.Add(dateSearchControl);

            Controls.Add(settingsContol);

            // The selector is attached and registered as the panel's search control before
            // ShowToolBar is set, because the ShowToolBar setter passes dateSearchControl to
            // SetUpSearchControl.
            dateSearchControl.AttachToHost(null);
            InitializeSearchControl(null, dateSearchControl);
            ShowToolBar = true;

            table.CollectUpdateColumns();
            table.SortColumns();
            showAfterPopulate = true;

            BuildPopupMenu(true);

            ProcessHotkeysMenu();
            ThemeChanged();
            Localize();
            
            // Subscribed last, after the table exists, because accountChanged writes rows into it;
            // destroy removes this subscription.
            Core2.AppContext.AppSession().AccountData.SubscribeAccountOperations(accountChanged);
        }

        /// <summary>
        /// The base flag and the selector's visibility change together only once isInit is true.
        /// The search control is re-registered on every set, with no selector when the toolbar ends
        /// up hidden.
        /// </summary>
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                if (isInit)
                    dateSearchControl.Visible = base.ShowToolBar = value;
                SetUpSearchControl(null, ShowToolBar ? dateSearchControl : null, false);
            }
        }

        protected override bool AllowPrintMenuPoint => true;
        
        /// <summary>
        /// The null-conditional calls cover use after destroy has set the selector and builder to
        /// null.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            dateSearchControl?.ThemeChanged();
            builder?.OnThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            dateSearchControl?.RefreshCaptions();
            // The no-data text is cached here and read by each search that ends with an empty
            // table.
            noDataMsg = Localizer.GetString("ManagedAccountStatisticsPanel.Table.NoData");
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            SetUpSearchControl(null, dateSearchControl, false);
        }

        /// <summary>
        /// Unsubscribing and cancelling come before the selector and builder are released, so no
        /// further account operation reaches accountChanged and a running search sees cancellation
        /// at its next check.
        /// </summary>
        public override void destroy()
        {
            Core2.AppContext.AppSession().AccountData.UnsubscribeAccountOperations(accountChanged);
            searchCancellationToken?.Cancel();
            if(dateSearchControl != null)
                dateSearchControl.ReloadRequested -= OnSearchTriggered;
            dateSearchControl?.DetachFromHost();
            dateSearchControl?.Dispose();
            dateSearchControl = null;
            builder?.Dispose();
            builder = null;
            base.destroy();
        }

        public override void populate()
        {
            base.populate();
            dateSearchControl?.RefreshSelection();
        }

        public override void UpdateSettings(bool showLots)
        {
            table?.UpdateAllItems(false);
            base.UpdateSettings(showLots);
        }
        
        /// <summary>
        /// BuildAccountFilters turns the linked accounts into table conditions. The filter is
        /// applied when that result is null or non-empty, so an empty list leaves the current
        /// filter in place.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);
            List<Instruments2.Condition2> managedAccount = BuildAccountFilters(accounts, 0);
            if (managedAccount == null || managedAccount.Count > 0)
                table.ApplyFilter(managedAccount, false, true);
        }

        /// <summary>
        /// Each new search cancels the previous one. The current source is captured before the task
        /// starts, and the cancellation checks stop an older search from filling the table after a newer
        /// one has started.
        /// </summary>
        private void OnSearchTriggered(DateRangeChangedArgs search)
        {
            DateTime startTime = search.StartTime;
            DateTime endTime = search.EndTime;
            _ = search.IncludeAssetOps;

            searchCancellationToken?.Cancel();
            searchCancellationToken = new CancellationTokenSource();
            var currentSearchToken = searchCancellationToken;
            Task.Run(() =>
            {
                builder.BuildBegin();
                // The clear happens inside the task, after BuildBegin, so it falls within the
                // builder's bracket.
                clickClearall(null, null);
                List<LorbeVik.MAM.MamStatistic> managedAccountStatistics =
                    LorbeVik.MAM.MamStatistic.GetMamStatistics(startTime, endTime, currentSearchToken.Token);
                // A search cancelled during the fetch returns here without calling BuildEnd or
                // touching the no-data text.
                if (currentSearchToken.IsCancellationRequested)
                    return;
                if (managedAccountStatistics.Count == 0)
                {
                    builder.BuildEnd();
                    // The no-data text appears only if the table has no rows. For example, a row
                    // added by accountChanged since the clear keeps the text hidden even though
                    // the fetch found nothing.
                    table.NoDataText = table.Rows.Count == 0 ? noDataMsg : null;
                    return;
                }

                // IsLiveUpdating stays raised for the whole insert loop, and the repaint is
                // requested once, after it is lowered.
                table.IsLiveUpdating = true;
                for (int i = 0; i < managedAccountStatistics.Count; i++)
                {
                    if (currentSearchToken.IsCancellationRequested)
                        return;
                    // Sets global uniqueness around each row insert, and restores the previous
                    // value afterwards.
                    bool wasGloballyUnique = table.isGloballyUnique;
                    table.isGloballyUnique = true;
                    ProcessManagedAccountStatistic(managedAccountStatistics[i]);
                    table.isGloballyUnique = wasGloballyUnique;
                }

                table.IsLiveUpdating = false;
                table.RequestRepaint();

                builder.BuildEnd();
                table.NoDataText = table.Rows.Count == 0 ? noDataMsg : null;
            });
        }

        /// <summary>
        /// Both the search loop and accountChanged come through here. GetOrCreateRow receives a new
        /// item built with the current session settings.
        /// </summary>
        private void ProcessManagedAccountStatistic(MamStatistic mamStatistic)
        {
            table.GetOrCreateRow(
                new AccountStatisticsItem(mamStatistic,
                    Core.CurrentSessionSettings));
        }

        private void accountChanged(DataCache sender, AccountOperationMessage accOperMessage)
        {
            // Only CREATE, UPDATE and PAYIN operations pass. Removed ones delete the row keyed by
            // the operation ID string, and the rest are converted with MamStatistic.Create and
            // inserted like search results.
            AccountOperationType accOpType = accOperMessage.OperationType;
            
            if (accOpType != AccountOperationType.CREATE && accOpType != AccountOperationType.UPDATE && accOpType != AccountOperationType.PAYIN)
                return;

            if (accOperMessage.IsRemoved)
            {
                table.RemoveRow(accOperMessage.OperationID.ToString());
                return;
            }

            MamStatistic mamStatistic = MamStatistic.Create(accOperMessage);
            ProcessManagedAccountStatistic(mamStatistic);
        }

        private Panel settingsContol;
        private NewTradeSelector dateSearchControl;
        private BooleanBuilder builder;
        private string noDataMsg;
        /// <summary>
        /// Holds the source for the latest search. It is replaced on each search and cancelled by
        /// the next search or by destroy.
        /// </summary>
        private CancellationTokenSource searchCancellationToken;
    }
}
