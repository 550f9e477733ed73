/*
 * Keeps the reports that one data cache is allowed to run and turns the server's report tables
 * into trade records, order-history entries and omnibus dictionaries. Report definitions arrive
 * either as property messages (AddReport, then ApplyReportDetails for their parameters) or as
 * request messages whose filter flags register them under the "_REPORTKEY_" and
 * "_TECHNICALREPORTKEY_" name prefixes. Each fetch method first finds a fixed technical report by
 * its key, builds a ReportDefinition, and calls VendorStream.GetReport synchronously. It then
 * reads each row by column name. The trade and order-book fetches hand the sorted list and then
 * true to the callback. Most failures are caught and logged, and the method returns false or an
 * empty dictionary.
 */
namespace Reports
{
    using ab;
    using am;
    using be;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;
    using fn;
    using OrderEditing;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Threading;
    using ReportCacheBase = Reports.IReportService;
    using ReportMessage = App.Alerts.ReportRequestMessage;
    using ReportFlag = App.Alerts.ReportFilter;
    using ReportParameter = App.Alerts.ReportParam;
    using PropertyMessage = App.Messages2.PropertyMessage;
    using TradeRecord = Trading.Orders.TradeExecution;
    using ReportRequest = App.Messages.ReportDefinition;
    using DateRange = App.Messages.DateRange;
    using ReportResult = Trading.Orders.QuickTableSet;
    using ReportTable = Trading.Orders.QuickTable;
    using OmnibusStatistics = OrderTypes.AccountStatistics;
    using OmnibusStatement = OrderTypes.AccountValues;
    using OrderParser = Charting.ActiveTradeManager;
    using ReportConverter = OrderTypes.OrderStatusMapper;

    /// <summary>
    /// Report registry and report-table parser for a single DataCache2, exposed through
    /// IReportService.
    /// </summary>
    public class ReportCache : ReportCacheBase
    {
        /// <summary>
        /// The owning cache. It is passed to every AllowedReport and supplies time conversion,
        /// accounts, routes, instruments and the VendorStream used for fetching.
        /// </summary>
        private TradeHistory.DataCache2 dataCache;
        /// <summary>
        /// Maps the prefixed report name to its AllowedReport. Every lookup in this class reads
        /// this table.
        /// </summary>
        protected Hashtable reportsByKey = new Hashtable();
        /// <summary>
        /// Reverse table from report id to report name. It is written alongside reportsByKey but is
        /// not read by any lookup here.
        /// </summary>
        protected Hashtable keysById = new Hashtable();

