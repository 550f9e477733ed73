using System;
using System.IO;
using Charting;
using com.TalnoNor.Trading.util;

namespace Indicators
{
	/// <summary>
	/// The trading log of the strategies: one file a strategy (its LogOwner) in the logs folder,
	/// a line for each order it sends or each error of its orders.
	/// </summary>
	public static class StrategyLogger
	{
		private static readonly object fileLock = new object();

		public const string FolderName = "Strategies";

		/// <summary>
		/// Appends the text to the owner's log, stamped with the server time. A log that cannot be
		/// written is skipped: the strategy goes on.
		/// </summary>
		public static void Log(string owner, CustomColumnFactory strategy, string text, CustomColumnFactory sender)
		{
			if (string.IsNullOrEmpty(owner) || text == null)
			{
				return;
			}
			try
			{
				string folder = Path.Combine(AppConfig.LogsFolder, FolderName);
				string name = owner;
				foreach (char c in Path.GetInvalidFileNameChars())
				{
					name = name.Replace(c, '_');
				}
				lock (fileLock)
				{
					Directory.CreateDirectory(folder);
					File.AppendAllText(Path.Combine(folder, name + ".log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} ; {1}{2}", Utils.ServerTime, text, Environment.NewLine));
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
