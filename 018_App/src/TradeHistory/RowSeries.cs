/*
 * Reads one row's vector scaled by that row's priceMult entry and gives the row's timeShift entry;
 * writes store values unscaled, and Length and AccessSync come from the vector.
 */
using System;
using System.Collections.Generic;

namespace TradeHistory
{
	public class RowSeries : IDoubleVector, IDisposable
	{
		protected int rowNumber;
		protected VectorBase vector;
		private List<int> timeShift;
		private List<double> priceMult;

		public int TimeShift { get { return timeShift[rowNumber]; } }
		public VectorBase Vector { get { return vector; } }
		public RowSeries(int rowNumber, List<int> timeShift, List<double> priceMult, VectorBase vector)
		{
			this.rowNumber = rowNumber;
			this.timeShift = timeShift;
			this.priceMult = priceMult;
			this.vector = vector;
		}
		public virtual double this[int index]
		{
			get{
					// The multiplier is fetched first, so rowNumber must index priceMult even for
					// out-of-range reads, which give 0.
					double priceMultiply = priceMult[rowNumber];
					if (index < 0 || index >= vector.Length)
						return 0.0f;

					return vector[index]*priceMultiply; 
			}
			set { vector[index] = value; }
		}

		public int Length { get { return vector.Length; } }

		public object AccessSync { get { return vector.AccessSync; } }

		public void Dispose()
		{
			if (vector != null)
			{
				vector.Dispose();
				vector = null;
			}
		}
	}
}
