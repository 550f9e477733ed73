using AlertMessage = OrderTypes.LogEntry;

namespace Accounts
{
	public partial class EventLogItem
	{
		/// <summary>
		/// The event the row shows (the event log panel colours, resends and copies it).
		/// </summary>
		public AlertMessage Event { get { return fEvent; } }
	}
}