        public ReportCache(TradeHistory.DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        /// <summary>
        /// Returns the live table itself, so a caller that adds or removes entries changes this
        /// cache.
        /// </summary>
        public Hashtable GetReports()
        {
            return reportsByKey;
        }

        /// <summary>
        /// A non-null table is adopted by reference and becomes the live registry. Null empties the
        /// current table in place, so anyone holding the old reference also sees it emptied.
        /// </summary>
        public void SetReports(Hashtable reports)
        {
            if (reports != null)
            {
                reportsByKey = reports;
            }
            else
            {
                reportsByKey.Clear();
            }
        }

        /// <summary>
        /// Same adopt-or-clear rule as SetReports, applied to the id-to-name table.
        /// </summary>
        public void SetReportKeys(Hashtable reportsId)
        {
            if (reportsId != null)
            {
                keysById = reportsId;
            }
            else
            {
                keysById.Clear();
            }
        }
        
        public Hashtable GetReportKeys()
        {
            return keysById;
        }

        /// <summary>
        /// Scans every report and compares Id, without consulting keysById. Hashtable order is
        /// unspecified, so when two entries share an id, either one may be returned.
        /// </summary>
        public AllowedReport FindReportById(int reportType)
        {
            foreach (AllowedReport report in reportsByKey.Values)
            {
                if (report.Id == reportType)
                {
                    return report;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the values into a fresh list on each read and sorts it with ReportComparer, so
        /// callers may reorder the result without affecting the registry.
        /// </summary>
        public ArrayList SortedReports
        {
            get
            {
				ArrayList list = new ArrayList();
                foreach (Object report in GetReports().Values)
                {
                    list.Add(report);
                }
                list.Sort(new ReportComparer());
                return list;
            }
        }

        /// <summary>
        /// Empties both tables in place, which also affects any references previously returned by
        /// GetReports or GetReportKeys.
        /// </summary>
        public void Clear()
        {
            reportsByKey.Clear();
            keysById.Clear();
        }

        /// <summary>
        /// The property name becomes the key and the property value must be the integer id.
        /// int.Parse throws FormatException on a non-numeric value before anything is stored. A
        /// repeated name replaces the earlier report.
        /// </summary>
        public void AddReport(PropertyMessage propMsg)
        {
            AllowedReport report = new AllowedReport(propMsg.name, int.Parse(propMsg.value), dataCache);
            reportsByKey[propMsg.name] = report;
            keysById[int.Parse(propMsg.value)] = propMsg.name;
        }

        /// <summary>
        /// Detail messages are matched to reports by swapping the prefix. "_REPORTDETAILS_X"
        /// updates "_REPORTKEY_X", and "_TECHNICALREPORTDETAILS_Trades Report" updates
        /// "_TECHNICALREPORTKEY_Trades Report". A name with neither prefix is looked up unchanged.
        /// The Hashtable indexer gives null for an absent key, so details for an unknown report are
        /// dropped.
        /// </summary>
        public void ApplyReportDetails(PropertyMessage propMsg)
        {
            if (propMsg.name.StartsWith("_REPORTDETAILS_"))
            {
                AllowedReport instantReport = reportsByKey[propMsg.name.Replace("_REPORTDETAILS_", "_REPORTKEY_")] as AllowedReport;
                if (instantReport != null)
                {
                    instantReport.ParseParams(propMsg.value);
                }
            }
            else
            {
                AllowedReport report2 = reportsByKey[propMsg.name.Replace("_TECHNICALREPORTDETAILS_", "_TECHNICALREPORTKEY_")] as AllowedReport;
                if (report2 != null)
                {
                    report2.ParseParams(propMsg.value);
                }
            }
        }

        /// <summary>
        /// Compares each report's Key property rather than indexing the table by name. The result
        /// is the first match in unspecified Hashtable order, or null.
        /// </summary>
        public AllowedReport FindReportByKey(string reportType)
        {
            foreach (AllowedReport report in reportsByKey.Values)
            {
                if (report.Key == reportType)
                {
                    return report;
                }
            }
            return null;
        }

        /// <summary>
        /// Both flags may be set, and then the report is registered twice with the same id.
        /// keysById ends up pointing at the technical name because that entry is written second.
        /// </summary>
        public void RegisterReports(ReportMessage msg)
        {
            if (msg.Filter.HasFlag(ReportFlag.InstantReport))
            {
                AddReportDefinition("_REPORTKEY_" + msg.ReportName, msg.ReportId, msg.ReportParams);
            }
            if (msg.Filter.HasFlag(ReportFlag.TechnicalReport))
            {
                AddReportDefinition("_TECHNICALREPORTKEY_" + msg.ReportName, msg.ReportId, msg.ReportParams);
            }
        }

        /// <summary>
        /// The report is stored in both tables before Initialize runs, so an exception from
        /// Initialize leaves the entry registered.
        /// </summary>
        private void AddReportDefinition(string name, int id, List<ReportParameter> parameters)
        {
            AllowedReport report = new AllowedReport(name, id, dataCache);
            reportsByKey[name] = report;
            keysById[id] = name;

            report.Initialize(parameters);
        }

        /// <summary>
        /// Fetches the technical "Trades Report" for the period and converts each row whose account
        /// is known into a trade record. If no data cache or no stream is available, the callback
        /// still receives an empty list and true, and false is returned. If the report is not
        /// registered or GetReport returns null, false is returned and the callback is not invoked.
        /// </summary>
        public bool GetNewTrades(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            // Both bounds are converted with the cache's time extension before they are placed in
            // the request. This conversion runs outside the try block.
            startTime = startTime.fromTimeToConstLocalTime(dataCache, false);
            endTime = endTime.fromTimeToConstLocalTime(dataCache, false);
            List<TradeRecord> tradesList = new List<TradeRecord>();
            try
            {
                if ((this.dataCache != null) && (this.dataCache.VendorStream != null))
                {
                    // Works only after a definition carrying the TechnicalReport flag has
                    // registered this exact name through RegisterReports.
                    AllowedReport report = FindReportByKey("_TECHNICALREPORTKEY_Trades Report");
                    if (report == null)
                    {
                        return false;
                    }

                    var request = new ReportRequest(report.Id, report.KeyForServer);
                    request.Period = new DateRange(startTime, endTime);
                    // TimeSpan.FromMinutes(10.0).TotalMilliseconds is 600000, so the page size
                    // sent is 600000.
                    request.PageSize = (int) TimeSpan.FromMinutes(10.0).TotalMilliseconds;
                    request.IsPublic = false;
                    request.IsScheduled = true;

                    // A fixed XML parameter list in which only IsShowLots carries a value. The
                    // other parameters are sent with empty values.
                    request.Filter  = "<param name='AccountId' type='3' value='' /><param name='InstrumentId' type='5' value='' /><param name='OrderId' type='1' value='' /><param name='IsShowLots' value='True' />";

                    // A null connection or null store falls back to an empty list. The title is
                    // set only when at least one account exists.
                    List<Account> allAccounts = dataCache.TradeConnection?.AccountsStore?.GetAccounts() ?? new List<Account>();
                    if (allAccounts.Any())
                    {
                        request.Options.Title = Account.GetAccountsNames(allAccounts);
                    }

                    // Pre-set to an empty result so that when GetReport throws, the exception is
                    // logged and parsing continues on that empty result. Only a null returned by
                    // GetReport makes the method return false.
                    ReportResult reportTable = new ReportResult();
                    try
                    {
                        reportTable = this.dataCache.VendorStream.GetReport(request);
                    }
                    catch (Exception exception)
                    {
                        Utils.LogException(exception, "BeginGetHistoryNewTrades::Get Report");
                    }
                    if (reportTable == null)
                    {
                        return false;
                    }
                    foreach (ReportTable table2 in reportTable.Tables)
                    {
                        // An exception in any row drops that row and every later row of the same
                        // table and is logged; other tables are still read.
                        try
                        {
                            for (int i = 0; i < table2.Rows.Count; i++)
                            {
                                string tradeId = table2.GetCell("tradeid", i).Text;
                                string orderID = table2.GetCell("orderid", i).Text;
                                // The account cell is tried first as an account id and then as an
                                // account number. Rows matching neither are skipped without
                                // logging.
                                Account account = dataCache.AccountCache.FindAccountById(table2.GetCell("account", i).Text);
                                if (account == null)
                                {
                                    account = dataCache.AccountCache.FindAccountByNumber(table2.GetCell("account", i).Text);
                                }
                                if (account != null)
                                {
                                    string accountId = account.AccountId;
                                    // The cross price comes from the row when the column exists,
                                    // otherwise from the account. It is the divisor for fee,
                                    // profit and rebates in the record. For example, fee "2.5"
                                    // with cross price 1.25 becomes -2.5 / 1.25 = -2. A zero cross
                                    // price makes all three values 0.
                                    var crossPrice = (decimal)(table2.HasColumn("crossprice") ? table2.GetCell("crossprice", i).Text.ToLower().toDouble(true) : account.getCrossPrice()); // cross price
                                    double amount = table2.GetCell("amount", i).Text.ToLower().toDouble(true); // amount
                                    double price = table2.GetCell("price", i).Text.ToLower().toDouble(true); // price
                                    // The fee's sign is flipped, so a cell of "2.5" is stored as
                                    // -2.5 before the cross-price division. An absent column gives
                                    // 0.
                                    decimal executionFee = table2.HasColumn("executionfee") ? (decimal)(table2.GetCell("executionfee", i).Text.ToLower().toDouble(true) * -1.0) : 0M; // exec fees
                                    double rebates = table2.HasColumn("rebates") ? table2.GetCell("rebates", i).Text.ToLower().toDouble(true) : 0;
                                    // Unlike the neighbouring numeric cells, profit is parsed
                                    // without lower-casing. The "profit" column is read
                                    // unconditionally.
                                    decimal profit = (decimal)table2.GetCell("profit", i).Text.toDouble(true); // profit
                                    string externalId = table2.HasColumn("externalid") ? table2.GetCell("externalid", i).Text.ToLower() : null;
                                    // An absent column leaves externalId as null but
                                    // externalOrderId as an empty string.
                                    string externalOrderId = table2.HasColumn("external_order_id") ? table2.GetCell("external_order_id", i).Text.ToLower() : ""; // external order ID
                                    string open_TradeIds = table2.HasColumn("trades_bought") ? table2.GetCell("trades_bought", i).Text : "";
                                    string close_TradeIds = table2.HasColumn("trades_sold") ? table2.GetCell("trades_sold", i).Text : "";
                                    double ExtPrice = 0.0; // ext price
                                    if (table2.HasColumn("extprice"))
                                    {
                                        ExtPrice = table2.GetCell("extprice", i).Text.toDouble(true);
                                    }
                                    double PurchasePrice = 0.0; // purchase price
                                    if (table2.HasColumn("purchaseprice"))
                                    {
                                        PurchasePrice = table2.GetCell("purchaseprice", i).Text.toDouble(true);
                                    }
                                    string exchangeStr = string.Empty; // symbol exchange
                                    if (table2.HasColumn("exchange"))
                                    {
                                        exchangeStr = table2.GetCell("exchange", i).Text.ToUpper();
                                    }
                                    int instruments = 0; // instrument type
                                    if (table2.HasColumn("type"))
                                    {
                                        // The "type" cell goes through
                                        // ReportConverter.GetOrderTypeCode and becomes the
                                        // record's instrument-type argument. It stays 0 when the
                                        // column is absent.
                                        instruments = ReportConverter.GetOrderTypeCode(table2.GetCell("type", i).Text);
                                    }
                                    // The operation cell's Value is cast to string. "buy" gives
                                    // 0x2710 (10000), "sell" gives 0x2711 (10001), and any other
                                    // text leaves 0. A null Value throws at ToLower.
                                    string dealms = ((string) table2.GetCell("operation", i).Value).ToLower();
                                    int num6 = 0;
                                    if (dealms == @"buy")
                                    {
                                        num6 = 0x2710;
                                    }
                                    else if (dealms == @"sell")
                                    {
                                        num6 = 0x2711;
                                    }
                                    // Time and the expiry cells are cast straight from Value, so a
                                    // cell of another type throws InvalidCastException and ends
                                    // the current table as the comment above describes.
                                    DateTime dateTime = (DateTime) table2.GetCell("time", i).Value;
                                    string routeName = table2.GetCell("routename", i).Text;
                                    // Routes are looked up through TradeConnection.OrdersStore
                                    // here, while the order book uses RouteCache. An unknown route
                                    // gives -1 in the record and in the instrument lookup.
                                    Route route = this.dataCache.TradeConnection.OrdersStore.FindRouteByName(routeName);
                                    string tradableIdStr = GetTradableId(table2, i);
                                    int expday = table2.HasColumn("expday") ? ((int) table2.GetCell("expday", i).Value) : 0;
                                    int expmonth = table2.HasColumn("expmonth") ? ((int) table2.GetCell("expmonth", i).Value) : 0;
                                    int expyear = table2.HasColumn("expyear") ? ((int) table2.GetCell("expyear", i).Value) : 0;
                                    double strikePrice = table2.HasColumn("strikeprice") ? table2.GetCell("strikeprice", i).Text.toDouble(true) : 0.0;
                                    int derivativeType = -1;
                                    // int.TryParse writes 0 on failure, so the explicit reset
                                    // keeps -1 as the value for an unparsable cell. An absent
                                    // column also leaves -1.
                                    if (table2.HasColumn("derivativetype") && ! int.TryParse(table2.GetCell("derivativetype", i).Text, out derivativeType))
                                    {
                                        derivativeType = -1;
                                    }

                                    ProductType productType = ProductType.General;
                                    if (table2.HasColumn("tradingmode"))
                                    {
                                        // On failure Enum.TryParse sets productType to the enum's
                                        // zero value, not necessarily General. A null Value also
                                        // counts as a failure.
                                        Enum.TryParse((string) table2.GetCell("tradingmode", i).Value, out productType);
                                    }

                                    string description = null;
                                    if (table2.HasColumn("description"))
                                    {
                                        description = (string) table2.GetCell("description", i).Value;
                                    }
                                    // Fee, profit and rebates are divided by the cross price only
                                    // when it is non-zero. The route id falls back to -1, and the
                                    // instrument is resolved by GetInstrument from the tradable id
                                    // and route.
                                    TradeRecord item = new TradeRecord(this.dataCache, tradeId, orderID, tradableIdStr, accountId, amount, price, ((crossPrice) != 0) ? executionFee / crossPrice : 0, ((crossPrice) != 0) ? profit / crossPrice : 0, dateTime, externalId, num6, ((route != null) ? route.RouteId : -1), exchangeStr, instruments, @"0", 0, description, ((crossPrice) != 0) ? rebates / (double) crossPrice : 0, GetInstrument(tradableIdStr, (route?.RouteId) ?? -1), expyear, expmonth, expday, strikePrice, derivativeType, crossPrice, externalOrderId, PurchasePrice, open_TradeIds, close_TradeIds, productType);
                                    // ExternalPrice stays 0.0 when the "extprice" column is
                                    // absent.
                                    item.ExternalPrice = ExtPrice;
                                    
                                    if (table2.HasColumn("instrumentname"))
                                    {
                                        item.InstrumentName = table2.GetCell("instrumentname", i).Value.ToString();
                                    }

                                    if (table2.HasColumn("clientorderid")) // Client Order ID
                                    {
                                        item.Extra = table2.HasColumn("clientorderid") ? table2.GetCell("clientorderid", i).Text : ""; // client order ID
                                    }

                                    if (table2.HasColumn("execvenue"))
                                    {
                                        item.ExecutionVenue = table2.GetCell("execvenue", i).Text;
                                    }

                                    if (table2.HasColumn("symbol_type"))
                                    {
                                        string symbolTypeStr = table2.GetCell("symbol_type", i).Text;
                                        // Labels that InstrumentTypeMapper does not know become
                                        // UNKNOWN. The property is left unset when the column is
                                        // absent.
                                        item.InstrumentType = InstrumentTypeMapper.MapInstrumentType(symbolTypeStr);
                                    }

                                    // Leverage is assigned only when the text parses as a short,
                                    // so values outside -32768..32767 or non-numeric text keep the
                                    // record's default.
                                    if (table2.HasColumn("leverage") && short.TryParse(table2.GetCell("leverage", i).Text, out var leverage))
                                    {
                                        item.Leverage = leverage;
                                    }
                                    tradesList.Add(item);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Utils.LogException(exception, "BeginGetHistoryNewTrades::Table");
                        }
                    }
                }

                // Sorted newest first (y compared to x), which is the opposite of the order book's
                // oldest-first sort.
                tradesList.Sort((TradeRecord x, TradeRecord y) => System.DateTime.Compare(y.Time, x.Time));

                // WaitCallback takes an object, so the receiver gets two calls and must tell the
                // trade list from the boolean true by its type.
                callback?.Invoke(tradesList);
                callback?.Invoke(true);

                // The callback has already been told about an empty list, yet the return value is
                // false when no row produced a trade.
                return tradesList.Count > 0;
            }
            catch (Exception exception2)
            {
                // This also catches exceptions thrown by the callback itself, so a false return
                // can follow a callback that was already invoked.
                Utils.LogException(exception2, "BeginGetHistoryNewTrades::Global");
                return false;
            }
        }

        /// <summary>
        /// Fetches the technical "Order Book Report" and builds order-history entries for rows that
        /// are not total rows and whose account resolves. Its early-return and callback rules match
        /// GetNewTrades, but it checks only VendorStream, not dataCache.
        /// </summary>
        public bool GetOrderBook(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            startTime = startTime.fromTimeToConstLocalTime(dataCache, false);
            endTime = endTime.fromTimeToConstLocalTime(dataCache, false);

            List<OrderHistory> list = new List<OrderHistory>();
            try
            {
                if (dataCache.VendorStream != null)
                {
                    AllowedReport report = FindReportByKey("_TECHNICALREPORTKEY_Order Book Report");
                    if (report == null)
                    {
                        return false;
                    }

                    // The end bound is captured as ticks so that the same instant is sent both in
                    // Period and, through Utils.toTicks, as the filter's toDate.
                    DateTime localEnd = endTime;
                    var endTicks = localEnd.Ticks;

                    var request = new ReportRequest(report.Id, report.KeyForServer);
                    request.Period = new DateRange(startTime, localEnd);
                    request.PageSize = (int)TimeSpan.FromMinutes(10.0).TotalMilliseconds;
                    request.IsPublic = false;
                    request.IsScheduled = true;
                    
                    List<Account> allAccounts = dataCache.TradeConnection?.AccountsStore?.GetAccounts() ?? new List<Account>();
                    if (allAccounts.Any())
                    {
                        request.Options.Title = Account.GetAccountsNames(allAccounts);
                    }

                    // Unlike the trades request, the period is also passed as fromDate and toDate
                    // parameters inside the filter, both built from Utils.toTicks.
                    request.Filter  = "<param name='login' type='3' value='' /><param name='InstrumentId' type='5' value='' /><param name='fromDate' type='2' value='" + Utils.toTicks(startTime.Ticks) + "' /><param name='toDate' type='2' value='" + Utils.toTicks(endTicks) + "' /><param name='OrderId' type='1' value='' />";

                    ReportResult reportTable = new ReportResult();
                    try
                    {
                        reportTable = dataCache.VendorStream.GetReport(request);
                    }
                    catch (Exception exception)
                    {
                        // A ThreadAbortException is kept out of the log, both here and in the
                        // outer handler.
                        if (!(exception is ThreadAbortException))
                        {
                            Utils.LogException(exception, "BeginGetOrderBookFromReport");
                        }
                    }

                    if (reportTable == null)
                    {
                        return false;
                    }

                    foreach (ReportTable table2 in reportTable.Tables)
                    {
                        try
                        {
                            for (int i = 0; i < table2.Rows.Count; i++)
                            {
                                // Total rows are summaries, not orders, so they are skipped.
                                if (!table2.Rows[i].IsTotalRow)
                                {
                                    string accountID = table2.GetCell("order_book_account", i).Text;
                                    string symbol = table2.GetCell("order_book_symbol", i).Text;
                                    string orderID = table2.GetCell("order_book_orderid", i).Text;
                                    string route = table2.HasColumn("order_book_route") ? table2.GetCell("order_book_route", i).Text : "";
                                    string name = table2.HasColumn("order_book_modified_by") ? table2.GetCell("order_book_modified_by", i).Text : "";
                                    string str6 = table2.HasColumn("order_book_event") ? table2.GetCell("order_book_event", i).Text : "";
                                    string instrType = table2.HasColumn("order_book_symbol_type") ? table2.GetCell("order_book_symbol_type", i).Text : "";
                                    string bought = table2.HasColumn("order_book_bought") ? table2.GetCell("order_book_bought", i).Text : "";
                                    string sold = table2.HasColumn("order_book_sold") ? table2.GetCell("order_book_sold", i).Text : "";
                                    string Exchange = table2.HasColumn("exchange") ? table2.GetCell("exchange", i).Text : "";
                                    // Quantity, price and stop price are unboxed directly as
                                    // double, so a cell holding any other type throws. The empty
                                    // catch below then drops the rest of that table without
                                    // logging.
                                    double quantity = (double)table2.GetCell("order_book_quantity", i).Value;
                                    double price = (double)table2.GetCell("order_book_price", i).Value;
                                    double stop_price = (double) table2.GetCell("order_book_stop_price", i).Value;
                                    double disclosedQty = table2.GetCell("order_book_disclosed_qty", i).Text.toDouble();
                                    DateTime time = (DateTime) table2.GetCell("order_book_datetime", i).Value;
                                    // Only the first word of the side text is parsed; an empty
                                    // side leaves buySell at 0.
                                    string[] sideParts = table2.GetCell("order_book_side", i).Text.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                                    int buySell = sideParts.Length > 0 ? OrderParser.ParseOrderSide(sideParts[0]) : 0;
                                    // Value?.ToString() passes null to GetOrderTypeCode when the
                                    // cell has no value.
                                    int orderType = ReportConverter.GetOrderTypeCode(table2.GetCell("order_book_type", i).Value?.ToString());

                                    // 10011 is the time in force kept when there is no
                                    // "order_book_tif" column. With the column, both the time in
                                    // force and the expiry come from ParseTifWithExpiry, and
                                    // expireAt otherwise stays DateTime.MinValue.
                                    int t = 10011;
                                    DateTime expireAt = DateTime.MinValue;
                                    if (table2.HasColumn("order_book_tif"))
                                    {
                                        int tif;
                                        (tif, expireAt) = OrderParser.ParseTifWithExpiry(table2.GetCell("order_book_tif", i).Value.ToString());

                                        t = tif;

                                    }

                                    ProductType productType = ProductType.General;
                                    if (table2.HasColumn("tradingmode"))
                                    {
                                        Enum.TryParse((string)table2.GetCell("tradingmode", i).Value, out productType);
                                    }

                                    // The cast from Value can leave externalId null when the
                                    // column exists but the cell is empty.
                                    string externalId = "";
                                    if (table2.HasColumn("external_order_id"))
                                    {
                                        externalId = (string)table2.GetCell("external_order_id", i).Value;
                                    }

                                    // The entry and its instrument lookup are built for every row,
                                    // but only rows whose account resolves are added to the list.
                                    var oh = new OrderHistory(dataCache);
                                    if (table2.HasColumn("description"))
                                    {
                                        oh.Description = (string)table2.GetCell("description", i).Value;
                                    }

                                    // Same id-then-number account resolution as the trades report.
                                    Account account = dataCache.AccountCache.FindAccountById(accountID);
                                    if (account == null)
                                    {
                                        account = dataCache.AccountCache.FindAccountByNumber(accountID);
                                    }
                                    oh.Account = account;

                                    oh.TradableId = GetTradableId(table2, i);
                                    // An absent route column gives an empty name, and an unknown
                                    // route gives RouteId -1.
                                    oh.RouteId = dataCache.RouteCache.FindRouteByName(route)?.RouteId ?? -1;

                                    IInstrument instrument = GetInstrument(oh.TradableId, oh.RouteId);
                                    oh.Instrument = instrument;
                                    oh.ProductType = productType;

                                    // The raw symbol text is kept only when no instrument could be
                                    // resolved.
                                    if (instrument == null)
                                    {
                                        oh.InstrumentStr = symbol;
                                    }
                                    if (oh.Account != null)
                                    {
                                        oh.OrderNumber = orderID;
                                        oh.TraderId = name;
                                        oh.Route = route;
                                        oh.Event = ReportConverter.ParseExecutionType(str6);
                                        oh.Price = price;
                                        oh.Quantity = quantity;
                                        oh.StopLimit = stop_price;
                                        oh.Date = time;
                                        // Date and Time both receive the same row timestamp.
                                        oh.Time = time;
                                        oh.BuySell = buySell;
                                        oh.OrderType = orderType;
                                        oh.TimeInForce = t;
                                        oh.ExpireAt = expireAt;
                                        oh.DisclosedQty = disclosedQty;
                                        oh.ExternalId = externalId;
                                        oh.InstrumentType = InstrumentTypeMapper.MapInstrumentType(instrType);
                                        oh.Bought = bought;
                                        oh.Sold = sold;
                                        oh.Exchange = Exchange;

                                        int tmpExpDay = 0;
                                        int tmpExpMonth = 0;
                                        int tmpExpYear = 0;
                                        int tmpPutCall = -1;
                                        // Each expiry part falls back to 0 and the put/call value
                                        // to -1 when the column is absent or its text is not an
                                        // integer. The resets are needed because TryParse writes 0
                                        // on failure.
                                        if (table2.HasColumn("expday") && ! int.TryParse(table2.GetCell("expday", i).Text, out tmpExpDay))
                                        {
                                            tmpExpDay = 0;
                                        }
                                        if (table2.HasColumn("expmonth") && ! int.TryParse(table2.GetCell("expmonth", i).Text, out tmpExpMonth))
                                        {
                                            tmpExpMonth = 0;
                                        }
                                        if (table2.HasColumn("expyear") && ! int.TryParse(table2.GetCell("expyear", i).Text, out tmpExpYear))
                                        {
                                            tmpExpYear = 0;
                                        }
                                        if (table2.HasColumn("derivativetype") && ! int.TryParse(table2.GetCell("derivativetype", i).Text, out tmpPutCall))
                                        {
                                            tmpPutCall = -1;
                                        }
                                        double strikePrice = table2.HasColumn("strikeprice") ? table2.GetCell("strikeprice", i).Text.toDouble(true) : 0.0;

                                        oh.ExpDay = tmpExpDay;
                                        oh.ExpMonth = tmpExpMonth;
                                        oh.ExpYear = tmpExpYear;
                                        oh.StrikePrice = strikePrice;
                                        oh.PutCall = tmpPutCall;

                                        if ((table2.HasColumn("leverage")) && short.TryParse(table2.GetCell("leverage", i).Text, out var leverage))
                                        {
                                            oh.Leverage = leverage;
                                        }

                                        list.Add(oh);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // Sorted oldest first, unlike the trades list.
                list.Sort(((x, y) => DateTime.Compare(x.Time, y.Time)));
                callback?.Invoke(list);
                callback?.Invoke(true);
                return list.Count > 0;
            }
            catch (Exception exception2)
            {
                if (!(exception2 is ThreadAbortException))
                {
                    Utils.LogException(exception2, "BeginGetOrderHistoryFromReport::Global");
                }
                return false;
            }
        }

        /// <summary>
        /// An empty or non-numeric id returns null without any lookup. Otherwise the exact id and
        /// route pair is tried, then the first instrument with that tradable id on any route. For
        /// example, "12345" with route -1 tries GetInstrumentByIds(12345, -1) and then falls back
        /// to the first match for "12345".
        /// </summary>
        private IInstrument GetInstrument(string tradableIdStr, int routeId)
        {
            IInstrument instrument = null;
            if (! string.IsNullOrEmpty(tradableIdStr) && long.TryParse(tradableIdStr, out var tmp))
            {
                instrument = this.dataCache.Instruments.GetInstrumentByIds(tmp, routeId);
                if (instrument == null)
                {
                    instrument = this.dataCache.Instruments.GetInstrumentsByTradableId(tradableIdStr).FirstOrDefault();
                }
            }
            return instrument;
        }

        /// <summary>
        /// The "tradableinstrument" column takes precedence. "tradableinstrumentid" is read only
        /// when the first column is absent.
        /// </summary>
        private string GetTradableId(ReportTable reportTable, int i)
        {
            string tradableIdStr;
            if (reportTable.HasColumn("tradableinstrument"))
            {
                tradableIdStr = reportTable.GetCell("tradableinstrument", i).Text;
            }
            else
            {
                tradableIdStr = reportTable.GetCell("tradableinstrumentid", i).Text;
            }
            return tradableIdStr;
        }

        #region Omnibus reports
        /// <summary>
        /// Fetches the technical "Omnibus accounts statistics" report and returns one entry per
        /// omnibus name. A missing stream or report gives an empty dictionary. The filter is a
        /// single omnibusIds parameter whose value is fixed text rather than built from the
        /// caller's list.
        /// </summary>
        public Dictionary<string, OmnibusStatistics> GetOmnibusStatistics(List<string> omnibusAccounts)
        {
            Dictionary<string, OmnibusStatistics> dictR = new Dictionary<string, OmnibusStatistics>();

            try
            {
                if (this.dataCache.VendorStream == null)
                {
                    return dictR;
                }

                AllowedReport report = this.FindReportByKey("_TECHNICALREPORTKEY_Omnibus accounts statistics");
                if (report == null)
                {
                    return dictR;
                }

                var request = new ReportRequest(report.Id, report.KeyForServer)
                {
                    PageSize = (int)TimeSpan.FromMinutes(10.0).TotalMilliseconds,
                    Filter = "<param name='omnibusIds' type='42' value='" + string.Join(",", new[]{404.ToString()}) + "' />",
                    IsPublic = false,
                    IsScheduled = true
                };

                // GetReport's result is dereferenced directly, so a null result throws. The outer
                // handler logs it and the empty dictionary is returned.
                foreach (ReportTable table2 in this.dataCache.VendorStream.GetReport(request).Tables)
                {
                    try
                    {
                        for (int i = 0; i < table2.Rows.Count; i++)
                        {
                            if (!table2.Rows[i].IsTotalRow)
                            {
                                // Entries are keyed by omnibus name, so a repeated name keeps the
                                // last row. The cells are unboxed directly, and a type mismatch
                                // ends that table with a logged error.
                                string str = (string) table2.GetCell("omnibusname", i).Value;
                                dictR[str] = new OmnibusStatistics
                                {
                                    Label = str,
                                    Note = (string)table2.GetCell("omnibuscurrency", i).Value,
                                    ActiveCount = (int)table2.GetCell("orders_number", i).Value,
                                    PendingCount = (int) table2.GetCell("positions_number", i).Value
                                };
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Utils.LogException(exception, "GetOmnibusStatistics::Table");
                    }
                }
                return dictR;
            }
            catch (Exception exception)
            {
                Utils.LogException(exception, "GetOmnibusAccountsStatisticsReport");
            }
            return dictR;
        }

        /// <summary>
        /// Fetches the technical "Omnibus account statement report" for the given accounts and
        /// returns one statement per omnibus name, or an empty dictionary when the stream or report
        /// is missing.
        /// </summary>
        public Dictionary<string, OmnibusStatement> GetOmnibusStatements(List<string> omnibusAccounts)
        {
            Dictionary<string, OmnibusStatement> dictR = new Dictionary<string, OmnibusStatement>();

            try
            {
                if (this.dataCache.VendorStream == null)
                {
                    return dictR;
                }

                AllowedReport report = this.FindReportByKey("_TECHNICALREPORTKEY_Omnibus account statement report");
                if (report == null)
                {
                    return dictR;
                }

                // The account list is joined with commas and XML-escaped before it goes into the
                // attribute. For example, ["A&B", "C"] becomes "A&amp;B,C", and an empty list
                // sends an empty value.
                var request = new ReportRequest(report.Id, report.KeyForServer)
                {
                    PageSize = (int) TimeSpan.FromMinutes(10.0).TotalMilliseconds,
                    Filter = "<param name='omnibusIds' type='42' value='" + SecurityElement.Escape(string.Join(",", omnibusAccounts)) + "' />",
                    IsPublic = false,
                    IsScheduled = true
                };

                foreach (ReportTable table2 in this.dataCache.VendorStream.GetReport(request).Tables)
                {
                    try
                    {
                        for (int i = 0; i < table2.Rows.Count; i++)
                        {
                            if (!table2.Rows[i].IsTotalRow)
                            {
                                string str = (string)table2.GetCell("omnibusname", i).Value;

                                // A null cell or null Value falls back to 0.0 or an empty string.
                                // A boxed non-double number, such as an int, throws
                                // InvalidCastException on unboxing and ends that table with a
                                // logged error.
                                dictR[str] = new OmnibusStatement
                                {
                                    Title = str,
                                    Measure1 = (double)(table2.GetCell("gi.balance", i)?.Value ?? 0.0),
                                    Measure2 = (double)(table2.GetCell("unsettled_cash", i)?.Value ?? 0.0),
                                    Measure3 = (double)(table2.GetCell("unsettled_loss", i)?.Value ?? 0.0),
                                    Measure4 = (double)(table2.GetCell("unsettled_profit", i)?.Value ?? 0.0),
                                    Measure5 = (double)(table2.GetCell("gi.available_funds", i)?.Value ?? 0.0),
                                    Measure6 = (double)(table2.GetCell("blockedbalance", i)?.Value ?? 0.0),
                                    Measure7 = (double)(table2.GetCell("cash_balance", i)?.Value ?? 0.0),
                                    Measure8 = (double)(table2.GetCell("opengrosspnl", i)?.Value ?? 0.0),
                                    Measure9 = (double)(table2.GetCell("gi.today_released_pnl", i)?.Value ?? 0.0),
                                    InstrumentId = (string)(table2.GetCell("accountcurrency", i)?.Value ?? string.Empty)
                                };
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Utils.LogException(exception, "GetOmnibusStatements::Table");
                    }
                }
                return dictR;
            }
            catch (Exception exception)
            {
                Utils.LogException(exception, "GetOmnibusAccountsStatisticsReport");
            }
            return dictR;
        }
        #endregion Omnibus reports

        #region Names the data cache and the report service use

        /// <summary>
        /// The interface members forward to the public methods, so IReportService callers and
        /// direct callers get the same behaviour.
        /// </summary>
        bool IReportService.RequestReportUpdate(DateTime startTime, DateTime newTime, WaitCallback callback) => GetNewTrades(startTime, newTime, callback);

        bool IReportService.RequestReports(DateTime startTime, DateTime endTime, WaitCallback callback) => GetOrderBook(startTime, endTime, callback);

        AllowedReport IReportService.GetAllowedReport(string reportType) => FindReportByKey(reportType);

        AllowedReport IReportService.GetAllowedReport(int reportType) => FindReportById(reportType);

        Hashtable IReportService.GetAllowedReports() => GetReports();

        ArrayList IReportService.ReportRows => SortedReports;

        Dictionary<string, OmnibusStatistics> IReportService.GetAccountStatistics(List<string> omnibusAccounts) => GetOmnibusStatistics(omnibusAccounts);

        Dictionary<string, OmnibusStatement> IReportService.GetAccountValues(List<string> omnibusAccounts) => GetOmnibusStatements(omnibusAccounts);

        // The panels' names: a report by its id or key, the trades and the order book of a period.

        #endregion
    }
}
