/*
 * Holds the reports one DataCache2 may run, as AllowedReport objects in two Hashtables:
 * ReportsByKey maps a key string to the report, and KeysById maps the numeric id back to that key.
 * AddReport and RegisterReport write both tables together, and ApplyReportDetails adds parameters
 * to a report that is already stored. The query methods look up a named technical report, build a
 * ReportRequest, call dataCache.axln.GetReport and turn the returned tables into TradeExecution,
 * OrderHistory, AccountSummary2 or AccountFigures objects. Failures while fetching or parsing are
 * logged through Utils.abmf, and callers then get empty or partial results.
 */
using ap;
using bq;
using gk;
using hv;
using hr;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Trading.Orders;

namespace InstrumentTypes
{
    public class ReportCache : IReportPermissions
    {
	    private DataCache2 dataCache;

	    /// <summary>
	    /// Keys written by RegisterReport carry a "_REPORTKEY_" or "_TECHNICALREPORTKEY_" prefix,
	    /// so lookups such as FindAllowedReport must pass the prefixed name.
	    /// </summary>
	    protected Hashtable ReportsByKey = new Hashtable();
        protected Hashtable KeysById = new Hashtable();

        public ReportCache(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public Hashtable GetReportTable()
	    {
		    return ReportsByKey;
	    }

        /// <summary>
        /// A non-null table is stored by reference, so later edits the caller makes to it show
        /// here. Null clears the current table instead of storing null, which keeps ReportsByKey
        /// usable by every lookup and enumeration below.
        /// </summary>
        public void SetReportsByKey(Hashtable reports)
	    {
		    if (reports != null)
		    {
			    ReportsByKey = reports;
		    }
		    else
                ReportsByKey.Clear();                        
	    }

        /// <summary>
        /// Same rule as SetReportsByKey: keep the given table by reference, or clear the existing
        /// one on null.
        /// </summary>
        public void SetKeysById(Hashtable reportsId)
        {
            if (reportsId != null)
            {
                KeysById = reportsId;
            }
            else
                KeysById.Clear();
        }	

        /// <summary>
        /// Returns the live table, not a copy, so callers see later adds and clears.
        /// </summary>
        public Hashtable GetKeysById()
        {
            return KeysById;
        }

        public AllowedReport FindAllowedReportById(int reportType)
        {
            // Linear scan over the values; KeysById is not consulted. Hashtable order is
            // unspecified, so if two reports share an id, which one is returned is not fixed.
            foreach (AllowedReport rep in ReportsByKey.Values)
            {
                if (rep.Id == reportType)
                    return rep;
            }
            return null;
        }

	    public ArrayList ReportList
	    {
		    get
		    {
			    // Builds a fresh list on each read, so sorting it never reorders ReportsByKey.
			    ArrayList ret = new ArrayList();
			    foreach (object report in GetReportTable().Values)
			    {
				    ret.Add(report);
			    }
			    ret.Sort(new ReportComparer());
			    return ret;
		    }
	    }

        /// <summary>
        /// Both tables are cleared in place and stay the same objects, so references already handed
        /// out by GetReportTable or GetKeysById see the clearing.
        /// </summary>
        public void ClearAll()
        {
            ReportsByKey.Clear();
            KeysById.Clear();
        }

        public void AddReport(ReportUpdateMessage propMsg)
        {
            // int.Parse throws on non-numeric zgx before either table is written, so a bad message
            // leaves both tables unchanged. If an existing key is re-added with a new id, the old
            // id entry in KeysById still points at that key.
            AllowedReport report = new AllowedReport(propMsg.zgw, int.Parse(propMsg.zgx), this.dataCache); //name,id
            ReportsByKey[propMsg.zgw] = report;
            KeysById[int.Parse(propMsg.zgx)] = propMsg.zgw;
        }

        public void ApplyReportDetails(ReportUpdateMessage propMsg)
        {
            // Detail messages are matched to their report by swapping the prefix:
            // "_REPORTDETAILS_X" looks up "_REPORTKEY_X". Any other name is treated as technical,
            // so "_TECHNICALREPORTDETAILS_X" looks up "_TECHNICALREPORTKEY_X". The Hashtable
            // indexer returns null for a missing key, so details for an unknown report are
            // dropped.
            if (propMsg.zgw.StartsWith("_REPORTDETAILS_"))
            {
                AllowedReport report = ReportsByKey[propMsg.zgw.Replace("_REPORTDETAILS_", "_REPORTKEY_")] as AllowedReport;
                if (report != null)
                    report.ParseParams(propMsg.zgx);
            }
            else
            {
                AllowedReport report = ReportsByKey[propMsg.zgw.Replace("_TECHNICALREPORTDETAILS_", "_TECHNICALREPORTKEY_")] as AllowedReport;
                if (report != null)
                    report.ParseParams(propMsg.zgx);
            }
        }

        public AllowedReport FindAllowedReport(string reportType)
        {
            // Compares rep.Key rather than the Hashtable key, by linear scan; null means no report
            // of that name is registered.
            foreach (AllowedReport rep in ReportsByKey.Values)
            {
                if (rep.Key == reportType)
                    return rep;
            }
            return null;
        }

        public void AddReportsFromMessage(ReportMessage msg)
        {
            // The two flags are checked independently. A message carrying both registers two
            // reports with the same id under different prefixes, and KeysById[id] ends up holding
            // the technical key because it is written second.
            if (msg.albe.HasFlag(ReportFlags.indigoReport))
            {
                RegisterReport("_REPORTKEY_" + msg.albc, msg.albd, msg.albf);
            }

            if (msg.albe.HasFlag(ReportFlags.indigoTechnicalReport))
            {
                RegisterReport("_TECHNICALREPORTKEY_" + msg.albc, msg.albd, msg.albf);
            }
        }

        private void RegisterReport(string name, int id, List<ReportParameter> parameters)
        {
            // The report is stored before Initialize runs, so if Initialize throws, the entry
            // stays registered with whatever state it had reached.
            AllowedReport report = new AllowedReport(name, id, dataCache);
            ReportsByKey[name] = report;
            KeysById[id] = name;

            report.Initialize(parameters);
        }

        public bool TryChangeReportTime(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            // Both bounds pass through wxu with this cache before the DateRange is built.
            startTime = hv.AppContext.axjs.ListService.wxu(startTime, dataCache, false);
            endTime = hv.AppContext.axjs.ListService.wxu(endTime, dataCache, false);
            // Created before the try so every later exit, including the empty-selection path, can
            // hand the callback a list.
            List<TradeExecution> trades = new List<TradeExecution>();
            try
            {
                // Without dataCache or axln no request is made, but execution still reaches the
                // sort and callbacks below: the callback gets an empty list and then true, and the
                // method returns false.
                if (dataCache != null && dataCache.axln != null)
                {
                    // Needs a technical report registered as "Trades Report". If it is missing,
                    // the method returns false without calling the callback.
                    AllowedReport tradesReport = FindAllowedReport("_TECHNICALREPORTKEY_Trades Report");
                    if (tradesReport == null)
                        return false;
                    ReportRequest repCR = new ReportRequest(tradesReport.Id, tradesReport.KeyForServer);
                    repCR.ayxb = new DateRange(startTime, endTime);
                    repCR.ayxa = new int?(600000);
                    repCR.ayxe = "<param name='AccountId' type='3' value='' /><param name='InstrumentId' type='5' value='' /><param name='OrderId' type='1' value='' /><param name='IsShowLots' value='True' />";
                    repCR.ayxc = new bool?(false);
                    repCR.ayxd = new bool?(true);
                    // When the feature flag and the account filter are both on, an empty selection
                    // ends the call: the callback gets the empty list, but not the later true, and
                    // false is returned. Otherwise the selected account names are put on the
                    // request.
                    if (FeatureFlags.axko && AccountFilterProvider.IsEnabled)
                    {
                        List<Account> accs = (dataCache.axlm.axor?.GetSelectedAccounts()) ?? new List<Account>();
                        if (!accs.Any())
                        {
                            if (callback != null)
                                callback(trades);
                            return false;
                        }
                        else
                            repCR.affo.ayxg = Account.GetAccountsNames(accs);
                    }
                    // If GetReport throws, the error is logged and res stays the freshly
                    // constructed set rather than null, so the null check below does not stop the
                    // method.
                    QuickTableSet res = new QuickTableSet();
                    try
                    {
                        res = dataCache.axln.GetReport(repCR);
                    }
                    catch (Exception e)
                    {
                        Utils.abmf(e, "BeginGetHistoryNewTrades::Get Report");
                    }
                    
                    // Only a null result from GetReport exits here, and it returns false without
                    // calling the callback.
                    if (res == null)
                        return false;
                    foreach(var reportTable in res.Tables)
                    {
                        // A row that throws abandons the rest of its table and the error is logged.
                        // Rows already added from that table are kept.
                        try
                        {
                            for (int i = 0; i < reportTable.Rows.Count; i++)
                            {
                                string tradeIdStr = reportTable.GetCell("tradeid", i).Text;
                                string orderIdStr = reportTable.GetCell("orderid", i).Text;
                                // The account name is tried with lQwB and then mgwB. Rows whose
                                // account neither finds are skipped without logging.
                                Account account = dataCache.axlq.lQwB((string)reportTable.GetCell("account", i).Text);
                                if (account == null)
                                    account = dataCache.axlq.mgwB((string)reportTable.GetCell("account", i).Text);
                                if (account != null)
                                {
                                    string accountid = account.AccountId;
                                    // The cross rate comes from the row's crossprice column when
                                    // present, otherwise from the account. It is the divisor for
                                    // fee, profit and rebates below.
                                    decimal crossrate = reportTable.HasColumn("crossprice") ? (decimal)Utils.abmt(
                                        (string)reportTable.GetCell("crossprice", i).Text.ToLower(), true) : (decimal)account.getCrossPrice();
                                    double qty = Utils.abmt(
                                        (string)reportTable.GetCell("amount", i).Text.ToLower(), true);
                                    double price = Utils.abmt(
                                        (string)reportTable.GetCell("price", i).Text.ToLower(), true);
                                    // The fee's sign is flipped: a cell of "2.5" becomes -2.5.
                                    // Without the column the fee is 0.
                                    decimal fee = reportTable.HasColumn("executionfee")
                                        ? (decimal)Utils.abmt((string)reportTable.GetCell("executionfee", i).Text.ToLower(), true) * -1 : 0;
                                    double rebates = reportTable.HasColumn("rebates")
                                        ? Utils.abmt((string)reportTable.GetCell("rebates", i).Text.ToLower(), true) : 0d;
                                    // Unlike amount and price, profit is parsed without
                                    // lowercasing the text first.
                                    decimal profit = (decimal)Utils.abmt((string)reportTable.GetCell("profit", i).Text, true);
                                    string externalId = reportTable.HasColumn("externalid")
                                        ? ((string)reportTable.GetCell("externalid", i).Text).ToLower() : null;
                                    string externalOrderIdStr = reportTable.HasColumn("external_order_id")
                                        ? (reportTable.GetCell("external_order_id", i).Text).ToLower() : "";
                                    string tradesBought = reportTable.HasColumn("trades_bought")
                                        ? (reportTable.GetCell("trades_bought", i).Text) : "";
                                    string tradesSold = reportTable.HasColumn("trades_sold")
                                        ? (reportTable.GetCell("trades_sold", i).Text) : "";
                                    double execPrice = 0;
                                    if (reportTable.HasColumn("extprice"))
                                    {
                                        execPrice = Utils.abmt((string)reportTable.GetCell("extprice", i).Text, true);
                                    }
                                    double purchasePrice = 0;
                                    if (reportTable.HasColumn("purchaseprice"))
                                    {
                                        purchasePrice = Utils.abmt((string)reportTable.GetCell("purchaseprice", i).Text, true);
                                    }

                                    string exchange = "";
                                    if (reportTable.HasColumn("exchange"))
                                    {
                                        exchange = ((string)reportTable.GetCell("exchange", i).Text).ToUpper();
                                    }
                                    int type = 0;
                                    if (reportTable.HasColumn("type"))
                                    {
                                        type = OrderStatusMapper.IAUB((string)reportTable.GetCell("type", i).Text);
                                    }

                                    // "buy" maps to 10000 and "sell" to 10001. Any other text
                                    // leaves side at 0. The comparison uses the lowercased Value,
                                    // not Text.
                                    string sideStr = ((string)reportTable.GetCell("operation", i).Value).ToLower();
                                    int side = 0;
                                    if (sideStr == "buy")
                                        side = 10000;
                                    else if (sideStr == "sell")
                                        side = 10001;
                                    // Unboxing cast: the cell Value must be a boxed DateTime.
                                    DateTime time = (DateTime)reportTable.GetCell("time", i).Value;
                                    string routeName = (string)reportTable.GetCell("routename", i).Text;
                                    Route route = dataCache.axlm.axnl.GgoB(routeName);
                                    
                                    string tradableIdStr = ExtractTradableIdStrFromReport(reportTable, i);

                                    // Each expiry part is unboxed as int, so the cell must hold an
                                    // int. A missing column gives 0.
                                    int expday = reportTable.HasColumn("expday") ? (int)reportTable.GetCell("expday", i).Value : 0;
                                    int expmonth = reportTable.HasColumn("expmonth") ? (int)reportTable.GetCell("expmonth", i).Value : 0;
                                    int expyear = reportTable.HasColumn("expyear") ? (int)reportTable.GetCell("expyear", i).Value : 0;
                                    double strikeprice = reportTable.HasColumn("strikeprice") ? Utils.abmt((string)reportTable.GetCell("strikeprice", i).Text, true) : 0;
                                    // int.TryParse writes 0 on failure, so the reset keeps -1 for
                                    // unparsable text, distinct from a parsed 0.
                                    int putcall = -1;
                                    if (reportTable.HasColumn("derivativetype"))
                                    {
                                        if (!int.TryParse(reportTable.GetCell("derivativetype", i).Text, out putcall))
                                            putcall = -1;
                                    }

                                    ProductType productType = ProductType.General;
                                    if (reportTable.HasColumn("tradingmode"))
                                    {
                                        // On failure Enum.TryParse writes default(ProductType),
                                        // which replaces the General preset unless General is the
                                        // zero member.
                                        Enum.TryParse<ProductType>((string)reportTable.GetCell("tradingmode", i).Value, out productType);
                                    }

                                    string descStr = null;
                                    if (reportTable.HasColumn("description"))
                                        descStr = (string)reportTable.GetCell("description", i).Value;

                                    // Fee, profit and rebates are divided by the cross rate, and a
                                    // zero rate yields 0 instead of a DivideByZeroException. For
                                    // example, fee -2.5 with crossrate 1.25 gives -2.0. An unknown
                                    // route passes -1 both as the route id and to GetInstrument.
                                    TradeExecution curTrade = new TradeExecution(dataCache, tradeIdStr, orderIdStr, tradableIdStr,
                                        accountid, (double)qty, (double)price, 
                                        crossrate != 0 ? (fee / (decimal)crossrate) : 0, 
                                        crossrate != 0 ? (profit / (decimal)crossrate) : 0, time, externalId,
                                        side, route != null ? route.RouteId : -1,
                                        exchange, type, "0", 0,
                                        descStr,
                                        crossrate != 0 ? rebates / (double)crossrate : 0, GetInstrument(tradableIdStr, route == null ? -1 : route.RouteId),
                                        expyear, expmonth, expday, strikeprice, putcall,
                                        crossrate, externalOrderIdStr, purchasePrice, tradesBought, tradesSold, productType);
                                    curTrade.ExternalPrice = execPrice;
                                    if (reportTable.HasColumn("instrumentname"))
                                        curTrade.apup = reportTable.GetCell("instrumentname", i).Value.ToString();
                                    if (reportTable.HasColumn("clientorderid"))
                                        curTrade.Extra = reportTable.HasColumn("clientorderid") ? (string)reportTable.GetCell("clientorderid", i).Text : "";
                                    if (reportTable.HasColumn("execvenue"))
                                        curTrade.ExecutionVenue = reportTable.GetCell("execvenue", i).Text;
                                    if(reportTable.HasColumn("symbol_type"))
                                    {
                                        string symbolTypeStr = reportTable.GetCell("symbol_type", i).Text;
                                        curTrade.InstrumentType = InstrumentTypeParser.ParseInstrumentType(symbolTypeStr);
                                    }
                                    // Leverage is set only when the column exists and its text
                                    // parses as a short; otherwise the trade keeps its own
                                    // default.
                                    short leverage;
                                    if (reportTable.HasColumn("leverage") && short.TryParse(reportTable.GetCell("leverage", i).Text, out leverage))
                                    {
                                        curTrade.Leverage = leverage;
                                    }

                                    trades.Add(curTrade);
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            Utils.abmf(e, "BeginGetHistoryNewTrades::Table");
                        }
                    }
                }
                // Newest first, because y is compared with x. GetOrderHistoryFromReport sorts its
                // orders oldest first.
                trades.Sort(new Comparison<TradeExecution>((x,y) => 
                {
                    return DateTime.Compare(y.Time, x.Time);
                }));

                // The callback is invoked twice, first with the trade list and then with true, so
                // a consumer has to handle both argument types. The return value is true only if
                // at least one trade was built.
                if (callback != null)
                    callback(trades);
                if(callback != null)
                    callback(true);
                return (trades.Count > 0);
            }
            catch (Exception ex)
            {
                // Any error outside the per-table handler ends here: it is logged, false is
                // returned, and the callback is not called.
                Utils.abmf(ex, "BeginGetHistoryNewTrades::Global");
                return false;
            }
        }



        public bool TryRunReportAsync(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            // The bounds go through wxu before the request, outside GetOrderHistoryFromReport's
            // try block.
            DateTime startTimeUTC = hv.AppContext.axjs.ListService.wxu(startTime, dataCache, false);
            DateTime endTimeUTC = hv.AppContext.axjs.ListService.wxu(endTime, dataCache, false);

            // GetOrderHistoryFromReport catches its own errors and returns a list on every exit,
            // so a missing report or empty selection still reaches the callback here as an empty
            // list followed by true.
            List<OrderHistory> orders = GetOrderHistoryFromReport(startTimeUTC, endTimeUTC);
            
            if (callback != null)
                callback(orders);

            if (callback != null)
                callback(true);

            return orders.Count > 0;
        }

        private List<OrderHistory> GetOrderHistoryFromReport(DateTime startTimeUTC, DateTime endTimeUTC)
        {
            List<OrderHistory> orders = new List<OrderHistory>();

            try
            {
                // Every early exit returns the same empty list, which the caller passes to the
                // callback.
                if (dataCache.axln == null)
                {
                    return orders;
                }
                AllowedReport report = FindAllowedReport("_TECHNICALREPORTKEY_Order Book Report");
                if (report == null)
                {
                    return orders;
                }
                // With the filter enabled, an empty selection returns no orders.
                // CreateReportServerParams adds the selected accounts whenever any exist, with or
                // without the flag.
                if (FeatureFlags.axko && AccountFilterProvider.IsEnabled)
                {
                    var accounts = dataCache.axlm.axor?.GetSelectedAccounts() ?? new List<Account>();
                    if (!accounts.Any())
                    {
                        return orders;
                    }
                }
                
                ReportRequest reportParams = CreateReportServerParams(report, startTimeUTC, endTimeUTC);
                QuickTableSet reportResult = FetchReportFromServer(reportParams);
                if (reportResult == null)
                {
                    return orders;
                }
                
                foreach (QuickTable reportTable in reportResult.Tables)
                {
                    orders.AddRange(ProcessReportTable(reportTable));
                }

                // Oldest first by Time. The sort runs inside the try, so after a later failure the
                // list may be returned unsorted.
                orders.Sort(new Comparison<OrderHistory>((x, y) =>
                {
                    return DateTime.Compare(x.Time, y.Time);
                }));
            }
            catch (Exception ex)
            {
                // A ThreadAbortException is not logged; the empty or partial list is still
                // returned.
                if (!(ex is ThreadAbortException))
                {
                    Utils.abmf(ex, "BeginGetOrderHistoryFromReport::Global");
                }
            }

            return orders;
        }

        /// <summary>
        /// The range is sent twice: as the DateRange and as the fromDate and toDate XML parameters,
        /// made from the tick counts via Utils.ablw. Account names are attached whenever a
        /// selection exists.
        /// </summary>
        private ReportRequest CreateReportServerParams(AllowedReport report, DateTime startTime, DateTime endTime)
        {
            DateTime UTCendTime360 = endTime;
            endTime = UTCendTime360;
            long endTimeTicks = endTime.Ticks;
            ReportRequest reportParams = new ReportRequest(report.Id, report.KeyForServer);
            reportParams.ayxb = new DateRange(startTime, endTime);
            reportParams.ayxa = 600000;
            reportParams.ayxc = false;
            reportParams.ayxd = true;
            reportParams.ayxe = "<param name='login' type='3' value='' /><param name='InstrumentId' type='5' value='' /><param name='fromDate' type='2' value='" +
                                Utils.ablw(startTime.Ticks).ToString() + "' /><param name='toDate' type='2' value='" +
                                Utils.ablw(endTimeTicks).ToString() + "' /><param name='OrderId' type='1' value='' />";
            List<Account> accs2 = dataCache.axlm.axor?.GetSelectedAccounts() ?? new List<Account>();
            if (accs2.Any())
                reportParams.affo.ayxg = Account.GetAccountsNames(accs2);
            
            return reportParams;
        }

        private QuickTableSet FetchReportFromServer(ReportRequest reportParams)
        {
            // Returns null when GetReport throws, which the caller treats as having no result.
            QuickTableSet reportResult = null;
            try
            {
                reportResult = dataCache.axln.GetReport(reportParams);
            }
            catch (Exception e)
            {
                if (!(e is ThreadAbortException))
                {
                    Utils.abmf(e, "BeginGetOrderBookFromReport");
                }
            }
            
            return reportResult;
        }

        private IEnumerable<OrderHistory> ProcessReportTable(QuickTable reportTable)
        {
            List<OrderHistory> orders = new List<OrderHistory>();
            
            try
            {
                for (int i = 0; i < reportTable.Rows.Count; i++)
                {
                    // Rows with QQcB set are skipped.
                    if (!reportTable.Rows[i].QQcB)
                    {
                        OrderHistory order = ProcessReportRow(reportTable, i);
                        if (order != null)
                        {
                            orders.Add(order);
                        }
                    }
                }
            }
            catch (Exception ioEx)
            {
                // A row that throws abandons the rest of this table, but the orders already
                // collected from it are returned.
                Utils.abmf(ioEx, "ProcessReportTable error");
            }
            
            return orders;
        }

        /// <summary>
        /// Returns defaultValue when the column is missing, when GetCell gives null, or when the
        /// cell's Text is null.
        /// </summary>
        private string GetColumnValue(QuickTable table, string columnName, int rowIndex, string defaultValue = "")
        {
            if (!table.HasColumn(columnName))
                return defaultValue;
            
            var value = table.GetCell(columnName, rowIndex);
            return value?.Text ?? defaultValue;
        }

        /// <summary>
        /// Converts the cell Value with Convert.ChangeType. For example, a boxed int 5 read as
        /// double gives 5.0. A missing column, null cell, null value or failed conversion (such as
        /// "abc" to double) returns defaultValue instead of throwing.
        /// </summary>
        private T GetTypedColumnValue<T>(QuickTable table, string columnName, int rowIndex, T defaultValue = default(T))
        {
            if (!table.HasColumn(columnName))
                return defaultValue;

            var value = table.GetCell(columnName, rowIndex);
            if (value == null || value.Value == null)
                return defaultValue;

            try
            {
                return (T)Convert.ChangeType(value.Value, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }

        private OrderHistory ProcessReportRow(QuickTable reportTable, int rowIndex)
        {
            string accountStr = GetColumnValue(reportTable, "order_book_account", rowIndex);
            string instrumentStr = GetColumnValue(reportTable, "order_book_symbol", rowIndex);
            string orderIdStr = GetColumnValue(reportTable, "order_book_orderid", rowIndex);
            string routeStr = GetColumnValue(reportTable, "order_book_route", rowIndex);
            string tradedBy = GetColumnValue(reportTable, "order_book_modified_by", rowIndex);
            string eventStr = GetColumnValue(reportTable, "order_book_event", rowIndex);
            string symbolTypeStr = GetColumnValue(reportTable, "order_book_symbol_type", rowIndex);
            string boughtStr = GetColumnValue(reportTable, "order_book_bought", rowIndex);
            string soldStr = GetColumnValue(reportTable, "order_book_sold", rowIndex);
            string exchangeStr = GetColumnValue(reportTable, "exchange", rowIndex);
            double qtyd = GetTypedColumnValue(reportTable, "order_book_quantity", rowIndex, 0.0);
            double pxd = GetTypedColumnValue(reportTable, "order_book_price", rowIndex, 0.0);
            double stopd = GetTypedColumnValue(reportTable, "order_book_stop_price", rowIndex, 0.0);
            // Parsed from the cell text, which is "" when the column is missing.
            double discs = Utils.abmt(GetColumnValue(reportTable, "order_book_disclosed_qty", rowIndex));
            
            DateTime tims = GetTypedColumnValue(reportTable, "order_book_datetime", rowIndex, DateTime.MinValue);
            // An empty side cell splits into zero parts and leaves side at 0.
            string[] sideParts = GetColumnValue(reportTable, "order_book_side", rowIndex, string.Empty).Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            // Only the first space-separated word is passed to aanz; for example, "Buy Limit"
            // passes "Buy".
            int side = sideParts.Length > 0 ? BindingRules.aanz(sideParts[0]) : 0;
            int typei = OrderStatusMapper.IAUB(GetTypedColumnValue(reportTable, "order_book_type", rowIndex, string.Empty));
            
            // Without an order_book_tif column these presets stay. Otherwise aaod supplies both
            // the time-in-force and the expiry from the cell text.
            int timeInForce = 10011;
            DateTime expireAt = DateTime.MinValue;
            if (reportTable.HasColumn("order_book_tif"))
            {
                (int ts, DateTime expAt) = BindingRules.aaod(GetTypedColumnValue(reportTable, "order_book_tif", rowIndex, string.Empty));
                timeInForce = ts;
                expireAt = expAt;
            }
            
            ProductType productType = ProductType.General;
            if (reportTable.HasColumn("tradingmode"))
            {
                Enum.TryParse<ProductType>(GetColumnValue(reportTable, "tradingmode", rowIndex, string.Empty), out productType);
            }
            
            string externalIdCpp = GetTypedColumnValue(reportTable, "external_order_id", rowIndex, string.Empty);
            
            var order = new OrderHistory(dataCache);
            order.Description = (GetTypedColumnValue(reportTable, "description", rowIndex, string.Empty));
            // Same account lookup order as in TryChangeReportTime, but a null account is kept here
            // instead of skipping the row.
            var account = dataCache.axlq.lQwB(accountStr) ?? dataCache.axlq.mgwB(accountStr);
            order.Account = account;
            order.TradableId = ExtractTradableIdStrFromReport(reportTable, rowIndex);
            // The route is resolved via axlp.GgoB; an unknown or empty route gives -1, which
            // GetInstrument then receives.
            order.RouteId = dataCache.axlp.GgoB(routeStr)?.RouteId ?? -1;
            order.Instrument = GetInstrument(order.TradableId, order.RouteId);
            order.ProductType = productType;
            // The raw symbol text is kept only when no instrument could be resolved.
            if (order.Instrument == null)
            {
                order.InstrumentStr = instrumentStr;
            }
            order.OrderNumber = orderIdStr;
            order.TraderId = tradedBy;
            order.Route = routeStr;
            order.Event = OrderStatusMapper.HAUB(eventStr);
            order.Price = pxd;
            order.Quantity = qtyd;
            order.StopLimit = stopd;
            order.Date = tims;
            // Date and Time both take the same timestamp, and the order sort uses Time.
            order.Time = tims;
            order.BuySell = side;
            order.OrderType = typei;
            order.TimeInForce = timeInForce;
            order.ExpireAt = expireAt;
            order.DisclosedQty = discs;
            order.ExternalId = externalIdCpp;
            order.InstrumentType = InstrumentTypeParser.ParseInstrumentType(symbolTypeStr);
            order.Bought = boughtStr;
            order.Sold = soldStr;
            order.Exchange = exchangeStr;
            // Expiry parts and put/call are parsed from text with TryParse, so missing or
            // non-numeric cells give 0, or -1 for put/call, instead of throwing as the unboxing
            // casts in TryChangeReportTime do.
            int expday = int.TryParse(GetColumnValue(reportTable, "expday", rowIndex, ""), out int expDayVal) ? expDayVal : 0;
            int expmonth = int.TryParse(GetColumnValue(reportTable, "expmonth", rowIndex, ""), out int expMonthVal) ? expMonthVal : 0;
            int expyear = int.TryParse(GetColumnValue(reportTable, "expyear", rowIndex, ""), out int expYearVal) ? expYearVal : 0;
            int putcall = int.TryParse(GetColumnValue(reportTable, "derivativetype", rowIndex, ""), out int putcallVal) ? putcallVal : -1;
            double strikeprice = GetTypedColumnValue(reportTable, "strikeprice", rowIndex, 0.0);
            
            order.ExpDay = expday;
            order.ExpMonth = expmonth;
            order.ExpYear = expyear;
            order.StrikePrice = strikeprice;
            order.PutCall = putcall;
            
            if (short.TryParse(GetColumnValue(reportTable, "leverage", rowIndex, ""), out short leverageValue))
            {
                order.Leverage = leverageValue;
            }

            return order;
        }

        /// <summary>
        /// Returns null for an empty or non-numeric id. Otherwise it tries the exact tradable id
        /// and route pair, then falls back to the first instrument with that tradable id on any
        /// route, and FirstOrDefault gives null if there is none.
        /// </summary>
        private GAIB GetInstrument(string tradableIdStr, int routeId)
        {
            GAIB instrument = null;
            if (!string.IsNullOrEmpty(tradableIdStr) && long.TryParse(tradableIdStr, out long tradableId))
            {
                instrument = dataCache.Instruments.GetNonFixedInstrumentByTradableIdRouteId(tradableId, routeId);
                if (instrument == null)
                {
                    instrument = dataCache.Instruments.GetNonFixedInstrumentsByTradableID(tradableIdStr).FirstOrDefault();
                }
            }
            return instrument;
        }

        private string ExtractTradableIdStrFromReport(QuickTable reportTable, int i)
        {
            // Prefers the tradableinstrument column and otherwise reads tradableinstrumentid
            // without checking that it exists.
            if (reportTable.HasColumn("tradableinstrument"))
                return reportTable.GetCell("tradableinstrument", i).Text;
            else
                return reportTable.GetCell("tradableinstrumentid", i).Text;
        }

        public Dictionary<string, AccountSummary2> GetOmnibusLimits(List<string> omnibusAccounts)
	    {
		    Dictionary<string, AccountSummary2> sysAccounts = new Dictionary<string, AccountSummary2>();
		    try
		    {
			    // Returns an empty dictionary when there is no axln or no report of this name.
			    if (dataCache.axln == null)
			    {
				    return sysAccounts;
			    }

			    AllowedReport report = FindAllowedReport("_TECHNICALREPORTKEY_Omnibus accounts statistics");
			    if (report == null)
			    {
				    return sysAccounts;
			    }

			    // Unlike the trade and order requests, no DateRange is set here.
			    ReportRequest reportParams = new ReportRequest(report.Id, report.KeyForServer);
                reportParams.ayxa = 600000;
				// Account names are comma-joined into one value: ["A", "B"] becomes value='A,B',
				// and an empty list gives value=''.
				reportParams.ayxe = "<param name='omnibusIds' type='42' value='" + System.String.Join(",", omnibusAccounts) + "' />";
			    reportParams.ayxc = false;
			    reportParams.ayxd = true;
			    // A null result from GetReport throws at .Tables and is caught below, returning
			    // the dictionary as it stands.
			    foreach (QuickTable reportTable in dataCache.axln.GetReport(reportParams).Tables)
			    {
				    try
				    {
					    for (int i = 0; i < reportTable.Rows.Count; i++)
					    {
						    if (!reportTable.Rows[i].QQcB)
						    {
							    // Cells are unboxed directly. A null or differently typed value
							    // throws, abandoning the rest of this table while keeping earlier
							    // rows.
							    string omnibusName = (string)reportTable.GetCell("omnibusname", i).Value;
							    // If a later row has the same omnibus name, it replaces the
							    // earlier entry.
							    sysAccounts[omnibusName] = new AccountSummary2
							    {
								    AccountKey = (string)reportTable.GetCell("omnibusname", i).Value,
								    DisplayName = (string)reportTable.GetCell("omnibuscurrency", i).Value,
								    PositionCount = (int)reportTable.GetCell("orders_number", i).Value,
								    OrderCount = (int)reportTable.GetCell("positions_number", i).Value
							    };
						    }
					    }
				    }
				    catch (Exception ex)
				    {
					    Utils.abmf(ex, "GetOmnibusAccountsStatisticsReport::Table");
				    }
			    }
			    return sysAccounts;
		    }
		    catch (Exception ex)
		    {
			    Utils.abmf(ex, "GetOmnibusAccountsStatisticsReport");
			    return sysAccounts;
		    }
	    }

        public Dictionary<string, AccountFigures> GetOmnibusBalances(List<string> omnibusAccounts)
	    {
		    Dictionary<string, AccountFigures> sysAccounts = new Dictionary<string, AccountFigures>();
		    try
		    {
			    if (dataCache.axln == null)
			    {
				    return sysAccounts;
			    }

			    // Same request shape and early exits as GetOmnibusLimits, for a different
			    // technical report.
			    AllowedReport report = FindAllowedReport("_TECHNICALREPORTKEY_Omnibus account statement report");
			    if (report == null)
			    {
				    return sysAccounts;
			    }

			    ReportRequest reportParams = new ReportRequest(report.Id, report.KeyForServer);
			    reportParams.ayxa = 600000;
			    reportParams.ayxe = "<param name='omnibusIds' type='42' value='" + System.String.Join(",", omnibusAccounts) + "' />";
			    reportParams.ayxc = false;
			    reportParams.ayxd = true;
			    foreach (QuickTable reportTable in dataCache.axln.GetReport(reportParams).Tables)
			    {
				    try
				    {
					    for (int i = 0; i < reportTable.Rows.Count; i++)
					    {
						    if ((!reportTable.Rows[i].QQcB))
						    {
							    string omnibusName = (string)reportTable.GetCell("omnibusname", i).Value;
                                // Each field falls back to 0.0 when GetCell returns null or the
                                // value is null. A value boxed as another numeric type, such as
                                // int or decimal, still throws on the double unboxing and abandons
                                // the rest of the table.
                                sysAccounts[omnibusName] = new AccountFigures
								{
									AccountKey = omnibusName,
									CashBalance = (double)(reportTable.GetCell("gi.balance", i)?.Value ?? 0.0),
									AvailableFunds = (double)(reportTable.GetCell("unsettled_cash", i)?.Value ?? 0.0),
									MarginUsed = (double)(reportTable.GetCell("unsettled_loss", i)?.Value ?? 0.0),
									MarginAvailable = (double)(reportTable.GetCell("unsettled_profit", i)?.Value ?? 0.0),
									PortfolioValue = (double)(reportTable.GetCell("gi.available_funds", i)?.Value ?? 0.0),
									NetWorth = (double)(reportTable.GetCell("blockedbalance", i)?.Value ?? 0.0),
									UnrealizedPnl = (double)(reportTable.GetCell("cash_balance", i)?.Value ?? 0.0),
									RealizedPnl = (double)(reportTable.GetCell("opengrosspnl", i)?.Value ?? 0.0),
									DayPnl = (double)(reportTable.GetCell("gi.today_released_pnl", i)?.Value ?? 0.0),
									TradableId = (string)(reportTable.GetCell("accountcurrency", i)?.Value ?? string.Empty)
								};
							}
					    }
				    }
				    catch (Exception ex)
				    {
					    Utils.abmf(ex, "GetOmnibusAccountBalancesReport::Table");
				    }
			    }
			    return sysAccounts;
		    }
		    catch (Exception ex)
		    {
			    Utils.abmf(ex, "GetOmnibusAccountsStatisticsReport");
			    return sysAccounts;
		    }
	    }
    }
}
