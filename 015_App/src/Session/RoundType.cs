namespace Session
{
	/// <summary>
	/// The corners a rounded outline rounds (ThemeManager.CreateRoundedPath's corner flags): RT_ALL is all four.
	/// </summary>
	public static class RoundType
	{
		public const App.Runtime.ResourceFlags RT_ALL = App.Runtime.ResourceFlags.All;
	}
}
