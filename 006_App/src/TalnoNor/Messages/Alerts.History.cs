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
using PositionKind = Charting3.PackedFieldId;

namespace TalnoNor.Messages
{
    internal partial class TickFields
    {
        public PositionKind? GetKind()
        {
            if (
                HasField(Schema.SourceBuyerSellerId))
                return new PositionKind(GetInt(Schema.SourceBuyerSellerId));
            return null;
        }
    }
}
