using System.Collections.Generic;
using System.Linq;
using App.Decoders;
using FieldModel;
using MessageLog;

namespace Reports
{
    /// <summary>
    /// A logged market depth message (code 102, or 111 for the aggregated depth): its content is
    /// the depth levels of the selected messages.
    /// </summary>
    internal class OrderReport : ReportBase
    {
        /// <summary>
        /// The code is always 102, also for an aggregated depth message.
        /// </summary>
        public OrderReport(FieldSet fieldSet, long msgId)
            : base(102, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton => true;

        public override string AdditionalButtionText => "L2P";

        public override ContentKind ContentType => ContentKind.Level2;

        /// <summary>
        /// Each message is decoded as the session decodes its own code (102 or 111).
        /// </summary>
        public override object GetContent(List<LogMessage> inputList)
        {
            var context = new ClientContext(null);
            var depth = new Quote2Decoder(context);
            var aggregated = new Level2Decoder(context);
            ProtocolFields fields = ProtocolFields.Instance;
            var result = new List<com.TalnoNor.Trading.message.Message>();
            foreach (OrderReport report in inputList.Cast<OrderReport>())
            {
                IMessageConverter decoder = report.Fields.GetShort(fields.MsgType) == 102 ? (IMessageConverter)depth : aggregated;
                result.AddRange(decoder.ConvertFields(report.Fields));
            }
            return result;
        }
    }
}
