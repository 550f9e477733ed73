namespace TableItems
{
	/// <summary>
	/// An editor page the settings forms embed (the hotkeys, RSS sources, Fibonacci levels, chart points and
	/// chart-object TIF editors): the form shows or hides it through Visible.
	/// </summary>
	public interface ITifManager
	{
		bool Visible { get; set; }
	}
}
