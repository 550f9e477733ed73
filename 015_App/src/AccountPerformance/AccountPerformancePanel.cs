/*
 * Loads account performance data on a background thread and feeds it into the panel's performance
 * report. ReloadData decides whether a reload may run, using a flag that the trade and
 * account-operation event handlers set back to true. It then stops any load still held in
 * reloadDataThread, checks the account-performance permission and starts ReloadTrades with the
 * date range. ReloadTrades either fills test data when IsLoaded is set, or asks the first
 * account's data cache for two server reports. The trades history report adds rows and records
 * each opening position's direction in positionsOpenDirectionPair, and the account operations
 * report then yields capital totals and statistic rows that read that dictionary, so the two steps
 * must run in this order.
 */
namespace AccountPerformance
{
    using System.Threading;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;
    using AppPaths;
    using BrokerModels;
    using __nace610bb5dc23c8bbc321a66;
    using __n0a9e1d419ab53b55c7fd7cf2;
    using ApplicationContext = Charting.AppContext;
    using AdvancedControls;
    using PerformanceReportType = PerformanceData.PerformanceReportType;
    using OnReloadDataFinishHandler = AdvancedControls.RefreshHandler;
    using PerformanceData = App.Panels.BacktestContext;
    using TradeInfo = Trading.Orders.TradeExecution;
    using AccountInfo = OrderTypes.AccountOperationRecord;
    using ReportParamsHash = App.Messages.ReportDefinition;
    using DateRange = App.Messages.DateRange;
    using ReportResponse = Trading.Orders.QuickTableSet;
    using Report = Trading.Orders.QuickTable;
    using CachedInstrument = Trading.Orders.CachedInstrument;

    public partial class AccountPerformancePanel : DataSeriesBase
    {
        /// <summary>
        /// Starts true; ReloadData clears it on every call that gets past its first check, and the
        /// three message handlers set it again, so a non-forced reload only runs after new trade or
        /// account activity has arrived.
        /// </summary>
        private bool allowToReload;
        private Random random;
        public Utils.ComboItem AccountSelector;

        /// <summary>
        /// Thread running ReloadTrades; ReloadData aborts it before starting another, and
        /// ReloadTrades sets it back to null only at the end of the report path, not after test
        /// data is generated.
        /// </summary>
        private Thread reloadDataThread;
        /// <summary>
        ///  Position id -> open direction
        /// </summary>
        private Dictionary<string, int> positionsOpenDirectionPair;

        /// <summary>
        /// The handlers are attached at construction, so the panel stays subscribed to the current
        /// user session's events until Dispose calls UnsubscribeEvents.
        /// </summary>
        public AccountPerformancePanel(PerformanceData item)
            : base(item)
        {
            this.allowToReload = true;
            this.random = new Random();
            this.positionsOpenDirectionPair = new Dictionary<string, int>();
            this.SubscribeEvents();
            this.itemKind = PerformanceReportType.TradePerformance;
        }


        /// <summary>
        /// The getter uses the result of the cast directly, so an Item of another type throws,
        /// while the setter skips the assignment in that case.
        /// </summary>
        public new List<Account> Accounts
        {
            get
            {
                return (Item as PerformanceData).woe;
            }
            set
            {
                PerformanceData performanceData = Item as PerformanceData;
                if (performanceData != null)
                {
                    performanceData.woe = value;
                }
            }
        }

        /// <summary>
        /// Forwards subscriptions to OnReloadDataFinish, which ReloadTrades invokes when loading
        /// ends, so handlers run on the load thread rather than the caller's thread.
        /// </summary>
        public event OnReloadDataFinishHandler ReloadDataFinished
        {
            add
            {
                OnReloadDataFinish += value;
            }
            remove
            {
                OnReloadDataFinish -= value;
            }
        }

