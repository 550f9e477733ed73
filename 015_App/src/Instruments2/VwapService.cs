using System.Collections.Generic;

namespace Instruments2
{
	/// <summary>
	/// Hands out live VWAP subscriptions (the market depth panel's VWAP cell) and ends them by id.
	/// </summary>
	public class VwapService
	{
		private static readonly VwapService current = new VwapService();
		private readonly Dictionary<int, VwapSubscription> subscriptions = new Dictionary<int, VwapSubscription>();
		private int nextId = 1;

		public static VwapService Current2() => current;

		/// <summary>Starts a VWAP on the consumer's settings; the consumer hears Waiting, then each new value.</summary>
		public VwapSubscription Subscribe(VwapContracts.IVwapConsumer consumer)
		{
			if (consumer == null)
				return null;
			VwapSubscription subscription;
			lock (subscriptions)
			{
				subscription = new VwapSubscription(nextId++, consumer.GetVWAPSettings(), consumer);
				subscriptions[subscription.GetId()] = subscription;
			}
			subscription.Start();
			return subscription;
		}

		public void Unsubscribe(int id)
		{
			VwapSubscription subscription;
			lock (subscriptions)
			{
				if (!subscriptions.TryGetValue(id, out subscription))
					return;
				subscriptions.Remove(id);
			}
			subscription.Stop();
		}
	}
}
