using App.IxmevoHistory;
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
    /// <summary>
    /// Tester mode: the back-tester's simulated trade server as the back end.
    /// </summary>
    public partial class VendorGateway : IEmulatorAware
    {
        partial void CreateTesterBackEnd()
        {
            IVendorObject stream = SimulatedTradeServer.Instance;

            _stream = stream;
            _streamProvider = stream;
            _historyProvider = stream;
            _RegisterIVendorStream();
        }

        public EmulatorHandle GetTradeServerEmulator()
        {
            // Returns null when the back end is not the simulated server, as in live mode.
            return _stream as SimulatedTradeServer;
        }
    }
}
