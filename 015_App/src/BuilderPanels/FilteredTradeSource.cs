/*
 * Supplies a chart's trading lines from a script runtime's results rather than from live account
 * data. Trades come from PerfItem's TradeMessages, and positions and orders come from the trading
 * cache reached through its AccountValueProperty. Each getter walks its list from the last element
 * backwards and keeps an entry only when Account is null or matches the entry's account. Each
 * getter stops at 500 kept entries.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using com.TalnoNor.Trading.cache;
using ITrade = Trading.Orders.TradeExecution;
using IOrderOrPosition = OrderTypes.PositionBase;

namespace BuilderPanels
{

	// The source of the chart's trading lines is the chart's OrderEntryControl, owned by its visual trading tool.
	public partial class FilteredTradeSource : Charting.OrderEntryControl
	{
		public virtual Indicators.IScriptRuntime PerfItem
		{
			get { return perfItem; }
			set { perfItem = value; }
		}

		public override bool IsReady
		{
			get { return true; }
		}

		public FilteredTradeSource(Charting.AppContext app, Charting.VisualTradingChartTool storage) : base(app, storage)
		{ }

		/// <summary>
		/// Both overloads accept every item when no Account is set.
		/// </summary>
		public override bool FilterTrade(ITrade o)
		{
			return Account == null || CachedInstrument.SameAccount(o.Account, Account);
		}
		public override bool FilterTrade(IOrderOrPosition ordOrPos)
		{
			return Account == null || CachedInstrument.SameAccount(ordOrPos.GetAccount(), Account);
		}

		public override ArrayList GetTrades()
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			// With no runtime assigned, each getter returns an empty list.
			if (perfItem == null)
			{
				return new System.Collections.ArrayList();
			}
			try
			{
				int count = 0;
				for (int i = perfItem.TradeMessages.Count - 1; i >= 0; i--)
				{
					ITrade trade = new ITrade(((DataCacheBusinessObject)perfItem.AccountValueProperty).DataCache, perfItem.TradeMessages[i]);
					if (Account == null || CachedInstrument.SameAccount(trade.Account, Account))
					{
						count++;
						// count is raised before the check, so the 501st match causes the break
						// and at most 500 entries are added.
						if (count > 500)
						{
							break;
						}
						result.Add(trade);
					}
				}
			}
			catch (System.Exception)
			{ }
			return result;
		}
		public override ArrayList GetPositions()
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			// Positions and orders also need the runtime to be an IAccountPerformItems, because
			// the cache lookup takes it as its key.
			if (perfItem == null || perfItem.AccountValueProperty == null || !(perfItem is Performance.IAccountPerformItems))
			{
				return new System.Collections.ArrayList();
			}

			List<OrderTypes.Position2> all = ((Core2.TradingCache)((DataCacheBusinessObject)perfItem.AccountValueProperty).DataCache.GetTradingCache()).GetAccountPositions((Performance.IAccountPerformItems)perfItem);
			int count = 0;
			for (int i = all.Count - 1; i >= 0; i--)
			{
				if (Account == null || CachedInstrument.SameAccount(((IOrderOrPosition)all[i]).GetAccount(), Account))
				{
					count++;
					if (count > 500)
					{
						break;
					}
					result.Add(all[i]);
				}
			}
			return result;
		}
		public override ArrayList GetOrders()
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			if (perfItem == null || perfItem.AccountValueProperty == null || !(perfItem is Performance.IAccountPerformItems))
			{
				return new System.Collections.ArrayList();
			}

			List<OrderTypes.ProtectiveOrder> all = ((Core2.TradingCache)((DataCacheBusinessObject)perfItem.AccountValueProperty).DataCache.GetTradingCache()).GetAccountOrders((Performance.IAccountPerformItems)perfItem, false);
			int count = 0;
			for (int i = all.Count - 1; i >= 0; i--)
			{
				if (Account == null || CachedInstrument.SameAccount(((IOrderOrPosition)all[i]).GetAccount(), Account))
				{
					count++;
					if (count > 500)
					{
						break;
					}
					result.Add(all[i]);
				}
			}
			return result;
		}
		public override void Dispose()
		{
			// Releases the runtime reference before the base disposal runs.
			PerfItem = null;
			base.Dispose();
		}
	}
}
