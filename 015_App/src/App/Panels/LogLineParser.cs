using App.Content2;

namespace App.Panels
{
	/// <summary>
	/// Reads one line of a log file into a full log record for the full logs panel's import: a line holding a
	/// message's JSON record (as the log's export writes them) gives that record; any other line gives null, which
	/// the import skips.
	/// </summary>
	internal static class LogLineParser
	{
		public static MessageRecord Parse(string line)
		{
			if (string.IsNullOrWhiteSpace(line))
				return null;

			int start = line.IndexOf('{');
			int end = line.LastIndexOf('}');
			if (start < 0 || end <= start)
				return null;

			try
			{
				JsonMessage record = JsonMessage.FromJson(line.Substring(start, end - start + 1));
				return record?.ToMessageRecord();
			}
			catch
			{
				return null;
			}
		}
	}
}
