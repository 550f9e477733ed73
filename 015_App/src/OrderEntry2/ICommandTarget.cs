namespace OrderEntry2
{
	/// <summary>
	/// Marks a control of the order entry and side bar that takes commands; the terminal calls
	/// nothing through it.
	/// </summary>
	public interface ICommandTarget
	{
	}
}
