/*
 * Serves locally stored quote history as a simulated vendor feed, answering vendor messages
 * without any network connection. A response message selects instruments and a date range, which
 * builds a single- or multi-symbol history source and wires its quote, reset and time-update
 * callbacks into an SdsProvider handed back in the message. A request message advertises the
 * symbols and periods found by parsing file names in the offline folder, plus folder and
 * modelling-scheme properties. A change message writes the user's choices back into the shared
 * folder and modelling-mode fields, which later requests and responses read.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.util;
using TradeLogic;
using LorbeVik;
using LorbeVik.Cache.Instruments;
using LorbeVik.Connection;
using LorbeVik.Cache.RelatedObjects;
using LorbeVik.Historical;
using LorbeVik.RM;

namespace App.Trading.Calc {
    internal class IxmevoHistoryProcessor : VendorConnectionBase, SdsProviderOriginal, DataStream, IDisposable {
        /// <summary>
        /// Holds the display name of the folder property; MSG_REQUEST uses it as both key and
        /// label, and MSG_RESPONSE_ON_CHANGE searches for it by the same name.
        /// </summary>
        private static readonly string[] offline_directory;

        private List<InstrumentDescription> instrumentDescription;
        private ArrayList Listeners;
        private string data_dir;
        private TradeServerEmulator dateTimeService;
        private string[] modelling_modes;
        private string modellingMode;
        private SdsProvider dataSourceOriginal;
        private ServerConnectionMode mode;
        private IHistoryDataSource dataSource;

        static IxmevoHistoryProcessor() {
            offline_directory = new string[] { "Offline data directory" };
        }

        #region Base Properties
        /// <summary>
        /// Defaults the folder to an "offline" subfolder beside the entry executable, or to C:\
        /// when there is no entry assembly. The modelling mode defaults to index 1, "O H L C".
        /// </summary>
        internal IxmevoHistoryProcessor()
            : base("IXMEVOHistoryEmulateProcessor", false) {
            this.instrumentDescription = new List<InstrumentDescription>();
            this.Listeners = new ArrayList();
            Assembly entryApp = Assembly.GetEntryAssembly();
            if(entryApp != null) {
                this.data_dir = Path.GetDirectoryName(entryApp.Location) + @"\offline";
            }
            else {
                this.data_dir = @"C:\";
            }
            this.dateTimeService = TradeServerEmulator.Instance;
            this.modelling_modes = new string[] {
                "C",
                "O H L C",
                "O H M L C",
                "O OH/2 H HL/2 L LC/2 C"};
            this.modellingMode = this.modelling_modes[1];
        }

        /// <summary>
        /// Dispatches on the message class; other class IDs are ignored.
        /// </summary>
        public void SendMessageToVendor(Message message) {
            switch(message.ClassID) {
                case ClassID.MSG_RESPONSE:
                    ResponseMessage lMessForResp = (ResponseMessage)message;
                    bool lCorrectQuotes = lMessForResp.CorrectQuotes;
                    // Resets the current history source, if any, before it is disposed and
                    // replaced below.
                    tryCreateSimulationDataSource(lCorrectQuotes);
                    // A null instrument list is treated as empty, which skips the rebuild and
                    // returns whatever SdsProvider was built before (null if none was).
                    List<InstrumentDescription> lInstruments = lMessForResp.GetInstruments() ?? new List<InstrumentDescription>();
                    if(lInstruments.Count > 0) {
                        // Missing bounds open the range: no begin date means DateTime.MinValue and
                        // no end date means DateTime.MaxValue. Given bounds are converted to UTC.
                        DateTime lDateBegin = DateTime.MinValue;
                        if(lMessForResp.DateBegin.HasValue)
                            lDateBegin = lMessForResp.DateBegin.Value.ToUniversalTime();
                        DateTime lDateEnd = DateTime.MaxValue;
                        if(lMessForResp.DateEnd.HasValue)
                            lDateEnd = lMessForResp.DateEnd.Value.ToUniversalTime();
                        // The old source is disposed before the field is overwritten; otherwise
                        // its resources would stay open with no reference left to them.
                        IDisposable lDisposable = (object)this.dataSource as IDisposable;
                        if(lDisposable != null)
                            lDisposable.Dispose();
                        HistoryFeedAdapter[] lHistoryFeedAdapters = MultiSymbolDataSource.WhereQueryInstruments(lInstruments);
                        this.dataSourceOriginal = new SdsProvider();
                        // Exactly one adapter uses the single-symbol source and takes quotes from
                        // its Feed. Zero or several adapters use the multi-symbol source, which
                        // supplies quotes itself.
                        if(lHistoryFeedAdapters.Length == 1) {
                            this.dataSource = new SingleSymbolDataSource(lHistoryFeedAdapters[0], modellingMode, lDateBegin, lDateEnd);
                            this.dataSourceOriginal.NewQuoteHandler = ((SingleSymbolDataSource)this.dataSource).Feed.GetNewQuote;
                        }
                        else {
                            this.dataSource = new MultiSymbolDataSource(lHistoryFeedAdapters, modellingMode, lDateBegin, lDateEnd);
                            this.dataSourceOriginal.NewQuoteHandler = ((MultiSymbolDataSource)this.dataSource).GetNewQuote;
                        }
                        this.dataSourceOriginal.dataSourceReset = this.dataSource.Reset;
                        // Quote updates go to the shared TradeServerEmulator instance so that the
                        // emulated server time follows the replayed history.
                        this.dataSourceOriginal.QuoteUpdateHandler = this.dateTimeService.OnQuoteUpdate;
                        // Replaces the stored instruments with the Clone results of the requested
                        // ones, in request order.
                        instrumentDescription.Clear();
                        for(Int32 index = 0; index < lInstruments.Count; index++) {
                            instrumentDescription.Add(lInstruments[index].Clone());
                        }
                        lMessForResp.SetCountInf(this.dataSource.GetCount());
                    }
                    lMessForResp.SetSds(this.dataSourceOriginal);
                    break;
                case ClassID.MSG_RESPONSE_ON_CHANGE:
                    // Only items whose value is non-null change state; missing or null items leave
                    // the current mode and folder as they are.
                    ArrayList lParams = ((ResponseMessageOnChange)message).GetParams();
                    PropertyItem lParameterOption = PropertyItem.FindByName(lParams, "Modelling shema");
                    if((lParameterOption != null) && (lParameterOption.GetValue() != null)) {
                        modellingMode = lParameterOption.GetValue().ToString();
                    }
                    // The folder is also read from the user. A folder property with a non-null
                    // value replaces the current folder.
                    lParameterOption = PropertyItem.FindByName(lParams, "offlineDir");
                    if((lParameterOption != null) && (lParameterOption.GetValue() != null)) {
                        this.data_dir = lParameterOption.GetValue().ToString();
                    }
                    // This check runs after "offlineDir", so when both properties are present this
                    // one decides the folder.
                    lParameterOption = PropertyItem.FindByName(lParams, offline_directory[0]);
                    if((lParameterOption != null) && (lParameterOption.GetValue() != null)) {
                        this.data_dir = lParameterOption.GetValue().ToString();
                    }
                    break;
                case ClassID.MSG_REQUEST: {
                    RequestMessage requestMessage = (RequestMessage)message;
                    Hashtable lRequestParams = new Hashtable();
                    // Symbols and periods are rescanned from the folder each time a request is
                    // handled, so files added since the last request show up.
                    lRequestParams["symbols"] = this.AvailableSymbols;
                    lRequestParams["periods"] = this.AvailablePeriods;
                    lRequestParams["sessionId"] = "0";
                    lRequestParams["pin"] = 0;
                    lRequestParams["role"] = 0;
                    // The folder property is built from the current data_dir and shown as a folder
                    // selector, so the user's edit comes back through MSG_RESPONSE_ON_CHANGE.
                    lRequestParams[offline_directory[0]] = new PropertyItem(
                        offline_directory[0],
                        this.data_dir,
                        170,
                        "History") {
                            SelectorType = FileFolderSelectorType.Folder
                        };
                    // The scheme property offers the fixed list of four modes with the current
                    // mode selected.
                    lRequestParams["Modelling shema"] = new PropertyItem(
                        "Modelling shema",
                        this.modellingMode,
                        27,
                        "property.appearance",
                        this.modelling_modes
                        );
                    requestMessage.SetParams(lRequestParams);
                    break;
                }
            }
        }

        public LorbeVik.Connection.ServerConnectionMode Mode {
            get {
                return this.mode;
            }
            set {
                this.mode = value;
            }
        }
        #endregion


        #region
        public void InitRules(Rules rs) { }
        #endregion

        #region
        private void tryCreateSimulationDataSource(bool correctQuotes) {
            if(this.dataSource != null) {
                this.dataSource.Reset();
            }
        }
        #endregion


        /// <summary>
        /// Duplicates are ignored. New listeners go to the front, so RaiseMessage notifies the most
        /// recently added listener first.
        /// </summary>
        public void AddListener(IMessageListener listener) {
            if(Listeners.Contains(listener) == false) {
                Listeners.Insert(0, listener);
            }
        }
        public void RemoveListener(IMessageListener listener) {
            if(Listeners.Contains(listener)) {
                Listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Notifies listeners in list order; a listener that adds or removes listeners during the
        /// loop changes which entries the index reaches.
        /// </summary>
        protected void RaiseMessage(Message msg) {
            for(int index = 0; index < Listeners.Count; index++) {
                ((IMessageListener)Listeners[index]).newMessage(this, msg);
            }
        }

        #region SDSW
        /// <summary>
        /// Live subscription is not supported here; both calls report false and change nothing.
        /// </summary>
        public bool SubscribeQuote(SubscribeVendorMessage subscribeVendorMessage)
        {
            return false;
        }
        public bool UnSubscribeQuote(SubscribeVendorMessage subscribeVendorMessage)
        {
            return false;
        }
        #endregion

        #region Base Events
        protected virtual void OnVendorMessage(Hashtable message) {
            VendorMessage?.Invoke(this, message);
        }
        public event VendorMessageHandler VendorMessage;
        
        public event SendRcvMessageHandler OnMessageSndRcv;
        #endregion

        #region Base Properties
        /// <summary>
        /// Reports a connection at all times, since the data comes from local files.
        /// </summary>
        public bool Connected {
            get {
                return true;
            }
        }
        public string VendorName {
            get {
                return "IXMEVO";
            }
        }
        #endregion

        /// <summary>
        /// Raises Connecting and then Connected in turn, on the caller's thread, and reports
        /// success for any parameters.
        /// </summary>
        public ConnectionResult Connect(ConnectionParameters parameters) {
            OnConnect?.Invoke(this, EnPriceServerConnectState.Connecting);
            OnConnect?.Invoke(this, EnPriceServerConnectState.Connected);
            return new ConnectionResult(true);
        }
        public void Disconnect(DisconnectReason reason) {
            OnDisconnect?.Invoke(this);
        }
        public event DisconnectEventHandler OnDisconnect;
        public event ConnectEventHandler OnConnect;
        public bool IsStreaming {
            get { return false; }
            set { return; }
        }

        /// <summary>
        /// Clearing the field makes a later tryCreateSimulationDataSource skip its reset, and a
        /// later response build a new source.
        /// </summary>
        public void Dispose() {
            IDisposable lDisposable = (object)this.dataSource as IDisposable;
            if(lDisposable != null)
                lDisposable.Dispose();
            this.dataSource = null;
        }


        /// <summary>
        /// Trims data_dir and stores the trimmed value back. A blank value gives null. A missing
        /// folder is created, and a failed creation gives null. The result is the full path with a
        /// trailing backslash; for example, "C:\data " becomes "C:\data\".
        /// </summary>
        protected string GetOfflineDirectory() {
            data_dir = data_dir == null ? "" : data_dir.Trim();
            if (data_dir == "") return null;
            DirectoryInfo dir = null;
            if (!Directory.Exists(data_dir)) {
                try { dir = Directory.CreateDirectory(data_dir); }
                catch (Exception) { dir = null; }
            } else {
                dir = new DirectoryInfo(data_dir);
            }
            if (dir == null) return null;
            string res = dir.FullName;
            if (res[res.Length - 1] != '\\') res += '\\';
            return res;
        }

        /// <summary>
        /// Parses names of the form symbol.period[.ext]. For example, "EUR_USD.60.csv" gives symbol
        /// "EUR/USD" and period 60. "X(a).minus5" gives "X(a)" and -5. A name without a dot sets
        /// the symbol, sets period 0 and returns false. A non-numeric period also gives period 0
        /// and false.
        /// </summary>
        private bool dissectTheName(string fileName, ref string symbol, ref int period) {
            if (fileName == null) return false;
            string[] segments = fileName.Split('.');
            if (segments.Length == 0) return false;
            symbol = "";
            if (segments.Length >= 1) {
                // Only the text before the first '(' has underscores turned into slashes. Only the
                // first bracketed part is kept, so "A(b(c)" becomes "A(b".
                string[] arr = segments[0].Split('(');
                symbol = arr[0].Replace("_", "/");
                if (arr.Length >= 2)
                    symbol += "(" + arr[1];
            }
            if (segments.Length == 1) {
                period = 0;
                return false;
            }
            int k = 1;
            // A leading "minus" marks a negative period, because a '-' cannot be used to split the
            // name into parts here.
            if (segments[1].StartsWith("minus")) {
                k = -1;
                segments[1] = segments[1].Replace("minus", "");
            }
            if (Int32.TryParse(segments[1], out period)) {
                period *= k;
            } else {
                period = 0;
                return false;
            }
            return true;
        }

        public string[] AvailableSymbols {
            get {
                // A null from GetOfflineDirectory passes this check. Directory.GetFiles then
                // throws ArgumentNullException, which the catch turns into an empty result.
                string s_dir = GetOfflineDirectory();
                if (s_dir != "") {
                    string[] a = null;
                    try { a = Directory.GetFiles(s_dir); }
                    catch (Exception) { a = null; }
                    if (a != null) {
                        List<string> lst = new List<string>();
                        foreach (string s_file in a) {
                            string name = Path.GetFileName(s_file);
                            string symbol = "";
                            int period = 0;
                            // Only names that parse fully count. Each symbol is listed once, in
                            // the order its first file is found.
                            if (dissectTheName(name, ref symbol, ref period)) {
                                if (!lst.Contains(symbol))
                                    lst.Add(symbol);
                            }
                        }
                        if (lst.Count > 0) return lst.ToArray();
                        return new string[0];
                    }
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Collects the distinct periods across every parsable file, whatever the symbol, so a
        /// period is listed even if only one symbol has a file for it.
        /// </summary>
        public int[] AvailablePeriods {
            get {
                string s_dir = GetOfflineDirectory();
                if (s_dir != "") {
                    string[] a = null;
                    try { a = Directory.GetFiles(s_dir); }
                    catch (Exception) { a = null; }
                    if (a != null) {
                        List<int> lst = new List<int>();
                        foreach (string s_file in a) {
                            string name = Path.GetFileName(s_file);
                            string symbol = "";
                            int period = 0;
                            if (dissectTheName(name, ref symbol, ref period)) {
                                if (!lst.Contains(period))
                                    lst.Add(period);
                            }
                        }
                        if (lst.Count > 0) return lst.ToArray();
                        return new int[0];
                    }
                }
                return new int[0];
            }
        }
    }
}
