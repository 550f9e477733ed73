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
    internal class InformationReport : TradeMessageBase
    {
        public InformationReport()
            : this(new FieldSet())
        {
        }

        public InformationReport(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 450;
        }

        public void SetMessageType(ReportLevel messageType)
        {
            // The level is stored in serialized form, not as the raw enum value.
            SetField(FieldTags.MessageType, EnumSerializer.Serialize<ReportLevel>(messageType));
        }

        public void SetContent(List<string> content)
        {
            SetField(FieldTags.Content, content);
        }

        public void SetTimestamp()
        {
            // Stamped when the report is built, not taken from the incoming message.
            SetField(FieldTags.Timestamp, Utils.GetCurrentTime());
        }

        public static void HandleInformation(MessageProcessor2 processor, InformationMessage informationMessage)
        {
            InformationReport report = new InformationReport();

            report.SetMessageType(informationMessage.GetLevel());
            report.SetContent(informationMessage.GetContent());
            report.SetTimestamp();

            processor.SendRequest(report);
        }
    }
}
