using System.Collections.Generic;
using System.Linq;
using App.Decoders;
using FieldModel;
using MessageLog;

namespace Reports
{
    /// <summary>
    /// A logged history answer (code 404): its content is the history messages of the selected
    /// answers.
    /// </summary>
    internal class NewsReport : ReportBase
    {
        public NewsReport(FieldSet fieldSet, long msgId)
            : base(404, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton => true;

        public override string AdditionalButtionText => "H";

        public override ContentKind ContentType => ContentKind.History;

        public override object GetContent(List<LogMessage> inputList)
        {
            var decoder = new HoldingMessageDecoder();
            return inputList.Cast<NewsReport>().SelectMany(x => decoder.ConvertFields(x.Fields)).ToList();
        }
    }
}
