/*
 * Holds one row of the MAM account summary report and turns it into grid values and display text.
 * Rows come from two paths: LoadAccountSummaries runs the server report and fills each row column
 * by column through SetStatementValue, and FromOperationMessage builds a row from a single server
 * notification. SetStatementValue also resolves the Account, the Instrument and the currency
 * Asset. GetStatisticValue and FormatStatement use these to choose display names, price precision
 * and lot conversion, and fall back to the raw stored values when a lookup found nothing. Both
 * display methods read the shared lot setting from AppContext.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Trading.Orders;
using hv;
using hr;
using bn;
using bq;
using fz;
using fm;

namespace AccountSummary
{
    /// <summary>
    /// Container class for account report row data (MAM Account Report, etc.)
    /// </summary>
    class AccountOperationRow
    {
        /// <summary>
        /// Internal side codes kept in Side. SetStatementValue maps the string "Buy" to SideBuy and
        /// any other string to SideSell, and the display code treats any non-null side other than
        /// SideBuy as a sell.
        /// </summary>
        private const int SideBuy = 10000;
        private const int SideSell = 10001;

        /// <summary>
        /// Resolved only when the login is set through SetStatementValue. It is null when no
        /// session account has that login, and FromOperationMessage never sets it.
        /// </summary>
        private Account mAccount;
        /// <summary>
        /// Account object
        /// </summary>
        public Account Account
        {
            get { return mAccount; }
            private set { mAccount = value; }
        }

        private string mAccountLogin;
        /// <summary>
        /// Account login
        /// </summary>
        public string AccountLogin
        {
            get { return mAccountLogin; }
            private set { mAccountLogin = value; }
        }

        private string mInstrumentName;
        /// <summary>
        /// Instrument name
        /// </summary>
        public string InstrumentName
        {
            get { return mInstrumentName; }
            private set { mInstrumentName = value; }
        }

        /// <summary>
        /// DateTime.MinValue marks a row with no date; FormatStatement shows it as N/A.
        /// </summary>
        private DateTime mOperationDate;
        /// <summary>
        /// Date of operation
        /// </summary>
        public DateTime OperationDate
        {
            get { return mOperationDate; }
            private set { mOperationDate = value; }
        }

        private AccountOperationType mOperationType;
        /// <summary>
        /// Account operation type
        /// </summary>
        public AccountOperationType OperationType
        {
            get { return mOperationType; }
            private set { mOperationType = value; }
        }

        private long mOperationId;
        /// <summary>
        /// Account operation ID
        /// </summary>
        public long OperationId
        {
            get { return mOperationId; }
            private set { mOperationId = value; }
        }

        /// <summary>
        /// Null means the row has no side, which displays as an empty string; report rows get a
        /// side only when their operation type is Trading.
        /// </summary>
        private int? mSide;
        /// <summary>
        /// Operation side (buy/sell)
        /// </summary>
        public int? Side
        {
            get { return mSide; }
            private set { mSide = value; }
        }

        private double mAmount;
        /// <summary>
        /// Operation amount
        /// </summary>
        public double Amount
        {
            get { return mAmount; }
            private set { mAmount = value; }
        }

        /// <summary>
        /// A null price reads as 0 through GetStatisticValue but as an empty string through
        /// FormatStatement.
        /// </summary>
        private double? mOpenPrice;
        /// <summary>
        /// Deal open price
        /// </summary>
        public double? OpenPrice
        {
            get { return mOpenPrice; }
            private set { mOpenPrice = value; }
        }

        private double? mClosePrice;
        /// <summary>
        /// Deal close price
        /// </summary>
        public double? ClosePrice
        {
            get { return mClosePrice; }
            private set { mClosePrice = value; }
        }

        /// <summary>
        /// Stored as received. Both display methods multiply it by the instrument's LotSize unless
        /// lots are shown or no instrument is known.
        /// </summary>
        private double? mQuantity;
        /// <summary>
        /// Deal quantity
        /// </summary>
        public double? Quantity
        {
            get { return mQuantity; }
            private set { mQuantity = value; }
        }

        private string mCurrency;
        /// <summary>
        /// Currency code
        /// </summary>
        public string Currency
        {
            get { return mCurrency; }
            private set { mCurrency = value; }
        }

        /// <summary>
        /// Resolved from the tradable instrument ID. When present it supplies the display name,
        /// price formatting and lot size; when null the stored name and plain numbers are used.
        /// </summary>
        private Instrument mInstrument;

        /// <summary>
        /// Asset matching Currency, looked up only in SetStatementValue; when null the amount is
        /// shown with two decimals.
        /// </summary>
        private Asset mCurrencyAsset;

        private const String NA = "N/A";

        /// <summary>
        /// Returns value for transfer to grid (according to the statementChoice)
        /// </summary>
        /// <param name="accountStatisticChoice">Account statement choice</param>
        /// <returns>Value</returns>
        public Object GetStatisticValue(RequestKind accountStatisticChoice)
        {
            // Returns raw, typed values for the grid; FormatStatement turns some of them into
            // text. Kinds with no case here return an empty string.
            switch (accountStatisticChoice)
            {
                case RequestKind.Login:
                    // Prefers the resolved account's login and falls back to the stored text when
                    // no account was found.
                    return Account == null ? AccountLogin : Account.AccountLogin;
                case RequestKind.Instrument:
                    return mInstrument != null ? CachedInstrument.GetDisplayName(mInstrument.DisplayName) : InstrumentName ?? String.Empty;
                case RequestKind.OperationDate:
                    // MinValue is passed through unconverted so that FormatStatement can still
                    // recognise it as unset.
                    return OperationDate != DateTime.MinValue ? DateFormatter.ToDisplayTime(OperationDate) : DateTime.MinValue;
                case RequestKind.OperationType:
                    return Localizer.GetString(EnumLocalizer.GetKey<AccountOperationType>(OperationType));
                case RequestKind.DealId:
                    return OperationId;
                case RequestKind.DealSide:
                    // Only SideBuy is tested, so any other non-null code gets the sell label; a
                    // null side gives an empty string.
                    return Side != null ? (Side == SideBuy ? Localizer.GetString("general.trading." + BindingRules.GetSideName(SideBuy)) : Localizer.GetString("general.trading." + BindingRules.GetSideName(SideSell))) : string.Empty;
                case RequestKind.Amount:
                    return Amount;
                case RequestKind.OpenPrice:
                    // Unset prices become 0 so the grid always gets a number.
                    return OpenPrice ?? 0;
                case RequestKind.ClosePrice:
                    return ClosePrice ?? 0;
                case RequestKind.DealVolume:
                    if (Quantity == null)
                        return 0d;
                    // For example, a quantity of 2 with a lot size of 100000 gives 200000 when
                    // lots are off, and 2 when lots are on or the instrument is unknown.
                    return AppContext.Instance.ListService.UseLots || mInstrument == null ? Quantity.Value : Quantity.Value * mInstrument.LotSize;
                case RequestKind.Currency:
                    return Currency;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns a string for display in the reports
        /// </summary>
        /// <param name="statementChoice">Choice of account statistics</param>
        /// <returns>String representation</returns>
        public String FormatStatement(RequestKind statementChoice)
        {
            // The value is fetched for every kind, although the login, price and volume cases
            // below format straight from the fields.
            Object value = GetStatisticValue(statementChoice);
            switch (statementChoice)
            {
                case RequestKind.Login:
                    // Uses the stored login text, not the resolved account's login that
                    // GetStatisticValue prefers.
                    return this.AccountLogin;
                case RequestKind.Instrument:
                case RequestKind.OperationType:
                case RequestKind.DealSide:
                case RequestKind.Currency:
                    // The cast relies on GetStatisticValue yielding a string, or null for an unset
                    // currency, for each of these kinds.
                    return (string)value;
                case RequestKind.OperationDate:
                    // This assumes GetStatisticValue yields a DateTime on both of its branches;
                    // the MinValue sentinel becomes N/A.
                    return (DateTime)value != DateTime.MinValue ? ((DateTime)value).ToString() : NA;
                case RequestKind.OpenPrice:
                    if (OpenPrice == null)
                        return string.Empty;
                    // With a known instrument the price follows that instrument's precision;
                    // otherwise the double's default text is used.
                    return mInstrument == null ? OpenPrice.Value.ToString() : mInstrument.formatPrice(OpenPrice.Value, true);
                case RequestKind.ClosePrice:
                    if (ClosePrice == null)
                        return string.Empty;
                    return mInstrument == null ? ClosePrice.Value.ToString() : mInstrument.formatPrice(ClosePrice.Value, true);
                case RequestKind.Amount:
                    // Without a currency asset the amount gets two decimals with group separators,
                    // for example 1234.5 becomes "1,234.50" under a culture that uses commas.
                    return mCurrencyAsset != null ? mCurrencyAsset.formatPriceWithOutAssetCurrency((double)value) : ((double)value).ToString("N2");
                case RequestKind.DealId:
                    return value.ToString();
                case RequestKind.DealVolume:
                    if (Quantity == null)
                        return string.Empty;
                    // Applies the same lot conversion as GetStatisticValue before handing the
                    // number to the volume formatter together with the lot flag.
                    double q = AppContext.Instance.ListService.UseLots || mInstrument == null ? Quantity.Value : Quantity.Value * mInstrument.LotSize;
                    return LotLimits.FormatVolume(mInstrument, q, AppContext.Instance.ListService.UseLots, ProductType.General);
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Sets the statementChoice
        /// </summary>
        /// <param name="statementChoice">Choice of account statistics</param>
        /// <param name="value">Value to be set</param>
        public void SetStatementValue(RequestKind statementChoice, object value)
        {
            // Each case unboxes value to one exact type, so a value of another type throws
            // InvalidCastException. LoadAccountSummaries catches that per row. Kinds with no case
            // are ignored.
            switch (statementChoice)
            {
                case RequestKind.Login:
                    AccountLogin = (String)value;
                    // Resolving the account here lets GetStatisticValue show the session's login;
                    // the result is null when the login is unknown.
                    Account = AppContext.Instance.Session.Accounts.GetByLogin(AccountLogin);
                    break;
                case RequestKind.Instrument:
                    InstrumentName = (String)value;
                    break;
                case RequestKind.OperationDate:
                    OperationDate = (DateTime)value;
                    break;
                case RequestKind.OperationType:
                    // Accepts a boxed int or a numeric string. Any other value, or a string that
                    // does not parse, leaves the previous type, which is the enum default on a new
                    // row.
                    if (value is Int32)
                    {
                        OperationType = (AccountOperationType)(Int32)value;
                    }
                    else if (value is String)
                    {
                        var operationTypeStr = (string)value;
                        if (Int32.TryParse(operationTypeStr, out var operationTypeInt))
                            OperationType = (AccountOperationType)operationTypeInt;
                    }
                    break;
                case RequestKind.DealId:
                    // The value must be a boxed Int32; it is widened to the long ID.
                    OperationId = (Int32)value;
                    break;
                case RequestKind.DealSide:
                    var side = (String)value;
                    // Only the exact text "Buy" gives SideBuy; any other text, or null from a
                    // missing cell, gives SideSell.
                    Side = side == "Buy" ? SideBuy : SideSell;
                    break;
                case RequestKind.Amount:
                    Amount = (double)value;
                    break;
                case RequestKind.OpenPrice:
                    OpenPrice = (double)value;
                    break;
                case RequestKind.ClosePrice:
                    ClosePrice = (double)value;
                    break;
                case RequestKind.DealVolume:
                    double dealVolume = (double)value;
                    this.Quantity = dealVolume;
                    break;
                case RequestKind.Currency:
                    Currency = (String)value;
                    // Resolves the asset used for amount formatting; it stays null when the
                    // session has no data cache.
                    mCurrencyAsset = AppContext.Instance.Session.DCache?.GetAsset(Currency);
                    break;
                case RequestKind.TradableInstrumentID:
                    // Accepts an int, a long or a numeric string. Any other value, including null
                    // from a missing cell, leaves the instrument unresolved.
                    if (value is int || value is long)
                        mInstrument = GetInstrumentByID(Convert.ToInt64(value));
                    else if (value is string && long.TryParse((string)value, out long tradableId))
                        mInstrument = GetInstrumentByID(tradableId);
                    break;
            }
        }

        /// <summary>
        /// Gets report data over the specified period of time
        /// </summary>
        /// <param name="startTime">Open date</param>
        /// <param name="endTime">Closing date</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>List of rows</returns>
        public static List<AccountOperationRow> LoadAccountSummaries(DateTime startTime, DateTime endTime, CancellationToken token)
        {
            // Every early exit and every error returns a list rather than throwing. Cancellation
            // returns a new empty list, while an unexpected error returns the rows collected so
            // far.
            var rows = new List<AccountOperationRow>();
            try
            {
                DataCache2 dataCache = AppContext.Instance.Session?.DCache;
                if (dataCache == null || dataCache.analytics == null)
                    return rows;
                // The report must be among the user's allowed reports; if it is not, nothing is
                // requested.
                AllowedReport report = dataCache.allowedReports.FindByKey("_TECHNICALREPORTKEY_MAM account summary");
                if (report == null)
                    return rows;

                // Both bounds are converted to server time before they go into the date range and
                // the millisecond parameters.
                startTime = AppContext.Instance.ListService.ConvertToServerTime(startTime, dataCache, false);
                endTime = AppContext.Instance.ListService.ConvertToServerTime(endTime, dataCache, false);


                // The request allows up to 600000 ms, which is ten minutes, and passes the period
                // both as a date range and as fromDate/toDate Unix-millisecond parameters.
                ReportRequest query = new ReportRequest(report.Id, report.KeyForServer)
                {
                    QueryResolution = new DateRange(startTime, endTime),
                    TimeoutMillis = 600000,
                    onlyXlsFile = false,
                    isDev = true,
                    param = "<param name='login' type='3' value='' />" +
                    "<param name='fromDate' type='2' value='" + Utils.ToUnixMillis(startTime.Ticks) + "' />" +
                    "<param name='toDate' type='2' value='" + Utils.ToUnixMillis(endTime.Ticks) + "' />" +
                    "<param name='IsShowLots' type='6' value='true'/>"
                };

                // Checked before the blocking report call, so a cancelled load does not send the
                // request.
                if (token.IsCancellationRequested)
                    return new List<AccountOperationRow>();

                foreach (QuickTable singleReportResult in dataCache.analytics.GetReport(query).Tables)
                {
                    for (int i = 0; i < singleReportResult.Rows.Count; i++)
                    {
                        try
                        {
                            // Summary (total) rows are skipped so that only operations become
                            // rows.
                            if (!singleReportResult.Rows[i].IsSummary)
                            {
                                if (token.IsCancellationRequested)
                                    return new List<AccountOperationRow>();
                                var account = new AccountOperationRow();
                                account.SetStatementValue(RequestKind.Login, singleReportResult.GetCell("account_name", i).Value);
                                account.SetStatementValue(RequestKind.OperationDate, singleReportResult.GetCell("date", i).Value);
                                account.SetStatementValue(RequestKind.OperationType, singleReportResult.GetCell("operationtypeid", i).Value);
                                account.SetStatementValue(RequestKind.DealId, singleReportResult.GetCell("accountoperationid", i).Value);
                                account.SetStatementValue(RequestKind.Amount, singleReportResult.GetCell("amount", i).Value);
                                account.SetStatementValue(RequestKind.Currency, singleReportResult.GetCell("currency_name", i).Value);

                                // OperationType must be set before this test; the instrument,
                                // price, side and volume columns are read only for trading
                                // operations.
                                if (account.OperationType == AccountOperationType.Trading)
                                {
                                    account.SetStatementValue(RequestKind.Instrument, singleReportResult.GetCell("tradableinstrument_name", i).Value);
                                    // The tradable ID and side cells are read with
                                    // null-conditional access, so a missing cell yields null,
                                    // which SetStatementValue handles as shown above.
                                    account.SetStatementValue(RequestKind.TradableInstrumentID, singleReportResult.GetCell("tradableinstrumentid", i)?.Value);
                                    account.SetStatementValue(RequestKind.OpenPrice, singleReportResult.GetCell("open_price", i).Value);
                                    account.SetStatementValue(RequestKind.ClosePrice, singleReportResult.GetCell("close_price", i).Value);
                                    account.SetStatementValue(RequestKind.DealSide, singleReportResult.GetCell("side", i)?.Value);
                                    account.SetStatementValue(RequestKind.DealVolume, singleReportResult.GetCell("quantity", i).Value);
                                }

                                // The row is added only after every column has been set, so a row
                                // that throws midway is left out.
                                rows.Add(account);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are caught per row, so one bad row is logged and skipped
                            // while the remaining rows still load.
                            Utils.LogError(ex, "GetMamAccountSummaryReport");
                        }
                    }
                }

                return rows;
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, "GetMamAccountSummaryReport");
                return rows;
            }
        }

        /// <summary>
        /// Creates data from server's notification
        /// </summary>
        /// <param name="accOperMessage">AccountOperationMessage</param>
        public static AccountOperationRow FromOperationMessage(AccountOperationMessage accOperMessage)
        {
            // Fields are assigned directly, so the Account and the currency asset stay unresolved;
            // the login falls back to the stored text, and the amount is shown with two decimals.
            var account = new AccountOperationRow();
            Account acc = AppContext.Instance.Session.Accounts.GetById(accOperMessage.AccountID);
            if (acc != null)
                account.AccountLogin = acc.AccountLogin;
            if (accOperMessage.CreatedAt != null)
                account.OperationDate = accOperMessage.CreatedAt.Value;
            if (accOperMessage.Amount != null)
                account.Amount = accOperMessage.Amount.Value;
            account.OperationId = accOperMessage.OperationID;
            account.OperationType = (AccountOperationType)accOperMessage.OperationType;
            account.Currency = accOperMessage.Currency;
            // An empty ID or "-1" means there is no instrument; any other ID goes through the same
            // parsing as report rows.
            if (!string.IsNullOrEmpty(accOperMessage.TradableId) && accOperMessage.TradableId != "-1")
                account.SetStatementValue(RequestKind.TradableInstrumentID, accOperMessage.TradableId);
            account.OpenPrice = accOperMessage.OpenPrice;
            account.ClosePrice = accOperMessage.ClosePrice;
            account.Quantity = accOperMessage.Quantity;
            account.Side = accOperMessage.Side;

            return account;
        }

        /// <summary>
        /// Returns the first non-fixed instrument listed for the tradable ID, or null when none
        /// exists.
        /// </summary>
        private Instrument GetInstrumentByID(long tradableId)
        {
            List<Instrument> instrs = AppContext.Instance.Session.InstrumentService.GetNonFixedInstrumentsByTradableID(tradableId.ToString());
            if (instrs.Count > 0)
                return instrs[0];
            return null;
        }

        public override string ToString()
        {
            // The text form is the serializer's rendering of the row.
            return MessageSerializer.Serialize(this);
        }
    }
}
