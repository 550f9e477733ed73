/*
 * Declares two requests: one for quotes over a from-to date range, and one for the instruments
 * that share one tradable id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connections;

namespace App.Feeds
{
	public interface ITradeRequests
	{
		global::Connections.DateRangeRequest GetQuotesRange(System.DateTime from, System.DateTime to);
		List<IInstrument> GetInstrumentsByTradableId(long tradableId);
	}
}
