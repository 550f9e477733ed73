/*
 * Bundles the inputs of one history parse: the packed buffer, base and original periods, server
 * offset, tick range, the interval list to extend and the originating request. RenkoBarBuilder
 * reads these fields and appends to or updates Intervals in place.
 */
using System.Collections.Generic;
using Charting3;

namespace HistoryRequests
{
	internal class HistoryRequestParams
	{
		public byte[] Bytes;
		public int BasePeriod;
		public int OriginalPeriod;
		public int ServerOffset;
		public long From;
		public long To;
		/// <summary>
		/// The constructor replaces this with the caller's list, so the caller sees every update.
		/// </summary>
		public List<BaseInterval> Intervals = new List<BaseInterval>();
		public HistoryRequest HistoryParams;

		public HistoryRequestParams(byte[] bytes, int basePeriod, int originalPeriod, int serveroffset, long from, long to, List<BaseInterval> listBI, HistoryRequest historyParams)
		{
			Bytes = bytes;
			BasePeriod = basePeriod;
			OriginalPeriod = originalPeriod;
			ServerOffset = serveroffset;
			From = from;
			To = to;
			Intervals = listBI;
			HistoryParams = historyParams;
		}
	}
}
