using System.Collections.Generic;
using System.Linq;
using System.Text;
using FieldModel;
using MessageLog;
using TalnoNor.Messages;

namespace Reports
{
    /// <summary>
    /// A logged quote subscription (code 71): its content lists, for each selected message, whether
    /// it subscribes or unsubscribes and the quote level and instrument of each item.
    /// </summary>
    internal class StatusReport : ReportBase
    {
        public StatusReport(int msgCode, FieldSet fieldSet, long msgId)
            : base(msgCode, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton => true;

        public override string AdditionalButtionText => "TXT";

        public override ContentKind ContentType => ContentKind.Text;

        public override object GetContent(List<LogMessage> inputList)
        {
            var content = new StringBuilder();
            foreach (StatusReport report in inputList.Cast<StatusReport>())
            {
                var request = new ContractTypeOrder(report.Fields);
                // Any action other than subscribe is written as UNSUBSCRIBE:.
                content.AppendLine((byte)request.GetContractType() == (byte)Connections.SubscriptionAction.Subscribe ? "SUBSCRIBE:" : "UNSUBSCRIBE:");
                foreach (TradableRequestFields item in report.Fields.GetGroups<TradableRequestFields>(2))
                {
                    // Levels 1, 2, 4 and 32 have labels; any other value, a combined one included,
                    // prints UNKNOWN.
                    switch (item.GetRequestType())
                    {
                        case 1: content.AppendLine("L1 (QUOTE1, INSTRUMENT_PRICE_MESSAGE)"); break;
                        case 2: content.AppendLine("L2 (QUOTE2, QUOTE2_AGGREGATED)"); break;
                        case 4: content.AppendLine("L3 (QUOTE_TRADES)"); break;
                        case 32: content.AppendLine("IDBM (INSTRUMENT_DAY_BAR_MESSAGE)"); break;
                        default: content.AppendLine("UNKNOWN"); break;
                    }
                    content.AppendLine(string.Format("TradableId: {0} RouteId: {1}", item.GetTradableIdText(), item.GetQuoteRouteId()));
                }
                content.AppendLine(string.Empty);
            }
            return content.ToString();
        }
    }
}
