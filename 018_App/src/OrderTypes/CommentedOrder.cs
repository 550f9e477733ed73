namespace OrderTypes
{
	/// <summary>
	/// An order type whose orders carry a comment of the trader (the manual order, worked by hand with
	/// its care comment): the basket table appends the order's comment to its parameters' text.
	/// </summary>
	public interface CommentedOrder
	{
	}
}
