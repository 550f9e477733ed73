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
    /// The live-mode order requests, which go to the static order queues.
    /// </summary>
    public partial class VendorGateway
    {
        partial void QueueOrderRequest(VendorMessageBase message, ref bool queued)
        {
            // These four message types go to static order queues and never reach the back end.
            // The casts throw if the message type and its class do not match.
            queued = true;
            switch (message.GetMsgType())
            {
            case MessageType.OrderPlace:
                QOrder.OrderPlaceQueue((SubscriptionMessage)message);
                break;
            case MessageType.AccountLock:
                POrder.ProcLock((RequestMessage)message);
                break;
            case MessageType.OrderCancel:
                QOrder.OrderCancelQueue((ReplyMessage)message);
                break;
            case MessageType.PositionClosure:
                POrder.ProcClosePosition((NotifyMessage)message);
                break;
            default:
                queued = false;
                break;
            }
        }
    }
}
