/*
 * Declares a history request over a date range, with a nullable tradable id.
 */
using Connections;
using System;

namespace App.Requests
{
	public interface IHistoryRequests
	{
		HistoryRangeRequest GetHistory(DateTime from, DateTime to, long? tradableId);
	}

}
