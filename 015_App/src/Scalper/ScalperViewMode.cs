namespace Scalper
{
	/// <summary>
	/// What the scalper shows: the price ladder, or the volume, cluster or tick chart views the
	/// panel's menu and mouse wheel treat apart (they scroll the chart instead of the ladder).
	/// </summary>
	public enum ScalperViewMode
	{
		Ladder = 0,
		Volume,
		Clusters,
		Ticks,
	}
}
