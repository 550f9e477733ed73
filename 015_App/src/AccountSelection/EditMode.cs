namespace AccountSelection
{
	/// <summary>
	/// What a property-editor request is for: Default, editing a module's settings (the hotkeys page's indicator
	/// inputs); Setup, setting a module up before it starts (the builder's strategy start).
	/// </summary>
	public enum EditMode
	{
		Default,
		Setup
	}
}
