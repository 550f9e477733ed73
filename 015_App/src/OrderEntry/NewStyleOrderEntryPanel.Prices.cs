using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// The price, stop price and expiry rows the chart's order entry hides. The order entry it is built on keeps the
	/// prices among the order type's parameters and has no such rows, so they stand here as rows never added to the
	/// form (the chart's entry only hides them).
	/// </summary>
	public partial class NewStyleOrderEntryPanel
	{
		private readonly AdvancedLabel priceLabel = new AdvancedLabel();
		private readonly AdvancedNumeric priceInput = new AdvancedNumeric();
		private readonly AdvancedLabel stopPriceLabel = new AdvancedLabel();
		private readonly AdvancedNumeric stopPriceInput = new AdvancedNumeric();
		private readonly AdvancedLabel expiryLabel = new AdvancedLabel();

		/// <summary>The origin a host gives the entry's orders (the ladder view's LADDER_VIEW); none: the entry's own.</summary>
		protected com.TalnoNor.Trading.util.PlacedFrom? placedFromOverride;

		/// <summary>The entry sits in a chart's side panel (the chart sets it when it embeds the entry).</summary>
		public bool IsChartEmbedded { get; set; }
	}
}
