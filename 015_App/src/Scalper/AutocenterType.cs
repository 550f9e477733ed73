namespace Scalper
{
	/// <summary>
	/// Where auto-centering puts the ladder's centre: the middle of the spread, the bid or the ask. The
	/// values are stored in the settings ("property.AutocenterType": 0 centre, 1 bid, 2 ask). The layout
	/// piece names the bid side Bottom and the ask side Top (the bid is the lower price of the spread).
	/// </summary>
	public enum AutocenterType
	{
		Center = 0,
		Bid = 1,
		Ask = 2,
		Bottom = Bid,
		Top = Ask,
	}
}
