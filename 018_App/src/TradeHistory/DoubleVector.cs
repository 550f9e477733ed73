/*
 * Wraps a fixed-length double array as an IDoubleVector with its own lock object for callers; once
 * Dispose drops the array, indexing and Length throw.
 */
using System;

namespace TradeHistory
{
	public class DoubleVector : IDoubleVector, IDisposable
	{
		private double[] values;

		public DoubleVector(int length)
		{
			values = new double[length];
		}

		public double this[int index]
		{
			get { return values[index]; }
			set { values[index] = value; }
		}

		public int Length { get { return values.Length; } }

		private object accessSync = new object();
		public object AccessSync { get { return accessSync; } }

		public void Dispose()
		{
			values = null;
		}
	}
}
