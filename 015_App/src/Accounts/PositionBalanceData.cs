using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Accounts
{
	/// <summary>
	/// The figures of one position balance row, summed over the row's positions (one instrument, one route
	/// unless the panel aggregates by symbol) and over the open orders of those positions' instrument, route
	/// and account. Sizes are in lots when the session shows lots, else in units; money values are in the
	/// account currency. updatePosition recomputes everything from the positions the row holds.
	/// </summary>
	public class PositionBalanceData
	{
		private readonly SessionSettings sessionSettings;

		/// <summary>The account of the row's last added position: its last price is the current price when no
		/// position has a quote yet.</summary>
		public Account PriceCaltulatorAccount { get; set; }

		/// <summary>The open orders of the session (the panel passes them all); the pending sizes count those
		/// of the row's positions' instrument, route and account.</summary>
		public List<OrderTypes.ProtectiveOrder> Orders { get; set; }

		/// <summary>The session's "rounded average price" switch: the average prices are rounded to the
		/// instrument's price step when it is on.</summary>
		public bool RoundMarketValue => Utils.RoundAvgPrice;

		public double Net { get; private set; }

		/// <summary>The average open price of the net position (what the net size was opened at on balance);
		/// -1 (not available) when the row is flat.</summary>
		public double EverOpen { get; private set; } = -1d;

		/// <summary>The price the positions are valued at (bid for long, ask for short); -1 when none is known.</summary>
		public double CurPrice { get; private set; } = -1d;

		/// <summary>The positions' gross profit; NaN until one of them has a quote.</summary>
		public double ProfitLoss { get; private set; } = double.NaN;

		public double BuySize { get; private set; }
		public double AvgPriceBuy { get; private set; }
		public double SellSize { get; private set; }
		public double AvgPriceSell { get; private set; }

		/// <summary>The market value of the positions regardless of side (gross) and with shorts counted
		/// negative (net), at the instrument's cross rate.</summary>
		public double Exposure { get; private set; }
		public double ExposureNet { get; private set; }

		public double PendingBuyShares { get; private set; }
		public double PendingSellShares { get; private set; }

		public double StrikePrice { get; private set; }

		/// <summary>DateTime.MinValue when the instrument has no expiration.</summary>
		public DateTime ExpirationDate { get; private set; } = DateTime.MinValue;

		/// <summary>The number of routes the positions are on.</summary>
		public int RoutesCount { get; private set; }

		/// <summary>The positions' value; NaN while the row holds none.</summary>
		public double PositionValue { get; private set; } = double.NaN;

		/// <summary>The positions' profit after swaps and commissions in the instrument's quote currency (the account's result divided by the cross price, as the positions panel's instrument currency columns take it; the row shows it under its Exp2); null while one of them has no quote yet.</summary>
		public double? Net_PL { get; private set; }

		public PositionBalanceData(SessionSettings sessionSettings, Account account)
		{
			this.sessionSettings = sessionSettings;
			PriceCaltulatorAccount = account;
		}

		public void updatePosition(ConcurrentDictionary<string, OrderTypes.Position2> positions)
		{
			List<OrderTypes.Position2> list = positions != null ? positions.Values.Where(p => p != null).ToList() : new List<OrderTypes.Position2>();
			bool inLots = sessionSettings == null || sessionSettings.IsQuantityInLots;

			double buySize = 0d, sellSize = 0d, buyCost = 0d, sellCost = 0d, buyLots = 0d, sellLots = 0d;
			double exposure = 0d, exposureNet = 0d, profit = 0d, value = 0d, netProfit = 0d;
			bool anyQuote = false, allQuotes = true;
			double curPrice = -1d;
			IInstrument instrument = null;
			foreach (OrderTypes.Position2 position in list)
			{
				if (instrument == null)
					instrument = position.Instrument;
				double lots = position.Amount;
				double size = inLots ? lots : position.LotNotional;
				if (position.Operation == 10000)
				{
					buySize += size;
					buyLots += lots;
					buyCost += lots * position.Price;
				}
				else
				{
					sellSize += size;
					sellLots += lots;
					sellCost += lots * position.Price;
				}

				double crossPrice = position.Cache != null && position.Cache.crossRatesCache != null && position.Instrument != null
					? position.Cache.crossRatesCache.GetCrossPrice(position.Instrument) : 1d;
				double marketValue = position.GrossValue * crossPrice;
				exposure += Math.Abs(marketValue);
				exposureNet += marketValue;
				value += position.GetPositionValue(true);

				if (position.HasQuote)
				{
					anyQuote = true;
					profit += position.GetOpenValue(true);
					netProfit += position.GetNetProfit(true) / crossPrice;
					if (curPrice < 0 && !double.IsNaN(position.AveragePrice))
						curPrice = position.AveragePrice;
				}
				else
				{
					allQuotes = false;
				}
			}

			if (curPrice < 0 && instrument != null && PriceCaltulatorAccount != null && instrument.Level1 != null)
			{
				double last = instrument.Level1.getLastPrice(PriceCaltulatorAccount, true);
				if (!double.IsNaN(last) && last > 0)
					curPrice = last;
			}

			double pendingBuy = 0d, pendingSell = 0d;
			List<OrderTypes.ProtectiveOrder> orders = Orders;
			if (orders != null && list.Count > 0)
			{
				foreach (OrderTypes.ProtectiveOrder order in orders.ToList())
				{
					if (order == null || !list.Any(p => p.TradableId == order.TradableId && p.RouteId == order.RouteId && p.Account == order.Account))
						continue;
					double lots = order.RemainingQuantity;
					double size = inLots || order.Instrument == null ? lots : lots * order.Instrument.LotSize;
					if (order.Operation == 10000)
						pendingBuy += size;
					else
						pendingSell += size;
				}
			}

			BuySize = buySize;
			SellSize = sellSize;
			Net = buySize - sellSize;
			AvgPriceBuy = buyLots > 0 ? RoundPrice(instrument, buyCost / buyLots) : 0d;
			AvgPriceSell = sellLots > 0 ? RoundPrice(instrument, sellCost / sellLots) : 0d;
			double netLots = buyLots - sellLots;
			EverOpen = netLots != 0 ? Math.Abs(RoundPrice(instrument, (buyCost - sellCost) / netLots)) : -1d;
			CurPrice = curPrice;
			ProfitLoss = anyQuote ? profit : double.NaN;
			Net_PL = allQuotes ? netProfit : (double?)null;
			Exposure = exposure;
			ExposureNet = exposureNet;
			PositionValue = list.Count > 0 ? value : double.NaN;
			PendingBuyShares = pendingBuy;
			PendingSellShares = pendingSell;
			RoutesCount = list.Select(p => p.RouteId).Distinct().Count();
			StrikePrice = list.Count > 0 ? list[0].StrikePrice : 0d;
			ExpirationDate = instrument != null ? instrument.ExpDate : DateTime.MinValue;
		}

		private double RoundPrice(IInstrument instrument, double price)
		{
			if (RoundMarketValue && instrument != null && !double.IsNaN(price))
				return instrument.roundPrice(price);
			return price;
		}
	}
}
