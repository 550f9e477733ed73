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
    internal class UserRequest : TradeMessageBase
    {
        public int UserId
        {
            get
            {
                // A missing ClientId field reads as 0 instead of throwing.
                if (!HasField(FieldTags.ClientId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.ClientId);
            }
            set
            {
                SetField(FieldTags.ClientId, value);
            }
        }

        private UserRequest()
            : this(new FieldSet())
        {
        }

        private UserRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 507;
        }

        internal static void ProcessUserId(MessageProcessor2 processor, FixMessage message)
        {
            UserRequest request = new UserRequest();

            // Int32.Parse throws if the FIX user id is missing or not an integer, and nothing is
            // forwarded in that case.
            request.UserId = Int32.Parse(message.GetUserId());

            processor.OrderCache.SendAndGetSingle<UserMessage>(request, message);
        }
    }
}
