using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using QuickTableControls;

namespace App.Panels
{
    /// <summary>
    /// Prints a report: writes it as a page (the tables with their headers, each cell aligned as
    /// in the panel) to a temporary file and opens it, to print from the browser.
    /// </summary>
    public static class ReportSender
    {
        public static void Send(ReportRequest request)
        {
            if (request == null)
                return;
            try
            {
                string path = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".html");
                File.WriteAllText(path, ToHtml(request), Encoding.UTF8);
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Utils.LogError("ReportSender", ex.Message);
            }
        }

        public static string ToHtml(ReportRequest request)
        {
            string title;
            request.TableProperties.TryGetValue("report", out title);
            StringBuilder sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(Encode(title)).Append("</title>");
            sb.Append("<style>table{border-collapse:collapse}td,th{border:1px solid #999;padding:2px 6px;font:12px sans-serif}</style></head><body>");
            sb.Append("<h3>").Append(Encode(title));
            if (!string.IsNullOrEmpty(request.AccountKey))
                sb.Append(" - ").Append(Encode(request.AccountKey));
            sb.Append("</h3>");
            foreach (DataTableResult table in request.Tables)
            {
                if (table == null)
                    continue;
                sb.Append("<table><tr>");
                foreach (string header in table.Headers)
                    sb.Append("<th>").Append(Encode(header)).Append("</th>");
                sb.Append("</tr>");
                foreach (List<string> row in table.Rows)
                {
                    sb.Append("<tr>");
                    for (int i = 0; i < row.Count; i++)
                    {
                        string align = i < table.Alignments.Count ? Align(table.Alignments[i]) : "left";
                        sb.Append("<td style=\"text-align:").Append(align).Append("\">").Append(Encode(row[i])).Append("</td>");
                    }
                    sb.Append("</tr>");
                }
                sb.Append("</table><br>");
            }
            sb.Append("</body></html>");
            return sb.ToString();
        }

        private static string Align(DataGridViewContentAlignment alignment)
        {
            string name = alignment.ToString();
            return name.EndsWith("Right") ? "right" : name.EndsWith("Center") ? "center" : "left";
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
