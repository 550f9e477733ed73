namespace Positions
{
	/// <summary>
	/// One position of a group close: the position, the amount to close and whether it goes out with the
	/// others (CommonFlag: its close is allowed).
	/// </summary>
	public class TaskCloseAsset
	{
		public OrderTypes.Position2 Position { get; set; }

		public double Amount { get; set; }

		public bool CommonFlag { get; set; }
	}
}
