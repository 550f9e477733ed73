/*
 * Exposes the values of one cache object as a row of eight table columns. getValue takes a column
 * index and returns the cache value for it, GetDataType sets how each column is compared, and
 * getColumnLabel turns the value into display text. The static column array fixes both the column
 * count and the order that these index switches follow.
 */
using __n0c1a3bdabdf02db9104825a4;
using __nc3b4327e15ede4aca6f18c10;
using AccountsPanel;
using HotKeys;
using com.TalnoNor.Trading.util;
using Localization;
namespace App.ResultPanels
{
	public partial class ResultTableModel : AccountsPanel.ItemBase, Contracts.IQuickTableItem
	{
		public string ItemId
		{
			get
			{
				// itemNumber is set only in the constructor that takes a cache, so the id reflects
				// creation order.
				return itemNumber.ToString();
			}
		}

		/// <summary>
		/// No cache is set here, so getValue returns null for every column.
		/// </summary>
		public ResultTableModel()
			: base(null)
		{
		}

		private static int nextResultItemNumber;

		public ResultTableModel(BovespaDataCache bovespaDataCache)
			: base(null)
		{
			// The counter is shared by all instances: the first instance built this way gets 0,
			// the next gets 1.
			itemNumber = nextResultItemNumber++;
			this.bovespaDataCache = bovespaDataCache;
		}

		public int ColumnCount()
		{
			// This is always 8, the size of the array built in the static constructor.
			return columnParams.Length;
		}

		/// <summary>
		/// The listener is not stored, so this class sends no change notifications through it.
		/// </summary>
		public void addItemListener(AccountSelection.IItemListener listener)
		{
		}

		public void removeItemListener(AccountSelection.IItemListener listener)
		{
		}

		public object getValue(int column)
		{
			// Every column returns null when there is no cache, including column indexes that
			// would otherwise return NaN.
			if (bovespaDataCache == null)
			{
				return null;
			}
			switch (column)
			{
			case 0:
				return bovespaDataCache.__n6536aa458a33698dea6de6f1();
			case 1:
				return bovespaDataCache.__ne15b917413e5507e21c607fb();
			case 2:
				return bovespaDataCache.__nd2f7d6ad2094e907f4bdda86();
			case 3:
				return bovespaDataCache.__n025a57f1dcce6f2f45669405();
			case 4:
				return bovespaDataCache.__n855136a059da16d4cd4a8733();
			case 5:
				// Column 5 calls the same cache method as column 2, but it is labelled and
				// compared differently.
				return bovespaDataCache.__nd2f7d6ad2094e907f4bdda86();
			case 6:
				return bovespaDataCache.__na0cd825f09c8058668a5f15c();
			case 7:
				return bovespaDataCache.__nfad389a3afca07727171514c();
			default:
				// Indexes outside 0 to 7 give NaN, which getColumnLabel shows as the not-available
				// text.
				return double.NaN;
			}
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return columnIndex switch
			{
				5 => QuickTableComparingType.DATE, 
				_ => QuickTableComparingType.DOUBLE, 
			};
		}

		public virtual string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			if (column == 5)
			{
				// For column 5 the returned text comes from a separate cache call passed through a
				// registry lookup, not from the value put in the out parameter.
				return Localizer.__n8d65d341c7c2363f50df522e(TypeRegistry.__nf06c0058ff722b560bc45893<ItemKey>(bovespaDataCache.__n87efd42f622911bd5f434732()));
			}
			double d = (double)value;
			if (double.IsNaN(d))
			{
				return Localizer.__n8d65d341c7c2363f50df522e("general.N_A");
			}
			// The "N2" format shows two decimals with group separators, for example "1,234.50"
			// under an English culture.
			string text = string.Format("{0:N2}", Utils.__ne1edc4b05b37f56fca86d238(d, 2));
			if (column == 0 && !double.IsNaN(bovespaDataCache.__nd864f72c7fcc26f4a0739579()))
			{
				// Only column 0 adds a percentage when the second value is a number. With "P", a
				// value of 0.0125 appears as about 1.25%, with the exact form set by the culture.
				text += string.Format("({0:P})", bovespaDataCache.__nd864f72c7fcc26f4a0739579());
			}
			return text;
		}

		public AccountSelection.ColumnParams GetColumnParams(int i)
		{
			// Indexes outside 0 to 7 throw IndexOutOfRangeException.
			return columnParams[i];
		}

		static ResultTableModel()
		{
			// The array order must match the case numbers in getValue, GetDataType and
			// getColumnLabel.
			columnParams = new AccountSelection.ColumnParams[8]
			{
				new AccountSelection.ColumnParams("panel.synolio.resultTable.IbovOnline", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.resultTable.SynolioWinfut", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.resultTable.WinDistortion", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.resultTable.Winfut", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.resultTable.Ibov", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.resultTable.WinDistInd", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.additionalResultTable.PelaSelic", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true),
				new AccountSelection.ColumnParams("panel.synolio.additionalResultTable.ByTheRollingPoints", 110, ColumnAlignment.Start, false, true, false, false, false, 0.0, 30, ColumnFormat.Normal, true)
			};
		}
	}
}
