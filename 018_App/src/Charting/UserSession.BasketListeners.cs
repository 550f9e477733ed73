using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// The basket panel's subscriptions on the session: an instrument of the active connection updated (its instrument
	/// cache's InstrumentUpdated, by the instrument's short name), and the order-history records of the connections.
	/// </summary>
	public partial class UserSession
	{
		private readonly Dictionary<SymbolUpdatedHandler, InstrumentEventHandler> symbolListeners = new Dictionary<SymbolUpdatedHandler, InstrumentEventHandler>();
		private OrderHistorySource tradesInfo;

		public void AddSymbolUpdateListener(SymbolUpdatedHandler listener)
		{
			var cache = this.DCache?.Instruments;
			if (listener == null || cache == null || this.symbolListeners.ContainsKey(listener))
				return;
			InstrumentEventHandler wrapper = (sender, instrument) => listener(instrument?.ShortName);
			this.symbolListeners[listener] = wrapper;
			cache.InstrumentUpdated += wrapper;
		}

		public void RemoveSymbolUpdateListener(SymbolUpdatedHandler listener)
		{
			if (listener == null || !this.symbolListeners.TryGetValue(listener, out InstrumentEventHandler wrapper))
				return;
			this.symbolListeners.Remove(listener);
			var cache = this.DCache?.Instruments;
			if (cache != null)
				cache.InstrumentUpdated -= wrapper;
		}

		/// <summary>The active connection's free portfolio accounts (an empty provider while there is no connection).</summary>
		public App.Portfolio.FreeAccounts GetFreeAccounts() { return this.DCache?.GetFreeAccounts() ?? (this.noFreeAccounts ?? (this.noFreeAccounts = new App.Portfolio.FreeAccounts(null))); }
		private App.Portfolio.FreeAccounts noFreeAccounts;

		/// <summary>The portfolio groups panel's name of the active connection's portfolio cache.</summary>
		public App.Portfolio.PortfolioCache getMainCP() { return this.DCache?.DepthCache; }

		/// <summary>The order-history records of the session's connections.</summary>
		public OrderHistorySource TradesInfo()
		{
			return this.tradesInfo ?? (this.tradesInfo = new OrderHistorySource(() => this.GetDataCaches()));
		}
	}
}
