namespace OrderTypes
{
	/// <summary>
	/// The fields of an account summary row (AccountSummary.GetField): the account number, the
	/// nine measures of the account's asset, the order counts and the instrument id.
	/// </summary>
	public enum ChartStyle
	{
		AccountNumber,
		Measure1,
		Measure2,
		Measure3,
		Measure4,
		Measure5,
		Measure6,
		Measure7,
		Measure8,
		Measure9,
		PendingOrders,
		ActiveOrders,
		InstrumentId
	}
}
