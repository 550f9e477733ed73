using System;

namespace OrderEntry
{
	/// <summary>The order entry's requests waiting to run (its margin recalculation): Clear drops them.</summary>
	public class PendingRequestSet
	{
		private readonly Action clear;

		public PendingRequestSet(Action clear)
		{
			this.clear = clear;
		}

		public void Clear()
		{
			clear?.Invoke();
		}
	}
}
