using System.Threading;

namespace OrderEntry
{
	/// <summary>
	/// Whether the position modify panel is in the middle of a change of its own (its product-type confirmation holds
	/// the panel's gate): while it is, the panel does not treat the position's removal as the position being closed
	/// elsewhere.
	/// </summary>
	public class OrderModifyFilter
	{
		private readonly SemaphoreSlim gate;

		public OrderModifyFilter(SemaphoreSlim gate)
		{
			this.gate = gate;
		}

		public bool IsActive() => gate != null && gate.CurrentCount == 0;
	}
}
