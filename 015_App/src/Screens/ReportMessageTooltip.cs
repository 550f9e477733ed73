/*
 * Turns a report message (name, numeric code and a table of key/value string rows) into the
 * header, body text, time and tooltip kind that a notice shows. The constructor and Localize both
 * run Build. Build walks an if/else-if chain over the message's flags, name and code, so exactly
 * one branch fills the texts, mostly by matching lower-cased row keys and translating values
 * through FormatRuleName. After the chain it rescans the rows for a time, formats it for the
 * session and stores a translated copy of the rows. TooltipType and TooltipDrawType derive the
 * kind from the header, the stored type and the error flag, while SimpleTooltip only returns the
 * values it was built with.
 */
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using ReportMessage = App.Messages2.DetailMessage;
using OffsetMode = App.MutualClosing.OffsetMode;

namespace Screens
{
    /// <summary>
    /// Every getter reads fields that Build fills, so Build must run before any getter is used; the
    /// constructor makes sure of that.
    /// </summary>
    public class ReportMessageTooltip : Resources.ITooltipData, Resources.IResourceItem
    {
        /// <summary>
        /// Translated copy of the message rows with the same shape, replaced at the end of each
        /// Build.
        /// </summary>
        private string[][] _data;
        private ReportMessage reportMessage;
        /// <summary>
        /// Set to true by the error-message branch and by reject or trading-disabled names. Build
        /// never sets it back to false, so once set it stays set across Localize.
        /// </summary>
        private bool isError;
        private string _header;
        private string _text;
        private string _time;
        /// <summary>
        /// Assigned only in the close-account branch, from the message Code; otherwise it keeps the
        /// enum's default value.
        /// </summary>
        private Resources.TooltipType type;

        public string[][] Data { get { return _data; } }

        /// <summary>The message the notice was built from (the main window opens its details).</summary>
        public ReportMessage ReportMessage { get { return reportMessage; } }

        public ReportMessageTooltip(ReportMessage reportMessage)
        {
            // Starting from empty strings lets the += branches and the IsNullOrEmpty time checks
            // work on blank values.
            _header = string.Empty;
            _text = string.Empty;
            _time = string.Empty;

            this.reportMessage = reportMessage;
            Build();
        }

