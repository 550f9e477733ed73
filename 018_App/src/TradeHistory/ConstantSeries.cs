/*
 * Serves one stored value at every index and ignores writes; its CountingVector has length 0, so
 * Length reports 0 even though every read returns the value.
 */
using System.Collections.Generic;

namespace TradeHistory
{
	public class ConstantSeries : RowSeries 
	{ 
		private double constantValue;

		internal double Value { 
				get { return constantValue; }
				set { constantValue = value; }
		}

		internal int RowNumber { get { return rowNumber; } }

		public ConstantSeries(double value, int rowNumber, List<int> timeShift, List<double> priceMult) : base(rowNumber, timeShift, priceMult, new VectorBase())
		{
			vector = new CountingVector(0);
			constantValue = value;
		}

		public override double this[int index] { get { return constantValue; } set {} } // nothing
	}
}