        /// <summary>
        /// Reloads the data.
        /// </summary>
        public override bool ReloadData(DateTime startTime, DateTime endTime, bool allowCancel, bool reload)
        {
            // Without a forced reload, the call does nothing until a message handler has set
            // allowToReload again; two calls with reload false and no trade in between run only
            // the first.
            if (!reload && !allowToReload)
                return false;
            // Clearing the flag before the load starts means any message that arrives while
            // loading re-enables the next non-forced reload.
            allowToReload = false;
            // A previous load still referenced is aborted and the reference dropped; exceptions
            // from Abort are swallowed, and with allowCancel true the call stops here, acting as a
            // cancel request rather than a restart.
            if (this.reloadDataThread != null)
            {
                try
                {
                    this.reloadDataThread.Abort();
                    this.reloadDataThread = null;
                }
                catch
                {
                }
                if (allowCancel)
                {
                    return false;
                }
            }
            // check permissions for statistic data
            if (!Utils.isRunningOnMono && !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_ACC_PERF", null))
            {
                // The permission check is skipped on Mono; when permission is denied,
                // allowToReload has already been cleared, so only a forced reload or a new message
                // lets a later call through.
                return false;
            }

            // Launch in new thread
            this.reloadDataThread = Core2.ThreadPool2.StartThread(new WaitCallback(ReloadTrades), new DateTime[] { startTime, endTime });

            // True means the load was started, not finished; results arrive through
            // ReloadDataFinished.
            return true;
        }

        /// <summary>
        /// Reloads the trades.
        /// </summary>
        private void ReloadTrades(object obj)
        {
            // check initial params
            PerformanceData performanceData = Item as PerformanceData;
            // With an Item of another type the thread ends without clearing any state and without
            // raising the finish event.
            if (performanceData == null) return;

            // start reloading indicator
            performanceData.Reset();

            // In this mode the server reports are bypassed: the series is filled by
            // GenerateTestData and returns are calculated before the finish callback runs.
            if (this.IsLoaded)
            {
                this.GenerateTestData();
                performanceData.CalculateReturns();

                // invoke callback
                OnReloadDataFinish?.Invoke();
                return;
            }

            // ReloadData passes a two-element array holding start and end; any other argument
            // throws on the load thread.
            if (obj is DateTime[])
            {
                DateTime[] paramsArray = (DateTime[])obj;
                ((PerformanceData)Item).StartDate = paramsArray[0];
                ((PerformanceData)Item).EndDate = paramsArray[1];

                Hashtable starterParams = new Hashtable();
                // Only the first account in Accounts is used; with a null or empty list every
                // parameter is an empty string, no report is requested, and the finish event still
                // fires.
                starterParams["account"] = Accounts != null && Accounts.Count > 0 ? Accounts[0].ToString() : "";
                starterParams["accountId"] = Accounts != null && Accounts.Count > 0 ? Accounts[0].AccountId : "";
                starterParams["login"] = Accounts != null && Accounts.Count > 0 ? Accounts[0].AccountLogin : "";
                Account account = Accounts != null && Accounts.Count > 0 ? Accounts[0] : null;
                starterParams["asset"] = "";
                starterParams["useLanguageAliases"] = false;

                if (account != null)
                {
                    // The report is cleared only when there is an account, so with no account the
                    // earlier rows stay. Trades history must come first because it fills
                    // positionsOpenDirectionPair, which the statistic step reads; nothing here
                    // clears that dictionary, so entries from earlier reloads remain.
                    this.Item.Report.Clear();
                    AddToTradesHistoryReport(paramsArray[0], paramsArray[1], account.DataCache, starterParams);
                    AddToStatisticReport(paramsArray[0], paramsArray[1], account.DataCache, starterParams);
                }
                // Dropping the reference after a completed load keeps the next ReloadData from
                // treating this finished thread as a running one and returning early under
                // allowCancel.
                this.reloadDataThread = null;
                OnReloadDataFinish?.Invoke();
            }
            else
            {
                throw new NotSupportedException("AcciountPerformancePanel.ReloadTrades() unexpected time format.");
            }
        }


        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="dc"></param>
        /// <param name="par"></param>
        /// <returns></returns>
        private bool AddToTradesHistoryReport(DateTime startTime, DateTime endTime, TradeHistory.DataCache2 dc, Hashtable par)
        {
            // Returns false without a report item; the caller ignores the result.
            if (Item == null) return false;

            // Both bounds are converted to the account's server time, and the end is clamped so
            // the requested period never extends past the current server time.
            startTime = ApplicationContext.Instance.GetSettings().ToServerTime(startTime, dc, false);
            endTime = ApplicationContext.Instance.GetSettings().ToServerTime(endTime, dc, false);
            if (endTime > Utils.ServerTime) endTime = Utils.ServerTime;

            try
            {
                // Without a data cache or vendor stream nothing is requested and the method still
                // returns true.
                if (dc?.VendorStream != null)
                {
                    // Returns false when the data cache does not offer the report with this id.
                    AllowedReport report = dc.ReportCache.GetAllowedReport(149);
                    if (report == null) return false;

                    ReportParamsHash reportHash = new ReportParamsHash(report.Id, report.KeyForServer);

                    // The login of the first account, as filled in by ReloadTrades, is written
                    // into the filter string that selects the account's rows.
                    string account_login = par["login"].ToString();

                    reportHash.Period = new DateRange(startTime, endTime);
                    reportHash.IsPublic = false;
                    reportHash.IsScheduled = true;
                    reportHash.Filter = @"<param name='login' value='" + account_login + @"' />";

                    // A failing request is swallowed and leaves ds null, which then returns false
                    // with nothing added.
                    ReportResponse ds = null;
                    try
                    {
                        ds = dc.VendorStream.GetReport(reportHash);
                    }
                    catch
                    {
                    }

                    if (ds == null) return false;

                    List<StatisticItem> items = new List<StatisticItem>();
                    // The try sits outside the row loop, so a bad cell ends the rest of that table
                    // only; rows read before it are kept and later tables are still read.
                    foreach (Report dt in ds.Tables)
                    {
                        try
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // Total rows are skipped so only individual trades become items.
                                if (dt.Rows[i].IsTotalRow)
                                {
                                    continue;
                                }
                                DateTime time = (DateTime)dt.GetCell("time", i).Value;
                                string smb = dt.GetCell("instrumentname", i).Text;
                                string postStatus = dt.GetCell("positionstatus", i).Text.ToUpper();
                                // CLOSE and DECREASE mark a closing trade; every other status is
                                // treated as opening, which selects the Open row type and the
                                // "Fee" label instead of Closed and "Trading".
                                bool isClosePos = (postStatus == "CLOSE" || postStatus == "DECREASE");
                                string positionInstance = dt.GetCell("positionid", i).Text;
                                // Operation text containing BUY maps to 10001 and anything else to
                                // 10000.
                                int buySell = dt.GetCell("operation", i).Text.ToUpper().Contains("BUY") ? 10001 : 10000;
                                // These casts expect boxed doubles; a cell of another type throws
                                // and ends the current table.
                                double qty = (double)dt.GetCell("tradeqty", i).Value;
                                double profit = (double)dt.GetCell("profit", i).Value;
                                double executionFee = (double)dt.GetCell("executionfee", i).Value;
                                var rows = isClosePos == true ? AccountPerformanceRowsType.Closed : AccountPerformanceRowsType.Open;//closed or open
                                string instrType = dt.GetCell("instrument_type", i).Text;
                                string routeName = dt.GetCell("routename", i).Text;
                                if (!isClosePos)
                                {
                                    // Opening trades record their direction per position id, and a
                                    // later opening trade for the same position overwrites it;
                                    // SortAndAddToReport looks this up for fee rows.
                                    positionsOpenDirectionPair[positionInstance] = buySell;
                                }
                                // Symbol and route are joined into one name so the same instrument
                                // on different routes stays separate in the report.
                                smb = CachedInstrument.JoinSymbolRoute(smb, routeName);
                                // The execution fee is negated before storing, so a reported fee
                                // of 2.5 enters the item as -2.5.
                                items.Add(new StatisticItem(
                                    buySell,
                                    profit,
                                    -executionFee,
                                    0,
                                    isClosePos,
                                    0,
                                    time,
                                    rows,
                                    qty,
                                    (rows == AccountPerformanceRowsType.Closed) ? "Trading" : "Fee",
                                    smb));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Items from all tables are sorted by creation time before any are added, so
                    // the report gets them in time order; OrderBy is stable, so equal times keep
                    // table order.
                    items = items.OrderBy(x => x.createdTime).ToList();
                    foreach (var item in items)
                    {
                        Item.Report.AddToTradesHistoryReport(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and returns false; items are only added after
                // sorting, so a failure while reading tables adds nothing from this report.
                Utils.LogException(ex);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Requests the account operations report for the same period and login, turns its rows
        /// into AccountOperation entries, derives the capital figures and hands the entries to
        /// SortAndAddToReport. Exceptions are swallowed and whatever was collected is still added,
        /// so apart from a null Item it always returns true.
        /// </summary>
        private bool AddToStatisticReport(DateTime startTime, DateTime endTime, TradeHistory.DataCache2 dc, Hashtable par)
        {
            if (Item == null)
                return false;
            PerformanceData apdp = this.Item as PerformanceData;
            startTime = ApplicationContext.Instance.GetSettings().ToServerTime(startTime, dc, false);
            endTime = ApplicationContext.Instance.GetSettings().ToServerTime(endTime, dc, false);

            // Same clamp as the trades history step, so both reports cover the same period.
            if (endTime > Utils.ServerTime) endTime = Utils.ServerTime;

            List<AccountOperation> accountOperationItems = new List<AccountOperation>();

            try
            {
                if (dc.VendorStream != null)
                {
                    AllowedReport report = dc.ReportCache.GetAllowedReport(150);

                    ReportParamsHash reportHash = new ReportParamsHash(report.Id, report.KeyForServer);

                    reportHash.Period = new DateRange(startTime, endTime);

                    string account_login = par["login"].ToString();
                    string account_asset = par["asset"].ToString();

                    reportHash.IsPublic = false;
                    reportHash.IsScheduled = true;
                    // The filter carries both the asset and the login parameters.
                    reportHash.Filter = @"<param name='asset' value='" + account_asset + @"' />" + @"<param name='login' value='" + account_login + @"' />";

                    // If GetReport returns null, the loop below throws, the outer catch swallows
                    // it, SetCapitalValues is not called and SortAndAddToReport gets an empty
                    // list.
                    ReportResponse ds = new ReportResponse();
                    try
                    {
                        ds = dc.VendorStream.GetReport(reportHash);
                    }
                    catch (Exception)
                    {
                    }

                    double beginSum = 0;
                    double endSum = 0;
                    double withdrawSum = 0;
                    double depositSum = 0;
                    // The extreme start values let the first row set both the earliest and the
                    // latest time.
                    DateTime beginSumTime = DateTime.MaxValue;
                    DateTime endSumTime = DateTime.MinValue;

                    foreach (Report dt in ds.Tables)
                    {
                        try
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (dt.Rows[i].IsTotalRow)
                                {
                                    continue;
                                }
                                string account = dt.GetCell("account", i).Text;
                                string login = dt.GetCell("login", i).Text;
                                DateTime createdat = (DateTime)dt.GetCell("createdat", i).Value;
                                string accountoperationid = dt.GetCell("accountoperationid", i).Text;
                                string orderid = dt.GetCell("orderid", i).Text;
                                string positionid = dt.GetCell("positionid", i).Text;
                                string tradeid = dt.GetCell("tradeid", i).Text;
                                //Сделки - Trading
                                //Вводы/Выводы - Deposit - Withdraw
                                string operationtype = dt.GetCell("operationtype", i).Value.ToString();
                                double value = (double)dt.GetCell("value", i).Value;
                                string currency = dt.GetCell("currency", i).Text;
                                string comments = dt.GetCell("comments", i).Text;
                                double balance = (double)dt.GetCell("balance", i).Value;

                                accountOperationItems.Add(new AccountOperation(account,
                                                                               login,
                                                                               createdat,
                                                                               accountoperationid,
                                                                               orderid,
                                                                               positionid,
                                                                               tradeid,
                                                                               operationtype,
                                                                               value,
                                                                               comments));
                                // The begin balance is the balance before the earliest operation;
                                // a row with balance 1000 and value 200 gives 800. Strict
                                // comparisons mean that among rows with equal times the first one
                                // read wins.
                                if (beginSumTime > createdat)
                                {
                                    beginSum = balance - value;
                                    beginSumTime = createdat;
                                }
                                if (endSumTime < createdat)
                                {
                                    // The end balance is the balance after the latest operation.
                                    endSum = balance;
                                    endSumTime = createdat;
                                }
                                // Only exact Deposit and Withdraw types are summed, with values
                                // taken as reported; other types add to neither sum.
                                if (operationtype == "Deposit")
                                {
                                    depositSum += value;
                                }
                                if (operationtype == "Withdraw")
                                {
                                    withdrawSum += value;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (apdp != null)
                    {
                        // With no rows read, all four capital values are passed as zero.
                        apdp.SetCapitalValues(beginSum, withdrawSum, depositSum, endSum);
                    }
                }

            }
            catch
            {
            }

            // Runs even after a failure above, with the operations collected so far.
            SortAndAddToReport(accountOperationItems);

            return true;
        }


        /// <summary>
        /// Sorts by creation date and then by operation id (string order), then routes each
        /// operation by its type prefix: Fee, Trading, or anything else as a Total row.
        /// </summary>
        private void SortAndAddToReport(List<AccountOperation> accountOperationItems)
        {
            accountOperationItems = accountOperationItems.OrderBy(x => x.CreateDate).ThenBy(x => x.OperationId).ToList();
            for (int i = 0; i < accountOperationItems.Count; i++)
            {
                // The try wraps each entry, so one that fails to parse or add is skipped and the
                // rest still go in.
                try
                {
                    var item = accountOperationItems[i];
                    if (item.OperationType.StartsWith("Fee"))
                    {
                        // A fee whose trade id matches a Trading operation anywhere in the list is
                        // skipped here because the trade row carries the fee; fees with trade id
                        // N/A always get their own row.
                        if (item.TradeId != "N/A" && accountOperationItems.FirstOrDefault(x => x.OperationType.StartsWith("Trading") && x.TradeId == item.TradeId) != null)
                            continue;
                        // The direction comes from the trades history step; a position that was
                        // not seen opening there gets 0.
                        int containsOpenDeposit = 0;
                        if (this.positionsOpenDirectionPair.ContainsKey(item.PositionId))
                        {
                            containsOpenDeposit = this.positionsOpenDirectionPair[item.PositionId];
                        }
                        Item.Report.AddToStatisticReport(containsOpenDeposit,
                            0,
                            item.Value,
                            0,
                            true,
                            item.CreateDate,
                            AccountPerformanceRowsType.Open,
                            0,
                            item.OperationType);
                    }
                    else if (item.OperationType.StartsWith("Trading"))
                    {
                        string ticketNoteTradeId = item.TradeId;
                        string smb = item.PositionId;
                        double fee = 0;
                        // Sums the fees that share this trade id and come later in sorted order;
                        // an operation's fee added here is the one skipped above.
                        for (int j = i + 1; j < accountOperationItems.Count; j++)
                        {
                            if (accountOperationItems[j].OperationType.StartsWith("Fee") && accountOperationItems[j].TradeId == ticketNoteTradeId)
                            {
                                fee += accountOperationItems[j].Value;
                            }
                        }
                        // Comments are read as space-separated key=value tokens whose keys start
                        // with SIDE, AMT or SMB in any case; for example "side=sell amt=1.5
                        // smb=ABC" gives 10001, 1.5 and "ABC". A token with a key but no '='
                        // throws and skips the entry.
                        var parts = item.Comments.Split(' ');
                        int buySell = 10000; //buy
                        double qty = 0;
                        string smbFromWebServer = string.Empty;
                        foreach (var p in parts)
                        {
                            if (p.ToUpper().StartsWith("SIDE"))
                            {
                                buySell = p.Split('=')[1].ToUpper() == "BUY" ? 10000 : 10001;
                            }
                            else if (p.ToUpper().StartsWith("AMT"))
                            {
                                qty = Utils.ParseNumber(p.Split('=')[1]);
                            }
                            else if (p.ToUpper().StartsWith("SMB"))
                            {
                                smbFromWebServer = p.Split('=')[1];
                            }
                        }
                        Item.Report.AddToStatisticReport(buySell,
                            item.Value,
                            fee,
                            0,
                            true,
                            item.CreateDate,
                            AccountPerformanceRowsType.Closed,
                            qty,
                            item.OperationType,
                            smbFromWebServer);
                    }
                    else
                    {
                        // Other operation types, such as deposits and withdrawals, go in as Total
                        // rows with their value as the amount.
                        Item.Report.AddToStatisticReport(0,
                            item.Value,
                            0,
                            0,
                            true,
                            item.CreateDate,
                            AccountPerformanceRowsType.Total,
                            0,
                            item.OperationType);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// unsubscribing from event of the message.
        /// </summary>
        protected void UnsubscribeEvents()
        {
            // Detaches the same three handlers that SubscribeEvents attaches; Dispose calls this.
            global::Charting.UserSession.Current.DCache.TradeCache.OrderUpdated -= TradeMessageHandler;
            global::Charting.UserSession.Current.Manager.AccountOperationInfo -= AccountOperationInfoMessageHandler;
            global::Charting.UserSession.Current.Manager.AccountOperationReceived -= AccountOperationMessageHandler;
        }

        /// <summary>
        /// Subscribes to messages.
        /// </summary>
        protected void SubscribeEvents()
        {
            // Each of these events only sets allowToReload, so they are what lets a non-forced
            // ReloadData run again.
            global::Charting.UserSession.Current.DCache.TradeCache.OrderUpdated += TradeMessageHandler;
            global::Charting.UserSession.Current.Manager.AccountOperationInfo += AccountOperationInfoMessageHandler;
            global::Charting.UserSession.Current.Manager.AccountOperationReceived += AccountOperationMessageHandler;
        }

        /// <summary>
        /// Handles an account operation message and allows the next reload.
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="accOperMessage">AccountOperationMessage object.</param>
        private void AccountOperationMessageHandler(TradeHistory.DataCache2 sender, AccountOperationMessage accOperMessage)
        {
            // No reload is started here; the next ReloadData call with reload false will run.
            this.allowToReload = true;
        }


        /// <summary>
        /// Handles account operation info and allows the next reload.
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="accOperInfo">AccountInfo object.</param>
        private void AccountOperationInfoMessageHandler(TradeHistory.DataCache2 sender, AccountInfo accOperInfo)
        {
            this.allowToReload = true;
        }

        /// <summary>
        /// Handles a trade message and allows the next reload.
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="trade">Trade object.</param>
        private void TradeMessageHandler(TradeHistory.DataCache2 sender, TradeInfo trade)
        {
            this.allowToReload = true;
        }

        /// <summary>Fills the series with random test data (AccountPerformancePanel.TestData.cs).</summary>
        partial void GenerateTestData();

        /// <summary>
        /// Unsubscribes from messages and releases the panel.
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribing first stops the session events from reaching the panel once it has
            // been disposed.
            this.UnsubscribeEvents();
            base.Dispose();
        }

    }
}
