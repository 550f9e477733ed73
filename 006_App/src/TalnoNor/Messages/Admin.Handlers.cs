using System;
using System.Collections.Generic;
using System.ComponentModel;

using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;
using LorbeVik.Connection;

namespace TalnoNor.Messages
{
    internal partial class SessionResetRequest
    {
        internal static void Process(MessageProcessor2 selviFenMsgProcessor, Messages3.__n1cdcf6301e0c8cb3551e6cac message)
        {
            SessionResetRequest ehcMsg = new SessionResetRequest();
            // The base alert fields are copied first. The reset marker is then added by
            // SetResetMarker below.
            ehcMsg.CopyFrom(message.__nb0e1e990371c66d2f05dc3a6);
            ehcMsg.SetResetMarker();
            selviFenMsgProcessor.SendRequest(ehcMsg);
        }
    }

    internal partial class AlertAcknowledgement
    {
        internal static void Process(MessageProcessor2 selviFenMsgProcessor, Messages3.__nf9e0044ad9f5c7f98699eb49 message)
        {
            AlertAcknowledgement ehaMsg = new AlertAcknowledgement();
            ehaMsg.CopyFrom(message.__nb0e1e990371c66d2f05dc3a6);
            selviFenMsgProcessor.SendRequest(ehaMsg);
        }
    }

    internal partial class AlgorithmSubscribeRequest
    {
		public static void Process(MessageProcessor2 processor, Messages3.__n72f852b5edd1e94ca02bd544 message)
		{
			Messages3.__n72f852b5edd1e94ca02bd544 pEhtolAlgoLootRespondMessage = message;
			
			AlgorithmSubscribeRequest reAmsr = new AlgorithmSubscribeRequest
			{
				SubscriptionId = pEhtolAlgoLootRespondMessage.__nad1e408de84bc32d136e43aa(),
				SubscribeType = pEhtolAlgoLootRespondMessage.__n0094cee945b62daff9a134c1()
			};

			processor.SendRequest(reAmsr);
        }
    }

    internal partial class LoginRequest
    {
        public static void Process(MessageProcessor2 processor, Messages3.__nfd8ad86ec400bd5c6131d595 message)
        {
            string pchcurrentPassword = message.__n5b8487fc6ccbbeb18667a34f();
            string pchnewPassword = message.__n9cac0b9da14082c77f62fa8d();

            var aent = new LoginRequest();
            aent.SetPassword(pchcurrentPassword);
            aent.SetNewPassword(pchnewPassword);

            var rhe = new OrderMatcher();
            // The request id is read before sending and stored on both the request and the
            // matcher, so the reply can be matched to this request. The order of these steps
            // matters: the id must be set before ail sends the message.
            var pRequestId = aent.ReadRequestId();
            aent.SetField(processor.Session.FieldIds.RequestId, (int)pRequestId);
            rhe.ReferenceId = pRequestId;

            processor.SendRequest(aent);
            // The wait is 10 * 1000 (10,000) with 25 as the last argument. Once it returns,
            // ResultMessage is checked, and only a BusinessReject result is copied back onto the
            // incoming message.
            processor.OrderCache.WaitForResponse(rhe, 10 * 1000, 25);
            if (rhe.ResultMessage is BusinessReject rejectMsg)
            {
                var resp = rejectMsg.GetRejectReason();
                // For these three reasons the message gets the reason text and, separately, the
                // server comment. For any other reason only a non-empty comment is passed on, and
                // nothing is passed on when the comment is empty.
                if (resp == BusinessReject.RejectReason.RequestLimit ||
                    resp == BusinessReject.RejectReason.PasswordExpired ||
                    resp == BusinessReject.RejectReason.PasswordInvalid)
                {
                    message.__nf60cd4222c87ef1bd7f4d810(__n745930bd56e4d8c747c37592.__n50baa0dd29f58e2c3fef2bbd.__n2d9e73b9839a71db062d3a04(resp));
                    message.__n080a1ebbc626cfa7feb15c50(rejectMsg.GetComment());
                }
                else
                {
                    var chars = rejectMsg.GetComment();
                    if (!string.IsNullOrEmpty(chars))
                    {
                        message.__nf60cd4222c87ef1bd7f4d810(chars);
                    }
                }
            }
        }
    }

    internal partial class SequenceUpdate
    {
        internal static void Process(MessageProcessor2 selviFenMsgProcessor, Messages3.__n500a3c80785711963dd7a66b message)
        {
            SequenceUpdate emersMsg = new SequenceUpdate
            {
                SequenceNumber = message.__n9d63928fcc97268d68604e76()
            };

            selviFenMsgProcessor.OrderCache.SendAndGetSingle<Messages2.__n91be3f9cb3a78e7165c6ec14>(emersMsg, message);
        }
    }

