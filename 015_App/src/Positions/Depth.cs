namespace Positions
{
	internal enum DepthSource
	{
		Option0,
		Option1
	}

	/// <summary>
	/// Bid and ask counts are passed separately, so one side can be zero while the other is not.
	/// </summary>
	public delegate void DepthChangedHandler(object sender, int bidsCount, int asksCount);

	/// <summary>
	/// Only one member, so every in-range value is Option0.
	/// </summary>
	public enum DepthMode
	{
		Option0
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
