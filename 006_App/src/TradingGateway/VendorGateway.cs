/*
 * Wraps one back-end session behind the gateway's connection, quote, trade and history interfaces,
 * and forwards each call to the session it holds at that moment. The working-mode string picks the
 * back end: "TESTER" sets up the tester back end while constructing, and any other value means
 * Live, where Connect builds a ClusterMsgProcessor and wires its listener and events before
 * connecting. Messages from the session are fanned out to the registered listeners, and its
 * vendor-message, trace, connect and disconnect events are re-raised as this gateway's own events.
 * Dispose disposes the session, detaches the handlers and clears all three session fields.
 * SelectProcessor inspects the held sessions to decide which ZaltalixGateway, if any, should
 * handle a processor's mode.
 */
using App.Trading.Gateway;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using System;
using System.Collections;
using System.Collections.Generic;
using TradeCluster;
using LorbeVik.Connection;
using ConnectionHandler = Connections.ConnectionHandler;
using QuoteSubscription = App.Messages.SubscriptionList;
using HistoryParams = Charting3.HistoryRequest;
using PlaceOrderRequest = App.Messages.OrderRequestMessage;
using ReportParams = App.Messages.ReportDefinition;
using OrderReport = Trading.Orders.QuickTableSet;
using VendorMessageEnvelope = Connections.TradeMessage2;
using Struct = App.Alerts.AssetTypeMessage;

namespace TradingGateway
{
    public partial class VendorGateway : IVendorObject, Connections.IQuoteSession, Connections.ConnectionEndpoint, IDisposable, Connections.TradeSession, Connections.VendorConnection2, App.Alerts.ConnectionBase, Trading.History.IReloadHistoryProvider, Connections.IConnection
    {
        /// <summary>
        /// Fixed once in the constructor; Live is used for every mode string except exactly
        /// "TESTER".
        /// </summary>
        public enum WorkingMode
        {
            Tester = 0,
            Live = 1
        }

        /// <summary>
        /// Bit masks tested against a processor's Mode in SelectProcessor; a Mode of 3 sets both
        /// bits, 0 sets neither.
        /// </summary>
        private const int LazyModeFlag = 2;
        private const int StreamModeFlag = 1;

        /// <summary>
        /// Kept free of duplicates by AddListener; each listener gets every message passed to
        /// newMessage, in the order the listeners were added.
        /// </summary>
        private readonly List<App.Alerts.ConnectionBase> _listeners;
        private readonly WorkingMode _workingMode;
        /// <summary>
        /// After _ProxyCreate these three fields all reference one object, cast to three
        /// interfaces; in Live mode Connect is what sets them, and _unInit clears them.
        /// </summary>
        private Connections.TradeSession _stream;
        private Connections.IQuoteSession _streamProvider;
        private Connections.VendorConnection2 _historyProvider;

        public VendorGateway(string workingMode)
        {
            _listeners = new List<App.Alerts.ConnectionBase>();
            // The comparison is exact and case-sensitive, so "tester" or null selects Live.
            _workingMode = workingMode == "TESTER" ? WorkingMode.Tester : WorkingMode.Live;
            // Must run after _workingMode is assigned, because _init branches on it.
            _init();
        }

        public void Dispose()
        {
            (_stream as IDisposable)?.Dispose();
            // The session is disposed while its handlers are still attached; _unInit then detaches
            // them and nulls the fields, after which the forwarders using ?. return null or false.
            _unInit();
        }
        /// <summary>
        /// Does nothing when there is no session or it is not a ConnectionEndpoint.
        /// </summary>
        public void InitRules(com.TalnoNor.Trading.cache.Rules ruleSet) { (_stream as Connections.ConnectionEndpoint)?.InitRules(ruleSet); }
        public ServerConnectionMode Mode { get; set; }

        /// <summary>
        /// The mode the vendor was opened in (Live, or Tester for the back-tester).
        /// </summary>
        internal string OpenedMode
        {
            // Yields the enum name ("Tester" or "Live"), not the string passed to the constructor.
            get { return _workingMode.ToString(); }
        }
        public void AddListener(App.Alerts.ConnectionBase listener)
        {
            // The duplicate check stops one listener from receiving each message twice.
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }
        public void RemoveListener(App.Alerts.ConnectionBase listener)
        {
            // Removing a listener that was never added does nothing.
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }


