namespace Positions
{
	/// <summary>What the actions panel of a position screen shows: the position.</summary>
	public class ActionsPanelData
	{
		public IPosition Position { get; set; }
	}
}
