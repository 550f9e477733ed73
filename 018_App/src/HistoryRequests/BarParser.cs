/*
 * Internal search returning a BaseInterval list for history request parameters.
 */
using System.Collections.Generic;

namespace HistoryRequests
{
	internal interface BarParser
	{
		List<Charting3.BaseInterval> Search(HistoryRequestParams parameters);
	}
}
