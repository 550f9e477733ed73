namespace Trading.PriceLimits
{
	/// <summary>
	/// Unknown is -1, so default(ResultCode) is Success, not Unknown.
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
	}
}
