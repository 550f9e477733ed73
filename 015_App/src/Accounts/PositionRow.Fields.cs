using System.Collections.Generic;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Accounts
{
	/// <summary>
	/// The state of a positions-table row: the position it shows, its column set (shared by all
	/// rows) and the row's own settings.
	/// </summary>
	public partial class PositionRow
	{
		// The greeks of an option position: the program's Black-Scholes model, at the risk-free rate of the
		// option trader the greeks are priced for (its RiskFreeRate setting; none: the greek columns stay hidden).
		private static readonly App.Pricing.OptionPricingModel optionPricing = App.Pricing.OptionPricingModel.Create(App.Pricing.PricingModelKind.BlackScholes);
		private PricingLibrary.OptionTrader pricingModel;
		// The option positions panel hands its rows their option trader under this name.
		public PricingLibrary.OptionTrader optionTrader { get { return pricingModel; } set { pricingModel = value; } }
		// The positions panel's close-all commands take the rows whose "UNP" box is on and ticked. The table of this
		// rendering shows no such box column, so every row takes part (its box counts as on and ticked).
		public bool CheckBoxUNP => true;
		public RowCheckBox UnpCell { get; } = new RowCheckBox();
		private static string naText;

		private static QuickTableComparingType[] dataTypes;

		internal static ColumnParams[] columns;

		private static List<string> headerKeys;

		private OrderTypes.Position2 position;

		private List<IItemListener> itemListeners;

		private string groupName;

		private bool inBaseCurrency;

		private Asset asset;

		private bool disposed;

		/// <summary>The table that shows this row, reached through the row it is in.</summary>
		private QuickTableControls.QuickTable table
		{
			get { return Row?.Table; }
		}
	}
}
