/*
 * Keeps a terminal activity log and supplies order-execution options. ActivityLog is a lazily
 * created singleton. Record puts each entry in a capped in-memory list for display and in a
 * pending queue, raises EntryAdded, and, unless suspended, flushes the queue. Flush writes each
 * pending entry as one tagged text line to a file named after the current local date. GetInRange
 * reads those files back through Parse. ExecutionOptions builds the algorithm and on-behalf-of
 * choices for order entry, and checks that a dealer admin who picks algorithm 0 has also picked a
 * user.
 */
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace Trading.Orders {

    /// <summary>
    /// Holds sixteen color slots, each starting as Color.Empty until assigned.
    /// </summary>
    public class ColorSet {
        public System.Drawing.Color ColorSlot01 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot02 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot03 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot04 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot05 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot06 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot07 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot08 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot09 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot10 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot11 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot12 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot13 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot14 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot15 = System.Drawing.Color.Empty;


        public System.Drawing.Color ColorSlot16 = System.Drawing.Color.Empty;
    }

    /// <summary>
    /// Pairs a header string with a value; the value is typed as object, but the two-argument
    /// constructor only accepts a string.
    /// </summary>
    public class HeaderValuePair {
        public string Header;


        public object Value;


        public HeaderValuePair(string Header, string Value) : this() {
            this.Header = Header;
            this.Value = Value;
        }


        public HeaderValuePair() {
        }
    }

    /// <summary>
    /// Ведет журнал работы терминала.
    /// </summary>
    public class ActivityLog {
        /// <summary>
        /// Set on the first read of Instance and reused afterwards.
        /// </summary>
        private static ActivityLog instance;
        /// <summary>
        /// Static, so all writes to the daily file go through one lock, including calls to the
        /// static AppendToDailyFile that bypass the instance.
        /// </summary>
        private static object fileLock = new object();
        /// <summary>
        /// In-memory entries for display, oldest first. Guarded by entriesLock and left empty in
        /// headless mode.
        /// </summary>
        private System.Collections.Generic.List<EventLogEntry> entries;
        private const char Separator = '#';
        public const string DateFormat = "dd.MM.yyyy";
        public const string IsoDateFormat = "yyyy-MM-dd";
        public const string PreciseTimestampFormat = "dd.MM.yyyy HH:mm:ss.fff";
        public const string TimestampFormat = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// Written to files by list position, so the order must match the numeric values of
        /// LogEntryType; Parse maps a name back with IndexOf, and an unknown name gives -1.
        /// </summary>
        public static System.Collections.Generic.List<string> TypeNames = new System.Collections.Generic.List<string>(new string[] {"None",
                                                                                                                                 "Information",
                                                                                                                                 "Exception",
                                                                                                                                 "Trading",
                                                                                                                                 "System",
                                                                                                                                 "Comment",
                                                                                                                                 "Updater",
                                                                                                                                 "Script"});
        /// <summary>
        /// Indexed by the numeric value of QuoteField when writing and searched with IndexOf when
        /// parsing, so positions must match that enum.
        /// </summary>
        public static System.Collections.Generic.List<string> SourceNames = new System.Collections.Generic.List<string>(new string[] {"None",
                                                                                                                                 "Out",
                                                                                                                                 "MarginCall",
                                                                                                                                 "Refused",
                                                                                                                                 "In",
                                                                                                                                 "RiskRuleWarning",
                                                                                                                                 "Out",
                                                                                                                                 "Warning"});
        /// <summary>
        /// Format provider for parsing file names and timestamps in GetInRange and Parse.
        /// </summary>
        public static System.Globalization.DateTimeFormatInfo DateFormatInfo = new System.Globalization.DateTimeFormatInfo();
        /// <summary>
        /// Once Suspend sets this, Record stops flushing, and entries wait in pending until
        /// something calls Flush.
        /// </summary>
        private bool suspended = false;
        public const string MessageOpenTag = "<mes>";
        public const string MessageCloseTag = "</mes>";
        public const string ActionOpenTag = "<act>";
        public const string ActionCloseTag = "</act>";
        public const string TypeOpenTag = "<typ>";
        public const string TypeCloseTag = "</typ>";
        public const string IdOpenTag = "<id>";
        public const string IdCloseTag = "</id>";
        public const string SourceOpenTag = "<src>";
        public const string SourceCloseTag = "</src>";
        /// <summary>
        /// Latest entry of kind Trading passed to Record; ClearAll resets it to null.
        /// </summary>
        public EventLogEntry LastTradingEntry;
        /// <summary>
        /// Raised synchronously on the thread that called Record, after the entry is queued and
        /// before any flush.
        /// </summary>
        public event InstrumentUpdateHandler EntryAdded;
        public event TextHandler EntryRemoved;
        public event NotifyHandler LogCleared;
        /// <summary>
        /// Guards entries only; pending is locked on the list object itself.
        /// </summary>
        private readonly object entriesLock = new object();
        /// <summary>
        /// Entries waiting to be written to disk. Record appends them and Flush drains them.
        /// </summary>
        public System.Collections.Generic.List<EventLogEntry> pending = new System.Collections.Generic.List<EventLogEntry>();
        private string reportAttachment;

        public static ActivityLog Instance {
            get {
                if (instance == null) {
                    instance = new ActivityLog();
                }
                return instance;
            }
        }


        private ActivityLog() {
            entries = new System.Collections.Generic.List<EventLogEntry>();
        }

        /// <summary>
        /// Records one entry: it may update LastTradingEntry, is added to the display list unless
        /// headless, and is always queued for the file.
        /// </summary>
        public void Record(EventLogEntry ev) {
            if (ev.Kind == LogEntryType.Trading) {
                LastTradingEntry = ev;
            }
            if (!com.TalnoNor.Trading.util.Utils.IsHeadless) {
                lock (entriesLock) {
                    // Trims the list in blocks of 100: at 1101 entries it drops to 1001 before the
                    // add, so the list never holds more than 1101.
                    if (entries.Count > 1100) {
                        entries.RemoveRange(0, 100);
                    }
                    entries.Add(ev);
                }
            }
            lock (pending) {
                pending.Add(ev);
            }
            if (EntryAdded != null) {
                EntryAdded(ev);
            }
            // Writes to disk right away unless Suspend was called.
            if (!suspended) {
                Flush();
            }
        }

        /// <summary>
        /// Forces a write even while suspended.
        /// </summary>
        public void RecordAndFlush(EventLogEntry ev) {
            Record(ev);
            Flush();
        }

        /// <summary>
        /// Writes whatever is queued before switching to deferred mode.
        /// </summary>
        public void Suspend() {
            suspended = true;
            Flush();
        }

        /// <summary>
        /// Removes only the first entry with a matching Id. EntryRemoved fires even when no entry
        /// matched.
        /// </summary>
        public void RemoveById(string id) {
            lock (entriesLock) {
                int num = entries.FindIndex(p => p.Id == id);
                if (num >= 0) {
                    entries.RemoveAt(num);
                }
            }
            if (EntryRemoved != null) {
                EntryRemoved(id);
            }
        }

        /// <summary>
        /// Pending entries are written first, so clearing the display never loses them from the
        /// file.
        /// </summary>
        public void ClearAll() {
            Flush();
            lock (entriesLock) {
                entries.Clear();
            }
            LastTradingEntry = null;
            if (LogCleared != null) {
                LogCleared();
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while Record keeps
        /// adding.
        /// </summary>
        public System.Collections.Generic.List<EventLogEntry> GetAll() {
            lock (entriesLock) {
                System.Collections.Generic.List<EventLogEntry> list = new System.Collections.Generic.List<EventLogEntry>();
                list.AddRange(entries);
                return list;
            }
        }

        /// <summary>
        /// Returns a new list of the entries whose Kind equals the given type, built under the
        /// lock.
        /// </summary>
        public System.Collections.Generic.List<EventLogEntry> GetByType(LogEntryType type) {
            lock (entriesLock) {
                System.Collections.Generic.List<EventLogEntry> list = new System.Collections.Generic.List<EventLogEntry>(entries.Count);
                foreach (EventLogEntry it in entries) {
                    if (it.Kind == type) {
                        list.Add(it);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Reads entries back from the daily files rather than from memory. The hash acts as a set
        /// of allowed kind names, matched against Kind.ToString().
        /// </summary>
        public System.Collections.Generic.List<EventLogEntry> GetInRange(System.DateTime startTime, System.DateTime endTime, System.Collections.Hashtable hash) {
            System.Collections.Generic.List<EventLogEntry> list = new System.Collections.Generic.List<EventLogEntry>();
            bq.AppPaths.EnsureDirectory(bq.AppPaths.LogsFolder);
            string[] files = System.IO.Directory.GetFiles(bq.AppPaths.LogsFolder, "*.log", System.IO.SearchOption.TopDirectoryOnly);
            for (int fileIndex = 0; fileIndex < files.Length; fileIndex++) {
                // A file qualifies when its name parses as a date in either format and that
                // midnight falls between the start date and endTime. Entries inside it are then
                // filtered by their exact time.
                if (System.DateTime.TryParseExact(System.IO.Path.GetFileNameWithoutExtension(files[fileIndex]), new string[] { "yyyy-MM-dd", "dd.MM.yyyy" }, DateFormatInfo, System.Globalization.DateTimeStyles.None, out System.DateTime dt) && dt >= startTime.Date && dt <= endTime) {
                    string[] array = System.IO.File.ReadAllLines(files[fileIndex]);
                    string text = "";
                    // Joins lines into one record until the next line starts with "->" or the file
                    // ends, so a message that spans several lines is parsed as a whole.
                    for (int num = 0; num < array.Length; num++) {
                        text = text + array[num] + "\n";
                        if (num == array.Length - 1 || array[num + 1].StartsWith("->")) {
                            EventLogEntry item = Parse(text);
                            // Records that Parse rejects come back as null and are skipped.
                            if (item != null && item.Time >= startTime && item.Time <= endTime && hash.ContainsKey(item.Kind.ToString())) {
                                list.Add(item);
                            }
                            text = "";
                        }
                    }
                }
            }
            return list;
        }

        public void OpenLog(string path) {
            
        }

        /// <summary>
        /// Moves all pending entries out under the lock, then formats and appends them outside it.
        /// If formatting or writing throws, the error is swallowed and that batch is not queued
        /// again.
        /// </summary>
        public void Flush() {
            if (pending.Count == 0) {
                return;
            }
            EventLogEntry[] array;
            lock (pending) {
                array = new EventLogEntry[pending.Count];
                pending.CopyTo(array);
                pending.Clear();
            }
            try {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                for (int i = 0; i < array.Length; i++) {
                    stringBuilder.AppendLine(FormatEntry(array[i]));
                }
                AppendToDailyFile(stringBuilder.ToString());
            }
            catch {
            }
        }

        /// <summary>
        /// The file name uses the local date at write time, not each entry's time, so a batch
        /// flushed just after midnight goes into the new day's file.
        /// </summary>
        public static void AppendToDailyFile(string totalString) {
            lock (fileLock) {
                if (!System.IO.Directory.Exists(bq.AppPaths.LogsFolder)) {
                    System.IO.Directory.CreateDirectory(bq.AppPaths.LogsFolder);
                }
                System.IO.File.AppendAllText(System.IO.Path.Combine(bq.AppPaths.LogsFolder, $"{com.TalnoNor.Trading.util.Utils.LocalNow.ToString("yyyy-MM-dd")}.log"), totalString);
            }
        }

        public void AttachLog(string path) {
  
        }

        /// <summary>
        /// Returns early when no attachment path is set; otherwise sends one mail with that
        /// attachment through the mail service.
        /// </summary>
        public void SendReport() {
            if (reportAttachment == null) {
                return;
            }
            string array = "reports@mail.example";
            string zsd = "Test";
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            bq.MailRequest request = new bq.MailRequest();
            request.To = new string[1] {
                                array
                            };
            request.Subject = zsd;
            request.Body = stringBuilder.ToString();
            request.Attachments = new string[1] {
                                reportAttachment
                            };
            bq.MailService.Instance.Send(request);
          
        }

        /// <summary>
        /// Builds a Trading entry stamped with server time. Its action is the translated message
        /// name, and its text joins the message's data rows.
        /// </summary>
        public static EventLogEntry FromMessage(hy.TradeMessage mes) {
            string text = "";
            string empty = "";
            // Each row is a string array. A row whose first item is "AdditionalProperty.Account"
            // supplies the account from its second item.
            foreach (string[] datum in mes.Data) {
                if (datum[0] == "AdditionalProperty.Account") {
                    empty = datum[1];
                }
                bool hidden = false;
                string[] array = datum;
                // Appends each item of the row followed by ":", stopping at the first item whose
                // "AdditionalProperty."-prefixed key is hidden.
                foreach (string tag in array) {
                    if (bq.Localizer.IsHiddenKey("AdditionalProperty." + tag)) {
                        hidden=true;
                        break;
                    }
                    text=text+tag + ":";
                }
                // For a row that is not hidden, the trailing ":" is cut and "; " is added; rows
                // ["Price","10"] then ["Qty","5"] give "Price:10; Qty:5; ".
                if (!string.IsNullOrEmpty(text) && !hidden) {
                    text = text.Substring(0, text.Length - 1);
                }
                if (!hidden) {
                    text += "; ";
                }
            }
            // Cuts only the final space, so the example ends as "Price:10; Qty:5;".
            if (!string.IsNullOrEmpty(text)) {
                text = text.Substring(0, text.Length - 1);
            }
            QuoteField messageType = mes.GetSource();
            return new EventLogEntry(com.TalnoNor.Trading.util.Utils.ServerNow, bq.Localizer.Translate(mes.Name), text, LogEntryType.Trading, messageType, empty);
        }

        /// <summary>
        /// Rebuilds an entry from one record written by FormatEntry. It returns null for empty
        /// input or when any step throws, for example when the text is too short for the timestamp
        /// substring.
        /// </summary>
        public static EventLogEntry Parse(string text) {
            if (string.IsNullOrEmpty(text)) {
                return null;
            }
            try {
                EventLogEntry entry = new EventLogEntry();
                // An unknown source name yields -1 from IndexOf and is cast as is.
                entry.Source = (QuoteField)SourceNames.IndexOf(gk.TagParser.GetTagValue(text, "src"));
                // Warning entries keep their message as plain text; the others go through
                // ParseDescription.
                if (entry.Source != QuoteField.Warning) {
                    entry.ParseDescription(gk.TagParser.GetTagValue(text, "mes"));
                }
                else {
                    entry.SetSimpleDescription(gk.TagParser.GetTagValue(text, "mes"));
                    entry.IsSimpleDescription = true;
                }
                string text2 = gk.TagParser.GetTagValue(text, "act");
                string text3 = bq.Localizer.GetString("AdditionalProperty." + text2);
                // Uses the localized action when a translation exists, detected by the lookup
                // returning something other than the key itself; otherwise it keeps the raw tag
                // value.
                entry.Action = ((text3 != "AdditionalProperty." + text2) ? text3 : text2);
                entry.Kind = (LogEntryType)TypeNames.IndexOf(gk.TagParser.GetTagValue(text, "typ"));

                // The timestamp starts after the "->" prefix: 23 characters with milliseconds, or
                // 19 without them if the first parse fails. If both fail, Time keeps whatever the
                // last attempt left in it.
                if (!System.DateTime.TryParseExact(text.Substring(2, 23), "dd.MM.yyyy HH:mm:ss.fff", (System.IFormatProvider)DateFormatInfo, System.Globalization.DateTimeStyles.None, out entry.Time))
                    System.DateTime.TryParseExact(text.Substring(2, 19), "dd.MM.yyyy HH:mm:ss", (System.IFormatProvider)DateFormatInfo, System.Globalization.DateTimeStyles.None, out entry.Time);

                return entry;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Writes "-&gt;", an invariant-culture timestamp with milliseconds, then the typ, src, act
        /// and mes tags on one line. Parse and GetInRange depend on this exact layout.
        /// </summary>
        private static string FormatEntry(EventLogEntry ev) {
            return "->" + ev.Time.ToString("dd.MM.yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + " <typ>" + TypeNames[(int)ev.Kind] + "</typ> <src>" + SourceNames[(int)ev.Source] + "</src> <act>" + ev.Action + "</act> <mes>" + ev.ToLogString() + "</mes>";
        }
    }

    /// <summary>
    /// Builds order-entry properties for the execution algorithm and the on-behalf-of user.
    /// </summary>
    public static class ExecutionOptions {
        public const int NoUserSelected = -1;

        /// <summary>
        /// True when the session grants FUNCTION_DEALER_ADMIN.
        /// </summary>
        public static bool IsDealerAdmin {
            get {
                return hv.AppContext.Current.Session.HasFunction("FUNCTION_DEALER_ADMIN");
            }
        }

        /// <summary>
        /// Returns null when there is no current user or the user's pin does not parse as an int.
        /// </summary>
        public static int? CurrentPin {
            get {
                User user = hv.AppContext.Current.Session.CurrentUser;
                if (user == null) {
                    return null;
                }
                if (int.TryParse(user.Pin, out int result)) {
                    return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Lists the algorithms in a fixed order with values 0 to 5. ValidateProperties treats
        /// value 0 as the case that needs a user.
        /// </summary>
        public static System.Collections.Generic.List<com.TalnoNor.Trading.util.Utils.ComboItem> GetAlgorithmItems() {
            return new System.Collections.Generic.List<com.TalnoNor.Trading.util.Utils.ComboItem>()
            {
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.Manual), (object) 0),
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.Auto), (object) 1),
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.VWAP), (object) 2),
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.TWAP), (object) 3),
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.DARK_POOL_TRADING), (object) 4),
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.PERCENTAGE_OF_VOLUME), (object) 5)
            };
        }

        /// <summary>
        /// One item per execution user, using login as text and id as value.
        /// </summary>
        public static System.Collections.Generic.List<com.TalnoNor.Trading.util.Utils.ComboItem> GetOnBehalfOfItems() {
            var list = GetExecutionUsers().Select(x => {
                return new com.TalnoNor.Trading.util.Utils.ComboItem(x.login, x.id);
            }).ToList();
            // The "not selected" item always comes first, carrying NoUserSelected's value -1.
            list.Insert(0, new com.TalnoNor.Trading.util.Utils.ComboItem(bq.Localizer.GetString("controls.ExecutionControl.NotSelected"), -1));
            return list;
        }

        public static System.Collections.Generic.List<ExecutionUser> GetExecutionUsers() {
            return ExecutionUser.Parse(hv.AppContext.Current.Session.GetVariable("VALUE_ON_BEHALF_OF_USERS", null));
        }

        /// <summary>
        /// Returns two properties: the algorithm, defaulting to 0 when null, and the selected user,
        /// defaulting to -1 when null.
        /// </summary>
        public static System.Collections.ArrayList BuildProperties(ExecutionForManualAlgorithm? executionAlgorithm, int? executionSelectedUser) {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            ExecutionForManualAlgorithm algorithm = (ExecutionForManualAlgorithm)(executionAlgorithm.HasValue ? (int)executionAlgorithm.Value : 0);
            int user = executionSelectedUser.HasValue ? executionSelectedUser.Value : -1;
            list.Add(new bq.OrderProperty("controls.ExecutionControl.OrderAlgorithm", algorithm, 185, "property.Order Entry"));
            list.Add(new bq.OrderProperty("controls.ExecutionControl.OnBehalfOf", user, 185, "property.Order Entry"));
            return list;
        }

        /// <summary>
        /// Shows an error and returns false only when the session is a dealer admin, the algorithm
        /// property is 0, and the user property is -1. A missing property skips the check.
        /// </summary>
        public static bool ValidateProperties(System.Collections.ArrayList props) {
            bq.OrderProperty algorithmProperty = bq.OrderProperty.Find(props, "controls.ExecutionControl.OrderAlgorithm");
            if (IsDealerAdmin && algorithmProperty != null && (int)algorithmProperty.Value == 0) {
                bq.OrderProperty userProperty = bq.OrderProperty.Find(props, "controls.ExecutionControl.OnBehalfOf");
                if (userProperty != null && (int)userProperty.Value == -1) {
                    hw.Dialogs.ShowError(bq.Localizer.GetString("panels.visualTrading.OnBehalfOfNotSupported"), null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the localized display name for an algorithm value, used for the combo items.
        /// </summary>
        public static string GetAlgorithmName(ExecutionForManualAlgorithm algorithm) {
            return fz.EnumLocalizer.GetName<ExecutionForManualAlgorithm>(algorithm );
        }
    }
}
