using System;
using System.Collections.Generic;
using System.Threading;
using App.Messaging;
using HistoryData;
using TradingGateway;
using GatewaySession = App.Messaging.MessageProcessor;
using GatewayRequest = TalnoNor.Messages.TradeMessageBase;
using HistoryParams = Charting3.HistoryRequest;
using LoaderParams = HistoryData.HistoryParams;
using VendorMessageEnvelope = Connections.TradeMessage2;

namespace App.Trading.Gateway
{
    /// <summary>
    /// History: the per-server processor's history loader (bars and ticks from the server, each
    /// request over a socket of its own to the server this stream is connected to).
    /// </summary>
    public partial class ZaltalixGateway
    {
        private HistoryLoader historyManager;

        /// <summary>
        /// The report service (ZaltalixGateway.Reports.cs).
        /// </summary>
        partial void CreateReportManager();

        partial void CreateHistoryManagers()
        {
            this.historyManager = new HistoryLoader(this, this.orderCache);
            this.CreateReportManager();
        }

        partial void LoadHistory(HistoryParams historyParams, ref List<Charting3.BaseInterval> history)
        {
            history = this.historyManager.LoadHistory(new LoaderParams(historyParams));
        }

        partial void ReloadHistory(VendorMessageEnvelope msg)
        {
            historyManager.ReloadHistory(msg);
        }

        /// <summary>
        /// Runs a history command of the loader once this stream has logged on (a history stream is
        /// connected on demand, right before its first request): each request goes over a socket of
        /// its own to the server of the logon (its session info), so the logon, not the connection,
        /// is waited for. An empty list when the logon does not come within the connection's
        /// time-out or the command is cancelled.
        /// </summary>
        internal List<Charting3.BaseInterval> CmdGetHistory(LoaderParams historyParams, Func<LoaderParams, CancellationToken, List<Charting3.BaseInterval>> command, CancellationToken token)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(HistoryLogonTimeout);
            while (this.session.SessionHolder == null && DateTime.UtcNow < deadline && !token.IsCancellationRequested)
            {
                Thread.Sleep(50);
            }
            if (this.session.SessionHolder == null || token.IsCancellationRequested)
            {
                return new List<Charting3.BaseInterval>();
            }
            return command(historyParams, token);
        }

        /// <summary>
        /// How long a history command waits for the stream's logon (the cluster's node time-out).
        /// </summary>
        private const int HistoryLogonTimeout = 10000;

        /// <summary>
        /// The session the loader's history requests go through.
        /// </summary>
        internal GatewaySession DataStream
        {
            get { return this.session; }
        }

        /// <summary>
        /// The socket side of the session (null before the session exists): a request needs it.
        /// </summary>
        internal SocketConnector SubscriptionStream
        {
            get { return this.session?.StreamManager; }
        }

        /// <summary>
        /// The vendor this stream belongs to (its working mode goes with a history request).
        /// </summary>
        internal VendorGateway BusinessProcessor
        {
            get { return this.historyHost; }
        }

        /// <summary>
        /// The highest field number the server announced (a request with fields above it is not sent).
        /// </summary>
        internal int ServerFieldCount
        {
            get { return this.ServerMaxFieldNumber; }
        }

        internal void Send(GatewayRequest message)
        {
            this.SendRequest(message);
        }

        /// <summary>
        /// Raised with the time up to which a history is actual, as the server pushes it.
        /// </summary>
        internal Action<ZaltalixGateway, HistoryDescription, LoaderParams, DateTime> historyReceived = delegate { };

        /// <summary>
        /// Raised with the bars the server pushes for an instrument's history.
        /// </summary>
        internal Action<ZaltalixGateway, global::Trading.Orders.IInstrument, HistoryDescription, LoaderParams> tickReceived = delegate { };
    }
}
