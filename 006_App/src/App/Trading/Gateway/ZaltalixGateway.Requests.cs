using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Trading.Handlers;
using App.Trading.Protocol;
using App.Trading.Transfers;
using com.TalnoNor.Trading.message;

namespace App.Trading.Gateway
{
    /// <summary>
    /// The terminal's requests, each to the handler that sends it to the server.
    /// </summary>
    public partial class ZaltalixGateway
    {
        /// <summary>
        /// Routes an outgoing request to its handler by message type. Types with no case here are
        /// ignored without any notice.
        /// </summary>
        partial void DispatchRequest(VendorMessageBase message)
        {
            switch (message.GetMessageType())
            {
                case MessageType.AccountInfo:
                    AccountInfoHandler.Send(this, (AccountInfoRequest) message);
                    break;
                case MessageType.OrdersRequest:
                    ListRequestHandler.RequestOrders(this, (OrdersRequest) message);
                    break;
                case MessageType.PositionsRequest:
                    ListRequestHandler.RequestPositions(this, (PositionsRequest) message);
                    break;
                case MessageType.TradesRequest:
                    TradesHandler.Send(this, (TradesRequest) message);
                    break;
                case MessageType.AccountReport:
                    AccountReportHandler.Send(this, (AccountReportRequest) message);
                    break;
                case MessageType.OrderAction:
                    orderManager.ProcessOrderAction((OrderActionRequest) message);
                    break;
                case MessageType.Subscription:
                    SubscriptionHandler.Send(this, ((SubscriptionEnvelope) message).GetSubscription());
                    break;

                case MessageType.HistoryRequest:
                case MessageType.TickHistoryRequest:
                    historyManager.Send(message);
                    break;

                case MessageType.NewsRequest:
                    NewsHandler.Send(this, (NewsRequest) message);
                    break;
                case MessageType.ChangePassword:
                    PasswordHandler.Send(this, (ChangePasswordRequest) message);
                    break;
                case MessageType.InstrumentRequest:
                    InstrumentRequestHandler.Send(this, (InstrumentRequest) message);
                    break;
                case MessageType.InstrumentListRequest:
                    InstrumentListHandler.Send(this, (InstrumentListRequest) message);
                    break;
                case MessageType.AssetsRequest:
                    AssetsHandler.Send(this, (AssetsRequest) message);
                    break;
                case MessageType.CashTransferRequest:
                    CashTransferHandler.Send(this, (CashTransferRequest) message);
                    break;
                case MessageType.ServerTimeRequest:
                    ServerTimeHandler.Send(this);
                    break;
                case MessageType.RiskSettingsRequest:
                    RiskSettingsHandler.Send(this, (RiskSettingsRequest) message);
                    break;
                case MessageType.DeliveryListRequest:
                    DeliveryListHandler.Send(this, (DeliveryListRequest) message);
                    break;
                case MessageType.LogoutRequest:
                    LogoutHandler.Send(this);
                    break;
                case MessageType.DataRequest:
                    DataRequestHandler.Send(this, (DataRequest) message, true);
                    break;
                case MessageType.PositionTransferRequest:
                    PositionTransferHandler.Send(this, (PositionTransferRequest) message);
                    break;
                case MessageType.EarlyCloseRequest:
                    EarlyCloseHandler.Send(this, (EarlyCloseRequest) message);
                    break;
                case MessageType.MarginCalculation:
                    MarginHandler.Send(this, (MarginCalculationRequest) message);
                    break;
                case MessageType.PriceRequest:
                    PriceHandler.Send(this, (PriceRequest) message);
                    break;
                case MessageType.UserCountRequest:
                    UserCountHandler.Send(this);
                    break;
                case MessageType.SettlementRequest:
                    SettlementHandler.Send(this, (SettlementRequest) message);
                    break;
                case MessageType.StatementRequest:
                    StatementHandler.Send(this, (StatementRequest) message);
                    break;
                case MessageType.ReloadHistory:
                    historyManager.ReloadHistory((VendorMessageEnvelope) message);
                    break;
                default:
                    break;
            }
        }

        partial void RequestMargins(OrderParameters.OrderParameterSet requests)
        {
            MarginHandler.RequestMargins(this, requests);
        }

        /// <summary>
        /// The task blocks on the instrument request and then fills in the name, processes the
        /// underlier and, if the cache does not claim it, the option itself. A missing reply is
        /// only logged.
        /// </summary>
        partial void RequestUnderlier(InstrumentMessage im, int imForwardBaseInstrumentID)
        {
            Task.Factory.StartNew(
                delegate()
                {
                    InstrumentRequest instrumentRequestMessage = new InstrumentRequest();
                    instrumentRequestMessage.SetInstrumentId(imForwardBaseInstrumentID.ToString());
                    InstrumentRequestHandler.Send(this, instrumentRequestMessage);
                    InstrumentMessage instrumentMessage =
                        instrumentRequestMessage.GetResponse() as InstrumentMessage;
                    if (instrumentMessage != null)
                    {
                        im.ForwardBaseInstrument = instrumentMessage.Name;
                        this.ProcessMessage(instrumentMessage);
                        if (!this.orderCache.TryDispatch(im))
                        {
                            this.ProcessMessage(im);
                            return;
                        }
                    }
                    else
                    {
                        Utils.Log(
                            "InstrumentMessage",
                            new object[] {"Not found underlier id: " + imForwardBaseInstrumentID});
                    }
                });
        }

        partial void ForwardMessageList(Message message)
        {
            List<ListItemMessage> mesListForSend =
                ListRequestHandler.ExpandMessageList(this, (GatewayMessageList) message);

            for (int i = 0; i < mesListForSend.Count; i++)
                NotifyListeners(mesListForSend[i]);
        }
    }
}
