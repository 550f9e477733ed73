using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// Sent to apply a filter value to a quick table.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum QuickTableFilterExecutorCommand {
		SetFilter,
		//Applies the column's default filter
		ApplyDefaultFilter
	}
}
