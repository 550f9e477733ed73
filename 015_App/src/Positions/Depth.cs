namespace Positions
{
	/// <summary>
	/// The side of the order book (bids or offers); the depth panels name it DepthSide.
	/// </summary>
	internal enum DepthSource
	{
		Option0,
		Option1,
		Bids = Option0,
		Offers = Option1,
		Bid = Bids,
		Ask = Offers
	}

	/// <summary>
	/// Bid and ask counts are passed separately, so one side can be zero while the other is not.
	/// </summary>
	public delegate void DepthChangedHandler(object sender, int bidsCount, int asksCount);

	/// <summary>
	/// How the depth table colours its rows (the market depth panel's colouring method). The
	/// first five values are in the order of the panel's colouring combo, which stores the value
	/// as an int; the two whole-row values are older saved settings that load as
	/// BySourceAndVolumeConditions. The depth table names some of them by what they colour by.
	/// </summary>
	public enum DepthMode
	{
		Option0,
		ByPriceLevel = Option0,
		RelativeToVolume = 1,
		StepToMaxVolume = 2,
		ByUpdateTime = 3,
		SizeHistogram = 4,
		BySourceAndVolumeConditions = 5,
		BySourceConditionsWholeRow = 6,
		ByVolumeConditionsWholeRow = 7,
		Volume = RelativeToVolume,
		FixedVolume = StepToMaxVolume,
		Time = ByUpdateTime,
		Histogram = SizeHistogram,
		Source = BySourceAndVolumeConditions,
		Conditions = BySourceAndVolumeConditions
	}

	public enum DepthLevel
	{
		Option0,
		Option1,
		Option2
	}

	public enum DepthColumn
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7
	}

	public enum DepthField
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6
	}
}