        public bool Connected
        {
            // False while no session is held.
            get { return _ConnState(_stream); }
        }

        public string VendorName
        {
            // The fallback text is used when there is no session or it is not a
            // ConnectionEndpoint.
            get { return (_stream as Connections.ConnectionEndpoint)?.VendorName ?? "Unknown VeldeVo name"; }
        }
        public Connections.StatusBase Reconnect()
        {
            // Forwarded without a null check, so a session must already be held; in Live mode that
            // means Connect has run.
            return _stream.Reconnect();
        }
        public Connections.StatusBase Connect(Connections.ParamsBase parameters)
        {
            // Tester mode reuses the back end set up at construction, while Live builds and
            // registers a new ClusterMsgProcessor on every Connect.
            if (_workingMode == WorkingMode.Tester)
            {
                return _stream.Connect(parameters);
            }

            _ProxyCreate();
            return _stream.Connect(parameters);
        }
        public void Disconnect(DisconnectReason reason) { (_stream as Connections.ConnectionEndpoint)?.Disconnect(reason); }
        public void SendMessageToVendor(Connections.TerminalMessage message)
        {
            switch (_workingMode)
            {
            case WorkingMode.Live:
                // In live mode the order requests go to static order queues and never reach the
                // back end (VendorGateway.Requests.cs); everything else goes to the back end.
                bool queued = false;
                // queued starts false, so only a message the queue step claims is kept from the
                // session.
                QueueOrderRequest(message, ref queued);
                if (!queued)
                {
                    (_stream as Connections.ConnectionEndpoint)?.SendMessageToVendor(message);
                }

                break;

            case WorkingMode.Tester:
                // In tester mode every message, orders included, goes straight to the session.
                _stream?.SendMessageToVendor(message);
                break;
            }
        }

        /// <summary>
        /// Raised from the handlers that _RegisterIVendorStream attaches to the session.
        /// </summary>
        public event Connections.ConnectionMessageHandler VendorMessage;
        public event Connections.TraceMessageHandler OnMessageSndRcv;
        public event ConnectionHandler OnDisconnect;
        public event ConnectionHandler OnConnect;

