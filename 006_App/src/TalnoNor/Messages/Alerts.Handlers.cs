using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using App.Messaging;
using FieldModel;
using HistoryData;
using InstrumentModels;
using Messages2;
using Messages3;
using SelviFen.Messages;
using __nace610bb5dc23c8bbc321a66;

namespace TalnoNor.Messages
{
    internal partial class OrderPlacementMessage
    {
        public static void HandleOrderRequest(MessageProcessor2 processor, OrderRequestData hash)
        {
            var msg = new OrderPlacementMessage();
            // -1 stays in place when the text is empty; if parsing fails, TryParse sets the value
            // to 0, not -1.
            var accountId = -1;
            if (!string.IsNullOrEmpty(hash.AccountId()))
            {
                int.TryParse(hash.AccountId(), out accountId);
            }

            var counterId = -1L;
            if (!string.IsNullOrEmpty(hash.CounterId()))
            {
                long.TryParse(hash.CounterId(), out counterId);
            }

            // A missing comment is sent as an empty string, so the comment field is always
            // present.
            var comment = hash.CustomComment() ?? "";
            var amount = hash.Amount();
            var objectType = hash.ObjectType();
            msg.SetAccountId(accountId);
            msg.SetCounterId(counterId);
            msg.SetAmount(amount);
            msg.SetComment(comment);
            msg.SetOperationType(objectType, processor.Session.ProtocolVersion);

            // The request id is also written into a processor-defined field, so the reply can be
            // matched back to this request through ReferenceId.
            msg.SetField(processor.Session.FieldIds.RequestId, (int) msg.ReadRequestId());
            if (hash.AssetId() != null)
            {
                msg.SetAssetId((int) hash.AssetId());
            }

            // OrderNumber -1 with the request id as ReferenceId makes the matcher wait for a reply
            // to this request, not to a specific order.
            var request = new OrderMatcher
            {
                OrderNumber = -1L,
                ReferenceId = msg.ReadRequestId()
            };

            // The message is sent before the wait starts; the wait is bounded at 10 seconds, with
            // 25 passed as the third argument.
            processor.SendRequest(msg);
            const int timeout = 10 * 1000;
            processor.OrderCache.WaitForResponse(request, timeout, 25);
            string netMessage;

            // A reply with no result text counts as acceptance. The order id in the XML is always
            // -1, because the reply's order number is not read.
            if (request.ResultMessage != null)
            {
                if (request.ResultText == null)
                {
                    netMessage = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><garrivik-response><accepted><order-id>{0}</order-id></accepted></garrivik-response>", -1);
                }
                else
                {
                    netMessage = $"<error code=\"-1\">{request.ResultText}</error>";
                }
            }
            else
            {
                // No reply within the timeout produces error code 29.
                netMessage = "<error code=\"29\">Time out.</error>";
            }
            hash.SetResponse(netMessage);
        }
    }

    internal partial class CrossOrderMessage
    {
        public static void HandleCrossRequest(MessageProcessor2 processor, CrossRequestData hash)
        {
            var msg = new CrossOrderMessage();
            // An unparsable base order id becomes 0 and is still sent.
            long.TryParse(hash.BaseOrderId(), out long baseOrderId);

            var amount = hash.Amount();
            var crossPrice = hash.CrossPrice();
            var objectType = hash.ObjectType();
            msg.SetOrderId(baseOrderId);
            msg.SetMode(objectType);
            msg.SetCrossAmount(amount);

            msg.SetField(processor.Session.FieldIds.RequestId, (int) msg.ReadRequestId());
            // The cross price is only sent when it is positive; zero or a negative value leaves
            // the field out.
            if (crossPrice > 0)
            {
                msg.SetCrossPrice(crossPrice);
            }

            // Here the message goes out before the matcher is created; the wait allows one minute.
            processor.SendRequest(msg);

            var request = new OrderMatcher
            {
                OrderNumber = -1L,
                ReferenceId = msg.ReadRequestId()
            };

            const int timeout = 1 * 60 * 1000;
            processor.OrderCache.WaitForResponse(request, timeout, 25);

            var reply = request.ResultMessage;
            // The reply text is built the same way as for order placement: acceptance with order
            // id -1, the server's error text with code -1, or error 29 on timeout.
            var netMessage = "";
            if (reply != null)
            {
                if (request.ResultText == null)
                {
                    netMessage = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><garrivik-response><accepted><order-id>{0}</order-id></accepted></garrivik-response>", -1);
                }
                else
                {
                    netMessage = $"<error code=\"-1\">{request.ResultText}</error>";
                }
            }
            else
            {
                netMessage = "<error code=\"29\">Time out.</error>";
            }
            hash.SetResponse(netMessage);
        }
    }

    internal partial class AlertCommandMessage
    {
        /// <summary>
        /// This only sends the command. It does not wait for a reply, and nothing is written back
        /// to the caller.
        /// </summary>
        internal static void SendAlertCommand(MessageProcessor2 selviFenMsgProcessor, AlertCommandData message)
        {
            var msg = new AlertCommandMessage
            {
                AlertId = message.Id,
                Command = message.AlertCommand
            };

            selviFenMsgProcessor.SendRequest(msg);
        }
    }

    internal partial class TradableRequestFields
    {
        public void MarkSourceConfirmed(SourceKind source)
        {
            // Only the primary source sets this flag; other sources leave the field unset.
            if (source != SourceKind.Primary) return;

            SetValue(Schema.FieldIsDataSource, true);
        }
        /// <summary>
        /// The target is written only for the primary source with the switch Off and a non-empty
        /// id; every other combination leaves the field unset.
        /// </summary>
        public void SubscribeTarget(string targetTradableId, SourceKind source, Switch subscribeType)
        {
            if (source != SourceKind.Primary) return;

            if (subscribeType != Switch.Off) return;

            if (string.IsNullOrEmpty(targetTradableId)) return;

            SetValue(Schema.FieldTargetTrInstrId, Convert.ToInt64(targetTradableId));
        }
    }

    internal abstract partial class AlertMessageBase
    {
        protected virtual void CopyFrom(AlertMessage alertMessage)
        {
            TradableId = alertMessage.GetTradableId();
            QuoteRouteId = alertMessage.GetQuoteRouteId();
            Type = alertMessage.GetAlertType();
            Condition = alertMessage.GetAlertCondition();
            Threshold = alertMessage.GetAlertValue();
            Importance = alertMessage.GetAlertImportance();
            AfterExecuteAction = alertMessage.GetAlertAfterExecuteAction();
            Action = alertMessage.GetAlertAction();
            Notification = alertMessage.GetAlertNotification();
            Comment = alertMessage.GetUserComment();
            CreatedAt = alertMessage.GetSetupTime();
            
            // Order is only set when tradable info exists; otherwise no group 1 is added, and
            // GenerateAlertMessage then finds Order null.
            if (alertMessage.GetTradableInfo() != null)
            {
                Order = OrderConverter.InnerSelvifenFieldSet(alertMessage.GetTradableInfo());
            }
        }
    }

    internal abstract partial class AlertMessageBase
    {
        partial void SetTradableInfo(AlertMessage alertMessage)
        {
            alertMessage.SetTradableInfo(OrderConverter.GetFixFieldSet(Order));
        }
    }
}
