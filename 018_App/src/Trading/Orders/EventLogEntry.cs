/*
 * Records one event-log message and turns it into display, log and lookup forms. Every constructor
 * leads into the one that takes a time, action, description and type. That constructor draws the
 * next id from a shared static counter, then either stores the description as one item or splits
 * it into header/value pairs. GetStatusCode groups an entry by its Source and by keywords in its
 * action. ToDisplayString finds the instrument from the pairs through ToDataArray and passes each
 * pair through TranslateEntry, while ToLogString writes the pairs untranslated. The static helpers
 * work on string[][] rows of the same header/value shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using hv;
using AppContext = hv.AppContext;

namespace Trading.Orders
{
    public class EventLogEntry
    {
        /// <summary>
        /// Compared with the English text localized for "AdditionalProperty." plus a row key in
        /// FormatConfirmationData. A row whose text equals this marker is skipped and keeps its raw
        /// value.
        /// </summary>
        public const string HiddenMarker = "#hidden#";
        /// <summary>
        /// Row keys that identify an instrument. FindInstrument reads them, and the display methods
        /// drop these rows once an instrument is resolved.
        /// </summary>
        public const string RouteIdKey = "RouteId";
        public const string TradableIdKey = "TradableId";
        /// <summary>
        /// Static counter used for ids, incremented atomically; ids are unique only within one
        /// process.
        /// </summary>
        private static int _counter = 0;
        public string Id
        {
            get => _id;
            set => _id = value;
        }
        /// <summary>
        /// When true, the whole description sits in one item with an empty header, and both string
        /// methods return that item's value unchanged.
        /// </summary>
        public bool IsSimpleDescription { get; set; }
        public LogEntryType EventType;
        /// <summary>
        /// Header/value pairs in description order. Headers are stored in apgs, and Value holds a
        /// string or, for recognised date keys, a UTC DateTime.
        /// </summary>
        public List<HeaderValuePair> Items = new List<HeaderValuePair>();
        public DateTime Time;

        public string Action;

        public string Account;

        public QuoteField Source;
        private string _id = "";

        /// <summary>
        /// Same as the base constructor, but also records the event source, which GetStatusCode
        /// checks before any action keyword.
        /// </summary>
        public EventLogEntry(DateTime dateTime, string action, string description, LogEntryType eventType, QuoteField src,
            bool useSimpleDescription = false)
            : this(dateTime, action, description, eventType, useSimpleDescription)
        {
            Source = src;
        }

        /// <summary>
        /// Always parses the description into pairs, because useSimpleDescription takes its default
        /// of false here.
        /// </summary>
        public EventLogEntry(DateTime dateTime, string action, string description, LogEntryType eventType, QuoteField src, string acc)
            : this(dateTime, action, description, eventType)
        {
            Source = src;
            Account = acc;
        }

        public EventLogEntry(DateTime dateTime, string action, string description, LogEntryType eventType,
            bool useSimpleDescription = false)
        {
            // Interlocked.Increment returns the new value, so the first entry in a process gets id
            // "1", and ids stay distinct even when entries are created on several threads.
            _id = System.Threading.Interlocked.Increment(ref _counter).ToString();
            Time = dateTime;
            Action = action;
            EventType = eventType;
            IsSimpleDescription = useSimpleDescription;
            if (IsSimpleDescription)
            {
                SetSimpleDescription(description);
            }
            else
            {
                ParseDescription(description);
            }
        }

        /// <summary>
        /// Replaces any parsed pairs with a single item, so a later call fully overrides an earlier
        /// description. IsSimpleDescription is not changed here, so the string methods return this
        /// text verbatim only when that flag is already set.
        /// </summary>
        public void SetSimpleDescription(string description)
        {
            Items.Clear();
            var evLog = new HeaderValuePair
            {
                apgs = string.Empty,
                Value = description
            };
            Items.Add(evLog);
        }

        /// <summary>
        /// Uses Utils.ayqi as the time, with an empty action and description. The empty description
        /// leaves Items empty, so both string methods return an empty string.
        /// </summary>
        public EventLogEntry()
            : this(Utils.ayqi, "", "", LogEntryType.Info, false)
        { }

        /// <summary>
        /// Maps each listed LogEntryType to its localized label. Any other value gives null rather
        /// than text.
        /// </summary>
        public string GetKindName()
        {
            switch (EventType)
            {
                case LogEntryType.None:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.none");
                case LogEntryType.Info:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.info");
                case LogEntryType.Exception:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.exception");
                case LogEntryType.Trading:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.trading");
                case LogEntryType.System:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.system");
                case LogEntryType.Updater:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.updater");
                case LogEntryType.Alerts:
                    return bq.Localizer.aaqt("panel.EventLog.eventType.alerts");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tests in a fixed order and returns the first match: Alert, System and Trading sources
        /// win outright, then refusal wording, then the fill, create, modify and remove keywords,
        /// then a Trading event type, and otherwise Other. Matching runs on the lower-cased action,
        /// so "Order filled after modify" yields Filled, because fill is tested before modif.
        /// </summary>
        public GroupKind GetStatusCode()
        {
            string actn = Action.ToLower();
            if (Source == QuoteField.Alert)
            {
                return GroupKind.Alert;
            }
            if (Source == QuoteField.System)
            {
                return GroupKind.System;
            }
            if (Source == QuoteField.Trading)
            {
                return GroupKind.Trading;
            }
            // && binds tighter than ||, so this gives Refused for a Refused source, any "refuse",
            // a "reject" without "partially", or any "trading disabled". Example: "partially
            // rejected" is not Refused here and falls through to the later keyword checks.
            if (Source == QuoteField.Refused || actn.Contains("refuse") || (actn.Contains("reject") && !actn.Contains("partially") || actn.Contains("trading disabled")))
            {
                return GroupKind.Refused;
            }
            if (actn.Contains("fill"))
            {
                return GroupKind.Filled;
            }
            if (actn.Contains("create"))
            {
                return GroupKind.Created;
            }
            if (actn.Contains("modif"))
            {
                return GroupKind.Modified;
            }
            if (actn.Contains("remove"))
            {
                return GroupKind.Removed;
            }
            // Reached only when no keyword matched, so a Trading-type entry with an unrecognised
            // action still lands in the Trading group.
            if (EventType == LogEntryType.Trading)
            {
                return GroupKind.Trading;
            }
            return GroupKind.Other;
        }

        /// <summary>
        /// Clears existing pairs first, so parsing replaces the pairs rather than appending to
        /// them. Example: "Price: 1.5;Side:Buy;note" gives Price/1.5, Side/Buy and note with an
        /// empty value. Each header switches to its AdditionalProperty. form when the localizer
        /// accepts that form.
        /// </summary>
        public void ParseDescription(string mes)
        {
            Items.Clear();
            if (string.IsNullOrEmpty(mes))
            {
                return;
            }
            // RemoveEmptyEntries drops the empty segments left by doubled or trailing semicolons,
            // and the whitespace check below drops blank ones, so neither becomes an empty item.
            string[] rows = mes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < rows.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(rows[i]))
                {
                    continue;
                }
                var evLog = new HeaderValuePair();
                evLog.apgs = "";
                evLog.Value = "";
                // Only the first colon splits the segment, so a value may itself contain colons:
                // "Time:12:30" gives header Time and value "12:30".
                var indOf = rows[i].IndexOf(":");
                if (indOf != -1)
                {
                    string key = rows[i].Substring(0, indOf).Trim();
                    // The prefixed key is kept only when bq.Localizer.aaqr accepts it. Otherwise
                    // the trimmed raw key is stored unchanged.
                    string tmp = key.StartsWith("AdditionalProperty") ? key : "AdditionalProperty." + key;
                    evLog.apgs = bq.Localizer.aaqr(tmp) ? tmp : key;
                    evLog.Value = rows[i].Substring(indOf + 1).Trim();
                }
                else
                {
                    // A segment without a colon becomes a header with an empty value, and it is
                    // not trimmed.
                    evLog.apgs = rows[i];
                }
                // These exact comparisons can match only after the header took its prefixed form
                // above, so a date key the localizer did not accept stays a plain string.
                if ((evLog.apgs == "AdditionalProperty.Time" || evLog.apgs == "AdditionalProperty.DateTime")
                    || evLog.apgs == "AdditionalProperty.SettleDate")
                {
                    DateTime dtVal;
                    // A value that parses as a whole number is treated as ticks and passed through
                    // Utils.ablx before being stamped UTC. A value that fails both parses stays a
                    // string.
                    if (long.TryParse(evLog.Value.ToString().TrimEnd(';'), out var dtTicks))
                    {
                        dtVal = new DateTime(Utils.ablx(dtTicks), DateTimeKind.Utc);

                        evLog.Value = dtVal;
                    }
                    else if (DateTime.TryParse(evLog.Value.ToString().TrimEnd(';'), out dtVal))
                    {
                        // Rebuilding from Ticks keeps the parsed clock time and only sets Kind to
                        // Utc; no time-zone shift is applied.
                        dtVal = new DateTime(dtVal.Ticks, DateTimeKind.Utc);
                        evLog.Value = dtVal;
                    }
                }
                Items.Add(evLog);
            }
        }

        /// <summary>
        /// Returns null for null or empty input, and also when either key is missing, because the
        /// lookup needs both a tradable id and a route id.
        /// </summary>
        public static GAIB FindInstrument(string[][] data)
        {
            GAIB rez = null;
            if (data == null || data.Length == 0)
            {
                return null;
            }

            string tableId = string.Empty;
            int rouId = -1;
            foreach (string[] dRow in data)
            {
                // Rows that are not exactly header/value pairs are ignored. If a key occurs more
                // than once, the last occurrence wins.
                if (dRow.Length != 2)
                {
                    continue;
                }
                if (dRow[0] == TradableIdKey)
                {
                    tableId = dRow[1];
                }
                else if (dRow[0] == RouteIdKey)
                {
                    // A failed parse resets rouId to -1, so no lookup runs.
                    rouId = int.TryParse(dRow[1], out var parsedRouId) ? parsedRouId : -1;
                }
            }

            if (!string.IsNullOrEmpty(tableId) && rouId != -1)
            {
                rez = AppContext.axjs.ugo.InstrumentService.GetInstrumentByTradableIdRouteId(tableId, rouId);
            }
            return rez;
        }

        /// <summary>
        /// Builds the display cells for one header/value row: the header with a trailing colon,
        /// then the value when there is one. Example: ["Price","1.5"] with no instrument gives the
        /// translated Price header plus ":" and then "1.5". An empty row gives an empty list, and a
        /// one-element row gives only the header cell.
        /// </summary>
        public static IList<string> GetDisplayRow(string[] row, GAIB instrument)
        {
            string rowItem0 = row.Length == 0 ? string.Empty : row[0];
            string rowItem1 = row.Length > 1 ? row[1] : string.Empty;
            var rez = new List<string>();
            if (row.Length != 0)
            {
                // With a resolved instrument, the id rows add nothing, so callers get an empty
                // list for them.
                if (instrument != null
                    && (row[0] == TradableIdKey || row[0] == RouteIdKey))
                {
                    return rez;
                }

                // Forward instruments show the settle date under the label localized from the key
                // plus "Forward". TranslateEntry still runs on that label afterwards.
                if (rowItem0 == "AdditionalProperty.SettleDate"
                    && instrument != null
                    && instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD)
                {
                    rowItem0 = bq.Localizer.aaqt(rowItem0 + "Forward");
                }

                // Called without session settings or data cache, so TranslateEntry makes no date
                // conversion and no lot-size scaling here. Only the header and value wording
                // change, and the return value is ignored.
                TranslateEntry(instrument, ref rowItem0, ref rowItem1);
                rez.Add(rowItem0 + ":");
            }

            if (row.Length > 1)
            {
                rez.Add(rowItem1);
            }

            return rez;
        }

        /// <summary>
        /// Rewrites the value column of data in place for display. Dates and times are converted
        /// through sesSettings.wxt and formatted, amounts are scaled and formatted by lot rules,
        /// and GTD dates in time-in-force text are converted. Any exception that escapes the loop
        /// is logged through Utils.abmf and stops processing, so rows after the failing one keep
        /// their raw values.
        /// </summary>
        public static void FormatConfirmationData(string[][] data, SessionSettings sesSettings, GAIB reportIns)
        {
            try
            {
                int r;
                ProductType productType = ProductType.General;
                // productType is read only when Utils.aatf is set, from the first productType row;
                // otherwise ProductType.General is used. Enum.Parse throws on an unknown name,
                // which ends the whole method through the outer catch.
                if (Utils.aatf)
                {
                    foreach (string[] dRow in data)
                    {
                        if (dRow[0] != "productType")
                        {
                            continue;
                        }

                        productType = (ProductType)Enum.Parse(typeof(ProductType), dRow[1]);
                        break;
                    }
                }

                for (r = 0; r < data.Length; r++)
                {
                    // Rows whose localized English text is HiddenMarker, or that bq.Localizer.aaqy
                    // flags by key or by "properties." key, are skipped and keep their raw value.
                    if (bq.Localizer.aaqv("AdditionalProperty." + data[r][0], "en") == HiddenMarker
                        || bq.Localizer.aaqy(data[r][0])
                        || bq.Localizer.aaqy("properties." + data[r][0]))
                    {
                        continue;
                    }

                    if (data[r][0] == "AdditionalProperty.Time"
                        || data[r][0] == "AdditionalProperty.SettleDate"
                        || data[r][0] == "Date/Time"
                        || data[r][0] == "AdditionalProperty.DateTime")
                    {
                        DateTime dtVal;
                        // Whole-number values are ticks passed through Utils.ablx, and other text
                        // is parsed as a date. If both fail, Utils.ayqi is used, so the row always
                        // gets a formatted time.
                        if (long.TryParse(data[r][1].TrimEnd(';'), out var dtTicks))
                        {
                            dtVal = new DateTime(Utils.ablx(dtTicks), DateTimeKind.Utc);
                        }
                        else if (!DateTime.TryParse(data[r][1].TrimEnd(';'), out dtVal))
                        {
                            dtVal = Utils.ayqi;
                        }

                        dtVal = sesSettings.wxt(dtVal, AppContext.axjs.ugo.DCache);
                        // Settle dates show only the date. The other keys get the date plus the
                        // time with milliseconds, such as a short date followed by "14:05:09.120".
                        if (data[r][0] == "AdditionalProperty.SettleDate")
                        {
                            data[r][1] = dtVal.ToShortDateString();
                        }
                        else
                        {
                            data[r][1] = dtVal.ToShortDateString() + " " + dtVal.ToString("HH:mm:ss.fff");
                        }
                    }
                    else if (data[r][0] == "AdditionalProperty.Open date")
                    {
                        // Open date accepts only the ticks form; any other text falls back to
                        // Utils.ayqi. The result uses DateTime's default string form.
                        DateTime odt;
                        if (long.TryParse(data[r][1].TrimEnd(';'), out var dtTicks))
                        {
                            odt = new DateTime(Utils.ablx(dtTicks), DateTimeKind.Utc);
                        }
                        else
                        {
                            odt = Utils.ayqi;
                        }

                        odt = sesSettings.wxt(odt, AppContext.axjs.ugo.DCache);
                        data[r][1] = odt.ToString();
                    }
                    else if (data[r][0] == "AdditionalProperty.Amount"
                             || data[r][0] == "AdditionalProperty.Refused Amount"
                             || data[r][0] == "AdditionalProperty.Amount filled")
                    {
                        double amtLot = Utils.abmt(data[r][1]);
                        // Scales to the instrument's lot size only when ListService.axxc is false,
                        // so with LotSize 100 a raw "2" becomes 200.
                        if (reportIns != null && !AppContext.axjs.ListService.axxc)
                        {
                            amtLot *= reportIns.LotSize;
                        }
                        // && binds tighter than ||, so the plain number is used when there is no
                        // instrument, or when a nonzero LotStep does not divide the amount.
                        // Example: LotStep 0.01 and amount 0.015 leave "0.015", while amount 0.02,
                        // or a zero LotStep, goes to LotLimits.FormatVolume.
                        if (reportIns == null || reportIns.LotStep != decimal.Zero && (decimal)amtLot % reportIns.LotStep != decimal.Zero)
                        {
                            data[r][1] = amtLot.ToString();
                        }
                        else
                        {
                            data[r][1] = reportIns != null
                                ? LotLimits.FormatVolume(reportIns, amtLot, AppContext.axjs.ListService.axxc, productType)
                                : amtLot.ToString();
                        }
                    }
                    else if (data[r][0] == "AdditionalProperty.TIF" || data[r][0] == "AdditionalProperty.tif")
                    {
                        try
                        {
                            // The GTD form is recognised when the first space-separated token
                            // matches the localized "property.GTD" text. With four or more tokens,
                            // the third and fourth are joined as the date and time.
                            var valsSplit = data[r][1].Split(' ');
                            if (valsSplit.Length > 1 && valsSplit[0] == bq.Localizer.aaqt("property.GTD"))
                            {
                                string dtStr = valsSplit[1];
                                if (valsSplit.Length >= 4)
                                {
                                    dtStr = valsSplit[2] + " " + valsSplit[3];
                                }

                                // On a successful exact parse, the value becomes the first token
                                // plus the converted date, so any further tokens are dropped; a
                                // failed parse leaves the row unchanged. The surrounding catch
                                // keeps a failure here from stopping the other rows.
                                if (DateTime.TryParseExact(dtStr, "dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture,
                                    System.Globalization.DateTimeStyles.None, out var dt))
                                {
                                    data[r][1] = valsSplit[0] + " " + AppContext.axjs.ListService.wxt(dt, AppContext.axjs.ugo.DCache).ToString("dd.MM.yyyy HH:mm");
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception exc)
            {
                Utils.abmf(exc, "ConfirmationScreen::Populate");
            }
        }

        /// <summary>
        /// Builds the translated single-line form: each kept pair becomes "header:value; " or
        /// "header; ", and the final separator is trimmed. Example: pairs Price/1.5 and Side/Buy,
        /// both left unchanged by translation, give "Price:1.5; Side:Buy".
        /// </summary>
        public string ToDisplayString(SessionSettings sessionSettings, DataCache2 dataCache)
        {
            var formatted = new StringBuilder();
            if (!Items.Any())
            {
                return string.Empty;
            }

            if (IsSimpleDescription)
            {
                formatted.Append(Items.First().Value.ToString());
                return formatted.ToString();
            }

            GAIB ins = null;
            // With a null dataCache, the lookup is skipped and ins stays null. Instrument rows are
            // then shown, and no amount scaling or instrument-name substitution happens.
            dataCache?.Instruments.GetInstrumentFromData(ToDataArray(), out ins);

            for (int r = 0; r < Items.Count; r++)
            {
                bool instrFieldVal = false;
                string header = Items[r].apgs;
                string val = Items[r].Value != null ? Items[r].Value.ToString() : string.Empty;
                // These id rows are left out of the text when the localizer flags the matching
                // Event key with aaqy, whether or not an instrument was found.
                if ((header == TradableIdKey && bq.Localizer.aaqy("Event.TradableId"))
                    || (header == RouteIdKey && bq.Localizer.aaqy("Event.RouteId")))
                {
                    instrFieldVal = true;
                }
                else
                {
                    if (ins != null)
                    {
                        if (header == TradableIdKey || header == RouteIdKey)
                        {
                            instrFieldVal = true;
                            continue;
                        }
                    }

                    // A true result means TranslateEntry found the header flagged by the
                    // localizer, and the pair is left out of the text.
                    instrFieldVal = TranslateEntry(ins, ref header, ref val, sessionSettings, dataCache, Items[r].Value);
                }

                if (!instrFieldVal)
                {
                    if (!string.IsNullOrEmpty(val))
                    {
                        formatted.Append(header + ":" + val + "; ");
                    }
                    else
                    {
                        formatted.Append(header + "; ");
                    }
                }
            }

            // Each appended pair ends in "; ", so checking the second-to-last character and
            // cutting two characters removes only that trailing separator.
            if (formatted.Length >= 2 && formatted[formatted.Length - 2] == ';')
            {
                formatted.Length -= 2;
            }

            return formatted.ToString();
        }

        /// <summary>
        /// Rewrites header and val for display. Returns true when bq.Localizer.aaqy flags the
        /// header, with or without the AdditionalProperty. prefix; in that case the header keeps
        /// its text. The value steps run in a fixed order: DateTime conversion, lot-size scaling of
        /// amounts, product type naming, then instrument name.
        /// </summary>
        private static bool TranslateEntry(GAIB ins, ref string header, ref string val,
            SessionSettings sessionSettings = null, DataCache2 dataCache = null,
            object value = null)
        {
            // Runs only when settings, cache and the raw object are all supplied and the raw
            // object is a DateTime. That is why the call from GetDisplayRow never converts dates.
            if (value != null && sessionSettings != null && dataCache != null && value is DateTime dateTimeValue)
            {
                var dt = sessionSettings.wxt(dateTimeValue, dataCache);

                if (header == "AdditionalProperty.SettleDate")
                {
                    val = string.Format("{0}", dt.ToShortDateString());
                }
                else
                {
                    val = string.Format("{0} {1}", dt.ToShortDateString(), dt.ToString("HH:mm:ss.fff"));
                }
            }

            if (header == "AdditionalProperty.Amount" || header == "Quantity")
            {
                // Scaling applies only when sessionSettings.axxc is false and an instrument is
                // known. A zero amount is left as is, and parse failures are swallowed. Example:
                // "3" with LotSize 1000 becomes "3000".
                if (sessionSettings != null && !sessionSettings.axxc)
                {
                    try
                    {
                        if (ins != null)
                        {
                            double newVal = Utils.abmt(val.ToString());
                            if (newVal != 0)
                            {
                                val = ((decimal)(newVal * ins.LotSize)).ToString();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Any header containing productType whose value names a ProductType member gets its
            // text from CachedInstrument.GetProductTypeName.
            if (header.Contains("productType") && Enum.TryParse(val, out ProductType prType))
            {
                val = CachedInstrument.GetProductTypeName(ins, prType);
            }

            // Instrument and symbol values are replaced with the instrument's display name through
            // CachedInstrument.zgIB. With no instrument, or if that call throws, the earlier value
            // stays.
            if (header == "AdditionalProperty.Instrument" || header == "AdditionalProperty.Symbol")
            {
                try
                {
                    if (ins != null)
                    {
                        val = CachedInstrument.zgIB(ins.DisplayName);
                    }
                }
                catch
                {
                }
            }

            bool isDescr = false;
            if (!bq.Localizer.aaqy("AdditionalProperty." + header) && !bq.Localizer.aaqy(header))
            {
                // A result equal to the key itself is treated as no translation. The plain header
                // is then tried, and after that the phrase replacements below.
                string tmp = bq.Localizer.aaqt("AdditionalProperty." + header);
                if (tmp != "AdditionalProperty." + header)
                {
                    header = tmp;
                }
                else if (bq.Localizer.aaqr(header))
                {
                    header = bq.Localizer.aaqt(header);
                }
                else
                {
                    if (header.StartsWith("AdditionalProperty.Can't close entry")
                        && bq.Localizer.aaqr("AdditionalProperty.Can't close entry"))
                    {
                        // The TrimEnd call below strips any of the phrase's characters, not the
                        // exact phrase, so neighbouring characters that occur in the phrase are
                        // also removed.
                        header = bq.Localizer.aaqt("AdditionalProperty.Can't close entry") + header.Substring("AdditionalProperty.Can't close entry".Length);
                    }

                    if (header.EndsWith("AdditionalProperty.no such position, no such order.")
                        && bq.Localizer.aaqr("AdditionalProperty.no such position, no such order."))
                    {
                        header = header.TrimEnd("AdditionalProperty.no such position, no such order.".ToCharArray()) + bq.Localizer.aaqt("AdditionalProperty.no such position, no such order.");
                    }

                    if (header.StartsWith("AdditionalProperty.Market price") && bq.Localizer.aaqr("AdditionalProperty.Market price"))
                    {
                        header = bq.Localizer.aaqt("AdditionalProperty.Market price") + " " + header.TrimStart("AdditionalProperty.Market price".ToCharArray());
                    }

                    if (header.Contains("AdditionalProperty.is out of range") && bq.Localizer.aaqr("AdditionalProperty.is out of range"))
                    {
                        // The skip counts 41, 3, 5 and 21 below are shorter than the full marker
                        // strings, so part of the original marker text remains after the
                        // translation.
                        header = header.Substring(0, header.IndexOf("AdditionalProperty.is out of range")) +
                                 bq.Localizer.aaqt("AdditionalProperty.is out of range") + header.Substring(header.IndexOf("AdditionalProperty.is out of range") + "AdditionalProperty.is out of range".Length);
                    }

                    if (header.StartsWith("AdditionalProperty.Remove SL for") && bq.Localizer.aaqr("AdditionalProperty.Remove SL for"))
                    {
                        header = bq.Localizer.aaqt("AdditionalProperty.Remove SL for")
                                 + header.TrimStart("AdditionalProperty.Remove SL for".ToCharArray());
                    }

                    // Swaps an embedded phrase for its translation while keeping the text around
                    // it. For example, "Order 5 because wrong price for Stop limit order now"
                    // keeps "Order 5 " and " now" around the translated phrase. Only the first
                    // occurrence is replaced.
                    if (header.Contains("because wrong price for Stop limit order")
                        && bq.Localizer.aaqr("AdditionalProperty.because wrong price for Stop limit order"))
                    {
                        header = header.Substring(0, header.IndexOf("because wrong price for Stop limit order")) +
                                 bq.Localizer.aaqt("AdditionalProperty.because wrong price for Stop limit order") + header.Substring(header.IndexOf("because wrong price for Stop limit order") + "because wrong price for Stop limit order".Length);
                    }

                    if (header.StartsWith("AdditionalProperty.Not enoght margin to create Order")
                        && bq.Localizer.aaqr("AdditionalProperty.Not enoght margin to create Order"))
                    {
                        header = bq.Localizer.aaqt("AdditionalProperty.Not enoght margin to create Order")
                                 + header.TrimStart("AdditionalProperty.Not enoght margin to create Order".ToCharArray());
                    }

                    if (header.Contains("AdditionalProperty.because Not enoght margin to create Order")
                        && bq.Localizer.aaqr("AdditionalProperty.because Not enoght margin to create Order"))
                    {
                        header = header.Substring(0, header.IndexOf("AdditionalProperty.because Not enoght margin to create Order")) +
                             bq.Localizer.aaqt("AdditionalProperty.because Not enoght margin to create Order") + header.Substring(header.IndexOf("AdditionalProperty.because Not enoght margin to create Order") + 41);
                    }

                    if (header.Contains("AdditionalProperty.Buy") && bq.Localizer.aaqr("AdditionalProperty.Buy"))
                    {
                        header = header.Substring(0, header.IndexOf("AdditionalProperty.Buy")) +
                                 bq.Localizer.aaqt("AdditionalProperty.Buy") + header.Substring(header.IndexOf("AdditionalProperty.Buy") + 3);
                    }

                    if (header.Contains("AdditionalProperty.Price") && bq.Localizer.aaqr("AdditionalProperty.Price"))
                    {
                        header = header.Substring(0, header.IndexOf("AdditionalProperty.Price")) +
                                 bq.Localizer.aaqt("AdditionalProperty.Price") + header.Substring(header.IndexOf("AdditionalProperty.Price") + 5);
                    }

                    if (header.StartsWith("Order [") && bq.Localizer.aaqr("AdditionalProperty.Order"))
                    {
                        header = bq.Localizer.aaqt("AdditionalProperty.Order")
                                 + header.TrimStart("AdditionalProperty.Order".ToCharArray());
                    }

                    if (header.Contains("AdditionalProperty.already in processing")
                        && bq.Localizer.aaqr("AdditionalProperty.already in processing"))
                    {
                        header = header.Substring(0, header.IndexOf("AdditionalProperty.already in processing")) +
                                 bq.Localizer.aaqt("AdditionalProperty.already in processing") + header.Substring(header.IndexOf("AdditionalProperty.already in processing") + 21);
                    }
                }

                // The value text goes through bq.Localizer.aari only for headers the localizer did
                // not flag.
                val = bq.Localizer.aari(val);
            }
            else
            {
                isDescr = true;
            }

            return isDescr;
        }

        /// <summary>
        /// Produces the untranslated form. The AdditionalProperty. prefix is stripped from headers
        /// and string values, DateTime values use "dd.MM.yyyy HH:mm:ss.fff" without session
        /// conversion, and pairs end in "; ", including the last one.
        /// </summary>
        public string ToLogString()
        {
            var formatted = new StringBuilder();
            if (!Items.Any())
            {
                return string.Empty;
            }

            if (IsSimpleDescription)
            {
                formatted.Append(Items.First().Value.ToString());
                return formatted.ToString();
            }

            for (int r = 0; r < Items.Count; r++)
            {

                string header = Items[r].apgs.Replace("AdditionalProperty.", string.Empty);
                string val = Items[r].Value == null
                    ? string.Empty
                    : Items[r].Value is DateTime dateValue
                        ? dateValue.ToString("dd.MM.yyyy HH:mm:ss.fff")
                        : Items[r].Value.ToString().Replace("AdditionalProperty.", string.Empty);
                if (!string.IsNullOrEmpty(val))
                {
                    formatted.Append(header + ":" + val + "; ");
                }
                else
                {
                    formatted.Append(header);
                }
            }

            return formatted.ToString();
        }

        /// <summary>
        /// Builds two-element header/value rows in item order, the layout that FindInstrument and
        /// GetInstrumentFromData read. DateTime values become their default string form, so the
        /// ticks form is not restored.
        /// </summary>
        public string[][] ToDataArray()
        {

            var data = new string[Items.Count][];
            for (int r = 0; r < Items.Count; r++)
            {
                data[r] = new[] { Items[r].apgs, Items[r].Value.ToString() };
            }

            return data;
        }
    }
}
