using System;

namespace Forms2
{
	/// <summary>
	/// A range of dates as a setting holds it (field type 213): its start and end, the date picked inside it, and
	/// the kind the range was given with, which the editor keeps as it came.
	/// </summary>
	public class DateRangeValue
	{
		public DateTime Start { get; set; }

		public DateTime End { get; set; }

		public DateTime Selected { get; set; }

		public int Kind { get; set; }
	}
}
