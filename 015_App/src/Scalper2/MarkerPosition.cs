namespace Scalper2
{
	/// <summary>
	/// The side of the ladder the level markers are laid out on (the ladder reports its LayoutMode as Right).
	/// </summary>
	public enum MarkerPosition
	{
		Right
	}
}
