namespace OrderEntry2
{
	/// <summary>The info block's reading of a commission plan's item.</summary>
	internal static class MarginInfoCommissionExtensions
	{
		/// <summary>The fee a care order pays on this item: the plans here carry no care-order fee (null: "---").</summary>
		public static double? GetCareOrderCommission(this com.TalnoNor.Trading.cache.Comissions.CommissionItem item) => null;
	}
}
