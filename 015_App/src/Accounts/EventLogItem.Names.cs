using AlertMessage = OrderTypes.LogEntry;

namespace Accounts
{
	public partial class EventLogItem
	{
		/// <summary>
		/// The event the row shows (the event log panel colours, resends and copies it).
		/// </summary>
		public AlertMessage Event { get { return fEvent; } }

		/// <summary>The row's colours by its event's kind (the panel sets them on a theme change, then ResetColors applies them).</summary>
		public System.Drawing.Color EventForeColor
		{
			get { return fForeColor; }
			set { fForeColor = value; }
		}

		public System.Drawing.Color EventBackColor
		{
			get { return fBackColor; }
			set { fBackColor = value; }
		}
	}
}
