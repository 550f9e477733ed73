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
    using Strategy;
    using __nace610bb5dc23c8bbc321a66;
    using __n0a9e1d419ab53b55c7fd7cf2;
    using ApplicationContext = __nace610bb5dc23c8bbc321a66.ApplicationContext;

    public class AccountPerformancePanel : DataSeriesBase
    {
        private bool allowToReload;
        private Random random;
        public Utils.ComboItem AccountSelector;

        private Thread reloadDataThread;
        /// <summary>
        ///  Position id -> open direction
        /// </summary>
        private Dictionary<string, int> positionsOpenDirectionPair;

        public AccountPerformancePanel(DockingContentItem item)
            : base(item)
        {
            this.allowToReload = true;
            this.random = new Random();
            this.positionsOpenDirectionPair = new Dictionary<string, int>();
            // Handlers are attached in the constructor and removed in Dispose. The method-group
            // delegates compare equal, so removal finds the same handlers.
            this.SubscribeEvents();
            this.itemKind = LoginMode.None;
        }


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
            // Without a forced reload, a new load happens only after a trade or account-operation
            // message has set allowToReload.
            if (!reload && !allowToReload)
                return false;
            // Clearing the flag makes later unforced calls return false until a new message
            // arrives.
            allowToReload = false;
            if (this.reloadDataThread != null)
            {
                this.settingsWebView?.StopLoading();
                this.statisticWebView?.StopLoading();
                this.operationHistoryWebView?.StopLoading();
                try
                {
                    this.reloadDataThread.Abort();
                    this.reloadDataThread = null;
                }
                catch
                {
                }
                // With allowCancel, a call made during a running load only stops that load and
                // starts nothing new.
                if (allowCancel)
                {
                    return false;
                }
            }
            // check permissions for statistic data
            if (!Utils.isRunningOnMono && !ApplicationContext.TerminalContext().ActiveConnector.IsPermissionAllowed("FUNCTION_ACC_PERF", null))
            {
                return false;
            }

            // check for three possible reports, clear reports
            this.settingsWebView?.ClearReport();
            this.statisticWebView?.ClearReport();
            this.operationHistoryWebView?.ClearReport();

            // Launch in new thread
            this.reloadDataThread = ThreadPoolRunner.StartNew(new WaitCallback(ReloadTrades), new DateTime[] { startTime, endTime });

            return true;
        }

        /// <summary>
        /// Reloads the trades.
        /// </summary>
        private void ReloadTrades(object obj)
        {
            // check initial params
            PerformanceData performanceData = Item as PerformanceData;
            if (performanceData == null) return;

            // start reloading indicator
            performanceData.wot();

            // When this flag is set, random test data is used instead of server data, and the
            // finish callback is still raised.
            if (this.IsLoaded)
            {
                this.GenerateTestData();
                performanceData.wou();

                // invoke callback
                OnReloadDataFinish?.Invoke();
                return;
            }

            if (obj is DateTime[])
            {
                DateTime[] paramsArray = (DateTime[])obj;
                ((PerformanceData)Item).woc = paramsArray[0];
                ((PerformanceData)Item).wod = paramsArray[1];

                Hashtable starterParams = new Hashtable();
                // Only the first account is used. With no accounts, the parameters are empty
                // strings and nothing is loaded, but the finish callback still fires.
                starterParams["account"] = Accounts != null && Accounts.Count > 0 ? Accounts[0].ToString() : "";
                starterParams["accountId"] = Accounts != null && Accounts.Count > 0 ? Accounts[0].AccountId : "";
                starterParams["login"] = Accounts != null && Accounts.Count > 0 ? Accounts[0].AccountLogin : "";
                Account account = Accounts != null && Accounts.Count > 0 ? Accounts[0] : null;
                starterParams["asset"] = "";
                starterParams["useLanguageAliases"] = false;

                if (account != null)
                {
                    // The report is cleared once here so that both loaders append to an empty
                    // report. Each loader only adds rows and never clears.
                    this.Item.Report.Clear();
                    // The trade history must be loaded before the statistics, because it fills
                    // positionsOpenDirectionPair, which SortAndAddToReport reads to give fee rows
                    // a direction. Swapping these two calls would leave every fee row with
                    // direction 0.
                    AddToTradesHistoryReport(paramsArray[0], paramsArray[1], account.DataCache, starterParams);
                    AddToStatisticReport(paramsArray[0], paramsArray[1], account.DataCache, starterParams);
                }
                // The thread reference is cleared here so that the next ReloadData does not try to
                // abort a finished load.
                this.reloadDataThread = null;
                OnReloadDataFinish?.Invoke();
            }
            else
            {
                // ReloadData always passes a two-element array of start and end time. Any other
                // argument means a wrong caller.
                throw new NotSupportedException("AcciountPerformancePanel.ReloadTrades() unexpected time format.");
            }
        }


        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="dc"></param>
        /// <param name="par"></param>
        /// <returns></returns>
        private bool AddToTradesHistoryReport(DateTime startTime, DateTime endTime, DataCache dc, Hashtable par)
        {
            if (Item == null) return false;

            startTime = ApplicationContext.TerminalContext().Timezones().ShiftTimeToServerTime(startTime, dc, false);
            endTime = ApplicationContext.TerminalContext().Timezones().ShiftTimeToServerTime(endTime, dc, false);
            // The end of the range is clamped to the current time, so the server is never asked
            // for a future range.
            if (endTime > Utils.GetCurrentTime()) endTime = Utils.GetCurrentTime();

            try
            {
                if (dc?.getCurrentConnection() != null)
                {
                    AllowedReport report = dc.getAllowedReports().getReportByID(149);
                    // When the report is not allowed for this connection, nothing is loaded and
                    // the method returns false.
                    if (report == null) return false;

                    ReportParamsHash reportHash = new ReportParamsHash(report.Id, report.KeyForServer);

                    string account_login = par["login"].ToString();

                    reportHash.SetTimeRange(new TimeRangeReportParam(startTime, endTime));
                    reportHash.SetIsNeedPages(false);
                    reportHash.SetIsReportForDownload(true);
                    reportHash.SetAdvancedParameters(@"<param name='login' value='" + account_login + @"' />");

                    ReportResponse ds = null;
                    try
                    {
                        ds = dc.getCurrentConnection().GetReport(reportHash);
                    }
                    catch
                    {
                    }

                    if (ds == null) return false;

                    List<StatisticItem> items = new List<StatisticItem>();
                    foreach (Report dt in ds.Tables)
                    {
                        try
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (dt.Rows[i].IsManagementField() == true)
                                {
                                    continue;
                                }
                                // A failed cast here abandons the rest of this table. Rows already
                                // parsed from it are kept.
                                DateTime time = (DateTime)dt.getValue("time", i).NonConvertedValue;
                                string smb = dt.getValue("instrumentname", i).Text;
                                string postStatus = dt.getValue("positionstatus", i).Text.ToUpper();
                                // Both full closes and partial decreases count as closing rows.
                                // Every other status is treated as opening.
                                bool isClosePos = (postStatus == "CLOSE" || postStatus == "DECREASE");
                                string positionInstance = dt.getValue("positionid", i).Text;
                                // The side is found by a case-insensitive substring match, so any
                                // operation text containing "BUY" counts as a buy.
                                int buySell = dt.getValue("operation", i).Text.ToUpper().Contains("BUY") ? 10001 : 10000;
                                double qty = (double)dt.getValue("tradeqty", i).NonConvertedValue;
                                double profit = (double)dt.getValue("profit", i).NonConvertedValue;
                                double executionFee = (double)dt.getValue("executionfee", i).NonConvertedValue;
                                var rows = isClosePos == true ? AccountPerformanceRowsType.Closed : AccountPerformanceRowsType.Open;//closed or open
                                string instrType = dt.getValue("instrument_type", i).Text;
                                string routeName = dt.getValue("routename", i).Text;
                                // Only opening rows record a direction. A later opening row for
                                // the same position overwrites the earlier one.
                                if (!isClosePos)
                                {
                                    positionsOpenDirectionPair[positionInstance] = buySell;
                                }
                                smb = SymbolHelper.HandleSymbolFromItem(smb, routeName);
                                // The execution fee is stored negated. Closed rows are labelled
                                // "Trading" and all other rows "Fee".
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
                    // Rows from several tables are merged and then ordered by time before they are
                    // added, so the report always receives them in chronological order.
                    items = items.OrderBy(x => x.createdTime).ToList();
                    foreach (var item in items)
                    {
                        Item.Report.AddToTradesHistoryReport(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.SaveExceptionToLogs(ex);
                return false;
            }
            return true;
        }


        private bool AddToStatisticReport(DateTime startTime, DateTime endTime, DataCache dc, Hashtable par)
        {
            if (Item == null)
                return false;
            PerformanceData apdp = this.Item as PerformanceData;
            startTime = ApplicationContext.TerminalContext().Timezones().ShiftTimeToServerTime(startTime, dc, false);
            endTime = ApplicationContext.TerminalContext().Timezones().ShiftTimeToServerTime(endTime, dc, false);

            if (endTime > Utils.GetCurrentTime()) endTime = Utils.GetCurrentTime();

            List<AccountOperation> accountOperationItems = new List<AccountOperation>();

            try
            {
                if (dc.getCurrentConnection() != null)
                {
                    AllowedReport report = dc.getAllowedReports().getReportByID(150);

                    ReportParamsHash reportHash = new ReportParamsHash(report.Id, report.KeyForServer);

                    reportHash.SetTimeRange(new TimeRangeReportParam(startTime, endTime));

                    string account_login = par["login"].ToString();
                    string account_asset = par["asset"].ToString();

                    reportHash.SetIsNeedPages(false);
                    reportHash.SetIsReportForDownload(true);
                    reportHash.SetAdvancedParameters(@"<param name='asset' value='" + account_asset + @"' />" + @"<param name='login' value='" + account_login + @"' />");

                    ReportResponse ds = new ReportResponse();
                    try
                    {
                        ds = dc.getCurrentConnection().GetReport(reportHash);
                    }
                    catch (Exception)
                    {
                    }

                    double beginSum = 0;
                    double endSum = 0;
                    double withdrawSum = 0;
                    double depositSum = 0;
                    // These are sentinels, so the first row always sets both ends. When there are
                    // no rows, beginSum and endSum stay 0 and are passed on as 0.
                    DateTime beginSumTime = DateTime.MaxValue;
                    DateTime endSumTime = DateTime.MinValue;

                    foreach (Report dt in ds.Tables)
                    {
                        try
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (dt.Rows[i].IsManagementField())
                                {
                                    continue;
                                }
                                string account = dt.getValue("account", i).Text;
                                string login = dt.getValue("login", i).Text;
                                DateTime createdat = (DateTime)dt.getValue("createdat", i).NonConvertedValue;
                                string accountoperationid = dt.getValue("accountoperationid", i).Text;
                                string orderid = dt.getValue("orderid", i).Text;
                                string positionid = dt.getValue("positionid", i).Text;
                                string tradeid = dt.getValue("tradeid", i).Text;
                                //Сделки - Trading
                                //Вводы/Выводы - Deposit - Withdraw
                                string operationtype = dt.getValue("operationtype", i).NonConvertedValue.ToString();
                                // These casts throw when a cell is not of the expected type. The
                                // catch below then drops the rest of that table, but not the rows
                                // already added.
                                double value = (double)dt.getValue("value", i).NonConvertedValue;
                                string currency = dt.getValue("currency", i).Text;
                                string comments = dt.getValue("comments", i).Text;
                                double balance = (double)dt.getValue("balance", i).NonConvertedValue;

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
                                // The comparison is strict, so when several rows share the
                                // earliest timestamp, the first one read wins. The same applies to
                                // the latest row below.
                                if (beginSumTime > createdat)
                                {
                                    // The earliest operation's balance is the balance after that
                                    // operation, so its value is subtracted to get the opening
                                    // balance. For example, a first deposit of 200 with a
                                    // resulting balance of 1000 gives an opening balance of 800.
                                    beginSum = balance - value;
                                    beginSumTime = createdat;
                                }
                                if (endSumTime < createdat)
                                {
                                    endSum = balance;
                                    endSumTime = createdat;
                                }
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
                        // The argument order is opening balance, withdrawals, deposits, closing
                        // balance.
                        apdp.wov(beginSum, withdrawSum, depositSum, endSum);
                    }
                }

            }
            catch
            {
            }

            // This still runs when the request or the parsing failed. In that case it reports
            // whatever rows were gathered before the failure, which may be none.
            SortAndAddToReport(accountOperationItems);

            return true;
        }


        private void SortAndAddToReport(List<AccountOperation> accountOperationItems)
        {
            // The sort is by time and then by operation id, so rows with equal timestamps keep a
            // fixed order between reloads. The ids are compared as strings.
            accountOperationItems = accountOperationItems.OrderBy(x => x.CreateDate).ThenBy(x => x.OperationId).ToList();
            for (int i = 0; i < accountOperationItems.Count; i++)
            {
                try
                {
                    var item = accountOperationItems[i];
                    if (item.OperationType.StartsWith("Fee"))
                    {
                        // A fee tied to a trade that has its own Trading row is skipped here,
                        // because that fee is added into the trade's fee total below. "N/A" marks
                        // a fee with no trade, which is always reported on its own.
                        if (item.TradeId != "N/A" && accountOperationItems.FirstOrDefault(x => x.OperationType.StartsWith("Trading") && x.TradeId == item.TradeId) != null)
                            continue;
                        int containsOpenDeposit = 0;
                        // A fee whose position was not opened within the loaded history has no
                        // known direction and is reported with 0.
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
                        // Only rows sorted after the Trading row are scanned. Matching fees that
                        // sort before it are not added to this trade's fee.
                        for (int j = i + 1; j < accountOperationItems.Count; j++)
                        {
                            if (accountOperationItems[j].OperationType.StartsWith("Fee") && accountOperationItems[j].TradeId == ticketNoteTradeId)
                            {
                                fee += accountOperationItems[j].Value;
                            }
                        }
                        // The comment is read as space-separated key=value tokens, such as
                        // "side=buy amt=1.5 smb=X". A token that starts with a key but has no '='
                        // throws, and the catch then drops the whole row.
                        var parts = item.Comments.Split(' ');
                        int buySell = 10000; //buy
                        double qty = 0;
                        string smbFromWebServer = string.Empty;
                        foreach (var p in parts)
                        {
                            if (p.ToUpper().StartsWith("SIDE"))
                            {
                                // Both the key and the side value are compared case-insensitively.
                                buySell = p.Split('=')[1].ToUpper() == "BUY" ? 10000 : 10001;
                            }
                            else if (p.ToUpper().StartsWith("AMT"))
                            {
                                qty = Utils.ParseDouble(p.Split('=')[1]);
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
            ApplicationContext.TerminalContext().ActiveConnector.getMessageHandlers().removeTradeMessageHandler(TradeMessageHandler);
            ApplicationContext.TerminalContext().ActiveConnector.removeAccountOperationInfoMessageHandler(AccountOperationInfoMessageHandler);
            ApplicationContext.TerminalContext().ActiveConnector.removeAccountOperationMessageHandler(AccountOperationMessageHandler);
        }

        /// <summary>
        /// Subscribes to messages.
        /// </summary>
        protected void SubscribeEvents()
        {
            ApplicationContext.TerminalContext().ActiveConnector.getMessageHandlers().addTradeMessageHandler(TradeMessageHandler);
            ApplicationContext.TerminalContext().ActiveConnector.addAccountOperationInfoMessageHandler(AccountOperationInfoMessageHandler);
            ApplicationContext.TerminalContext().ActiveConnector.addAccountOperationMessageHandler(AccountOperationMessageHandler);
        }

        /// <summary>
        /// Handles an account operation message and allows the next reload.
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="accOperMessage">AccountOperationMessage object.</param>
        private void AccountOperationMessageHandler(DataCache sender, AccountOperationMessage accOperMessage)
        {
            // Any account operation marks the data as stale. The next reload then actually runs.
            this.allowToReload = true;
        }


        /// <summary>
        /// Handles account operation info and allows the next reload.
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="accOperInfo">AccountInfo object.</param>
        private void AccountOperationInfoMessageHandler(DataCache sender, AccountInfo accOperInfo)
        {
            this.allowToReload = true;
        }

        /// <summary>
        /// Handles a trade message and allows the next reload.
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="trade">Trade object.</param>
        private void TradeMessageHandler(DataCache sender, TradeInfo trade)
        {
            this.allowToReload = true;
        }

        /// <summary>
        /// Unsubscribes from messages and releases the panel.
        /// </summary>
        public override void Dispose()
        {
            // Handlers are detached before the base disposal, so no message can reach a disposed
            // panel.
            this.UnsubscribeEvents();
            base.Dispose();
        }

        /// <summary>
        /// Fills the panel with random test data.
        /// </summary>
        public void GenerateTestData()
        {
            var trades = new List<ReportElement2>();
            for (int i = 0; i < 100; i++)
            {
                trades.Add(new ReportElement2
                {
                    Time = DateTime.Now.AddDays((-random.Next(4))),
                    Volume = random.Next(15),
                    Profit = random.Next(15),
                    Balance = random.Next(25),
                });
            }
            (Item as PerformanceData).asdu.AddRange(trades);

            double balance = 0;
            // The test cumulative profit starts at 10,000,000 and moves by a random step between
            // -10000 and 9999 on each row.
            double profit = 10000000;
            for (int i = 0; i < 1000; i++)
            {
                balance = random.Next(-10000, 10000);
                profit += balance;
                Item.Report.ReportHistory.Add(new StatisticItem(10000, balance, 0, profit, true, 0, DateTime.Now, AccountPerformanceRowsType.Buy, 0, string.Empty, string.Empty));
            }

            for (int i = 0; i < 1000; i++)
            {
                Item.TradeMessages.Add(CreateTestTrade());
            }

            Item.Report.NetProfit[StatisticRowType.Total] = random.Next(1, 500);
            // Open is a random fraction of total and closed is the remainder, so open plus closed
            // always equals total. For example, a total of 100 and a fraction of 0.3 give 30 and
            // 70.
            Item.Report.NetProfit[StatisticRowType.Open] = Item.Report.NetProfit[StatisticRowType.Total] * random.NextDouble();
            Item.Report.NetProfit[StatisticRowType.Closed] = Item.Report.NetProfit[StatisticRowType.Total] - Item.Report.NetProfit[StatisticRowType.Open];

            Item.Report.GrossProfit[StatisticRowType.Total] = random.Next(1, 350);

            Item.Report.Commission[StatisticRowType.Total] = random.Next(1, 15);
            Item.Report.Commission[StatisticRowType.Open] = random.Next(1, 7);
            Item.Report.Commission[StatisticRowType.Closed] = random.Next(1, 8);

            Item.Report.ProfitFactor[StatisticRowType.Total] = random.NextDouble();
            Item.Report.ProfitFactor[StatisticRowType.Open] = random.NextDouble();
            Item.Report.ProfitFactor[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.ExpectedPayoff[StatisticRowType.Total] = random.NextDouble();
            Item.Report.ExpectedPayoff[StatisticRowType.Open] = random.NextDouble();
            Item.Report.ExpectedPayoff[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.MaxDrawdown = random.Next(1, 5);

            Item.Report.SharpeRatio[StatisticRowType.Total] = random.NextDouble();
            Item.Report.SharpeRatio[StatisticRowType.Open] = random.NextDouble();
            Item.Report.SharpeRatio[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.WinLossRatio[StatisticRowType.Total] = random.NextDouble();
            Item.Report.WinLossRatio[StatisticRowType.Open] = random.NextDouble();
            Item.Report.WinLossRatio[StatisticRowType.Closed] = random.NextDouble();

            Item.Report.LossesPnl[StatisticRowType.Total] = random.Next(100);
            Item.Report.LossesPnl[StatisticRowType.Open] = random.Next(100);
            Item.Report.LossesPnl[StatisticRowType.Closed] = random.Next(100);

            Item.Report.WinsPnl[StatisticRowType.Total] = random.Next(100);
            Item.Report.WinsPnl[StatisticRowType.Open] = random.Next(100);
            Item.Report.WinsPnl[StatisticRowType.Closed] = random.Next(100);

            Item.Report.LossesCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.LossesCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.LossesCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.WinsCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.WinsCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.WinsCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.NumberOfTrades[StatisticRowType.Total] = random.Next(100);
            Item.Report.NumberOfTrades[StatisticRowType.Open] = random.Next(100);
            Item.Report.NumberOfTrades[StatisticRowType.Closed] = random.Next(100);

            Item.Report.AverageLossProfit[StatisticRowType.Total] = random.Next(100);
            Item.Report.AverageLossProfit[StatisticRowType.Open] = random.Next(100);
            Item.Report.AverageLossProfit[StatisticRowType.Closed] = random.Next(100);

            Item.Report.AverageWinProfit[StatisticRowType.Total] = random.Next(100);
            Item.Report.AverageWinProfit[StatisticRowType.Open] = random.Next(100);
            Item.Report.AverageWinProfit[StatisticRowType.Closed] = random.Next(100);

            Item.Report.AverageProfit[StatisticRowType.Total] = random.Next(100);
            Item.Report.AverageProfit[StatisticRowType.Open] = random.Next(100);
            Item.Report.AverageProfit[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecLossesCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecLossesCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecLossesCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecWinsCount[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecWinsCount[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecWinsCount[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecLossesMoney[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecLossesMoney[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecLossesMoney[StatisticRowType.Closed] = random.Next(100);

            Item.Report.ConsecWinMoney[StatisticRowType.Total] = random.Next(100);
            Item.Report.ConsecWinMoney[StatisticRowType.Open] = random.Next(100);
            Item.Report.ConsecWinMoney[StatisticRowType.Closed] = random.Next(100);

            Item.Report.LargestLoss[StatisticRowType.Total] = random.Next(100);
            Item.Report.LargestLoss[StatisticRowType.Open] = random.Next(100);
            Item.Report.LargestLoss[StatisticRowType.Closed] = random.Next(100);

            Item.Report.LargestWin[StatisticRowType.Total] = random.Next(100);
            Item.Report.LargestWin[StatisticRowType.Open] = random.Next(100);
            Item.Report.LargestWin[StatisticRowType.Closed] = random.Next(100);
        }

        public TradeMessage CreateTestTrade()
        {
            var tmsg = new TradeMessage();
            tmsg.BuySell = random.Next(1, 2) % 2 == 0 ? 10001 : 10000;
            tmsg.Amount = random.Next(1, 100);
            var symbols = new string[] { "EUR/USD", "AUD/CAD", "EUR/JPY", "USD/GBP", "USD/CAD", "EUR/CAD", "USD/JPY", "USD/AUD" };
            tmsg.TradeId = symbols[random.Next(0, 7)];
            // Test trade times are spread over the last 100000 minutes before now, in UTC.
            tmsg.Time = DateTime.UtcNow.AddMinutes(-random.Next(0, 100000));
            tmsg.OpenCrossPrise = random.Next(1, 300);
            tmsg.PnL = random.NextDouble();
            tmsg.Comission = random.NextDouble();
            return tmsg;
        }
    }
}