    internal partial class DateRangeUpdate
    {
        internal static void Process(MessageProcessor2 selviFenMsgProcessor, Messages3.__n2950be32b2da208a1eae8f48 message)
        {
            DateRangeUpdate ensrMsg = new DateRangeUpdate
            {
                FromDate = message.__n753c5499d922a8cd04e38eb2(),
                ToDate = message.__n7ac5bed0bc228c6447eddf00()
            };

            // Unlike afm, this send uses afn and passes a 10 * 1000 timeout.
            selviFenMsgProcessor.OrderCache.afn<Messages2.__nad40f0fde7374364868ec635>(ensrMsg, message, 10 * 1000);
        }
    }

    internal partial class EntitlementRequest
    {
        internal static void Process(MessageProcessor2 selviFenMsgProcessor, Messages3.__nae7a044ebcf2455f2c370b89 message)
        {
            var enrrsMsg = new EntitlementRequest
            {
                SequenceNumber = message.__n9d63928fcc97268d68604e76(),
                ProductRequestType = message.__ne5cf7f8de0a57b8ddd87143f()
            };

            // Each document entry from the incoming message becomes its own repeating group, added
            // in the incoming order.
            foreach (var documentType in message.__n954c50e9b6a80b39376b7e4e())
            {
                var document = DocumentMessage.Create(documentType.__n13220318b42ec0fe82c278b3(), documentType.__nc05c2d9f9a6b95a7fd07a704(), documentType.__ndcd6ad82cc302a1e138e0101());
                enrrsMsg.AddDocumentGroup(document);
            }

            selviFenMsgProcessor.OrderCache.SendAndGetSingle<Messages2.__nad40f0fde7374364868ec635>(enrrsMsg, message);
        }
    }

    internal partial class TimeWindowNotice
    {
        internal static void Process(MessageProcessor2 selviFenMsgProcessor, Messages3.__n419e761023c0e63024ad37b6 message)
        {
            TimeWindowNotice eghcMsg = new TimeWindowNotice
            {
                UserId = Int32.Parse(((Messages3.BrokerResponseWriter)message).__n18ec958686c56c2d1903d28a()),
                StartTime = message.__n9bdbd0a41ac862e552a306e6(),
                EndTime = message.__n008ea4b1ede5000564c94c4b()
            };

            selviFenMsgProcessor.OrderCache.SendAndGetSingle<Messages2.__n169379fc095573e9904d9036>(eghcMsg, message);
        }
    }

    internal partial class BusinessReject
    {
        /// <summary>
        /// The header key and the reason text are passed as two single-item lists to the notifier.
        /// </summary>
        public static void NotifyRejection(string headerKey, BusinessReject message)
        {
            var msgParts = new List<AdditionalProperties.__nb8df1ed484160f8eaf029021>
            {
                new AdditionalProperties.__nb8df1ed484160f8eaf029021(headerKey)
            };

            var descriptions = new List<AdditionalProperties.__nb8df1ed484160f8eaf029021>
            {
                new AdditionalProperties.__nb8df1ed484160f8eaf029021(GetReasonText(message))
            };

            Utils.__nadfa5c07ba25c06fe0a57487.Invoke(msgParts, descriptions);
        }
        public static void ShowRejection(BusinessReject msg)
        {
            if (msg == null)
                return;

            var reason = msg.GetRejectReason();

            // ServerBusy rejections are dropped with no notice to the user.
            if (reason== RejectReason.ServerBusy)
                return;

            // RejectReason.None is in refusedReasons, so a reject whose reason field holds 0 takes
            // the generic "refused" notice and not the detailed message-id line.
            if (refusedReasons.Contains(reason))
                NotifyRejection("general.trading.refused", msg);
            else
            {                         
                var messageid_rs = AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("AdditionalProperty.messageid");
                var message_rs = AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("AdditionalProperty.message");

                // The result reads as "<message id label>: <id>; <message label>: <comment>", with
                // both labels taken from resources.
                var res = String.Format("{0}: {1}; {2}: {3}", messageid_rs, msg.GetMessageId(), message_rs, msg.GetComment());

                Utils.__n93ab36ab64f21d2f8564a0ae(AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("AdditionalProperty.Rejected"),
                    res, InstrumentModels.__n646a15da5ffbd28544d7d4c2.__n8f13baf9135d97ec5454e00f,
                    InstrumentModels.__n17684a76cfa0d6c6298e53bb.__n1a3e08dd9bc904aaf844d2d1a, false);
            }
        }
        private static string GetReasonText(BusinessReject msg)
        {
            var response = __n745930bd56e4d8c747c37592.__n50baa0dd29f58e2c3fef2bbd.__n2d9e73b9839a71db062d3a04(msg.GetRejectReason());

            var resource = AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e(response);
            // The resource lookup hands the key back unchanged when no text exists for it. In that
            // case the server's comment is shown instead.
            if (resource == response) resource = msg.GetComment();

            return resource;
        }
    }

    internal partial class AlertAcknowledgement
    {
        protected override void CopyFrom(Messages2.AlertMessage alertMessage)
        {
            base.CopyFrom(alertMessage);
            // The alert id is taken from the source alert after the base copy.
            this.AlertId = alertMessage.__n40d5ad5329203dd53325eea0();
        }
    }
}
