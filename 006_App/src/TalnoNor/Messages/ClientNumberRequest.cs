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
    internal class ClientNumberRequest : TradeMessageBase
    {
        public ClientNumberRequest()
            : this(new FieldSet())
        {
        }

        public ClientNumberRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 489;
        }

        /// <summary>
        /// The setter stores a long, so a non-numeric string throws FormatException from
        /// Convert.ToInt64. The getter returns the stored number as text and throws
        /// NullReferenceException if the field is absent.
        /// </summary>
        public string ClientNumber
        {
            get
            {
                // ToString on a missing field throws, so the field must be set before this is
                // read.
                return GetField(FieldTags.Number).ToString();
            }

            set
            {
                SetField(FieldTags.Number, Convert.ToInt64(value));
            }
        }

        public int Position
        {
            get
            {
                return (int)GetField(FieldTags.AccountId);
            }

            set
            {
                SetField(FieldTags.AccountId, value);
            }
        }

        internal static void HandleClientNumber(MessageProcessor2 processor, ClientNumberMessage message)
        {
            ClientNumberRequest request = new ClientNumberRequest
            {
                ClientNumber = message.GetClientNumber(),
                Position = message.GetPosition()
            };

            processor.OrderCache.SendAndGetSingle<ClientNumberHandler>(request, message);
        }
    }
}
