using System.Collections.Generic;
using System.Text;

namespace MessageContent
{
    /// <summary>
    /// Puts the XML bodies of logged code 72 messages into one text, one body a line, in list order.
    /// </summary>
    internal static class XmlReportSerializer
    {
        public static string Serialize(List<App.Alerts.TextFlagMessage> reports)
        {
            var result = new StringBuilder();
            foreach (App.Alerts.TextFlagMessage report in reports)
                result.AppendLine(report.Text);
            return result.ToString();
        }
    }
}
