using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Decoders;
using FieldModel;
using MessageLog;

namespace Reports
{
    /// <summary>
    /// A logged XML message (code 72): its content is the XML documents of the selected messages.
    /// </summary>
    internal class SnapshotReport : ReportBase
    {
        public SnapshotReport(int msgCode, FieldSet fieldSet, long msgId)
            : base(msgCode, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton => true;

        public override string AdditionalButtionText => "XML";

        public override ContentKind ContentType => ContentKind.Text;

        /// <summary>
        /// Every entry must be a SnapshotReport; the bodies are joined in list order, one a line.
        /// </summary>
        public override object GetContent(List<LogMessage> inputList)
        {
            var decoder = new ContractDecoder();
            var result = new StringBuilder();
            foreach (SnapshotReport report in inputList.Cast<SnapshotReport>())
            {
                foreach (App.Alerts.TextFlagMessage message in decoder.ConvertFields(report.Fields))
                    result.AppendLine(message.Text);
            }
            return result.ToString();
        }
    }
}
