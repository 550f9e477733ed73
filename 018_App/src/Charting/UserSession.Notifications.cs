using System;

namespace Charting
{
	/// <summary>
	/// The notifications panel's subscriptions on the session: a message arrived (the active connection's
	/// notification counter's MessageReceived) and a message was marked read (its MessageMarkedRead).
	/// </summary>
	public partial class UserSession
	{
		public void SubscribeNotifications(Action<OrderTypes.IpoEntry> handler)
		{
			var counter = this.DCache?.EventCache;
			if (counter != null && handler != null)
				counter.MessageReceived += handler;
		}

		public void UnsubscribeNotifications(Action<OrderTypes.IpoEntry> handler)
		{
			var counter = this.DCache?.EventCache;
			if (counter != null && handler != null)
				counter.MessageReceived -= handler;
		}

		public void SubscribeNotificationRead(Action<string> handler)
		{
			var counter = this.DCache?.EventCache;
			if (counter != null && handler != null)
				counter.MessageMarkedRead += handler;
		}

		public void UnsubscribeNotificationRead(Action<string> handler)
		{
			var counter = this.DCache?.EventCache;
			if (counter != null && handler != null)
				counter.MessageMarkedRead -= handler;
		}
	}
}
