/*
 * Reports its last update time, computes a VWAP time from a date, and returns a cancellable list
 * of quotes within long-valued borders.
 */
using System;

namespace Trading.Scheduling
{
	public interface IVwapProvider
	{
		DateTime LastUpdate
		{
			get;
		}

		DateTime ComputeVwapTime(DateTime dateTime);

		System.Collections.Generic.List<Charting3.BaseInterval> GetVwapQuotes(MarketData.VwapSettings vwapSettings, Charting.Interval<long> borders, DateTime quoteSubscriptionTime,
			System.Threading.CancellationToken token);
	}
}
