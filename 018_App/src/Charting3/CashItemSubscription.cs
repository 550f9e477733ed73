/*
 * Shares one quote-provider subscription for a chart host among many listeners. The factory picks
 * a trade-based or quote-based subclass from the host's volume history mode, and the first
 * listener added opens the provider subscription. Each incoming message goes to all listeners
 * first, and then the host's last interval is updated from it. The subclasses differ in the flags
 * they subscribe with, and the quote-based one also converts each Quote1Message before passing it
 * on. Dispose unsubscribes and drops the host, after which incoming messages are ignored.
 */
using System.Collections.Generic;
using System;

using App.Alerts;
using com.TalnoNor.Trading.message;
using TradeHistory;

namespace Charting3
{
	public abstract class CashItemSubscription : IQuoteListener, IDisposable
	{
		protected ChartHost cashItem;

		/// <summary>
		/// Guarded by its own lock in AddListener, RemoveListener and ProcessQuote; a listener
		/// already in the list is not added twice.
		/// </summary>
		List<IQuoteListener> listeners;

		public abstract SubscriptionFlags SubscribeService { get; }

        public ChartHost Item => cashItem;

        public int ListenerCount => listeners.Count;

        protected CashItemSubscription(ChartHost cashItem)
		{
			this.cashItem = cashItem;

			listeners = new List<IQuoteListener>();
		}

		public static CashItemSubscription Create(ChartHost cashItem)
		{
			if (cashItem == null)
				return null;

			if(cashItem.GetVolumeHistoryMode() == VolumeHistoryMode.FromQuotes)
				return new Quote1Subscription(cashItem);

			return new StandardSubscription(cashItem);
		}

		public void AddListener(IQuoteListener listener)
		{
			lock (listeners)
			{
				if(!listeners.Contains(listener))
					listeners.Add(listener);

				if(ListenerCount == 1)
					Connect();
			}
		}

		public void RemoveListener(IQuoteListener listener)
		{
			lock (listeners)
			{
				listeners.Remove(listener);
			}
		}

		public void Dispose()
		{
			Disconnect();
			cashItem = null;
		}

		void Connect()
		{
			if (cashItem == null)
				return;

			var prov = cashItem.Quotes;
			if (prov == null)
				return;

			prov.SubscribeListener(cashItem.InstrumentDescription, this, SubscribeService, SubscriptionSource.Default);
		}

		void Disconnect()
		{
			if (cashItem == null)
				return;

			var prov = cashItem.Quotes;
			if (prov == null)
				return;

			prov.UnsubscribeListener(cashItem.InstrumentDescription, this, SubscribeService, SubscriptionSource.Default);
		}

		void IQuoteListener.newQuote(QuoteMessage message)
		{
			var item = cashItem;
			// An empty host is skipped so the last-interval lookup in ProcessQuote does not ask
			// for index -1.
			if (item == null || item.Count == 0)
			{
				return;
			}

			ProcessQuote(message);
		}

		protected virtual void ProcessQuote(QuoteMessage message)
		{
			lock (listeners)
				foreach (var listener in listeners)
					listener.newQuote(message);
			// Read into a local once and checked, because Dispose sets the field to null and the
			// host is then used three times below.
			var item = cashItem;
			if (item == null)
				return;
			var intr = item.GetInterval(item.Count - 1);
            item.UpdateVolume(message, intr);
            item.aipm(intr);
		}
	}

	public class StandardSubscription : CashItemSubscription
	{
		public override SubscriptionFlags SubscribeService => SubscriptionFlags.Trades;

        public StandardSubscription(ChartHost cashItem) : base(cashItem)
		{
		}
	}

	public class Quote1Subscription : CashItemSubscription
	{
		Quote1Message prevQuote;

		public override SubscriptionFlags SubscribeService => SubscriptionFlags.Quotes;

        public Quote1Subscription(ChartHost cashItem) : base(cashItem)
		{
		}

		protected override void ProcessQuote(QuoteMessage message)
		{
			// Anything other than a Quote1Message is dropped without reaching the listeners or the
			// host.
			var quote1 = message as Quote1Message;
			if (quote1 == null)
				return;

			// GetQuote3Message receives the previous Quote1Message's bid, or -1 for the first
			// quote since this subscription was created.
			var quote3 = quote1.GetQuote3Message(prevQuote?.Bid ?? -1);
			base.ProcessQuote(quote3);

			prevQuote = quote1;
		}
	}
}
