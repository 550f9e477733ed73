/*
 * Keeps a log of application events in memory and in one text file per day, and reads those files
 * back. LogEntry holds one event: its type, source, action text, and a description parsed into
 * header/value properties. Its static helpers turn header/value rows into display text for
 * confirmation screens. EventLogger is a lazily created singleton: AddEntry keeps the entry in a
 * capped in-memory list, queues it in pendingWrites and raises EntryAdded. Flush writes the queue
 * as "->" lines to the day's file. LoadEntries reads those lines back through ParseEntry, which
 * relies on the same tag layout and name lists that GetStringFromEvent writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using App.Messages2;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using BarInterval = Trading.Orders.GroupKind;
using QuoteField = Trading.Orders.QuoteField;
using IdCallback = Trading.Orders.TextHandler;
using SimpleCallback = Trading.Orders.NotifyHandler;


namespace OrderTypes
{
    public partial class LogEntry
    {
        /// <summary>
        /// Set by the constructor from the shared counter, and overwritten by
        /// EventLogger.LoadEntries with a file-and-line id, so RemoveEntry matches whichever id was
        /// assigned last.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public const string HiddenMarker = "#hidden#";
        /// <summary>
        /// Ids come from a process-wide counter that is incremented atomically, so concurrent
        /// constructors hand out distinct ids.
        /// </summary>
        static int eventCounter;
        public QuoteField2 eventType;
        public DateTime dateTime;
        public String action;
        public string acc;
        /// <summary>
        /// Stored as an index into EventLogger.s_eventSources when written, and compared in
        /// GetCategory ahead of any text checks on the action.
        /// </summary>
        public QuoteField src;
        /// <summary>
        /// Filled by SetProperties from a ';'-separated description, read back by ToDisplayString,
        /// ToStorageString and ToPairs; the list is public, so callers may also add to it directly.
        /// </summary>
        public List<EntryProperty> Properties = new List<EntryProperty>();

        public const string RouteIdKey = "RouteId";
        public const string TradableIdKey = "TradableId";

        /// <summary>
        /// Создаёт объект 
        /// </summary>
        public LogEntry(DateTime dateTime, String action, String description, QuoteField2 eventType, QuoteField src)
            : this(dateTime, action, description, eventType)
        {
            // The chained constructor has already parsed the description by this point; src is set
            // afterwards because parsing does not depend on it.
            this.src = src;
        }

        public LogEntry(DateTime dateTime, String action, String description, QuoteField2 eventType, QuoteField src, string acc)
            : this(dateTime, action, description, eventType)
        {
            this.src = src;
            this.acc = acc;
        }

        private string id = "";
        /// <summary>
        /// Every constructor ends here, so each new entry takes the next counter value as its id
        /// before the properties are parsed.
        /// </summary>
        public LogEntry(DateTime dateTime, String action, String description, QuoteField2 eventType)
        {
            // Interlocked.Increment returns the incremented value, so the first entry in the
            // process gets id "1".
            id = Interlocked.Increment(ref eventCounter).ToString();

            this.dateTime = dateTime;
            this.action = action;
            this.eventType = eventType;
            SetProperties(description);
        }

        /// <summary>
        /// Default event
        /// </summary>
        public LogEntry()
            : this(Utils.ServerUtcTime, "", "", QuoteField2.Information)
        {
        }

        /// <summary>
        /// Returns the localized label for the entry's type; any type value not listed in the
        /// switch returns null, so callers must allow for that.
        /// </summary>
        public string GetEventTypeName()
        {
            switch (eventType)
            {
                case QuoteField2.None:
                    return Localization2.Translate("panel.EventLog.eventType.none");
                case QuoteField2.Information:
                    return Localization2.Translate("panel.EventLog.eventType.info");
                case QuoteField2.Exception:
                    return Localization2.Translate("panel.EventLog.eventType.exception");
                case QuoteField2.Trading:
                    return Localization2.Translate("panel.EventLog.eventType.trading");
                case QuoteField2.System:
                    return Localization2.Translate("panel.EventLog.eventType.system");
                case QuoteField2.Updater:
                    return Localization2.Translate("panel.EventLog.eventType.updater");
                case QuoteField2.Alerts:
                    return Localization2.Translate("panel.EventLog.eventType.alerts");
                default:
                    return null;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins: source values come first, then
        /// refusal wording in the action, then fill, create, modify and remove wording, then the
        /// type. For example, an action "Order partially rejected" skips the error branch, matches
        /// none of the later words, and gives COMMENT for a Trading entry or INFO otherwise, while
        /// "Partially filled" gives FILL.
        /// </summary>
        public BarInterval GetCategory()
        {
            // Matching is done on a lower-cased copy, so "Filled" and "filled" fall into the same
            // category; a null action throws here.
            string actionStr = action.ToLower();

            if (src == QuoteField.RiskRuleWarning)
            {
                return BarInterval.EXPIRY;
            }
            if (src == QuoteField.MarginCall)
            {
                return BarInterval.CLOSEOUT;
            }
            if (src == QuoteField.AutoCloseout)
            {
                return BarInterval.COMMENT;
            }
            // A "reject" counts as an error only when "partially" is absent, but "refuse" and
            // "trading disabled" count whatever else the action says.
            if (src == QuoteField.Refused
                || actionStr.Contains("refuse")
                || ((actionStr.Contains("reject") && !actionStr.Contains("partially")) || actionStr.Contains("trading disabled")))
            {
                return BarInterval.ERROR;
            }
            if (actionStr.Contains("fill"))
            {
                return BarInterval.FILL;
            }
            if (actionStr.Contains("create"))
            {
                return BarInterval.NEW_ORDER;
            }
            if (actionStr.Contains("modif"))
            {
                return BarInterval.CHANGED_ORDER;
            }
            if (actionStr.Contains("remove"))
            {
                return BarInterval.CANCEL_ORDER;
            }
            // Reached only when the action has none of the keywords above, so trading entries
            // without a recognised verb are still set apart from plain information.
            if (eventType == QuoteField2.Trading)
            {
                return BarInterval.COMMENT;
            }
            return BarInterval.INFO;
        }

        /// <summary>
        /// Sets description string
        /// </summary>
        public void SetProperties(String mes)
        {
            // Parsing replaces earlier properties, so calling this twice does not merge
            // descriptions; a null or empty text leaves the list empty.
            Properties.Clear();
            if (string.IsNullOrEmpty(mes)) return;

            // Empty segments from ";;" or a trailing ';' are dropped here, and whitespace-only
            // segments are skipped below. For example, "Price: 1.25;Note" gives two properties:
            // "Price" (or its prefixed key) with "1.25", and "Note" with an empty value.
            string[] headerandValue = mes.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < headerandValue.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(headerandValue[i]))
                {
                    EntryProperty info = new EntryProperty();

                    info.Header = "";
                    info.Value = "";

                    // Only the first ':' separates header from value, so a value such as a time
                    // with its own colons stays whole.
                    int splitter = headerandValue[i].IndexOf(":");

                    if (splitter != -1)
                    {
                        string headerKey = headerandValue[i].Substring(0, splitter).Trim();
                        // A header gets the "AdditionalProperty." prefix only when the
                        // localization table knows the prefixed key; otherwise the plain trimmed
                        // header is kept.
                        string TM_header = headerKey.StartsWith("AdditionalProperty") ? headerKey : "AdditionalProperty." + headerKey;
                        info.Header = Localization2.HasKey(TM_header) ? TM_header : headerKey;

                        info.Value = headerandValue[i].Substring(splitter + 1).Trim();
                    }
                    else
                    {
                        // Without a colon the whole untrimmed segment becomes the header and the
                        // value stays "".
                        info.Header = headerandValue[i];
                    }

                    // These checks compare the header after prefixing, so a date property is
                    // converted only when its prefixed key exists in the localization table or the
                    // text already carried the prefix.
                    if (info.Header == "AdditionalProperty.Time" || info.Header == "AdditionalProperty.DateTime" || info.Header == "AdditionalProperty.SettleDate")
                    {
                        DateTime dateTime;

                        long millis;
                        // A numeric value is passed through Utils.tomilliseconds and used as the
                        // ticks of a UTC DateTime. Text that parses as a date is kept, but its
                        // kind is relabelled as UTC without shifting the clock. Anything else
                        // stays a string.
                        if (long.TryParse(info.Value.ToString().TrimEnd(';'), out millis))
                        {
                            dateTime = new DateTime(Utils.tomilliseconds(millis), DateTimeKind.Utc);
                            info.Value = dateTime;
                        }
                        else if (DateTime.TryParse(info.Value.ToString().TrimEnd(';'), out dateTime))
                        {
                            dateTime = new DateTime(dateTime.Ticks, DateTimeKind.Utc);
                            info.Value = dateTime;
                        }
                    }
                    Properties.Add(info);
                }
            }
        }

        /// <summary>
        /// Scans two-cell rows for the TradableId and RouteId keys, with later rows overwriting
        /// earlier ones. The instrument cache is queried only when both are present and the route
        /// id parses. Rows of any other length are ignored.
        /// </summary>
        public static IInstrument FindInstrument(string[][] data)
        {
            IInstrument instrument = null;
            if (data == null || data.Length == 0)
            {
                return null;
            }

            string tradableId = string.Empty;
            int routeId = -1;
            foreach (string[] row in data)
            {
                if (row.Length == 2)
                {
                    if (row[0] == TradableIdKey)
                    {
                        tradableId = row[1];
                    }
                    else if (row[0] == RouteIdKey)
                    {
                        // A route id that is not an integer is treated as absent, and so is a
                        // literal "-1".
                        routeId = int.TryParse(row[1], out var parsedRouteId) ? parsedRouteId : -1;
                    }
                }
            }

            if (!string.IsNullOrEmpty(tradableId) && routeId != -1)
            {
                instrument = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByTradableRoute(tradableId, routeId);
            }
            return instrument;
        }

        /// <summary>
        /// Returns zero, one or two strings: the display header with a trailing ':' and, when the
        /// row has a second cell, the display value. For example, a one-cell row gives just the
        /// header.
        /// </summary>
        public static IList<string> FormatRow(string[] row, IInstrument instrument)
        {
            string info = row.Length > 0 ? row[0] : string.Empty;
            string val = row.Length > 1 ? row[1] : string.Empty;

            var list = new List<string>();

            if (row.Length > 0)
            {
                if (instrument != null)
                {
                    // Once an instrument has been resolved, the raw id rows are dropped from
                    // display, because the instrument itself identifies the trade.
                    if (row[0] == TradableIdKey || row[0] == RouteIdKey)
                    {
                        return list;
                    }
                }

                if (info == "AdditionalProperty.SettleDate")
                {
                    // Forward instruments show the settle date under the separate
                    // "AdditionalProperty.SettleDateForward" key.
                    if (instrument != null && instrument.InstrType == InstrumentTypeEnum.FORWARD)
                    {
                        info = Localization2.Translate($"{info}Forward");
                    }
                }

                // No session settings or cache are passed, so Display skips date conversion and
                // lot-size scaling here. Its hide result is not used, so hidden headers still
                // produce a row.
                Display(instrument, ref info, ref val);
                list.Add(info + ":");
            }

            if (row.Length > 1)
            {
                list.Add(val);
            }

            return list;
        }

        /// <summary>
        /// Rewrites the value cell of recognised rows in place, so the caller's array is changed.
        /// Any exception outside the TIF branch, such as an unknown productType name in Enum.Parse
        /// or a row with fewer than two cells, is logged once and ends formatting for the remaining
        /// rows.
        /// </summary>
        public static void FormatConfirmationData(string[][] data, ClientSettings sesSettings, IInstrument reportIns)
        {
            try
            {
                ProductType productType = ProductType.General;
                // The product type is read only when product types are shown, and the first
                // "productType" row wins; it later selects the volume format for amounts.
                if (Utils.ShowProductType)
                {
                    foreach (string[] row in data)
                    {
                        if (row[0] == "productType")
                        {
                            productType = (ProductType)Enum.Parse(typeof(ProductType), row[1]);
                            break;
                        }
                    }
                }

                for (int i = 0; i < data.Length; i++)
                {
                    string key = data[i][0];
                    // Hidden rows are skipped, not removed, so they stay in the array with their
                    // raw values.
                    if (Localization2.TranslateIn("AdditionalProperty." + key, "en") == HiddenMarker
                        || Localization2.IsHiddenLocale(key)
                        || Localization2.IsHiddenLocale("properties." + key))
                    {
                        continue;
                    }

                    // A timestamp is read as a number through Utils.tomilliseconds, or as date
                    // text. If neither parse succeeds it falls back to the current server UTC
                    // time, then is converted to the session's local time.
                    if (key == "AdditionalProperty.Time" || key == "AdditionalProperty.SettleDate" || key == "Date/Time" || key == "AdditionalProperty.DateTime")
                    {
                        DateTime time;
                        long millis;
                        if (long.TryParse(data[i][1].TrimEnd(';'), out millis))
                        {
                            time = new DateTime(Utils.tomilliseconds(millis), DateTimeKind.Utc);
                        }
                        else if (!DateTime.TryParse(data[i][1].TrimEnd(';'), out time))
                        {
                            time = Utils.ServerUtcTime;
                        }

                        time = sesSettings.ToLocalTime(time, TradeApplication.Instance.TradeManager.DCache);
                        if (key == "AdditionalProperty.SettleDate")
                        {
                            // Settle dates are shown as a date only, while the other time keys
                            // also get hours to milliseconds.
                            data[i][1] = time.ToShortDateString();
                        }
                        else
                        {
                            data[i][1] = time.ToShortDateString() + " " + time.ToString("HH:mm:ss.fff");
                        }
                    }
                    else if (key == "AdditionalProperty.Open date")
                    {
                        // The open date accepts only the numeric form; any other text is replaced
                        // by the current server time before local conversion.
                        DateTime openDate;
                        long millis;
                        if (long.TryParse(data[i][1].TrimEnd(';'), out millis))
                        {
                            openDate = new DateTime(Utils.tomilliseconds(millis), DateTimeKind.Utc);
                        }
                        else
                        {
                            openDate = Utils.ServerUtcTime;
                        }

                        openDate = sesSettings.ToLocalTime(openDate, TradeApplication.Instance.TradeManager.DCache);
                        data[i][1] = openDate.ToString();
                    }
                    else if (key == "AdditionalProperty.Amount" || key == "AdditionalProperty.Refused Amount" || key == "AdditionalProperty.Amount filled")
                    {
                        double amount = Utils.ParseNumber(data[i][1]);
                        // With the session disabled, the amount is treated as lots and multiplied
                        // by the instrument's lot size. For example, 2 lots with a lot size of
                        // 1000 becomes 2000.
                        if (reportIns != null && !TradeApplication.Instance.Session.IsEnabled)
                        {
                            amount *= reportIns.LotSize;
                        }

                        // && binds tighter than ||, so the raw number is printed when there is no
                        // instrument or when a non-zero lot step does not divide the amount. For
                        // example, 1.005 with step 0.01 leaves remainder 0.005 and prints as is.
                        // 2.5 with step 0.5 leaves 0 and goes to FormatVolume, as does any amount
                        // when the step is zero.
                        if (reportIns == null || reportIns.LotStep != decimal.Zero && (decimal)amount % reportIns.LotStep != decimal.Zero)
                        {
                            data[i][1] = amount.ToString();
                        }
                        else
                        {
                            data[i][1] = Trading.Orders.LotLimits.FormatVolume(reportIns, amount, TradeApplication.Instance.Session.IsEnabled, productType);
                        }
                    }
                    else if (key == "AdditionalProperty.TIF" || key == "AdditionalProperty.tif")
                    {
                        try
                        {
                            string[] parts = data[i][1].Split(' ');
                            if (parts.Length > 1 && parts[0] == Localization2.Translate("property.GTD"))
                            {
                                // With four or more words, as in "GTD x dd.MM.yyyy HH:mm", the
                                // third and fourth words form the expiry. With fewer, only the
                                // second word is tried, and that fails the exact format unless it
                                // holds both parts.
                                string expiry = parts.Length >= 4 ? parts[2] + " " + parts[3] : parts[1];

                                DateTime expiryTime;
                                if (DateTime.TryParseExact(expiry, "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiryTime))
                                {
                                    // This branch converts through the application session rather
                                    // than sesSettings. The rewritten value keeps only the first
                                    // word and the local expiry, so any words in between are
                                    // dropped. Parse failures and exceptions leave the value
                                    // untouched.
                                    DateTime localExpiry = TradeApplication.Instance.Session.ToLocalTime(expiryTime, TradeApplication.Instance.TradeManager.DCache);
                                    data[i][1] = parts[0] + " " + localExpiry.ToString("dd.MM.yyyy HH:mm");
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "ConfirmationScreen::Populate");
            }
        }

        /// <summary>
        /// Builds "header:value; header; ..." from the properties after each one passes through
        /// Display, dropping the trailing "; ". For example, Price "1.25" and Note "" give
        /// "Price:1.25; Note" after translation.
        /// </summary>
        public string ToDisplayString(ClientSettings sessionSettings, DataCache2 dataCache)
        {
            StringBuilder sb = new StringBuilder();
            IInstrument instrument = null;
            if (dataCache != null)
            {
                // ToPairs calls ToString on every property value, so this path requires no
                // property to hold a null Value.
                instrument = FindInstrument(ToPairs());
            }

            foreach (var pair in Properties)
            {
                string header = pair.Header;
                string val = pair.Value != null ? pair.Value.ToString() : string.Empty;

                bool hide;
                // Matching Display's rule in FormatRow, the raw id properties are hidden once they
                // have resolved to an instrument.
                if (instrument != null && (header == TradableIdKey || header == RouteIdKey))
                {
                    hide = true;
                }
                else
                {
                    // The original Value object goes to Display as well as its text, so DateTime
                    // values can be converted to session local time there.
                    hide = Display(instrument, ref header, ref val, sessionSettings, dataCache, pair.Value);
                }

                if (hide)
                {
                    continue;
                }

                if (!String.IsNullOrEmpty(val))
                {
                    sb.Append(header + ":" + val + "; ");
                }
                else
                {
                    sb.Append(header + "; ");
                }
            }
            if (sb.Length >= 2 && sb[sb.Length - 2] == ';')
            {
                // if last char is ';' need remove it.
                sb.Length = sb.Length - 2;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rewrites header and value for display, in place, and returns true when the header is
        /// hidden by localization. The steps run in order: date values to local time, amounts to
        /// units, product type names, instrument names, then translation of the header and of the
        /// value.
        /// </summary>
        private static bool Display(IInstrument ins, ref string header, ref string val, ClientSettings sessionSettings = null, DataCache2 dataCache = null, object value = null)
        {
            // Conversion needs both the settings and the cache, so callers that pass neither, such
            // as FormatRow, get the value text unchanged.
            if (value != null && sessionSettings != null && dataCache != null && value is DateTime)
            {
                DateTime dt = (DateTime)value;
                dt = sessionSettings.ToLocalTime(dt, dataCache);
                if (header == "AdditionalProperty.SettleDate")
                {
                    val = $"{dt.ToShortDateString()}";
                }
                else
                {
                    val = $"{dt.ToShortDateString()} {dt.ToString("HH:mm:ss.fff")}";
                }
            }

            if (header == "AdditionalProperty.Amount" || header == "Quantity")
            {
                if (sessionSettings != null && !sessionSettings.IsEnabled)
                {
                    try
                    {
                        if (ins != null)
                        {
                            double amount = Utils.ParseNumber(val.ToString());
                            // A zero amount is left as is; other amounts are multiplied by the lot
                            // size and printed through decimal. Parse or instrument failures leave
                            // the text unchanged.
                            if (amount != 0)
                                val = ((decimal)(amount * ins.LotSize)).ToString();
                        }
                    }
                    catch { }
                }
            }

            // Contains rather than equality, so any header with "productType" in it is converted
            // when its value names a ProductType member.
            if (header.Contains("productType") && Enum.TryParse(val, out ProductType productTypeVal))
            {
                val = Trading.Orders.CachedInstrument.GetProductTypeName(ins, productTypeVal);
            }

            if (header == "AdditionalProperty.Instrument" || header == "AdditionalProperty.Symbol")
            {
                try
                {
                    if (ins != null)
                    {
                        val = Trading.Orders.CachedInstrument.RemoveSlash(ins.DisplayName);
                    }
                }
                catch { }
            }

            bool hide = false;
            // Both the prefixed and the plain header must be visible; a header hidden under either
            // name skips translation and is reported hidden.
            if (!Localization2.IsHiddenLocale("AdditionalProperty." + header) && !Localization2.IsHiddenLocale(header))
            {
                // The prefixed lookup counts as a hit only when it returns something other than
                // the key itself; otherwise the plain header is tried, and if that key is also
                // missing, known phrases inside the header are translated piece by piece.
                string translated = Localization2.Translate("AdditionalProperty." + header);
                if (translated != "AdditionalProperty." + header)
                {
                    header = translated;
                }
                else if (Localization2.HasKey(header))
                {
                    header = Localization2.Translate(header);
                }
                else
                {
                    header = TranslateInner(header, "AdditionalProperty.Can't close entry", "AdditionalProperty.Can't close entry", "AdditionalProperty.Can't close entry".Length);
                    header = TranslateTrailing(header, "AdditionalProperty.no such position, no such order.");
                    header = TranslateLeading(header, "AdditionalProperty.Market price", "AdditionalProperty.Market price", " ");
                    header = TranslateInner(header, "AdditionalProperty.is out of range", "AdditionalProperty.is out of range", "AdditionalProperty.is out of range".Length);
                    header = TranslateLeading(header, "AdditionalProperty.Remove SL for", "AdditionalProperty.Remove SL for", "");
                    // For this phrase the skip of 40 equals the marker's length, so exactly the
                    // marker text is replaced by its translation.
                    header = TranslateInner(header, "because wrong price for Stop limit order", "AdditionalProperty.because wrong price for Stop limit order", 40);
                    header = TranslateLeading(header, "AdditionalProperty.Not enoght margin to create Order", "AdditionalProperty.Not enoght margin to create Order", "");
                    header = TranslateInner(header, "AdditionalProperty.because Not enoght margin to create Order", "AdditionalProperty.because Not enoght margin to create Order", 41);
                    header = TranslateInner(header, "AdditionalProperty.Buy", "AdditionalProperty.Buy", 3);
                    header = TranslateInner(header, "AdditionalProperty.Price", "AdditionalProperty.Price", 5);
                    header = TranslateLeading(header, "Order [", "AdditionalProperty.Order", "");
                    header = TranslateInner(header, "AdditionalProperty.already in processing", "AdditionalProperty.already in processing", 21);
                }
                // The value goes through translation even for headers that were left untranslated.
                val = Localization2.TranslateKey(val);
            }
            else
            {
                hide = true;
            }

            return hide;
        }

        /// <summary>
        /// When the header starts with prefix and the key exists, the translation is placed before
        /// the header. TrimStart with a char array strips leading characters that appear anywhere
        /// in key, not the exact key text.
        /// </summary>
        private static string TranslateLeading(string header, string prefix, string key, string separator)
        {
            if (header.StartsWith(prefix) && Localization2.HasKey(key))
            {
                return Localization2.Translate(key) + separator + header.TrimStart(key.ToCharArray());
            }
            return header;
        }

        /// <summary>
        /// Same pattern at the end of the header; TrimEnd with the key's characters removes
        /// trailing characters from that character set.
        /// </summary>
        private static string TranslateTrailing(string header, string key)
        {
            if (header.EndsWith(key) && Localization2.HasKey(key))
            {
                return header.TrimEnd(key.ToCharArray()) + Localization2.Translate(key);
            }
            return header;
        }

        /// <summary>
        /// Replaces text at the first occurrence of marker: the translation is inserted there and
        /// skip characters of the original header are dropped from that point. The marker and key
        /// may differ, as in the "because wrong price" call.
        /// </summary>
        private static string TranslateInner(string header, string marker, string key, int skip)
        {
            if (header.Contains(marker) && Localization2.HasKey(key))
            {
                int index = header.IndexOf(marker);
                return header.Substring(0, index) + Localization2.Translate(key) + header.Substring(index + skip);
            }
            return header;
        }

        /// <summary>
        /// Produces the description text written inside the &lt;mes&gt; tag, in the form that
        /// SetProperties splits back on ';' and the first ':'. A header with an empty value is
        /// appended bare, with no ':' and no "; ", so it runs into the following header when read
        /// back.
        /// </summary>
        public string ToStorageString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var pair in Properties)
            {

                // The "AdditionalProperty." prefix is stripped on save and added again on load
                // only where a localization key exists.
                string note = pair.Header.Replace("AdditionalProperty.", string.Empty);
                string val;
                if (pair.Value != null)
                {
                    // DateTime values use the fixed "dd.MM.yyyy HH:mm:ss.fff" form, whatever the
                    // current culture.
                    if (pair.Value is DateTime dateTime)
                    {
                        val = dateTime.ToString("dd.MM.yyyy HH:mm:ss.fff");
                    }
                    else
                    {
                        val = pair.Value.ToString().Replace("AdditionalProperty.", string.Empty);
                    }
                }
                else
                {
                    val = string.Empty;
                }
                if (!String.IsNullOrEmpty(val))
                {
                    sb.Append(note + ":" + val + "; ");
                }
                else
                {
                    sb.Append(note);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts properties into the two-cell rows used by FindInstrument and Display; each
        /// value is turned to text with ToString, so a null Value throws.
        /// </summary>
        public string[][] ToPairs()
        {
            string[][] data = new string[Properties.Count][];
            for (int i = 0; i < Properties.Count; i++)
            {
                data[i] = new string[] { Properties[i].Header, Properties[i].Value.ToString() };
            }
            return data;
        }
    }

    /// <summary>
    /// Sixteen color slots, each starting as Color.Empty until assigned.
    /// </summary>
    public class ColorScheme
    {
        public System.Drawing.Color Slot1Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot2Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot3Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot4Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot5Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot6Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot7Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot8Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot9Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot10Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot11Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot12Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot13Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot14Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot15Color = System.Drawing.Color.Empty;
        public System.Drawing.Color Slot16Color = System.Drawing.Color.Empty;
    }

    /// <summary>
    /// Header is the property key, possibly prefixed with "AdditionalProperty."; Value is a string,
    /// or a DateTime after SetProperties has converted a time header.
    /// </summary>
    public class EntryProperty
    {
        public string Header;
        public object Value;

        public EntryProperty(string Header, string Value)
            : this()
        {
            this.Header = Header;
            this.Value = Value;
        }

        public EntryProperty()
        {
        }
    }

    public partial class EventLogger
    {
        /// <summary>
        /// Created on first access by Instance and kept for the life of the process.
        /// </summary>
        private static EventLogger instance;
        private List<LogEntry> events;
        private const char SEPARATOR_SIGN = '#';
        public const string DateFormat = "dd.MM.yyyy";
        public const string FileDateFormat = "yyyy-MM-dd";
        public const string TimestampFormat = "dd.MM.yyyy HH:mm:ss.fff";
        public const string datetimeFormat2 = "dd.MM.yyyy HH:mm:ss";

        public const string MessageOpenTag = "<mes>";
        public const string MessageCloseTag = "</mes>";
        public const string ActionOpenTag = "<act>";
        public const string ActionCloseTag = "</act>";
        public const string TypeOpenTag = "<typ>";
        public const string TypeCloseTag = "</typ>";
        public const string tagIdStart = "<id>";
        public const string IdCloseTag = "</id>";
        public const string SourceOpenTag = "<src>";
        public const string tagSourceEnd = "</src>";

        /// <summary>
        /// The most recent entry of Trading type passed to AddEntry, reset to null by Clear.
        /// </summary>
        public LogEntry lastTradingEvent;
        /// <summary>
        /// Flush sets this flag and AddEntry resets it after flushing itself. After a direct call
        /// to Flush, such as the one in AddEntryAndFlush, the next AddEntry leaves its entry queued
        /// rather than writing it.
        /// </summary>
        private bool isAppendText;
        private string logMonitorEmail;

        public static EventLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventLogger();
                }
                return instance;
            }
        }

        private readonly object @lock = new object();




        public List<LogEntry> pendingWrites = new List<LogEntry>();


        private EventLogger()
        {
            events = new List<LogEntry>();
        }
        /// <summary>
        /// Добавляет текст в лог
        /// </summary>
        public void AddEntry(LogEntry ev)
        {
            // The last trading event is recorded even when entries are not kept in memory.
            if (ev.eventType == QuoteField2.Trading)
            {
                lastTradingEvent = ev;
            }

            // When Utils.IsScaled is set, the entry skips the in-memory list but is still queued
            // for the file and announced.
            if (!Utils.IsScaled)
            {
                lock (@lock)
                {
                    // The list trims in blocks rather than one entry at a time. At 1101 entries,
                    // the oldest 100 are removed and the new one is added, leaving 1002.
                    if (events.Count > 1100)
                    {
                        events.RemoveRange(0, 100);
                    }
                    events.Add(ev);
                }
            }
            lock (pendingWrites)
            {
                pendingWrites.Add(ev);
            }

            // Subscribers are called on the caller's thread, after the entry is in both lists.
            EntryAdded?.Invoke(ev);

            // A flush here writes this entry along with anything else still queued.
            if (!isAppendText)
            {
                Flush();
                isAppendText = false;
            }
        }

        /// <summary>
        /// Forces a write after adding. The second Flush sets isAppendText, so the next plain
        /// AddEntry leaves its entry queued.
        /// </summary>
        public void AddEntryAndFlush(LogEntry ev)
        {
            AddEntry(ev);
            Flush();
        }

        /// <summary>
        /// Removes only the first in-memory entry with that id. EntryRemoved fires even when no
        /// entry matched, and the daily file is not changed.
        /// </summary>
        public void RemoveEntry(string id)
        {
            lock (@lock)
            {
                int indexToRemove = events.FindIndex(ev => ev.Id == id);
                if (indexToRemove >= 0)
                {
                    events.RemoveAt(indexToRemove);
                }
            }
            EntryRemoved?.Invoke(id);
        }

        /// <summary>
        /// Empties only the in-memory list; queued writes and files on disk are left alone.
        /// </summary>
        public void Clear()
        {
            lock (@lock)
            {
                events.Clear();
            }
            lastTradingEvent = null;

            LogCleared?.Invoke();
        }

        /// <summary>
        /// Returns a new list, so callers can iterate without the lock, though the LogEntry objects
        /// themselves are shared.
        /// </summary>
        public List<LogEntry> GetEntries()
        {
            lock (@lock)
            {
                List<LogEntry> result = new List<LogEntry>();
                result.AddRange(events);
                return result;
            }
        }


        /// <summary>
        /// Filters by exact type under the lock into a new list sized for the worst case.
        /// </summary>
        public List<LogEntry> GetEntries(QuoteField2 type)
        {
            lock (@lock)
            {
                List<LogEntry> result = new List<LogEntry>(events.Count);
                foreach (LogEntry ev in events)
                {
                    if (ev.eventType == type)
                    {
                        result.Add(ev);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Reads every "*.log" file whose name is a date in either file format, from the start day
        /// through endTime. It rebuilds entries between the two times whose type name is a key of
        /// hash, then calls callback twice: first with the list, then with true.
        /// </summary>
        public void LoadEntries(DateTime startTime, DateTime endTime, WaitCallback callback, Hashtable hash)
        {
            List<LogEntry> newLog = new List<LogEntry>();

            // Files are compared by date at midnight, so the start day's file is included even
            // when startTime is later in that day.
            DateTime currDateTime = new DateTime(startTime.Year, startTime.Month, startTime.Day);

            AppConfig.EnsureDirectory(AppConfig.LogsFolder);
            string[] logFiles = Directory.GetFiles(AppConfig.LogsFolder, "*.log", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < logFiles.Length; i++)
            {

                DateTime dt;
                if (DateTime.TryParseExact(System.IO.Path.GetFileNameWithoutExtension(logFiles[i]),
                    new string[] { FileDateFormat, DateFormat }, DateFormatInfo, System.Globalization.DateTimeStyles.None, out dt) &&
                    dt >= currDateTime && dt <= endTime)
                {
                    var text = File.ReadAllLines(logFiles[i]);

                    string ev = "";
                    // Lines are gathered until the next line starts with "->" or the file ends, so
                    // an entry whose text spans several lines is parsed as one block joined with
                    // "\n".
                    for (int j = 0; j < text.Length; j++)
                    {
                        ev += text[j] + "\n";
                        if (j == text.Length - 1 || text[j + 1].StartsWith("->"))
                        {
                            LogEntry e = ParseEntry(ev);
                            // hash is matched on the type's enum name, so a type missing from it
                            // is skipped.
                            if (e != null && e.dateTime >= startTime && e.dateTime <= endTime && hash.ContainsKey(e.eventType.ToString()))
                            {
                                // An entry's id is its file and line, so every load of the log gives the
                                // same entry the same id and a table keyed by it lists the entry once.
                                e.Id = Path.GetFileName(logFiles[i]) + ":" + j;
                                newLog.Add(e);
                            }
                            ev = "";
                        }
                    }
                }
            }

            // With no callback the loaded entries are discarded.
            if (callback != null)
            {
                callback(newLog);
                callback(true);
            }
        }

        public void Import(string path)
        {

        }

        /// <summary>
        /// A type's position in this list is its enum value: GetStringFromEvent writes the name at
        /// that index and ParseEntry reads it back with IndexOf, so the order decides what files
        /// contain. An unknown name gives -1.
        /// </summary>
        public static List<string> EventTypeNames = new List<string>() { "None", "Information", "Exception", "Trading", "System", "Comment", "Updater", "Script" };
        /// <summary>
        /// Source names are written and read by index in the same way as EventTypeNames; IndexOf
        /// returns the first match for a name.
        /// </summary>
        public static List<string> s_eventSources = new List<string>() { "None", "Out", "MarginCall", "Refused", "In", "RiskRuleWarning", "Out" };

        /// <summary>
        /// The parameterless constructor gives a culture-independent format, so parsing file names
        /// and timestamps does not depend on the user's culture.
        /// </summary>
        public static DateTimeFormatInfo DateFormatInfo = new DateTimeFormatInfo();

        #region обработка строк
        public void Flush()
        {
            // Setting this flag tells AddEntry not to flush on its next call.
            isAppendText = true;

            if (pendingWrites.Count == 0)
            {
                return;
            }
            LogEntry[] eventsBackup;
            // The queue is copied and cleared under its lock, so entries added during the file
            // write go into the next flush. If writing throws, the copied entries are not queued
            // again.
            lock (pendingWrites)
            {
                eventsBackup = new LogEntry[pendingWrites.Count];
                pendingWrites.CopyTo(eventsBackup);
                pendingWrites.Clear();
            }
            try
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < eventsBackup.Length; i++)
                {
                    sb.AppendLine(GetStringFromEvent(eventsBackup[i]));
                }
                AppendToDailyFile(sb.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends to the file named after the current server date in "yyyy-MM-dd" form, creating
        /// the logs folder first if needed.
        /// </summary>
        public static void AppendToDailyFile(string totalString)
        {
            if (!Directory.Exists(AppConfig.LogsFolder))
            {
                Directory.CreateDirectory(AppConfig.LogsFolder);
            }

            File.AppendAllText(Path.Combine(AppConfig.LogsFolder, Utils.ServerTime.ToString(FileDateFormat) + ".log"), totalString);
        }

        public void Export(string path)
        {
        }

        /// <summary>
        /// Does nothing while logMonitorEmail is null; otherwise queues one message addressed to it
        /// through SmtpMailer.
        /// </summary>
        public void SendReport()
        {
            if (logMonitorEmail == null)
            {
                return;
            }
            string email = "log.sender@mail.example";
            string subject = "Test";
            StringBuilder body = new StringBuilder();
            EmailMessage sendMailParams = new EmailMessage();
            sendMailParams.Subject = subject;
            sendMailParams.Body = body.ToString();
            sendMailParams.Addresses = new string[] { logMonitorEmail };
            SmtpMailer.Instance.QueueMessage(sendMailParams);
        }

        /// <summary>
        /// Builds a Trading entry from a message's rows. Each visible row becomes "cell:cell; " in
        /// the description, and the account is taken from the "AdditionalProperty.Account" row. For
        /// example, rows ["Price","1.25"] and ["Side","Buy"] give "Price:1.25; Side:Buy;" after the
        /// final trim.
        /// </summary>
        public static LogEntry CreateFromMessage(DetailMessage mes)
        {
            string description = "";
            string account = "";
            foreach (string[] row in mes.Data)
            {
                if (row[0] == "AdditionalProperty.Account")
                {
                    account = row[1];
                }

                // A row stops at the first cell whose prefixed name is hidden, and that row gets
                // no "; " separator.
                bool hidden = false;
                foreach (string cell in row)
                {
                    if (Localization2.IsHiddenLocale("AdditionalProperty." + cell))
                    {
                        hidden = true;
                        break;
                    }
                    description = description + cell + ":";
                }

                // Removes the ':' left after the row's last cell.
                if (!string.IsNullOrEmpty(description) && !hidden)
                {
                    description = description.Substring(0, description.Length - 1);
                }
                if (!hidden)
                {
                    description += "; ";
                }
            }

            // Removes only the final space, leaving a trailing ';' that SetProperties ignores as
            // an empty segment.
            if (!string.IsNullOrEmpty(description))
            {
                description = description.Substring(0, description.Length - 1);
            }

            // A message named like the translated risk-rule text is marked RiskRuleWarning;
            // otherwise Warning level maps to MarginCall and every other level to In.
            QuoteField source;
            if (mes.Name == Localization2.TranslateProperty("Trading disabled by risk rules"))
            {
                source = QuoteField.RiskRuleWarning;
            }
            else
            {
                source = mes.LogLevel != ConnectionState.Warning ? QuoteField.In : QuoteField.MarginCall;
            }

            return new LogEntry(Utils.ServerUtcTime, Localization2.TranslateProperty(mes.Name), description, QuoteField2.Trading, source, account);
        }

        /// <summary>
        /// Rebuilds an entry from one block written by GetStringFromEvent. The block must start
        /// with "-&gt;" followed by the timestamp, because the date is read from fixed positions. A
        /// missing or unreadable timestamp leaves the time at DateTime.MinValue, and any exception,
        /// such as a block too short for the substring, returns null.
        /// </summary>
        public static LogEntry ParseEntry(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                // The default constructor stamps the current time and a new counter id; both are
                // replaced later, the time here and the id by LoadEntries.
                LogEntry ev = new LogEntry();
                var data = MessageParser.GetValue(text, "mes");
                ev.SetProperties(data);

                var act = MessageParser.GetValue(text, "act");

                // A stored action is swapped for its translation when one exists under the
                // prefixed key, so reloaded entries show in the current language.
                string TM_act_str = Localization2.Translate("AdditionalProperty." + act);
                ev.action = TM_act_str != "AdditionalProperty." + act ? TM_act_str : act;

                // Names not found in the lists become -1 cast to the enum rather than failing.
                ev.eventType = (QuoteField2)EventTypeNames.IndexOf(MessageParser.GetValue(text, "typ"));
                ev.src = (QuoteField)s_eventSources.IndexOf(MessageParser.GetValue(text, "src"));
                //parsing dateTime using known provider 
                if (!DateTime.TryParseExact(text.Substring(2, 23), TimestampFormat, DateFormatInfo, System.Globalization.DateTimeStyles.None, out ev.dateTime))
                {
                    // The fallback reads the 19-character form without milliseconds, "dd.MM.yyyy
                    // HH:mm:ss".
                    DateTime.TryParseExact(text.Substring(2, 19), datetimeFormat2, DateFormatInfo, System.Globalization.DateTimeStyles.None, out ev.dateTime);
                }
                return ev;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Writes one entry as a line starting with "-&gt;", then the invariant-culture timestamp,
        /// then the type, source, action and description in their tags. Type and source are written
        /// as names looked up by enum value, so a value beyond the name lists throws, and Flush
        /// swallows that exception.
        /// </summary>
        private static string GetStringFromEvent(LogEntry ev)
        {
            string data = "->"
                + ev.dateTime.ToString(TimestampFormat, CultureInfo.InvariantCulture)
                + " " + TypeOpenTag + EventTypeNames[(int)ev.eventType] + TypeCloseTag
                + " " + SourceOpenTag + s_eventSources[(int)ev.src] + tagSourceEnd
                + " " + ActionOpenTag + ev.action + ActionCloseTag
                + " " + MessageOpenTag + ev.ToStorageString() + MessageCloseTag;
            return data;
        }

        /// <summary>
        /// Raised by AddEntry for each entry, including those not kept in memory when
        /// Utils.IsScaled is set.
        /// </summary>
        public event EventCallback EntryAdded;

        public event IdCallback EntryRemoved;
        public event SimpleCallback LogCleared;

    }
}
