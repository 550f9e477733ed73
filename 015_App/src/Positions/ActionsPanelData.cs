namespace Positions
{
	/// <summary>What the actions panel of a position screen shows: the position.</summary>
	public class ActionsPanelData
	{
		public OrderTypes.Position2 Position { get; set; }
	}
}
