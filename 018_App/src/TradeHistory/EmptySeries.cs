/*
 * A row series whose CountingVector starts empty, so every index reads as zero.
 */
using System.Collections.Generic;

namespace TradeHistory
{
	public class EmptySeries : RowSeries
	{
		public EmptySeries(int rowNumber, List<int> timeShift, List<double> priceMult) : base(rowNumber, timeShift, priceMult, new VectorBase())
		{
			vector = new CountingVector();
		}
	}
}
