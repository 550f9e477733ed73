namespace Session
{
	/// <summary>
	/// The size a theme picture is taken at (Theme.GetBitmap's ScaleMode): Normal is the picture as the theme has it.
	/// </summary>
	public static class IconSize
	{
		public const App.Runtime.ScaleMode Normal = App.Runtime.ScaleMode.Normal;
	}
}
