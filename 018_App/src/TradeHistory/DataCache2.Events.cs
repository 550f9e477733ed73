using System;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// The position and order events of the connection's order cache under the names the panels
	/// subscribe to on the data cache, and the base-currency account amounts are formatted with.
	/// </summary>
	public partial class DataCache2
	{
		/// <summary>
		/// The handler as a delegate of another type with the same signature; made from its target
		/// and method, so the one made on removal equals the one made on adding.
		/// </summary>
		internal static T Relay<T>(Delegate handler) where T : class
		{
			if (handler == null)
			{
				return null;
			}
			return Delegate.CreateDelegate(typeof(T), handler.Target, handler.Method) as T;
		}

		public event PositionEventHandler AddPositionEvent
		{
			add { positionOrderCache.PositionOpened2 += value; }
			remove { positionOrderCache.PositionOpened2 -= value; }
		}

		public event PositionEventHandler PositionOpenedEvent
		{
			add { positionOrderCache.PositionOpened2 += value; }
			remove { positionOrderCache.PositionOpened2 -= value; }
		}

		public event PositionEventHandler UpdatePositionEvent
		{
			add { positionOrderCache.PositionUpdated2 += value; }
			remove { positionOrderCache.PositionUpdated2 -= value; }
		}

		public event PositionEventHandler PositionModifiedEvent
		{
			add { positionOrderCache.PositionUpdated2 += value; }
			remove { positionOrderCache.PositionUpdated2 -= value; }
		}

		public event OrderUpdateHandler RemovePositionEvent
		{
			add { positionOrderCache.PositionClosed2 += value; }
			remove { positionOrderCache.PositionClosed2 -= value; }
		}

		public event OrderUpdateHandler PositionClosedEvent
		{
			add { positionOrderCache.PositionClosed += value; }
			remove { positionOrderCache.PositionClosed -= value; }
		}

		/// <summary>
		/// A position's floating profit changed (the quote moved).
		/// </summary>
		public event Action<DataCache2, Position2> PositionTotalFloatingChanged
		{
			add { positionOrderCache.PositionUpdated += value; }
			remove { positionOrderCache.PositionUpdated -= value; }
		}

		public event Action<DataCache2, Position2> BuyPositionTotalFloatingChanged
		{
			add { positionOrderCache.PositionLimitChanged += value; }
			remove { positionOrderCache.PositionLimitChanged -= value; }
		}

		public event Action<DataCache2, Position2> SellPositionTotalFloatingChanged
		{
			add { positionOrderCache.PositionStopChanged += value; }
			remove { positionOrderCache.PositionStopChanged -= value; }
		}

		public event Action<DataCache2, Position2> ObjectModified
		{
			add { positionOrderCache.StopLossChanged += value; }
			remove { positionOrderCache.StopLossChanged -= value; }
		}

		public event Action<DataCache2, ProtectiveOrder> StopLossAndTakeProfitChanged
		{
			add { positionOrderCache.OrderUpdated += value; }
			remove { positionOrderCache.OrderUpdated -= value; }
		}

		public event OrderEventHandler ManualOrderModified
		{
			add { positionOrderCache.OrderChanged += value; }
			remove { positionOrderCache.OrderChanged -= value; }
		}

		private Account baseCurrencyAccount;

		/// <summary>
		/// The account that formats amounts in the connection's base currency (the currency cross
		/// prices convert to); null while the base currency is not known.
		/// </summary>
		public Account GetBaseCurrencyAccount()
		{
			if (string.IsNullOrEmpty(BaseCurrency))
			{
				return null;
			}
			Account account = baseCurrencyAccount;
			if (account == null || account.Currency != BaseCurrency)
			{
				account = baseCurrencyAccount = new CurrencyAccount(this, BaseCurrency);
			}
			return account;
		}
	}
}