        /// <summary>
        /// Branch order decides the outcome. For example, a name containing "informational message"
        /// is handled by that branch even if its code is one of the risk codes tested later. Most
        /// branches read Data[i][0] as the key and Data[i][1] as the value.
        /// </summary>
        private void Build()
        {
            string operationType = string.Empty;
            // Defaults to the translated "Market" word, so an order notice with no type row still
            // shows an order type.
            string sumText = Charting.Localization2.Translate("screen.ReportMessageTooltip.Market");
            string account = string.Empty;
            string instrumentType = string.Empty;
            string instrument = string.Empty;
            string currExchange = string.Empty;
            string amount = string.Empty;
            string price = string.Empty;
            string priceStop = string.Empty;
            string message = string.Empty;
            ProductType productType = default(ProductType);

            // Used as the header only by the close-account and the three-row risk-warning
            // branches.
            string operationTranslation = Charting.Localization2.Translate(reportMessage.Name);

            if (reportMessage.IsUrlLoginFailedTooltip)
            {
                foreach (var item in reportMessage.Data)
                {
                    // Each row becomes "key: value " with a trailing space. The header is left as
                    // it was.
                    _text += string.Format("{0}: {1} ", item[0], item[1]);
                }
            }
            else if (reportMessage.Name == "screen.CloseAccount.Tooltiper.Header")
            {
                _header = operationTranslation;
                _text = reportMessage.Data[0][0];
                // The only place the type field is set, by casting the numeric code straight to
                // the tooltip enum.
                type = (Resources.TooltipType)reportMessage.Code;
            }
            else if (reportMessage.Name.ToLower().Contains("informational message"))
            {
                // Takes the first row whose key matches without regard to case. If no row matches,
                // the text stays as it was.
                for (int i = 0; i < reportMessage.Data.Length; i++)
                {
                    if (reportMessage.Data[i][0].ToLower() == "informational message")
                    {
                        _text = FormatRuleName(reportMessage.Data[i][1]);
                        break;
                    }
                }
            }
            else if (reportMessage.Code == (int)OffsetMode.JnMessageType.TradesLimitHit
                || reportMessage.Code == (int)OffsetMode.JnMessageType.MaxIntradayLossHit
                || reportMessage.Code == (int)OffsetMode.JnMessageType.MaxPositionPerTradeHit
                || reportMessage.Code == (int)OffsetMode.JnMessageType.margin_call)
            {
                // Rows 0 and 1 are read as user and account. The body text from
                // GetTypeMessageAccordingTo is then appended, for example "User: u1\nAccount:
                // a1\n" followed by that body.
                _header = Charting.Localization2.Translate("AdditionalProperty.RiskRuleWarning.Header");

                _text += Charting.Localization2.Translate("AdditionalProperty.User") + ": " + reportMessage.Data[0][1] + "\n";
                _text += Charting.Localization2.Translate("AdditionalProperty.Account") + ": " + reportMessage.Data[1][1] + "\n";

                var body = GetTypeMessageAccordingTo(reportMessage.Code);
                _text += body;
            }
            else if (reportMessage.GetMessageType() == Messages.MessageType.ErrorMessage)
            {
                isError = true;
                try
                {
                    // Both rows are indexed before the length test runs. With fewer than two rows,
                    // or null data, the exception is caught and the text becomes the translated
                    // margin-call string. Example: "Rejected" and "X" give "Rejected Account: X",
                    // using the translated word for Account.
                    string status = FormatRuleName(reportMessage.Data[0][1]);
                    string statusMsg = FormatRuleName(reportMessage.Data[1][1]);
                    if (reportMessage.Data != null && reportMessage.Data.Length > 1)
                    {
                        _text = string.Format("{0} {1}: {2}", status, Charting.Localization2.Translate("screen.ReportMessageTooltip.Account"), statusMsg);
                    }
                }
                catch
                {
                    _text = Charting.Localization2.Translate("screen.ReportMessageTooltip.MarginCall");
                }
            }
            else if (reportMessage.Name.ToLower().Contains("account operation confirmation"))
            {
                // All rows are scanned, so a later row with the same key overwrites an earlier
                // one.
                for (int i = 0; i < reportMessage.Data.Length; i++)
                {
                    if (reportMessage.Data[i][0].ToLower() == "operation type")
                    {
                        operationType = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.sum")
                    {
                        sumText = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "account name")
                    {
                        account = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.time")
                    {
                        _time = FormatRuleName(reportMessage.Data[i][1]);
                    }
                }
                if (!string.IsNullOrEmpty(_time))
                {
                    _time = FormatDateTime(_time, Charting.AppContext.Instance.GetSettings());
                }
                // The word " at " is literal and not translated. Example: "Deposit 100 acc1 at "
                // followed by the formatted time; a missing field leaves an extra space.
                _text = operationType + " " + sumText + " " + account + " at " + _time;
            }
            else if (reportMessage.Name == "RiskRuleWarning.Header" && reportMessage.Data.Length >= 3)
            {
                _header = operationTranslation;
                _text = reportMessage.Data[2][1];
            }
            else
            {
                // A name containing "reject" is an error unless it also contains "partially". The
                // "Trading disabled" test is case-sensitive.
                if ((reportMessage.Name.ToLower().Contains("reject") && !reportMessage.Name.ToLower().Contains("partially")) || (reportMessage.Name.Contains("Trading disabled")))
                {
                    isError = true;
                }


                string tooltipHeader = reportMessage.Name;
                // Removes the first 8 characters, that is "Delayed" plus one separator, when the
                // name has more than 8 characters and differs from the English delayed-data
                // charging text. Example: "Delayed Order placed" becomes "Order placed".
                if (tooltipHeader.StartsWith("Delayed") && tooltipHeader.Length > 8 &&
                    tooltipHeader != Charting.Localization2.TranslateIn("AdditionalProperty.DelayedDataCharging", "en"))
                {
                    tooltipHeader = tooltipHeader.Substring(8);
                }
                _header = Charting.Localization2.Translate(tooltipHeader);
                // Set when an account-operation-amount row appears. It switches the body to the
                // short form and skips the lot conversion.
                bool bRTTradeNotificationBodyCase = false;

                for (int i = 0; i < reportMessage.Data.Length; i++)
                {
                    if (reportMessage.Data[i][0].ToLower() == "additionalproperty.operation" ||
                        reportMessage.Data[i][0].ToLower() == "operation type")
                    {
                        operationType = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.type" ||
                        reportMessage.Data[i][0].ToLower().Contains("order type"))
                    {
                        sumText = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.instrumenttype")
                    {
                        instrumentType = reportMessage.Data[i][1];
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.instrument" ||
                        reportMessage.Data[i][0].ToLower() == "additionalproperty.symbol")
                    {
                        instrument = FormatRuleName(reportMessage.Data[i][1]);
                        // FormatRuleName returning its input unchanged means no translation
                        // exists. The value is then looked up as a tradable route in the
                        // instrument cache, and the cached display name is used when one is found.
                        if (instrument == reportMessage.Data[i][1])
                        {
                            var tmpInstrumentInfo = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(reportMessage.Data[i][1], -1);

                            if (tmpInstrumentInfo != null)
                            {
                                instrument = CachedInstrument.RemoveBbgStrings(tmpInstrumentInfo.DisplayName);
                            }
                        }
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.exchangetrading")
                    {
                        currExchange = "(" + reportMessage.Data[i][1] + ")";
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.amount" ||
                        reportMessage.Data[i][0].ToLower() == "additionalproperty.quantity" ||
                        reportMessage.Data[i][0].ToLower() == "refused amount")
                    {
                        amount = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.accountoperationamount")
                    {
                        amount = FormatRuleName(reportMessage.Data[i][1]);
                        bRTTradeNotificationBodyCase = true;
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.price")
                    {
                        price = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "stop price")
                    {
                        priceStop = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.time" ||
                        reportMessage.Data[i][0].ToLower() == "date/time")
                    {
                        _time = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "order price")
                    {
                        price = FormatRuleName(reportMessage.Data[i][1]);
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.account")
                    {
                        account = reportMessage.Data[i][1];
                    }
                    else if (reportMessage.Data[i][0].ToLower() == "additionalproperty.message")
                    {
                        message = reportMessage.Data[i][1];
                    }
                    else if (reportMessage.Data[i][0] == "productType")
                    {
                        // Unlike the other keys this one is compared case-sensitively. Enum.Parse
                        // throws for an unknown name, and the exception leaves Build and the
                        // constructor.
                        productType = (ProductType)Enum.Parse(typeof(ProductType), reportMessage.Data[i][1]);
                    }
                }

                // Runs only when quantities are not shown in lots, the message is not an account
                // operation and the message has an instrument. Example: amount "2" with LotSize
                // 100 is formatted as a volume of 200.
                if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots && !bRTTradeNotificationBodyCase 
                    && reportMessage.Instrument != null)
                {
                    amount = Trading.Orders.LotLimits.FormatVolume(reportMessage.Instrument, Utils.ParseNumber(amount) * reportMessage.Instrument.LotSize, false, productType); // (the quantity text in units; the amount is the notice's number text)
                }

                // Plain stop orders show the stop price in place of the order price. "Stop Limit"
                // keeps the order price.
                if (sumText.ToLower().Contains("stop") && !sumText.ToLower().Contains("stop limit"))
                {
                    price = priceStop;
                }

                string timeStr = string.Empty;
                if (!string.IsNullOrEmpty(_time))
                {
                    _time = FormatDateTime(_time, Charting.AppContext.Instance.GetSettings());
                    timeStr = Charting.Localization2.Translate("screen.ReportMessageTooltip.CreatedAt");
                    // The checks run in this order, so a name containing both "modified" and
                    // "executed" gets the modified label. The default label is the created one.
                    if (reportMessage.Name.ToLower().Contains("modified"))
                        timeStr = Charting.Localization2.Translate("screen.ReportMessageTooltip.ModifiedAt");
                    else if (reportMessage.Name.ToLower().Contains("removed"))
                        timeStr = Charting.Localization2.Translate("screen.ReportMessageTooltip.RemovedAt");
                    else if (reportMessage.Name.ToLower().Contains("executed"))
                        timeStr = Charting.Localization2.Translate("screen.ReportMessageTooltip.FilledAt");
                    else if (bRTTradeNotificationBodyCase)
                        timeStr = Charting.Localization2.Translate("general.trading.at");

                    // Padding with spaces separates the label from the price before it and the
                    // time after it.
                    timeStr = " " + timeStr + " ";
                }

                if (reportMessage.Name.Contains("Trading disabled"))
                {
                    _text = message;
                }
                else
                {
                    _text = bRTTradeNotificationBodyCase
                        ? operationType + " " + amount + " " + account + " " + timeStr + _time
                        : operationType + " " + sumText + " " + instrumentType + " " + instrument + " " + currExchange + " " + amount + "@" + price + timeStr + _time;
                }
            }

            // Runs for every branch. The last matching row wins and is formatted again from its
            // raw value, which replaces any time a branch formatted earlier.
            for (int i = 0; i < reportMessage.Data.Length; i++)
            {
                if (reportMessage.Data[i][0].ToLower() == "additionalproperty.time" || 
                    reportMessage.Data[i][0].ToLower() == "date/time")
                {
                    _time = FormatRuleName(reportMessage.Data[i][1]);
                }
            }
            if (!string.IsNullOrEmpty(_time))
            {
                _time = FormatDateTime(_time, Charting.AppContext.Instance.GetSettings());
            }

            _data = UpdateData(reportMessage.Data);

        }

        /// <summary>
        /// Reads the third row's value for the two loss codes. Codes outside the four cases return
        /// an empty string.
        /// </summary>
        private string GetTypeMessageAccordingTo(int typeId)
        {
            var text = string.Empty;
            switch (typeId)
            {
                    case (int)OffsetMode.JnMessageType.MaxPositionPerTradeHit:
                    {
                        // The second space-separated token must be an integer, otherwise an empty
                        // string goes into the format. Example: "Loss 50 USD" gives "50".
                        var loss = reportMessage.Data[2][1].Split(' ');
                        int lossValue;
                        var profit = int.TryParse(loss[1], out lossValue) ? lossValue.ToString() : string.Empty;

                        text = string.Format(Charting.Localization2.Translate("AdditionalProperty.Position closed because the loss limit was reached"),
                        profit);
                        break;
                    }
                    case (int)OffsetMode.JnMessageType.MaxIntradayLossHit:
                    {
                        try
                        {
                            // parse the data
                            System.Text.RegularExpressions.Regex strLossLimitFormat = new System.Text.RegularExpressions.Regex(@"^Loss limit per trade was reached for Instrument ([\s\S]*), Trade qty ([\s\S]*), Stop loss price ([\s\S]*)\.$");
                            // Groups 1 to 3 capture instrument, quantity and stop-loss price. When
                            // the text does not match, text stays empty and the raw row value is
                            // used below.
                            System.Text.RegularExpressions.Match match = strLossLimitFormat.Match(reportMessage.Data[2][1]);
                            if (match.Success && match.Groups.Count == 4) // 4 is overall string plus instr, tradeqty & sl
                            {
                                text = string.Format(Charting.Localization2.Translate("AdditionalProperty.Loss limit per trade was reached"), match.Groups[1], match.Groups[2], match.Groups[3]);
                            }
                        }
                        catch { }

                        if (string.IsNullOrEmpty(text))
                        {
                            text = reportMessage.Data[2][1];
                        }
                        break;
                    }
                    case (int)OffsetMode.JnMessageType.TradesLimitHit:
                    case (int)OffsetMode.JnMessageType.margin_call:
                    {
                        // The enum value's description text is used as the translation key.
                        text = Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription((OffsetMode.JnMessageType)typeId));
                        break;
                    }
            }
            return text;
        }

        /// <summary>
        /// Builds a new jagged array of the same shape with each cell passed through
        /// FormatRuleName, leaving the input array unchanged. A null row throws.
        /// </summary>
        private string[][] UpdateData(string[][] data)
        {
            string[][] arr = new string[data.Length][];

            for (int i = 0; i < data.Length; i++)
            {
                arr[i] = new string[data[i].Length];

                for (int j = 0; j < arr[i].Length; j++)
                {
                    arr[i][j] = FormatRuleName(data[i][j]);
                }
            }

            return arr;
        }

        /// <summary>
        /// Public and static, so it can be called without an instance. Trailing semicolons are
        /// trimmed before parsing. Text that is not a number falls back to the current server UTC
        /// time. The result is converted to local time for the session and shown as a short date
        /// plus 24-hour time with milliseconds.
        /// </summary>
        public static string FormatDateTime(string date, TradeHistory.SessionSettings sess)
        {
            DateTime fDate;

            long _fDate;
            if (long.TryParse(date.TrimEnd(';'), out _fDate))
            {
                fDate = new DateTime(Utils.tomilliseconds(_fDate), DateTimeKind.Utc); // (wire milliseconds -> ticks)
            }
            else
            {
                fDate = Utils.ServerUtcTime;
            }

            fDate = sess.ToLocalTime(fDate, global::Charting.UserSession.Current.DCache);
            return fDate.ToShortDateString() + " " + fDate.ToString("HH:mm:ss.fff");
        }

        private string FormatRuleName(string stValue)
        {
            string value = Charting.Localization2.Translate("AdditionalProperty." + stValue);
            // A Translate result equal to the key means no entry was found. In that case the raw
            // value is translated instead. Example: "Buy" uses "AdditionalProperty.Buy" if that
            // key has text, otherwise Translate("Buy").
            return (value != "AdditionalProperty." + stValue) ? value : Charting.Localization2.Translate(stValue);
        }

        public string GetTime()
        {
            return _time;
        }

        public string GetHeader()
        {
            return _header;
        }

        public string GetText()
        {
            return _text;
        }

        public Resources.TooltipType TooltipType
        {
            get
            {
                // A header equal to the translated risk-warning header forces Warning, which
                // covers the three-row risk-warning branch whose header is built from that same
                // name.
                return (_header == Charting.Localization2.Translate("RiskRuleWarning.Header")) ? Resources.TooltipType.Warning : type;
            }
        }

        public Resources.TooltipType TooltipDrawType
        {
            get
            {
                // Information only when no error flag is set and the kind is not Warning, so
                // warnings are drawn as errors.
                return (!isError && TooltipType != Resources.TooltipType.Warning) ? Resources.TooltipType.Information : Resources.TooltipType.Error;
            }
        }

        /// <summary>
        /// Rebuilds from the stored message so the texts follow the current language. _text is
        /// reset first, so branches that append with += (login failure, risk rules) start from an
        /// empty body on each rebuild.
        /// </summary>
        public void Localize()
        {
            // _header and _time are not cleared here, so a branch that sets no header keeps the
            // header from the previous build.
            _text = string.Empty;
            Build();
        }
    }

    /// <summary>
    /// Holds fixed texts and one kind given at construction. Both kind properties return that same
    /// value.
    /// </summary>
    public class SimpleTooltip : Resources.ITooltipData, Resources.IResourceItem
    {
        private string _header;
        private string _text;
        private Resources.TooltipType _type;
        private object _tag;

        public SimpleTooltip(string header, string text, Resources.TooltipType type, object tag = null)
        {
            _header = header;
            _text = text;
            _type = type;
            _tag = tag;
        }

        public string GetHeader()
        {
            return _header;
        }

        public string GetText()
        {
            return _text;
        }

        public Resources.TooltipType TooltipType
        {
            get
            {
                return _type;
            }
        }

        public Resources.TooltipType TooltipDrawType
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Does nothing, so the texts stay in the language they were given in.
        /// </summary>
        public void Localize()
        {
        }
    }
}
