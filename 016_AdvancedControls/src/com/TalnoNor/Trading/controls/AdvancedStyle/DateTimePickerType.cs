using System.Reflection;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	/// <summary>
	/// Range selects both ends, while From and To each select only one end.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum DateTimePickerType
	{
		Single,
		From,
		To,
		Range,
		TradingIdeas,

		// The button images of AdvancedDateTimePicker: Standard is the plain single picker.
		Standard = Single,
		NoImages,

		// The IPO calendar's names: one day, and both ends.
		Date = Single,
		DateRange = Range,
		// One moment, date and time (the trades selector's picker).
		DateTime = Single,
		// The panels' name of the one-day picker.
		DateTimePickerDay = Single,
		// The settings form's from-to pickers (both ends).
		DateFromTo = Range,
		DateTimeRange = Range
	}
}
