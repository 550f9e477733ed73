/*
 * Emulates a quote vendor connection that replays historical quotes from files in an offline
 * directory instead of a live feed. SendMessageToVendor is the main entry point. A Subscribe
 * message groups the requested instrument grid into quote sources and builds a quote provider over
 * the requested time range. It then wires the provider into a QuotesProbe whose background
 * callback feeds the shared simulated trade server, and hands the probe back on the query. Request
 * and Parameters messages exchange settings with the user: the modelling scheme, and the offline
 * directory whose file names (SYMBOL.PERIOD.ext) give the lists of available symbols and periods.
 * The connection members only raise the connect and disconnect events and report fixed states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using com.TalnoNor.Trading.util;
using LorbeVik.Connection;
using LorbeVik.Cache.Instruments;
using ConnectionHandler = Connections.ConnectionHandler;
using QuoteSubscription = App.Messages.SubscriptionList;
using QuoteProcessorBase = Utilities.EventQueue<com.TalnoNor.Trading.message.QuoteMessage>;
using Instrument1MGrid = Charting3.ChartHost;
using InstrumentSource = CashPricing.CashItemGroup;
using IQuotesProvider = CashPricing.QuoteAggregator;
using MultiInstrumentQuotes = CashPricing.QuoteAggregator;
using SingleInstrumentQuotes = CashPricing.SingleGroupQuoteSource;
using ConnectionChangedEventArgs = Connections.ConnectionStatus;

namespace App.IxmevoHistory
{
    internal class HistoryEmulateVendor : QuoteProcessorBase, global::Connections.IQuoteSession, global::Connections.ConnectionEndpoint, IDisposable
    {
        /// <summary>
        /// The scheme strings are passed unchanged to the quote providers and offered as the
        /// choices of the "Modelling shema" selector; the constructor picks index 1, "O H L C", as
        /// the default.
        /// </summary>
        private string[] modellingSchemes = { "C", "O H L C", "O H M L C", "O OH/2 H HL/2 L LC/2 C" };

        // Параметры для передачи юзеру (пользователям)
        private static string[] _propNames = { "Offline data directory" };

        /// <summary>
        /// Set in the constructor, trimmed in place by GetOfflineDirectory, and written into the
        /// offline directory properties of Request and Parameters messages.
        /// </summary>
        private string offlineDirectory;
        private SimulatedTradeServer tradeServer;
        private string modellingScheme;
        /// <summary>
        /// Rebuilt on each non-empty Subscribe with one entry per grid row, in grid order,
        /// duplicates kept.
        /// </summary>
        private List<InstrumentDescription> selectedInstrumentDescr;
        /// <summary>
        /// Replaced by a new probe on each non-empty Subscribe; an empty grid leaves the earlier
        /// probe (null before the first one) in place.
        /// </summary>
        private QuotesProbe probe;
        private ServerConnectionMode connectMode;
        private IQuotesProvider quotesProvider;
        /// <summary>
        /// Kept newest first by AddListener, so NotifyListeners calls the most recently added
        /// listener first.
        /// </summary>
        private ArrayList listeners;

        internal HistoryEmulateVendor()
            : base("IXMEVOHistoryEmulateProcessor", false)
        {
            selectedInstrumentDescr = new List<InstrumentDescription>();

            listeners = new ArrayList();

            // The default directory is the "offline" folder next to the entry executable, e.g.
            // C:\App\offline for C:\App\app.exe; with no entry assembly it falls back to the drive
            // root.
            Assembly assembly = global::System.Reflection.Assembly.GetEntryAssembly();
            offlineDirectory = assembly != null
                ? @Path.GetDirectoryName(assembly.Location) + "\\offline"
                : @"C:\";

            // Every emulator instance shares the one simulated trade server, which receives the
            // replayed quotes through the probe.
            tradeServer = SimulatedTradeServer.Instance;

            modellingScheme = modellingSchemes[1];
        }

        /// <summary>
        /// Dispatches on the emulator message type; a message that is not an EmulatorMessage gives
        /// a null type, matches no case and is ignored.
        /// </summary>
        public void SendMessageToVendor(global::Connections.TerminalMessage message)
        {
            Query query;
            List<Instrument1MGrid> source;
            DynProperty prop;
            Hashtable list;
            switch ((message as EmulatorMessage)?.GetMessageType())
            {
                case MessageType.Subscribe:
            {
                // Subscribe messages must be Query objects; the cast throws otherwise.
                query = (Query)message;

                // quantization
                this.checkQuantization(query.IsShowQuantized());

                // Грид инструментов
                source = query.GetSymbolGrid() ?? new List<Instrument1MGrid>();
                // With an empty grid, the old provider, probe and instrument list are all kept and
                // only the probe is returned.
                if (source.Count > 0)
                {
                    // Период котировок с которого заполняем кэш (нижняя граница)
                    DateTime minValue = DateTime.MinValue;
                    // A missing bound leaves the range open at that end, and given dates are
                    // converted to UTC before reaching the provider.
                    if (query.FromDate() != null)
                    {
                        minValue = query.FromDate().Value.ToUniversalTime();
                    }

                    // Верхняя граница
                    var maxValue = DateTime.MaxValue;
                    if (query.ToDate() != null)
                    {
                        maxValue = query.ToDate().Value.ToUniversalTime();
                    }

                    // The field is overwritten below, and Dispose only releases the current
                    // provider, so the old one is released here or not at all.
                    var disposable = this.quotesProvider as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }

                    // Провайдер котировок по грид инструментов
                    InstrumentSource[] sources = MultiInstrumentQuotes.GroupCashItems(source);
                    this.probe = new QuotesProbe();
                    // One group is replayed by a single-group source whose Source supplies the
                    // quotes directly; two or more groups go to the aggregator, which merges them.
                    if (sources.Length == 1)
                    {
                        this.quotesProvider = new SingleInstrumentQuotes(sources[0], modellingScheme, minValue, maxValue);
                        this.probe.getQuote = new GetQuote(((SingleInstrumentQuotes)this.quotesProvider).Source.GetNewQuote);
                    }
                    else
                    {
                        this.quotesProvider = new MultiInstrumentQuotes(sources, modellingScheme, minValue, maxValue);
                        this.probe.getQuote = new GetQuote(this.quotesProvider.GetNewQuote);
                    }
                    // Reset restarts the provider, and each quote taken in the background is
                    // passed to the simulated trade server.
                    this.probe.reset = new Reset(this.quotesProvider.Reset);
                    this.probe.getQuoteInBackground = new GetQuoteInBackground(this.tradeServer.ProcessQuote);

                    this.selectedInstrumentDescr.Clear();
                    for (int index = 0; index < source.Count; ++index)
                    {
                        this.selectedInstrumentDescr.Add(source[index].InstrumentDescription);
                    }

                    // Оценка количества котировок
                    query.setQuotesCount(quotesProvider.GetCount());
                }

                query.setRootFail(this.probe);
                break;
            }
                case MessageType.Request:
            {
                    // Request messages must be ParametersRequest objects; their parameters are
                    // read and partly filled in place.
                    ArrayList arrayList = ((ParametersRequest)message).getParameters();

                    // Параметры
                prop = DynProperty.FindProperty(arrayList, "Modelling shema");
                // A null value keeps the current scheme, and a change only affects providers built
                // by later Subscribe messages.
                if (prop != null)
                {
                    if (prop.Value != null)
                    {
                        this.modellingScheme = prop.Value.ToString();
                    }
                }

                // Both directory properties are overwritten with the current directory, so the
                // user's values here are not read back.
                prop = DynProperty.FindProperty(arrayList, "offlineDir");
                if (prop != null)
                {
                    prop.Value = offlineDirectory;
                }

                prop = DynProperty.FindProperty(arrayList, _propNames[0]);
                if (prop != null)
                {
                    prop.Value = offlineDirectory;
                }

                break;
            }
                case MessageType.Parameters:
            {
                // Fills the message with a fresh table; the symbol and period lists are rescanned
                // from disk on every such message.
                var customBody = (CustomBody)message;
                list = new Hashtable();
                list["symbols"] = this.AvailableSymbols;
                list["periods"] = this.AvailablePeriods;
                list["sessionId"] = "0";
                list["pin"] = 0;
                list["role"] = 0;
                list[_propNames[0]] = new DynProperty(_propNames[0], offlineDirectory, 170, "History")
                {
                    SelectorType = FileFolderSelectorType.Folder,
                };

                // The current scheme is the value and all four schemes are the choices, in array
                // order.
                list["Modelling shema"] = new DynProperty("Modelling shema", modellingScheme, 27, "property.appearance", new Object[]
                {
                    modellingSchemes[0],
                    modellingSchemes[1],
                    modellingSchemes[2],
                    modellingSchemes[3],
                });
                customBody.setParameters(list);
                break;
            }
        }
        }

        /// <summary>
        /// Only stored and returned; nothing in this class reads it.
        /// </summary>
        public ServerConnectionMode Mode
        {
            get
            {
                return this.connectMode;
            }
            set
            {
                this.connectMode = value;
            }
        }

        /// <summary>
        /// Настройки квотера после подключения
        /// </summary>
        /// <param name="rs"></param>
        public void InitRules(com.TalnoNor.Trading.cache.Rules rs)
        {
        }

        /// <summary>
        /// The flag is not consulted; any current provider is reset, and with none the call does
        /// nothing.
        /// </summary>
        private void checkQuantization(bool correctQuotes)
        {
            if (this.quotesProvider == null)
                return;
            this.quotesProvider.Reset();
         }

        /// <summary>
        /// A listener already present is not added twice.
        /// </summary>
        public void AddListener(App.Alerts.ConnectionBase listener)
        {
            if (this.listeners.Contains(listener))
                return;
            this.listeners.Insert(0, listener);
        }

        /// <summary>
        /// Removing a listener that was never added does nothing.
        /// </summary>
        public void RemoveListener(App.Alerts.ConnectionBase listener)
        {
            if (!this.listeners.Contains(listener))
                return;
            this.listeners.Remove(listener);
        }

        /// <summary>
        /// Listeners are called one after another on the caller's thread, in list order.
        /// </summary>
        protected void NotifyListeners(global::com.TalnoNor.Trading.message.Message msg)
        {
            for (int index = 0; index < this.listeners.Count; ++index)
            {
                ((App.Alerts.ConnectionBase)this.listeners[index]).newMessage(this, msg);
            }
        }

        /// <summary>
        /// Quote subscriptions through this interface are answered with false; the replay is set up
        /// by the Subscribe message in SendMessageToVendor.
        /// </summary>
        public bool SubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            return false;
        }

        public bool UnSubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            return false;
        }

        /// <summary>
        /// Raises VendorMessage only when a handler is attached.
        /// </summary>
        protected virtual void OnVendorMessage(Hashtable message)
        {
            VendorMessage?.Invoke(this, message);
        }

        public event global::Connections.ConnectionMessageHandler VendorMessage;

        public event global::Connections.TraceMessageHandler OnMessageSndRcv;

        /// <summary>
        /// The emulator reports itself connected whether or not Connect was called.
        /// </summary>
        public bool Connected
        {
            get
            {
                return true;
            }
        }

        public string VendorName
        {
            get { return "IXMEVO"; }
        }

        /// <summary>
        /// Reconnecting is not supported and always throws.
        /// </summary>
        public global::Connections.StatusBase Reconnect()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Connect ignores its parameters, raises OnConnect if anyone listens and always reports
        /// success.
        /// </summary>
        public global::Connections.StatusBase Connect(global::Connections.ParamsBase parameters)
        {
            this.OnConnect?.Invoke(this);

            return new ConnectionChangedEventArgs(true);
        }

        /// <summary>
        /// The reason is ignored; only OnDisconnect is raised.
        /// </summary>
        public void Disconnect(com.TalnoNor.Trading.commons.connection.DisconnectReason reason)
        {
            this.OnDisconnect?.Invoke(this);
        }

        /// <summary>
        /// Always reports not paused; values assigned to the setter are discarded.
        /// </summary>
        public bool Paused
        {
            get { return false; }
            set { }
        }

        public event ConnectionHandler OnDisconnect;

        public event ConnectionHandler OnConnect;

        public void Dispose()
        {
            // The replay's provider makes its quotes on a thread of its own, which ends with it.
            (this.quotesProvider as IDisposable)?.Dispose();
            // Clearing the field makes a second Dispose and a later checkQuantization do nothing.
            this.quotesProvider = null;
        }

        /// <summary>
        /// Директория
        /// </summary>
        /// <returns></returns>
        protected string GetOfflineDirectory()
        {
            // The trimmed value is stored back, so later readers see it without surrounding
            // spaces; a null or blank setting yields null.
            offlineDirectory = offlineDirectory != null ? offlineDirectory.Trim() : "";
            if (offlineDirectory == "")
                return null;
            DirectoryInfo directory = null;
            // A missing directory is created; if creation throws, the method returns null instead
            // of passing the error on.
            if (!Directory.Exists(offlineDirectory))
            {
                try
                {
                    directory = Directory.CreateDirectory(offlineDirectory);
                }
                catch (Exception)
                {
                    directory = null;
                }
            }
            else
                directory = new DirectoryInfo(offlineDirectory);
            if (directory == null)
                return null;
            string fullName = directory.FullName;
            // Compares the last character with the backslash code, so the result always ends in a
            // separator, e.g. C:\App\offline becomes C:\App\offline\.
            if (fullName[fullName.Length - 1] != 92)
                fullName += "\\";
            return fullName;
        }

        /// <summary>
        /// Получить из имени файла символ и таймфрейм
        /// SYMBOL.PERIOD.ext, отрицательный период с префиксом "minus"
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="symbol"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        private bool getRealNames(string fileName, ref string symbol, ref int period)
        {
            // Returns true only for names with a numeric second part, e.g. EUR_USD.60.csv gives
            // symbol EUR/USD and period 60; symbol is set even when the result is false.
            bool ret = false;
            if (fileName == null)
                return ret;
            var splits = fileName.Split('.');

            if ((splits != null) && (splits.Length > 0))
            {
                // Underscores before any parenthesis become slashes and the first parenthesised
                // part is kept, e.g. XAU_USD(2).15.csv gives XAU/USD(2).
                string[] symbolsplits = splits[0].Split('(');
                symbol = symbolsplits[0].Replace('_', '/');
                if (symbolsplits.Length >= 2)
                {
                    symbol += "(" + symbolsplits[1];
                }


                // A name without a dot gets period 0 and the method returns false, so such files
                // are left out of both lists.
                if (splits.Length == 1)
                {

                    period = 0;
                }
                else
                {
                    int mod = 1;
                    // A negative period is written with a "minus" prefix, e.g. EURUSD.minus5.csv
                    // gives period -5.
                    if (splits[1].StartsWith("minus"))
                    {
                        mod = -1;
                        splits[1] = splits[1].Replace("minus", "");
                    }
                    // A non-numeric second part, e.g. EURUSD.data, makes the name invalid and the
                    // period 0.
                    if (Int32.TryParse(splits[1], out var pr))
                    {
                        period = pr * mod;
                    }
                    else
                    {
                        period = 0;
                        return false;
                    }

                    ret = true;
                }

            }

            return ret;

        }

        /// <summary>
        /// Lists each distinct symbol once, in the order the files are returned; when no directory
        /// is usable or listing it throws, the catch leaves an empty array.
        /// </summary>
        public string[] AvailableSymbols
        {
            get
            {
                string directory = GetOfflineDirectory();
                if (directory != "")
                {
                    string[] files = null;
                    try
                    {
                        files = Directory.GetFiles(directory);
                    }
                    catch (Exception)
                    {
                        files = null;
                    }
                    if (files != null)
                    {
                        // real files
                        var real = new List<string>();
                        // Files whose names do not parse are skipped, and a symbol seen in an
                        // earlier file is not added again.
                        foreach (string file in files)
                        {
                            string fileName = @Path.GetFileName(file);
                            string symbol = "";
                            int period = 0;
                            if ((getRealNames(fileName, ref symbol, ref period)) && (!real.Contains(symbol)))
                            {
                                real.Add(symbol);
                            }
                        }

                        if (real.Count > 0)
                        {
                            return real.ToArray();
                        }

                        return new string[0];
                    }
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Built like AvailableSymbols but collects distinct periods, so EURUSD.60.csv and
        /// GBPUSD.60.csv contribute a single 60.
        /// </summary>
        public int[] AvailablePeriods
        {
            get
            {
                string directory = GetOfflineDirectory();
                if (directory != "")
                {
                    string[] files = null;
                    try
                    {
                        files = Directory.GetFiles(directory);
                    }
                    catch (Exception)
                    {
                        files = null;
                    }
                    if (files != null)
                    {
                        // real files
                        var real = new List<Int32>();
                        foreach (string file in files)
                        {
                            string fileName = @Path.GetFileName(file);
                            string symbol = "";
                            int period = 0;
                            if ((getRealNames(fileName, ref symbol, ref period)) && (!real.Contains(period)))
                            {
                                real.Add(period);
                            }
                        }

                        if (real.Count > 0)
                        {
                            return real.ToArray();
                        }

                        return new int[0];
                    }
                }
                return new int[0];
            }
        }
    }
}
