using System;
using System.Collections.Generic;
using System.IO;
using com.TalnoNor.Trading.util;

namespace Charting
{
	/// <summary>
	/// proxy.ini beside the settings: the proxy the program's web requests go through, as "key=value"
	/// lines (AppConfig.LoadSettings / SaveSettingsOnExit read and write it under the name ProxySettings).
	/// </summary>
	public static class ProxyIni
	{
		/// <summary>
		/// Fills what the file holds; values the file lacks keep what the caller passed in.
		/// </summary>
		public static void Load(string path, ref string address, ref int port, ref string login, ref string password, ref bool noProxy, ref bool useProxy)
		{
			if (!File.Exists(path))
			{
				return;
			}
			try
			{
				Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string line in File.ReadAllLines(path))
				{
					int eq = line.IndexOf('=');
					if (eq > 0)
					{
						values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
					}
				}
				string text;
				if (values.TryGetValue("address", out text))
				{
					address = text;
				}
				int number;
				if (values.TryGetValue("port", out text) && int.TryParse(text, out number))
				{
					port = number;
				}
				if (values.TryGetValue("login", out text))
				{
					login = text;
				}
				if (values.TryGetValue("password", out text))
				{
					password = text;
				}
				bool flag;
				if (values.TryGetValue("noProxy", out text) && bool.TryParse(text, out flag))
				{
					noProxy = flag;
				}
				if (values.TryGetValue("useProxy", out text) && bool.TryParse(text, out flag))
				{
					useProxy = flag;
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e, "ProxyIni.Load " + path);
			}
		}

		public static void Save(string path, string address, string port, string login, string password, bool noProxy, bool useProxy)
		{
			try
			{
				File.WriteAllLines(path, new string[]
				{
					"address=" + address,
					"port=" + port,
					"login=" + login,
					"password=" + password,
					"noProxy=" + noProxy,
					"useProxy=" + useProxy
				});
			}
			catch (Exception e)
			{
				Utils.LogException(e, "ProxyIni.Save " + path);
			}
		}
	}
}
