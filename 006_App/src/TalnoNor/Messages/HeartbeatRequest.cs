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
    internal class HeartbeatRequest : TradeMessageBase
    {
        public HeartbeatRequest()
            : this(new FieldSet())
        {
        }

        public HeartbeatRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 407;
            SetDefaults();
        }
    }
}
