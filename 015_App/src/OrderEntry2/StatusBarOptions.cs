namespace OrderEntry2
{
	/// <summary>
	/// The status bar's options: the prompt that offers the interactive resize of the workspace (no setting of this
	/// terminal turns it on, so it is off).
	/// </summary>
	public static class StatusBarOptions
	{
		public static bool InteractiveResizeEnabled { get; set; }
	}
}
