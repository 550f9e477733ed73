/*
 * Holds one lost connection's retry progress (attempt count, countdown, worker thread) and builds
 * a localized status line from the countdown.
 */
using System.Threading;
using BrokerResponses;

namespace Reconnection
{
	public partial class ReconnectState
	{
		public int Attempts;

		public double CountdownSeconds;

		public Thread WorkerThread;

		public string StatusText
		{
			get
			{
				// The countdown is truncated for display, so 4.5 shows as 4 seconds; below 1.0 the
				// reconnecting text is shown instead.
				if (this.CountdownSeconds >= 1.0)
				{
					return string.Concat(new string[]
					{
						Charting.Localization2.Translate("screen.recconection.waiting"),
						" ",
						((int)this.CountdownSeconds).ToString(),
						" ",
						Charting.Localization2.Translate("screen.recconection.seconds")
					});
				}
				return Charting.Localization2.Translate("screen.recconection.reconnecting");
			}
		}

		public ReconnectState(Connections.VendorConnection conn)
		{
			this.Connection = conn;
		}
	}
}
