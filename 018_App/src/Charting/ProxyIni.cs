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

		/// <summary>
		/// The same file read as the branding does: the proxy's host, port, user and password, whether
		/// it is used and whether it asks for the user.
		/// </summary>
		public static void yza(string path, ref string host, ref int port, ref string user, ref string password, ref bool useProxy, ref bool useAuthentication)
		{
			bool noProxy = false;
			ProxyIni.Load(path, ref host, ref port, ref user, ref password, ref noProxy, ref useProxy);
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					bool flag;
					if (line.StartsWith("useAuthentication=") && bool.TryParse(line.Substring("useAuthentication=".Length).Trim(), out flag))
					{
						useAuthentication = flag;
					}
				}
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
					"useProxy=" + useProxy,
					"useAuthentication=" + Utils.ProxyUseAuthentication
				});
			}
			catch (Exception e)
			{
				Utils.LogException(e, "ProxyIni.Save " + path);
			}
		}
	}
}
