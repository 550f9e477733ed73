namespace Reports
{
    using ab;
    using am;
    using be;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;
    using fn;
    using gw;
    using OrderEditing;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Threading;

    /// <summary>
    /// Holds the report definitions one data cache may run, stored by key and by id, and turns
    /// server report rows into trade, order and omnibus records.
    /// </summary>
    public class ReportCache : ReportCacheBase
    {
        private DataCache dataCache;
        /// <summary>
        /// Maps a report key (prefixed "_REPORTKEY_" or "_TECHNICALREPORTKEY_") to its
        /// AllowedReport; keysById maps the numeric id back to that key, so both tables must be
        /// updated together.
        /// </summary>
        protected Hashtable reportsByKey = new Hashtable();
        protected Hashtable keysById = new Hashtable();

        public ReportCache(DataCache dataCache)
        {
            this.dataCache = dataCache;
        }

        /// <summary>
        /// Returns the live table, not a copy, so callers that change it change this cache.
        /// </summary>
        public Hashtable GetReports()
        {
            return reportsByKey;
        }

        /// <summary>
        /// A null argument empties the current table instead of replacing it, so reportsByKey is
        /// never null.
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
        /// Same rule as SetReports: null clears the id table rather than storing null.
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
        /// Linear scan over the stored reports; if two reports share an id, whichever the hashtable
        /// yields first is returned.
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
        /// Builds a fresh list on each read, ordered by ReportComparer, so sorting it does not
        /// touch the stored table.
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

        public void Clear()
        {
            reportsByKey.Clear();
            keysById.Clear();
        }

        /// <summary>
        /// Throws if yzy is not an integer; yzx becomes the key and the parsed number the id.
        /// </summary>
        public void AddReport(PropertyMessage propMsg)
        {
            AllowedReport report = new AllowedReport(propMsg.yzx, int.Parse(propMsg.yzy), dataCache);
            reportsByKey[propMsg.yzx] = report;
            keysById[int.Parse(propMsg.yzy)] = propMsg.yzx;
        }

        /// <summary>
        /// Details messages carry the key with "DETAILS" in place of "KEY"; the rewrite finds the
        /// definition they belong to. Details for an unknown key are dropped.
        /// </summary>
        public void ApplyReportDetails(PropertyMessage propMsg)
        {
            if (propMsg.yzx.StartsWith("_REPORTDETAILS_"))
            {
                AllowedReport instantReport = reportsByKey[propMsg.yzx.Replace("_REPORTDETAILS_", "_REPORTKEY_")] as AllowedReport;
                if (instantReport != null)
                {
                    instantReport.ParseParams(propMsg.yzy);
                }
            }
            else
            {
                AllowedReport report2 = reportsByKey[propMsg.yzx.Replace("_TECHNICALREPORTDETAILS_", "_TECHNICALREPORTKEY_")] as AllowedReport;
                if (report2 != null)
                {
                    report2.ParseParams(propMsg.yzy);
                }
            }
        }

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
        /// One message may carry both flags, in which case the report is registered twice, once
        /// under each prefix, with the same id; keysById then keeps the technical key because it is
        /// written last.
        /// </summary>
        public void RegisterReports(ReportMessage msg)
        {
            if (((ReportFlag) msg.ajtt).HasFlag(ReportFlag.InstantReport))
            {
                AddReportDefinition("_REPORTKEY_" + msg.ajtr, msg.ajts, msg.ajtu);
            }
            if (((ReportFlag)msg.ajtt).HasFlag(ReportFlag.TechnicalReport))
            {
                AddReportDefinition("_TECHNICALREPORTKEY_" + msg.ajtr, msg.ajts, msg.ajtu);
            }
        }

        /// <summary>
        /// Re-registering a name replaces the earlier definition, and its parameters are set only
        /// after it is stored.
        /// </summary>
        private void AddReportDefinition(string name, int id, List<ReportParameter> parameters)
        {
            AllowedReport report = new AllowedReport(name, id, dataCache);
            reportsByKey[name] = report;
            keysById[id] = name;

            report.Initialize(parameters);
        }

        /// <summary>
        /// Requests the technical trades report for the range, passes the parsed trades newest
        /// first to the callback, then passes true as a completion signal. Returns true only if at
        /// least one trade was read.
        /// </summary>
        public bool GetNewTrades(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            // Both bounds are converted through the data cache before being sent, so callers pass
            // times in their own zone.
            startTime = startTime.fromTimeToConstLocalTime(dataCache, false);
            endTime = endTime.fromTimeToConstLocalTime(dataCache, false);
            List<TradeRecord> tradesList = new List<TradeRecord>();
            try
            {
                if ((this.dataCache != null) && (this.dataCache.axqh != null))
                {
                    AllowedReport report = FindReportByKey("_TECHNICALREPORTKEY_Trades Report");
                    if (report == null)
                    {
                        // Without the report definition nothing is requested and the callback is
                        // never invoked.
                        return false;
                    }

                    var request = new ReportRequest(report.Id, report.KeyForServer);
                    request.ReportInterval = new DateRange(startTime, endTime);
                    // Ten minutes is 600000 ms, which fits an int.
                    request.TimeoutMs = (int) TimeSpan.FromMinutes(10.0).TotalMilliseconds;
                    request.ShowFreshData = false;
                    request.ShowAdditionalFilter = true;

                    request.AdditionalFilterValue  = "<param name='AccountId' type='3' value='' /><param name='InstrumentId' type='5' value='' /><param name='OrderId' type='1' value='' /><param name='IsShowLots' value='True' />";

                    // Asks only for the known accounts when any exist; with none, the account list
                    // in the request is left at its default.
                    List<Account> allAccounts = dataCache.axqg.axts?.aohq() ?? new List<Account>();
                    if (allAccounts.Any())
                    {
                        request.Params.Accounts = Account.GetAccountsNames(allAccounts);
                    }

                    ReportResult reportTable = new ReportResult();
                    try
                    {
                        // A failing request is logged, and parsing then runs on the empty
                        // ReportResult created above, so the callback still gets an empty list.
                        reportTable = this.dataCache.axqh.GetReport(request);
                    }
                    catch (Exception exception)
                    {
                        Utils.abfs(exception, "BeginGetHistoryNewTrades::Get Report");
                    }
                    if (reportTable == null)
                    {
                        return false;
                    }
                    foreach (ReportTable table2 in reportTable.rowTables)
                    {
                        // An exception in any row drops that row and every later row of the same
                        // table, with no log; other tables are still read.
                        try
                        {
                            for (int i = 0; i < table2.rows.Count; i++)
                            {
                                string tradeId = table2.GetRowByName("tradeid", i).sval;
                                string orderID = table2.GetRowByName("orderid", i).sval;
                                // Tries one account lookup, then a second one, on the same raw
                                // value; rows whose account is found by neither are skipped.
                                Account account = dataCache.axqk.ywYB(table2.GetRowByName("account", i).sval);
                                if (account == null)
                                {
                                    account = dataCache.axqk.__nd72d2c88ce30dca61f0abe8c(table2.GetRowByName("account", i).sval);
                                }
                                if (account != null)
                                {
                                    string accountId = account.AccountId;
                                    // Money values below are divided by this cross price; when it
                                    // is zero, fee, profit and rebates are stored as 0 instead of
                                    // dividing.
                                    var crossPrice = (decimal)(table2.ContainsRow("crossprice") ? table2.GetRowByName("crossprice", i).sval.ToLower().toDouble(true) : account.getCrossPrice()); // cross price
                                    double amount = table2.GetRowByName("amount", i).sval.ToLower().toDouble(true); // amount
                                    double price = table2.GetRowByName("price", i).sval.ToLower().toDouble(true); // price
                                    // The fee is negated before conversion, so a reported 2.5
                                    // becomes -2.5 and, with a cross price of 2, becomes -1.25.
                                    decimal executionFee = table2.ContainsRow("executionfee") ? (decimal)(table2.GetRowByName("executionfee", i).sval.ToLower().toDouble(true) * -1.0) : 0M; // exec fees
                                    double rebates = table2.ContainsRow("rebates") ? table2.GetRowByName("rebates", i).sval.ToLower().toDouble(true) : 0;
                                    decimal profit = (decimal)table2.GetRowByName("profit", i).sval.toDouble(true); // profit
                                    string externalId = table2.ContainsRow("externalid") ? table2.GetRowByName("externalid", i).sval.ToLower() : null;
                                    string externalOrderId = table2.ContainsRow("external_order_id") ? table2.GetRowByName("external_order_id", i).sval.ToLower() : ""; // external order ID
                                    string open_TradeIds = table2.ContainsRow("trades_bought") ? table2.GetRowByName("trades_bought", i).sval : "";
                                    string close_TradeIds = table2.ContainsRow("trades_sold") ? table2.GetRowByName("trades_sold", i).sval : "";
                                    double ExtPrice = 0.0; // ext price
                                    if (table2.ContainsRow("extprice"))
                                    {
                                        ExtPrice = table2.GetRowByName("extprice", i).sval.toDouble(true);
                                    }
                                    double PurchasePrice = 0.0; // purchase price
                                    if (table2.ContainsRow("purchaseprice"))
                                    {
                                        PurchasePrice = table2.GetRowByName("purchaseprice", i).sval.toDouble(true);
                                    }
                                    string exchangeStr = string.Empty; // symbol exchange
                                    if (table2.ContainsRow("exchange"))
                                    {
                                        exchangeStr = table2.GetRowByName("exchange", i).sval.ToUpper();
                                    }
                                    int instruments = 0; // instrument type
                                    if (table2.ContainsRow("type"))
                                    {
                                        instruments = ReportConverter.aqgj(table2.GetRowByName("type", i).sval);
                                    }
                                    string dealms = ((string) table2.GetRowByName("operation", i).oval).ToLower();
                                    int num6 = 0;
                                    // Only "buy" and "sell" are mapped to side codes; any other
                                    // operation leaves 0.
                                    if (dealms == @"buy")
                                    {
                                        num6 = 0x2710;
                                    }
                                    else if (dealms == @"sell")
                                    {
                                        num6 = 0x2711;
                                    }
                                    DateTime dateTime = (DateTime) table2.GetRowByName("time", i).oval;
                                    string routeName = table2.GetRowByName("routename", i).sval;
                                    Route route = this.dataCache.axqg.axsm.fAQB(routeName);
                                    string tradableIdStr = GetTradableId(table2, i);
                                    int expday = table2.ContainsRow("expday") ? ((int) table2.GetRowByName("expday", i).oval) : 0;
                                    int expmonth = table2.ContainsRow("expmonth") ? ((int) table2.GetRowByName("expmonth", i).oval) : 0;
                                    int expyear = table2.ContainsRow("expyear") ? ((int) table2.GetRowByName("expyear", i).oval) : 0;
                                    double strikePrice = table2.ContainsRow("strikeprice") ? table2.GetRowByName("strikeprice", i).sval.toDouble(true) : 0.0;
                                    int derivativeType = -1;
                                    // A column that is there but not numeric gives -1, the same as
                                    // a missing column.
                                    if (table2.ContainsRow("derivativetype") && ! int.TryParse(table2.GetRowByName("derivativetype", i).sval, out derivativeType))
                                    {
                                        derivativeType = -1;
                                    }

                                    ProductType productType = ProductType.General;
                                    if (table2.ContainsRow("tradingmode"))
                                    {
                                        // An unparsable trading mode leaves TryParse's default
                                        // value, not ProductType.General.
                                        Enum.TryParse((string) table2.GetRowByName("tradingmode", i).oval, out productType);
                                    }

                                    string description = null;
                                    if (table2.ContainsRow("description"))
                                    {
                                        description = (string) table2.GetRowByName("description", i).oval;
                                    }
                                    // Route id -1 stands for a route name that did not resolve;
                                    // GetInstrument then falls back to a lookup by tradable id
                                    // alone.
                                    TradeRecord item = new TradeRecord(this.dataCache, tradeId, orderID, tradableIdStr, accountId, amount, price, ((crossPrice) != 0) ? executionFee / crossPrice : 0, ((crossPrice) != 0) ? profit / crossPrice : 0, dateTime, externalId, num6, ((route != null) ? route.RouteId : -1), exchangeStr, instruments, @"0", (double) 0, description, ((crossPrice) != 0) ? rebates / (double) crossPrice : 0, GetInstrument(tradableIdStr, (route?.RouteId) ?? -1), expyear, expmonth, expday, strikePrice, derivativeType, crossPrice, externalOrderId, PurchasePrice, open_TradeIds, close_TradeIds, productType);
                                    item.aptf = ExtPrice;
                                    
                                    if (table2.ContainsRow("instrumentname"))
                                    {
                                        item.apst = table2.GetRowByName("instrumentname", i).oval.ToString();
                                    }

                                    if (table2.ContainsRow("clientorderid")) // Client Order ID
                                    {
                                        item.bbhr = table2.ContainsRow("clientorderid") ? table2.GetRowByName("clientorderid", i).sval : ""; // client order ID
                                    }

                                    if (table2.ContainsRow("execvenue"))
                                    {
                                        item.bbhk = table2.GetRowByName("execvenue", i).sval;
                                    }

                                    if (table2.ContainsRow("symbol_type"))
                                    {
                                        string symbolTypeStr = table2.GetRowByName("symbol_type", i).sval;
                                        item.bbhi = InstrumentTypeMapper.MapInstrumentType(symbolTypeStr);
                                    }

                                    // Leverage is set only when it parses as a short; otherwise
                                    // the record keeps its default.
                                    if (table2.ContainsRow("leverage") && short.TryParse(table2.GetRowByName("leverage", i).sval, out var leverage))
                                    {
                                        item.bbhj = leverage;
                                    }
                                    tradesList.Add(item);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Sorted by aptb, newest first (y compared before x).
                tradesList.Sort((TradeRecord x, TradeRecord y) => System.DateTime.Compare(y.aptb, x.aptb));

                callback?.Invoke(tradesList);
                // The callback is called twice: first with the list, then with true, and handlers
                // must tell the two apart by argument type.
                callback?.Invoke(true);

                return tradesList.Count > 0;
            }
            catch (Exception exception2)
            {
                Utils.abfs(exception2, "BeginGetHistoryNewTrades::Global");
                return false;
            }
        }

        /// <summary>
        /// Requests the technical order book report and passes order history entries oldest first
        /// to the callback, then true. Returns true only if any entry was read.
        /// </summary>
        public bool GetOrderBook(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            startTime = startTime.fromTimeToConstLocalTime(dataCache, false);
            endTime = endTime.fromTimeToConstLocalTime(dataCache, false);

            List<OrderHistory> list = new List<OrderHistory>();
            try
            {
                if (dataCache.axqh != null)
                {
                    AllowedReport report = FindReportByKey("_TECHNICALREPORTKEY_Order Book Report");
                    if (report == null)
                    {
                        return false;
                    }

                    DateTime localEnd = endTime;
                    var endTicks = localEnd.Ticks;

                    var request = new ReportRequest(report.Id, report.KeyForServer);
                    request.ReportInterval = new DateRange(startTime, localEnd);
                    request.TimeoutMs = (int)TimeSpan.FromMinutes(10.0).TotalMilliseconds;
                    request.ShowFreshData = false;
                    request.ShowAdditionalFilter = true;
                    
                    List<Account> allAccounts = dataCache.axqg.axts?.aohq() ?? new List<Account>();
                    if (allAccounts.Any())
                    {
                        request.Params.Accounts = Account.GetAccountsNames(allAccounts);
                    }

                    // The date bounds are sent twice: as the request interval and again as ticks
                    // in the extra filter.
                    request.AdditionalFilterValue  = "<param name='login' type='3' value='' /><param name='InstrumentId' type='5' value='' /><param name='fromDate' type='2' value='" + Utils.abfk(startTime.Ticks) + "' /><param name='toDate' type='2' value='" + Utils.abfk(endTicks) + "' /><param name='OrderId' type='1' value='' />";

                    ReportResult reportTable = new ReportResult();
                    try
                    {
                        reportTable = dataCache.axqh.GetReport(request);
                    }
                    catch (Exception exception)
                    {
                        // A thread abort is not logged, but parsing still goes on with the empty
                        // result.
                        if (!(exception is ThreadAbortException))
                        {
                            Utils.abfs(exception, "BeginGetOrderBookFromReport");
                        }
                    }

                    if (reportTable == null)
                    {
                        return false;
                    }

                    foreach (ReportTable table2 in reportTable.rowTables)
                    {
                        try
                        {
                            for (int i = 0; i < table2.rows.Count; i++)
                            {
                                // Null rows are skipped without ending the loop.
                                if (!table2.rows[i].isNull)
                                {
                                    string accountID = table2.GetRowByName("order_book_account", i).sval;
                                    string symbol = table2.GetRowByName("order_book_symbol", i).sval;
                                    string orderID = table2.GetRowByName("order_book_orderid", i).sval;
                                    string route = table2.ContainsRow("order_book_route") ? table2.GetRowByName("order_book_route", i).sval : "";
                                    string name = table2.ContainsRow("order_book_modified_by") ? table2.GetRowByName("order_book_modified_by", i).sval : "";
                                    string str6 = table2.ContainsRow("order_book_event") ? table2.GetRowByName("order_book_event", i).sval : "";
                                    string instrType = table2.ContainsRow("order_book_symbol_type") ? table2.GetRowByName("order_book_symbol_type", i).sval : "";
                                    string bought = table2.ContainsRow("order_book_bought") ? table2.GetRowByName("order_book_bought", i).sval : "";
                                    string sold = table2.ContainsRow("order_book_sold") ? table2.GetRowByName("order_book_sold", i).sval : "";
                                    string Exchange = table2.ContainsRow("exchange") ? table2.GetRowByName("exchange", i).sval : "";
                                    double quantity = (double)table2.GetRowByName("order_book_quantity", i).oval;
                                    double price = (double)table2.GetRowByName("order_book_price", i).oval;
                                    double stop_price = (double) table2.GetRowByName("order_book_stop_price", i).oval;
                                    double disclosedQty = table2.GetRowByName("order_book_disclosed_qty", i).sval.toDouble();
                                    DateTime time = (DateTime) table2.GetRowByName("order_book_datetime", i).oval;
                                    // Only the first word of the side text is parsed; an empty
                                    // side throws and ends this table's rows.
                                    int buySell = OrderParser.aagx(table2.GetRowByName("order_book_side", i).sval.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries)[0]);
                                    int orderType = ReportConverter.aqgj(table2.GetRowByName("order_book_type", i).oval?.ToString());

                                    // Used as the time-in-force code when the report has no tif
                                    // column; the expiry then stays DateTime.MinValue.
                                    int t = 10011;
                                    DateTime expireAt = DateTime.MinValue;
                                    if (table2.ContainsRow("order_book_tif"))
                                    {
                                        int tif;
                                        (tif, expireAt) = OrderParser.aahb(table2.GetRowByName("order_book_tif", i).oval.ToString());

                                        t = tif;

                                    }

                                    ProductType productType = ProductType.General;
                                    if (table2.ContainsRow("tradingmode"))
                                    {
                                        Enum.TryParse((string)table2.GetRowByName("tradingmode", i).oval, out productType);
                                    }

                                    string externalId = "";
                                    if (table2.ContainsRow("external_order_id"))
                                    {
                                        externalId = (string)table2.GetRowByName("external_order_id", i).oval;
                                    }

                                    var oh = new OrderHistory(dataCache);
                                    if (table2.ContainsRow("description"))
                                    {
                                        oh.Description = (string)table2.GetRowByName("description", i).oval;
                                    }

                                    // Same two-step account lookup as for trades; an entry with no
                                    // matching account is built but never added.
                                    Account account = dataCache.axqk.ywYB(accountID);
                                    if (account == null)
                                    {
                                        account = dataCache.axqk.__nd72d2c88ce30dca61f0abe8c(accountID);
                                    }
                                    oh.Account = account;

                                    oh.TradableId = GetTradableId(table2, i);
                                    // The route is resolved here through axqj, while trades use
                                    // axqg.axsm.
                                    oh.RouteId = dataCache.axqj.fAQB(route)?.RouteId ?? -1;

                                    Instrument instrument = GetInstrument(oh.TradableId, oh.RouteId);
                                    oh.Instrument = instrument;
                                    oh.ProductType = productType;

                                    // The raw symbol is kept only when no instrument could be
                                    // matched.
                                    if (instrument == null)
                                    {
                                        oh.InstrumentStr = symbol;
                                    }
                                    if (oh.Account != null)
                                    {
                                        oh.OrderNumber = orderID;
                                        oh.TraderId = name;
                                        oh.Route = route;
                                        oh.Event = ReportConverter.aqgf(str6);
                                        oh.Price = price;
                                        oh.Quantity = quantity;
                                        oh.StopLimit = stop_price;
                                        oh.Date = time;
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
                                        // Each expiry part falls back to 0, and the put/call to
                                        // -1, when its column is there but not numeric.
                                        if (table2.ContainsRow("expday") && ! int.TryParse(table2.GetRowByName("expday", i).sval, out tmpExpDay))
                                        {
                                            tmpExpDay = 0;
                                        }
                                        if (table2.ContainsRow("expmonth") && ! int.TryParse(table2.GetRowByName("expmonth", i).sval, out tmpExpMonth))
                                        {
                                            tmpExpMonth = 0;
                                        }
                                        if (table2.ContainsRow("expyear") && ! int.TryParse(table2.GetRowByName("expyear", i).sval, out tmpExpYear))
                                        {
                                            tmpExpYear = 0;
                                        }
                                        if (table2.ContainsRow("derivativetype") && ! int.TryParse(table2.GetRowByName("derivativetype", i).sval, out tmpPutCall))
                                        {
                                            tmpPutCall = -1;
                                        }
                                        double strikePrice = table2.ContainsRow("strikeprice") ? table2.GetRowByName("strikeprice", i).sval.toDouble(true) : 0.0;

                                        oh.ExpDay = tmpExpDay;
                                        oh.ExpMonth = tmpExpMonth;
                                        oh.ExpYear = tmpExpYear;
                                        oh.StrikePrice = strikePrice;
                                        oh.PutCall = tmpPutCall;

                                        if ((table2.ContainsRow("leverage")) && short.TryParse(table2.GetRowByName("leverage", i).sval, out var leverage))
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
                // Oldest first, unlike trades.
                list.Sort((Comparison<OrderHistory>) ((x, y) => DateTime.Compare(x.Time, y.Time)));
                callback?.Invoke(list);
                callback?.Invoke(true);
                return list.Count > 0;
            }
            catch (Exception exception2)
            {
                if (!(exception2 is ThreadAbortException))
                {
                    Utils.abfs(exception2, "BeginGetOrderHistoryFromReport::Global");
                }
                return false;
            }
        }

        /// <summary>
        /// Returns null for an empty or non-numeric id; otherwise it tries an exact tradable id and
        /// route match, then the first instrument with that tradable id on any route.
        /// </summary>
        private Instrument GetInstrument(string tradableIdStr, int routeId)
        {
            Instrument instrument = null;
            if (! string.IsNullOrEmpty(tradableIdStr) && long.TryParse(tradableIdStr, out var tmp))
            {
                instrument = this.dataCache.Instruments.GetNonFixedInstrumentByTradableIdRouteId(tmp, routeId);
                if (instrument == null)
                {
                    instrument = this.dataCache.Instruments.GetNonFixedInstrumentsByTradableID(tradableIdStr).FirstOrDefault();
                }
            }
            return instrument;
        }

        /// <summary>
        /// Prefers the "tradableinstrument" column; without it, "tradableinstrumentid" must be
        /// there or the row throws.
        /// </summary>
        private string GetTradableId(ReportTable reportTable, int i)
        {
            string tradableIdStr;
            if (reportTable.ContainsRow("tradableinstrument"))
            {
                tradableIdStr = reportTable.GetRowByName("tradableinstrument", i).sval;
            }
            else
            {
                tradableIdStr = reportTable.GetRowByName("tradableinstrumentid", i).sval;
            }
            return tradableIdStr;
        }

        #region Omnibus reports
        /// <summary>
        /// Returns omnibus statistics keyed by omnibus name; any failure gives an empty or partial
        /// result, never null.
        /// </summary>
        public Dictionary<string, OmnibusStatistics> GetOmnibusStatistics(List<string> omnibusAccounts)
        {
            Dictionary<string, OmnibusStatistics> dictR = new Dictionary<string, OmnibusStatistics>();

            try
            {
                if (this.dataCache.axqh == null)
                {
                    return dictR;
                }

                AllowedReport report = this.FindReportByKey("_TECHNICALREPORTKEY_Omnibus accounts statistics");
                if (report == null)
                {
                    return dictR;
                }

                // The filter is built from a fixed value, not from omnibusAccounts.
                var request = new ReportRequest(report.Id, report.KeyForServer)
                {
                    TimeoutMs = (int)TimeSpan.FromMinutes(10.0).TotalMilliseconds,
                    AdditionalFilterValue = "<param name='omnibusIds' type='42' value='" + string.Join(",", new[]{404.ToString()}) + "' />",
                    ShowFreshData = false,
                    ShowAdditionalFilter = true
                };

                foreach (ReportTable table2 in this.dataCache.axqh.GetReport(request).rowTables)
                {
                    try
                    {
                        for (int i = 0; i < table2.rows.Count; i++)
                        {
                            if (!table2.rows[i].isNull)
                            {
                                string str = (string) table2.GetRowByName("omnibusname", i).oval;
                                // A repeated omnibus name overwrites the earlier row.
                                dictR[str] = new OmnibusStatistics
                                {
                                    apxl = str,
                                    apxm = (string)table2.GetRowByName("omnibuscurrency", i).oval,
                                    apxn = (int)table2.GetRowByName("orders_number", i).oval,
                                    apxo = (int) table2.GetRowByName("positions_number", i).oval
                                };
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return dictR;
            }
            catch (Exception exception)
            {
                Utils.abfs(exception, "GetOmnibusAccountsStatisticsReport");
            }
            return dictR;
        }

        /// <summary>
        /// Returns omnibus statements keyed by omnibus name; every missing cell defaults to 0.0, or
        /// empty text for the currency.
        /// </summary>
        public Dictionary<string, OmnibusStatement> GetOmnibusStatements(List<string> omnibusAccounts)
        {
            Dictionary<string, OmnibusStatement> dictR = new Dictionary<string, OmnibusStatement>();

            try
            {
                if (this.dataCache.axqh == null)
                {
                    return dictR;
                }

                AllowedReport report = this.FindReportByKey("_TECHNICALREPORTKEY_Omnibus account statement report");
                if (report == null)
                {
                    return dictR;
                }

                var request = new ReportRequest(report.Id, report.KeyForServer)
                {
                    TimeoutMs = (int) TimeSpan.FromMinutes(10.0).TotalMilliseconds,
                    AdditionalFilterValue = "<param name='omnibusIds' type='42' value='" + SecurityElement.Escape(string.Join(",", omnibusAccounts)) + "' />",
                    ShowFreshData = false,
                    ShowAdditionalFilter = true
                };

                foreach (ReportTable table2 in this.dataCache.axqh.GetReport(request).rowTables)
                {
                    try
                    {
                        for (int i = 0; i < table2.rows.Count; i++)
                        {
                            if (!table2.rows[i].isNull)
                            {
                                string str = (string)table2.GetRowByName("omnibusname", i).oval;

                                dictR[str] = new OmnibusStatement
                                {
                                    apxp = str,
                                    apxq = (double)(table2.GetRowByName("gi.balance", i)?.oval ?? 0.0),
                                    apxr = (double)(table2.GetRowByName("unsettled_cash", i)?.oval ?? 0.0),
                                    apxs = (double)(table2.GetRowByName("unsettled_loss", i)?.oval ?? 0.0),
                                    apxt = (double)(table2.GetRowByName("unsettled_profit", i)?.oval ?? 0.0),
                                    apxu = (double)(table2.GetRowByName("gi.available_funds", i)?.oval ?? 0.0),
                                    apxv = (double)(table2.GetRowByName("blockedbalance", i)?.oval ?? 0.0),
                                    apxw = (double)(table2.GetRowByName("cash_balance", i)?.oval ?? 0.0),
                                    apxx = (double)(table2.GetRowByName("opengrosspnl", i)?.oval ?? 0.0),
                                    apxy = (double)(table2.GetRowByName("gi.today_released_pnl", i)?.oval ?? 0.0),
                                    apxz = (string)(table2.GetRowByName("accountcurrency", i)?.oval ?? string.Empty)
                                };
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return dictR;
            }
            catch (Exception exception)
            {
                Utils.abfs(exception, "GetOmnibusAccountsStatisticsReport");
            }
            return dictR;
        }
        #endregion Omnibus reports
    }
}
