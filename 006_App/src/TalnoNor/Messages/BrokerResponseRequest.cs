using System;
using System.Collections.Generic;
using FieldModel;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using Messages3;
using ReferenceModels;
using LorbeVik.Cache.Instruments;
using HistoryData;
using Helpers;
using Messages2;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{
    internal class BrokerResponseRequest : TradeMessageBase
    {
        public BrokerResponseRequest()
            : this(new FieldSet())
        {
        }

        public BrokerResponseRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 470;
            SetDefaults();
        }

        /// <summary>
        /// The order id travels in the OwnerId tag and the broker text in FieldValue.
        /// </summary>
        public long OrderId
        {
            get
            {
                return (long)GetField(FieldTags.OwnerId);
            }

            set
            {
                SetField(FieldTags.OwnerId, value);
            }
        }

        public string BrokerText
        {
            get
            {
                return GetField(FieldTags.FieldValue) as string;
            }

            set
            {
                SetField(FieldTags.FieldValue, value);
            }
        }

        /// <summary>
        /// Reads through fields.GetLong, not GetField, and has no setter. Its value comes from
        /// SetDefaults in the constructor.
        /// </summary>
        public long RequestNumber
        {
            get
            {
                return fields.GetLong(FieldTags.RequestId);
            }
        }

        public int StatusCode
        {
            set
            {
                SetField(FieldTags.StatusCode, value);
            }
        }

        public ResponseStatus ResponseResult
        {
            set
            {
                SetField(FieldTags.ResponseResult, (byte)value);
            }
        }

        public static void HandleBrokerResponse(MessageProcessor2 processor, BrokerResponseMessage brokerResponseMessage)
        {
            long idRequest;

            // The broker message id must parse as a long because it becomes the owner id of the
            // outgoing request. If it doesn't parse, the error is logged and nothing is sent, and
            // the broker message's success and error fields are left untouched.
            if (!long.TryParse(brokerResponseMessage.GetMessageId(), out idRequest))
            {
                Utils.LogError("Can't parse message input message id: " + brokerResponseMessage.GetMessageId());
                return;
            }

            BrokerResponseRequest request = new BrokerResponseRequest();
            // The request number is read before any field is set, so it is whatever SetDefaults
            // placed in the new message. The same value goes out as the status code and is matched
            // against the reply below.
            long requestNumber = request.RequestNumber;

            request.OrderId = idRequest;
            request.BrokerText = brokerResponseMessage.GetText();
            request.StatusCode = (int)requestNumber;
            request.ResponseResult = brokerResponseMessage.GetResult();

            // The request is sent before the matcher is dispatched, so a fast reply has to be
            // picked up by the wait that follows.
            processor.SendRequest(request);

            OrderMatcher matcher = new OrderMatcher();
            matcher.ReferenceId = requestNumber;
            // Blocks for a reply to the request number read earlier, with a timeout of 10000 and a
            // second argument of 25. An EmptyMessage counts as success, a BusinessReject carries
            // its comment as the error, and anything else, including no reply, is reported as a
            // timeout.
            processor.OrderCache.WaitForResponse(matcher, 10000, 25);

            if (matcher.ResultMessage is EmptyMessage)
            {
                ((BrokerResponseWriter)brokerResponseMessage).SetSuccess(true);
            }

            else if (matcher.ResultMessage is BusinessReject)
            {
                ((BrokerResponseWriter)brokerResponseMessage).SetSuccess(false);
                ((BrokerResponseWriter)brokerResponseMessage).SetError(((BusinessReject)matcher.ResultMessage).GetComment());
            }

            else
            {
                ((BrokerResponseWriter)brokerResponseMessage).SetSuccess(false);
                ((BrokerResponseWriter)brokerResponseMessage).SetError("Timout");
            }
        }
    }
}
