using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// The command passed to a handler when a combo box item is chosen.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedComboBoxCommand {
		Select
	}
}
