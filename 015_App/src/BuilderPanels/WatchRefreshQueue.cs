/*
 * Queue of WatchItems for the watch panel whose Push, under a lock, returns 0 without queuing when
 * udh already holds an item for the same Row.
 */
using System.Windows.Forms;

namespace BuilderPanels
{
	internal partial class WatchRefreshQueue : Utilities.EventQueue<WatchItem>
	{
		internal WatchRefreshQueue() : base("Watch", true)
		{
			lockObject = new object();
		}

		public override int Push(WatchItem what)
		{
			lock (lockObject) {
				foreach (WatchItem item in udh)
				{
					if(item.Row == what.Row) {
						return 0;
					}
				}
				return base.Push(what);
			}
		}
	}
}
