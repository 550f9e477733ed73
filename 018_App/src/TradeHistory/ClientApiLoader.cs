/*
 * Loads the configured assembly by reflection and calls the static Init of one of its types, only
 * when both configured files exist; any failure is silently ignored.
 */
using System;
using System.IO;
using System.Reflection;
using Charting;

namespace TradeHistory
{
	public static class ClientApiLoader
	{
		public static void InitClientApi()
		{
			try
			{
				if (File.Exists(AppConfig.ClientApiPath))
				{
					if (File.Exists(AppConfig.SettingsFilePath))
					{
						Type type = Assembly.LoadFile(AppConfig.ClientApiPath).GetType("ClientApi.ClientApi");
						type.GetMethod("Init").Invoke(null, null);
					}
				}
			}
			catch
			{
			}
		}
	}
}