        public bool SubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            // False when no quote session is held; UnSubscribeQuote behaves the same way.
            return _streamProvider?.SubscribeQuote(subscribeVendorMessage) ?? false;
        }
        public bool UnSubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            return _streamProvider?.UnSubscribeQuote(subscribeVendorMessage) ?? false;
        }
        public OrderReport GetReport(ReportParams paramsTable)
        {
            // This and the order calls below return null when no session is held.
            return _stream?.GetReport(paramsTable);
        }
        public OrderResult PlaceOrder(PlaceOrderRequest placeOrderMessage)
        {
            return _stream?.PlaceOrder(placeOrderMessage);
        }
        public OrderResult CancelOrder(App.Messages.GroupedOrderMessage cancelOrderMessage)
        {
            return _stream?.CancelOrder(cancelOrderMessage);
        }
        public OrderResult ReplaceOrder(App.Messages.ModifyOrderMessage replaceOrderMessage)
        {
            return _stream?.ReplaceOrder(replaceOrderMessage);
        }
        public OrderResult ClosePosition(App.Messages.OrderDetailsMessage closePositionMessage)
        {
            return _stream?.ClosePosition(closePositionMessage);
        }
        public OrderResult RollbackPosition(App.Messages.DefaultSideOrderMessage rollbackPositionMessage)
        {
            return _stream?.RollbackPosition(rollbackPositionMessage);
        }
        public void GetMargin(OrderParameters.OrderParameterSet requests)
        {
            _stream?.GetMargin(requests);
        }
        public List<Charting3.BaseInterval> GetHistory(HistoryParams historyParams)
        {
            // Null when no history provider is held.
            return _historyProvider?.GetHistory(historyParams);
        }


        /// <summary>
        /// Reached because _RegisterIVendorStream adds this gateway as a listener of the session;
        /// the original sender is replaced by this gateway before the fan-out.
        /// </summary>
        public void newMessage(object sender, Message message)
        {
            _messageSender(this, message);
        }
        private void _messageSender(object sender, Message message)
        {
            // A listener that adds or removes listeners from inside newMessage changes the list
            // during enumeration, which List<T> rejects with InvalidOperationException.
            foreach (App.Alerts.ConnectionBase l in _listeners)
            {
                l.newMessage(sender, message);
            }
        }
        private void _init()
        {

            // Only tester mode creates its back end here; Live waits for Connect.
            if (_workingMode == WorkingMode.Tester)
            {
                // The shared server is used for streaming, quotes and history alike
                // (VendorGateway.Tester.cs).
                CreateTesterBackEnd();
            }

        }
        /// <summary>
        /// The simulated trade server as the back end of tester mode (VendorGateway.Tester.cs).
        /// </summary>
        partial void CreateTesterBackEnd();

        /// <summary>
        /// Sends a live order request to its order queue, and says so (VendorGateway.Requests.cs).
        /// </summary>
        partial void QueueOrderRequest(Connections.TerminalMessage message, ref bool queued);

        private void _ProxyCreate()
        {
            if (_workingMode == WorkingMode.Live)
            {
                // The processor receives this gateway, and the casts below throw
                // InvalidCastException if it lacks any of the three interfaces.
                Connections.ConnectionEndpoint stream = new ClusterMsgProcessor(this);

                _stream = (Connections.TradeSession)stream;
                _streamProvider = (Connections.IQuoteSession)stream;
                _historyProvider = (Connections.VendorConnection2)stream;
                // Registration happens before Connect forwards to the session, so events raised
                // while connecting already reach this gateway.
                _RegisterIVendorStream();
            }
        }

        private void _connect_handler(Connections.ConnectionEndpoint sender)
        {
            if (OnConnect != null)
            {
                // OnConnect is suppressed unless the current session, not the sender, reports
                // Connected.
                if (!_ConnState(_stream)) return;

                OnConnect(sender);
            }
        }
        private void _onMessageSndRcv(Connections.ConnectionEndpoint sender, com.TalnoNor.Trading.util.MessageFlow messageType)
        {
            OnMessageSndRcv?.Invoke(sender, messageType);
        }
        private void _RegisterIVendorStream()
        {

            if (_stream != null)
            {
                // This listener registration is what routes session messages into newMessage.
                _stream.AddListener(this);
                _stream.VendorMessage += _vendor_message;
                _stream.OnMessageSndRcv += _onMessageSndRcv;
                _stream.OnConnect += _connect_handler;
                _stream.OnDisconnect += _disconnect_handler;
            }
        }
        private void _unInit()
        {
            if (_stream != null)
            {
                // Mirrors _RegisterIVendorStream with the same handler methods, which is what lets
                // each -= remove the matching handler.
                _stream.RemoveListener(this);
                _stream.VendorMessage -= _vendor_message;
                _stream.OnMessageSndRcv -= _onMessageSndRcv;
                _stream.OnConnect -= _connect_handler;
                _stream.OnDisconnect -= _disconnect_handler;
            }

            _stream = null;
            _streamProvider = null;
            _historyProvider = null;
        }
        private void _disconnect_handler(Connections.ConnectionEndpoint sender)
        {
            OnDisconnect?.Invoke(sender);
        }
        private bool _ConnState(Connections.ConnectionEndpoint stream)
        {
            // A missing session counts as not connected.
            if (stream == null) return false;

            return stream.Connected;
        }
        private void _vendor_message(object sender, Hashtable message)
        {

            // The sender becomes this gateway; the Hashtable is passed on as received.
            VendorMessage?.Invoke(this, message);
        }
        internal ZaltalixGateway SelectProcessor(ZaltalixGateway processor)
        {
            // Mode 1 gives stream only, 2 gives lazy only, and 3 or 0 fall through to the final
            // else, which returns the processor unchanged.
            bool lazy = ((int)processor.Mode & LazyModeFlag) > 0;
            bool stream = ((int)processor.Mode & StreamModeFlag) > 0;

            Connections.TradeSession stream2 = _stream;
            Connections.IQuoteSession quote = _streamProvider;

            ZaltalixGateway proc = null;

            // A processor whose decoder has no names is never selected.
            if (processor.MessageDecoder.NameById.Count < 1) return null;

            if (lazy && !stream || stream && !lazy)
            {
                // The quote checks run for stream-only mode too, so a history reload on any quote
                // stream makes the whole call return null even when the stream test would match.
                ZaltalixGateway cStreamingDataProcessor = quote as ZaltalixGateway;
                List<ZaltalixGateway> proclist = new List<ZaltalixGateway>();

                if (cStreamingDataProcessor != null)
                {
                    if (cStreamingDataProcessor.IsHistoryReload) return null;

                    if (lazy)
                    {
                        proclist.Add(cStreamingDataProcessor);
                        // The result is the last processor seen whose block transfer is active, or
                        // null if none is.
                        proc = cStreamingDataProcessor.IsBlockTransferActive ? cStreamingDataProcessor : null;
                    }
                }
                else
                {
                    VendorGateway provider = stream2 as VendorGateway;
                    // Unwraps one level when the session is itself a VendorGateway, reading that
                    // gateway's session.
                    ClusterMsgProcessor proxy = provider != null ? provider._stream as ClusterMsgProcessor : stream2 as ClusterMsgProcessor;

                    if (proxy != null)
                    {
                        foreach (IVendorObject item in proxy.GetQuoteStreams())
                        {
                            ZaltalixGateway pr = item as ZaltalixGateway;
                            if (pr != null)
                            {
                                if (pr.IsHistoryReload) return null;
                                if (lazy)
                                {
                                    proclist.Add(pr);
                                    // Later active streams overwrite earlier ones; for example,
                                    // with two quote streams where only the second is in block
                                    // transfer, the second is returned.
                                    if (pr.IsBlockTransferActive)
                                        proc = pr;
                                }
                            }
                        }
                    }
                }

                if (lazy && proclist.Count > 0)
                {
                    // Every name of the processor's decoder is copied into each collected quote
                    // processor as an entry with MinValue set to the id and Name to the text; one
                    // entry object per name is shared by all of them.
                    foreach (KeyValuePair<int, string> item in processor.MessageDecoder.NameById)
                    {
                        Struct structure = new Struct();
                        structure.MinValue = item.Key;
                        structure.Name = item.Value;

                        for (var i = 0; i < proclist.Count; i++)
                        {
                            ZaltalixGateway processor0 = proclist[i];
                            processor0.StoreAssetDecodeEntry(structure);
                        }
                    }
                }
                // Reached only in stream-only mode, where proc is still null, so the result is
                // either the given processor or null.
                if (stream)
                {
                    cStreamingDataProcessor = stream2 as ZaltalixGateway;
                    if (cStreamingDataProcessor != null)
                    {
                        if (cStreamingDataProcessor.IsBlockTransferActive && cStreamingDataProcessor.MessageDecoder.NameById.Count > 0)
                        {
                            proc = processor;
                        }
                    }
                    else
                    {
                        ClusterMsgProcessor proxy = stream2 as ClusterMsgProcessor;
                        if (proxy != null)
                        {
                            // The first snapshot stream in block transfer with a non-empty decoder
                            // is enough to select the processor.
                            foreach (ZaltalixGateway item in proxy.GetStreamsSnapshot())
                            {
                                if (item.IsBlockTransferActive && item.MessageDecoder != null && item.MessageDecoder.NameById.Count > 0)
                                {
                                    proc = processor;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                proc = processor;
            }

            return proc;
        }

        /// <summary>
        /// Goes straight to the session in either mode, without the live order-queue step that
        /// SendMessageToVendor applies.
        /// </summary>
        internal void SendToVendor(VendorMessageEnvelope msg)
        {
            (_stream as Connections.ConnectionEndpoint)?.SendMessageToVendor(msg);
        }

        #region RELOAD_CACHE
        public Trading.History.ReloadRequestTracker GetReloadHistoryIdCache()
        {
            // Null when no session is held or the session is not a ClusterMsgProcessor.
            return (_stream as ClusterMsgProcessor)?.m_historyIdCache;
        }
        #endregion


    }


}
