namespace Trading.PriceLimits
{
	/// <summary>
	/// Unknown is -1, so default(ResultCode) is Success, not Unknown.
	/// As the measure of an instrument's price limits (InstrumentMessage.PriceLimitMeasure) the
	/// values are the named kinds below; OrderPriceLimits keeps the same values as QuoteFeedState.
	/// </summary>
	public enum ResultCode
	{
		Unknown = -1,
		Success = 0,
		Pending = 1,
		Warning = 2,
		Error = 3,
		Timeout = 4,
		Cancelled = 5,
		Rejected = 6,
		Points = 0,
		Percentage = 1,
		Percent = Percentage,
		Money = 2,
		ExtMinRelative = 4,
		ExtTopRelative = 5,
		PercentageFromThePreviousCloseWithoutExtended = 6,
		Value = 8,
	}
}
