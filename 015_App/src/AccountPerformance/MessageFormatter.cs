using System.Text;

namespace AccountPerformance
{
    /// <summary>The text of a server report as the events log shows it: one "name: value" a line (a lone value as it is).</summary>
    public static class MessageFormatter
    {
        public static string GetText(App.Messages2.DetailMessage report)
        {
            StringBuilder text = new StringBuilder();
            if (report?.Data == null)
            {
                return string.Empty;
            }
            foreach (string[] line in report.Data)
            {
                if (line == null || line.Length == 0)
                {
                    continue;
                }
                if (text.Length > 0)
                {
                    text.AppendLine();
                }
                text.Append(line.Length > 1 ? line[0] + ": " + line[1] : line[0]);
            }
            return text.ToString();
        }
    }
}
