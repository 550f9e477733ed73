using System;

namespace App.PortfolioDrawDowns
{
	/// <summary>
	/// One point of a balance series the server returns for the drawdowns statistics: the day and the
	/// drawdown in percent.
	/// </summary>
	public class BalanceSeriesResult
	{
		public BalanceSeriesResult(DateTime date, double value)
		{
			Date = date;
			Value = value;
		}

		public DateTime Date { get; }

		public double Value { get; }
	}
}
