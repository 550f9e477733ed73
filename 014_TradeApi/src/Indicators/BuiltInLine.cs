using System;
using DataCachingManager = ScriptEngine.ScriptContext;
using DataVector = TradeHistory.IDoubleVector;
using IScriptItem = global::Indicators.IScriptItem;

namespace TradeApi.Indicators
{
	public sealed partial class BuiltInLine
	{
		private bool useCiCount;

		/// <summary>
		/// Offset counts back from the newest value; anything outside 0..Count-1 is rethrown as
		/// ArgumentOutOfRangeException.
		/// </summary>
		public double GetValue(int offset = 0)
		{
			try
			{
				return vector[Count - 1 - offset];
			}
			catch (IndexOutOfRangeException)
			{
				throw new ArgumentOutOfRangeException("offset", offset, "is out of the range 0..Count");
			}
		}

		/// <summary>
		/// Same as GetValue, so index 0 is the newest value, not the oldest.
		/// </summary>
		public double this[int offset]
		{
			get { return GetValue(offset); }
		}

		internal BuiltInLine(DataVector vector, DataCachingManager cache, 
			IScriptItem indicator)
		{
			this.vector = vector;
			this.cache = cache;
			this.indicator = indicator;
			// Same rule as BuiltInIndicator, so a line and its indicator report the same Count.
			useCiCount = false;
		}

		private int Count => 
			useCiCount ? cache.GetCount(indicator.Parent) : indicator.Count;
	}
}
