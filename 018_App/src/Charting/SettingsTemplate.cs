namespace Charting
{
	/// <summary>
	/// The shapes of the settings files the program writes; each is an XML declaration, a comment and
	/// the root element (callers append to ChildNodes[2]).
	/// </summary>
	public enum SettingsTemplate
	{
		Default,
		Scheme,
		Scripts,
		Workspace,
		program_ini = Default
	}
}
