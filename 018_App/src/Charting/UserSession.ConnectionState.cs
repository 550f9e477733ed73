using System;
using System.Collections.Generic;

namespace Charting
{
	/// <summary>
	/// The asset balances panel's subscription on the session's connection state: its handler runs when
	/// the session's connection has connected and finished loading (the trade manager's Connected).
	/// </summary>
	public partial class UserSession
	{
		private readonly Dictionary<Action, EventHandler> connectionStateHandlers = new Dictionary<Action, EventHandler>();

		public void AddConnectionStateHandler(Action handler)
		{
			var manager = this.Manager;
			if (handler == null || manager == null)
				return;
			EventHandler wrapper = (sender, e) => handler();
			lock (connectionStateHandlers)
			{
				if (connectionStateHandlers.ContainsKey(handler))
					return;
				connectionStateHandlers[handler] = wrapper;
			}
			manager.Connected += wrapper;
		}

		public void RemoveConnectionStateHandler(Action handler)
		{
			if (handler == null)
				return;
			EventHandler wrapper;
			lock (connectionStateHandlers)
			{
				if (!connectionStateHandlers.TryGetValue(handler, out wrapper))
					return;
				connectionStateHandlers.Remove(handler);
			}
			var manager = this.Manager;
			if (manager != null)
				manager.Connected -= wrapper;
		}
	}
}
