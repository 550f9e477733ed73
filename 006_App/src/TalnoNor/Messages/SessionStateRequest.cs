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
    internal class SessionStateRequest : TradeMessageBase
    {
        public SessionStateRequest()
            : this(new FieldSet())
        {
        }

        public SessionStateRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 478;
        }

        public long SessionId
        {
            get
            {
                return fields.GetLong(FieldTags.SessionId);
            }

            set
            {
                fields.SetLong(FieldTags.SessionId, value);
            }
        }

        public Messages3.SessionState SessionState
        {
            get
            {
                return (Messages3.SessionState)fields.GetInt(FieldTags.Status);
            }

            set
            {
                fields.SetInt(FieldTags.Status, (int)value);
            }
        }
    }
}
