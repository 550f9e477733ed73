namespace Screens
{
	/// <summary>
	/// The mark of a window of the terminal's own (the close positions dialog carries it); nothing is asked of it.
	/// </summary>
	public interface ITEClientWindow
	{
	}
}
