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
		InstrumentId,
		// The omnibus blotter's column names of the same fields, as the omnibus values report fills them
		// (gi.balance, unsettled_cash, unsettled_loss, unsettled_profit, gi.available_funds, blockedbalance,
		// cash_balance, opengrosspnl, gi.today_released_pnl) and the two order counts.
		Login = AccountNumber,
		Balance = Measure1,
		UnsettledCash = Measure2,
		UnsettledLoss = Measure3,
		UnsettledProfit = Measure4,
		AvailableMargin = Measure5,
		LockedBalance = Measure6,
		CashBalance = Measure7,
		OpenGrossPL = Measure8,
		TodaysRealizedPL = Measure9,
		Positions = PendingOrders,
		Orders = ActiveOrders
	}
}
