using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// Commands for managing chart templates: create, delete, or apply one.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ChartsTemplatesExecutorCommand {

		Create,
		Delete,
		Set,
		//Names the template menus use for the commands above
		NewTemplate = Create,
		DeleteTemplate = Delete,
		LoadTemplate = Set,
		SetActive = Set
	}
}
