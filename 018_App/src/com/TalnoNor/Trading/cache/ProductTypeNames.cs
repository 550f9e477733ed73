namespace com.TalnoNor.Trading.cache
{
	/// <summary>
	/// Product type names the positions panel compares with that are not values of the enum (kept
	/// out of it so the lists built from Enum.GetValues stay as they are). WARRANTS is a local key:
	/// no server product type code for warrants is known here, so no received position carries it.
	/// </summary>
	public static class ProductTypeNames
	{
		extension(ProductType)
		{
			public static ProductType WARRANTS => (ProductType)(-2);
		}
	}
}
