/*
 * Owns three history stores, initializes them for one connection and closes them together. The
 * static accessors reach the instance through TradeApplication.Instance.TradeManager.UserSettings,
 * so that chain must already be set.
 */
using System;
using com.TalnoNor.Trading.util;
using HistoryCache;
using App.Symbols;
using HistoryStorage;
using Connections;

namespace TradeHistory
{
	public class ConnectionManager
	{
		private HistoryDatabase database = new HistoryDatabase();
		
		private HistoryProvider provider = new HistoryProvider();
		
		private BinaryHistoryService binaryService = new BinaryHistoryService();
		
		public static ConnectionManager Current => TradeApplication.Instance.TradeManager.UserSettings;
		
		public static HistoryDatabase CacheStore => TradeApplication.Instance.TradeManager.UserSettings.database;
		
		internal static HistoryProvider SecondaryStore => TradeApplication.Instance.TradeManager.UserSettings.provider;
		
		internal static BinaryHistoryService TertiaryStore => TradeApplication.Instance.TradeManager.UserSettings.binaryService;

		public void ValidateConnection(string vendorName, VendorConnection connection)
		{
			// Each store gets the vendor, the connection type text, the trimmed host name and the
			// connection name. A non-empty returned string is an error message and is thrown,
			// which skips the later stores while the earlier ones stay initialized.
			string text = ConnectionResolver.GetConnectionType(vendorName, connection.Properties).ToString();
			string username = connection.HostName;
			username = username.Trim();
			
			string text2 = database.InitializeDatabase(vendorName, text, username, connection.Name);
			if (!string.IsNullOrEmpty(text2))
			{
				throw new Exception(text2);
			}
			username = connection.HostName;
			username = username.Trim();
			text2 = provider.InitializeDatabase(vendorName, text, username, connection.Name);
			if (!string.IsNullOrEmpty(text2))
			{
				throw new Exception(text2);
			}
			username = connection.HostName;
			username = username.Trim();
			text2 = binaryService.InitializeDatabase(vendorName, text, username, connection.Name);
			if (!string.IsNullOrEmpty(text2))
			{
				throw new Exception(text2);
			}
		}
		
		public void ResetAll()
		{
			// Exceptions are swallowed, and a throw from one store skips closing the stores after
			// it.
			try
			{
				database.CloseDatabases();
				provider.CloseDatabases();
				binaryService.CloseDatabases();
			}
			catch
			{
			}
		}

		public void ResetIfChanged(string connectionName)
		{
			// The stores are closed only when Utils.IsLocked is false and the given name equals
			// the cache database's ConnectionId.
			if (!Utils.IsLocked)
			{
				if (database.ConnectionId == connectionName)
				{
					database.CloseDatabases();
					provider.CloseDatabases();
					binaryService.CloseDatabases();
				}
			}
			
		}
	}
}
