namespace AllocationModels
{
	internal partial class TotalRow
	{
		/// <summary>
		/// The sum of the allocations' percentages (cash included), which AllocationView's
		/// RecalculateTotal writes and checks against 100.
		/// </summary>
		public double Total { get; set; }
	}
}
