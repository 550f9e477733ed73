using System;
using System.Collections;

namespace OrderEntry2
{
	/// <summary>
	/// How a date range was chosen in the trade selector: one of its preset periods (today, last
	/// week ...) or a range picked by hand.
	/// </summary>
	public enum PeriodRangeMode
	{
		Preset,
		Custom
	}

	/// <summary>
	/// The date range the trade selector (NewTradeSelector.ReloadRequested) asks the report and
	/// history panels to load: its start and end (in server time), how it was chosen, the event
	/// categories picked beside it, and whether the request only cancels a load still running.
	/// The panels read the two bounds under several names (From/To, StartTime/EndTime,
	/// StartDate/EndDate ...); each pair is the same two values.
	/// </summary>
	public class DateRangeChangedArgs
	{
		public DateRangeChangedArgs(DateTime startTime, DateTime endTime, PeriodRangeMode mode)
		{
			StartTime = startTime;
			EndTime = endTime;
			Mode = mode;
		}

		public DateTime StartTime { get; }

		public DateTime EndTime { get; }

		public PeriodRangeMode Mode { get; }

		// The categories ticked in the selector's criteria control (null when it has none).
		public Hashtable Categories { get; set; }

		// The range was applied from the date picker itself, not re-sent with a period change.
		public bool IsUserRange { get; set; }

		// A request made while a load is running only cancels that load and starts no new one.
		public bool CancelOnly { get; set; }
	}
}
