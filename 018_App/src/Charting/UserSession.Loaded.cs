using System;
using System.Collections.Generic;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// The session's data are loaded: the manager's Connected, raised when a connection's block transfer has finished.
	/// Each plain handler is wrapped once and kept, so that removing it takes the same wrapper off.
	/// </summary>
	public partial class UserSession
	{
		private readonly Dictionary<Action, EventHandler> loadedHandlers = new Dictionary<Action, EventHandler>();

		public void AddLoadedListener(Action listener)
		{
			TradingDataManager manager = this.Manager;
			if (listener == null || manager == null || this.loadedHandlers.ContainsKey(listener))
				return;
			EventHandler wrapper = (sender, e) => listener();
			this.loadedHandlers[listener] = wrapper;
			manager.Connected += wrapper;
		}

		public void RemoveLoadedListener(Action listener)
		{
			if (listener == null || !this.loadedHandlers.TryGetValue(listener, out EventHandler wrapper))
				return;
			this.loadedHandlers.Remove(listener);
			TradingDataManager manager = this.Manager;
			if (manager != null)
				manager.Connected -= wrapper;
		}

		private readonly SessionQuoteSettings quoteSettings = new SessionQuoteSettings();

		/// <summary>The session's settings for the level-1 figures (the account they are computed for).</summary>
		public SessionQuoteSettings GetSettings() { return this.quoteSettings; }
	}
}
