using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using Positions;

namespace Instruments2
{
	/// <summary>
	/// One live VWAP (VwapService.Subscribe): listens to the instrument's prints and keeps, for the
	/// current cycle, the volume-weighted average price of the prints inside the settings' time of
	/// day, telling its consumer each new value. The average starts with the prints received after
	/// the subscription (no history is requested).
	/// </summary>
	public class VwapSubscription : App.Alerts.IQuoteListener
	{
		private readonly int id;
		private readonly VwapData.VwapSettings settings;
		private VwapContracts.IVwapConsumer consumer;
		private readonly SortedList<long, VwapData.VwapPoint> points = new SortedList<long, VwapData.VwapPoint>();
		private long cycleStart = long.MinValue;
		private double sumPriceVolume;
		private double sumVolume;

		internal VwapSubscription(int id, VwapData.VwapSettings settings, VwapContracts.IVwapConsumer consumer)
		{
			this.id = id;
			this.settings = settings;
			this.consumer = consumer;
		}

		public int GetId() => id;

		/// <summary>The VWAP as of the given time (ticks): the last point at or before it, null when none.</summary>
		public VwapData.VwapPoint GetValue(long ticks)
		{
			lock (points)
			{
				VwapData.VwapPoint found = null;
				foreach (var pair in points)
				{
					if (pair.Key > ticks)
						break;
					found = pair.Value;
				}
				return found;
			}
		}

		internal void Start()
		{
			consumer?.UpdateVWAP(new VwapData.VwapResult(VwapData.VwapState.Waiting));
			settings.Instrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Trades, TradeHistory.SubscriptionSource.Default, true);
		}

		internal void Stop()
		{
			settings.Instrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Trades, TradeHistory.SubscriptionSource.Default);
			consumer = null;
		}

		public void newQuote(QuoteMessage message)
		{
			var trade = message as Quote3Message;
			if (trade == null || message.Type != QuoteMessage.QUOTE_TRADES || trade.Size <= 0 || !settings.IsInInterval(message.cTime))
				return;
			VwapData.VwapPoint point;
			lock (points)
			{
				long cycle = settings.GetCycleStart(message.cTime);
				if (cycle != cycleStart)
				{
					cycleStart = cycle;
					sumPriceVolume = 0;
					sumVolume = 0;
					points.Clear();
				}
				sumPriceVolume += trade.Price * trade.Size;
				sumVolume += trade.Size;
				point = new VwapData.VwapPoint(sumPriceVolume / sumVolume, message.cTime.Ticks, sumVolume);
				points[point.GetTime()] = point;
			}
			consumer?.UpdateVWAP(new VwapData.VwapResult(VwapData.VwapState.Updated, point));
		}
	}
}
