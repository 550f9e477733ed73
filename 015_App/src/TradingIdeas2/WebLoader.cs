using System;
using System.Net;
using System.Threading;
using com.TalnoNor.Trading.util;
using OrderTypes;

namespace TradingIdeas2
{
	/// <summary>
	/// Downloads a file from the web to a local path (the trading ideas' attachments): true when the file was
	/// written; a failure is logged under the caller's log kind. The handler, when given, is called with the path.
	/// </summary>
	public static class WebLoader
	{
		public static bool Load(string url, string path, WaitCallback downloadHandler, QuoteField2 kind)
		{
			try
			{
				using (WebClient client = new WebClient())
				{
					client.DownloadFile(url, path);
				}
			}
			catch (Exception e)
			{
				Utils.Log("WebLoader", url + ": " + e.Message, kind);
				return false;
			}
			downloadHandler?.Invoke(path);
			return true;
		}
	}
}
