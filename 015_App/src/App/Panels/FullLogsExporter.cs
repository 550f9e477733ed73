using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.Util.FullLogs;

namespace App.Panels
{
	/// <summary>
	/// Writes the full logs panel's message statistics (per message code: how many came in and their total size)
	/// to a CSV file the user picks.
	/// </summary>
	public static class Exporter
	{
		public static void ExportContentWioData(ConcurrentDictionary<FulLogMessagesType, MessageStatistics> statistics)
		{
			if (statistics == null)
				return;

			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.DefaultExt = "csv";
				dlg.Filter = "CSV files(*.csv)|*.csv|All files(*.*)|*.*";
				dlg.FileName = "MessageStatistics.csv";
				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Message ID,Messages count,Total size (bytes)");
				foreach (MessageStatistics entry in statistics.Values.OrderBy(s => (int)s.MessageId))
				{
					sb.AppendLine(string.Format("{0},{1},{2}", (int)entry.MessageId, entry.MessagesCount, entry.totalMessageSize));
				}
				File.WriteAllText(dlg.FileName, sb.ToString());
			}
		}
	}
}
