using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// What the status bar's trading lock asks of the connections and of the shared utilities, under the names it
	/// calls: the connection list's connections' states; locking when trading is not allowed (the user's lock:
	/// Utils.IsOverrideActive, which the trade checks read); and whether the user may act from the interface (not in
	/// read-only mode).
	/// </summary>
	public static class TradingLockNames
	{
		extension(global::Connections.ConnectionList connections)
		{
			public List<BrokerResponses.ClientConnection> ConnectionStatesList
			{
				get
				{
					List<BrokerResponses.ClientConnection> states = new List<BrokerResponses.ClientConnection>();
					foreach (object connection in connections.Connections)
					{
						states.Add(new BrokerResponses.ClientConnection(connection as global::Connections.VendorConnection));
					}
					return states;
				}
			}
		}

		extension(Utils)
		{

			/// <summary>
			/// Locks trading (the user's lock) when the loaded rules do not allow the user to trade (FUNCTION_TRADING),
			/// or always when forced; while the session's data is not loaded (logging in, disconnected) and when
			/// trading is allowed, the lock stays as the user left it.
			/// </summary>
			public static void TryToLockWhenDisabled(bool force)
			{
				global::TradeHistory.TradingDataManager manager = global::TradeHistory.TradeApplication.Instance?.TradeManager;
				bool loaded = manager != null && manager.DCache != null && manager.DCache.IsReady;
				if (force || (loaded && !manager.IsAllowedForCurrentUser("FUNCTION_TRADING")))
				{
					Utils.IsOverrideActive = true;
				}
			}

			/// <summary>The user may act from the interface: the terminal is not in read-only mode.</summary>
			public static bool IsActionsFromUIAllowed()
			{
				return !Utils.IsReadOnlyMode;
			}
		}
	}
}
