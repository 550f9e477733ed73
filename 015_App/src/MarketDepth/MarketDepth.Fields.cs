using System.Collections.Generic;
using AccountSelection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Positions;

namespace MarketDepth
{
	/// <summary>
	/// The state of a level-2 row (names as called): its quote and instrument, the quote's size and the
	/// instrument's lot size, the MPID, average price, total volume and number columns, how sizes are
	/// shown (lots mode, rounding, precision), the row's id and the shared id counter, the column
	/// types and parameters, and the listeners.
	/// </summary>
	public partial class Level2QuoteItem
	{
		private static long aoad;
		private static QuickTableComparingType[] aoax;
		private static ColumnParams[] aobh;
		private Quote2Message aoag;
		private Trading.Orders.IInstrument aoai;
		private int aoaj;
		private double aoak;
		private string aoac;
		private int aoas;
		private string aoan;
		private double aoam;
		private double aoao;
		private int aoal;
		private LotsMode aoap;
		private bool aoar;
		private int aoaq;
		private Scalper.PriceLevelInfo aoah;
		// The asset of the instrument's quote currency (its Exp2), which the value columns are formatted in.
		private com.TalnoNor.Trading.cache.Asset aoat;

		/// <summary>The account's orders at the row's price, when the row shows them instead of a quote.</summary>
		public Scalper.PriceLevelInfo OrderLevel
		{
			get { return aoah; }
			set { aoah = value; }
		}
	}
}

namespace Accounts
{
	/// <summary>The column parameters shared by the rows, the listeners of one row and the row's data.</summary>
	public partial class ImportAccountOperationItem
	{
		private static AccountSelection.ColumnParams[] aocf;
		private List<AccountSelection.IItemListener> aoce;
		private Import.AccountOperationItemData aocd;
	}

	/// <summary>The column parameters shared by the rows, the listeners of one row and the row's position.</summary>
	public partial class ImportPositionItem
	{
		private static AccountSelection.ColumnParams[] aofh;
		private List<AccountSelection.IItemListener> aofg;
		private Instruments2.ImportedPosition aoff;
	}
}
