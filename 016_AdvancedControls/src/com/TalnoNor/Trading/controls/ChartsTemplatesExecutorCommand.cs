using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// Commands for managing chart templates: create, delete, or apply one.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ChartsTemplatesExecutorCommand {

		Create,
		Delete,
		Set
	}
}
