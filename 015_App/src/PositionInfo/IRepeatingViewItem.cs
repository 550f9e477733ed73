namespace PositionInfo
{
	/// <summary>
	/// One of the like items a strip lays out side by side (the position info items). Named only in the class
	/// list of PositionInfoItem; nothing calls an item through it, so it declares no member.
	/// </summary>
	public interface IRepeatingViewItem
	{
	}
}
