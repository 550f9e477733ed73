using System;
using System.Xml;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// The application context the whole program reaches its state through: the logged-in user's
	/// session (UserSession: the data manager, the active data cache, the function rights), the
	/// user's session settings (SessionSettings) and the program's settings document
	/// (SettingsXmlStore). Panels take it as their constructor's "app".
	/// </summary>
	public partial class AppContext
	{
		private static AppContext instance;

		private static SessionSettings settings;

		private static readonly object creationLock = new object();

		protected AppContext()
		{
		}

		#region the instance

		public static AppContext Instance
		{
			get
			{
				if (AppContext.instance == null)
				{
					lock (AppContext.creationLock)
					{
						if (AppContext.instance == null)
						{
							AppContext.instance = new AppContext();
						}
					}
				}
				return AppContext.instance;
			}
		}

		#endregion

		#region the user's session

		/// <summary>
		/// The user was active in the main window (the session-inactivity monitor counts from it).
		/// </summary>
		public event EventHandler ClientSizeChanged;

		/// <summary>
		/// Ends the user's session at exit: the connections close, the strategies are saved and the
		/// data manager is disposed (TradeApplication.Dispose); nothing to end before the
		/// application has started.
		/// </summary>
		public void Shutdown()
		{
			TradeApplication app = TradeApplication.Instance;
			if (app != null && app.TradeManager != null && app.Connections != null)
			{
				app.Dispose();
			}
		}

		/// <summary>
		/// The user's connections (the application's connection list); null before it starts.
		/// </summary>
		public Connections.ConnectionList GetConnections() { return TradeApplication.Instance?.Connections; }

		/// <summary>
		/// The user's basket order lists (kept by the data manager).
		/// </summary>
		public TradingDataManager Baskets { get { return TradeApplication.Instance?.TradeManager; } }

		/// <summary>
		/// The connection of the active data cache (null when none is set up).
		/// </summary>
		public Connections.VendorConnection GetConnection()
		{
			string name = UserSession.Current.DCache?.RouteName;
			Connections.ConnectionList connections = this.GetConnections();
			return connections != null && !string.IsNullOrEmpty(name) ? connections[name] : null;
		}

		#endregion

		#region the user's session settings

		/// <summary>
		/// The user's session settings of the application (quantity in lots, time zone, favorites).
		/// </summary>
		public ClientSettings GetSession() { return TradeApplication.Instance?.Session; }

		public SessionSettings GetSettings()
		{
			if (AppContext.settings == null)
			{
				lock (AppContext.creationLock)
				{
					if (AppContext.settings == null)
					{
						AppContext.settings = new SessionSettings();
					}
				}
			}
			return AppContext.settings;
		}

		/// <summary>
		/// Makes changed settings count before a flag is read. The session holds no copy of the server's
		/// rules and properties: UserSession.GetBoolProperty and IsFunctionAllowed ask the data manager's
		/// current rules on every call, so there is nothing to re-read here.
		/// </summary>
		public void RefreshSettings()
		{
		}

		/// <summary>
		/// The user's time zone.
		/// </summary>
		public TimeZoneInfo GetTimeZone() { return this.GetSettings().GetTimeZone(); }

		#endregion

		#region the program's settings document (SettingsXmlStore)

		/// <summary>
		/// The settings file as it is on disk (path null: the file the settings were loaded from).
		/// </summary>
		public static XmlDocument LoadSettings(string path)
		{
			return SettingsXmlStore.LoadDocument(path ?? SettingsXmlStore.FilePath);
		}

		public static bool SaveSettings(XmlDocument doc, string path)
		{
			return SettingsXmlStore.SaveDocument(doc, path ?? SettingsXmlStore.FilePath);
		}

		#endregion
	}
}
