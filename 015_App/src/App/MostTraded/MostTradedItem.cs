/*
 * Turns one most-traded record into a four-column quick table row whose cells are the record's
 * values, shown with plain ToString. GetDataType reads a four-entry type array with a string
 * fallback. GetCurrentInstrument resolves the row's instrument on demand from the session's
 * instrument cache.
 */
using Core2;
using ITableItem2;
using __nf7f242a5787cd059ac128b4f;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Instruments2;
using Resources;

namespace App.MostTraded
{
	using InstrumentCache = App.DataSource.InstrumentCache;
	class MostTradedItem : TableItemBase, ITableItem
	{
		private static int nextId;
		public string ItemId { get; private set; }
		public MostTradedItem(SessionSettings sessionSettings, MostTradedData mostTradedData)
			: base(sessionSettings)
		{
			// Post-increment: the item takes the counter's current value, so the first item gets
			// id "0".
			int num = nextId++;
			ItemId = num.ToString();
			data = mostTradedData;
		}

		public int ColumnCount()
		{
			return columns.Length;
		}

		public ColumnParams GetColumnParams(int i)
		{
			return columns[i];
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// Indices past the type array fall back to string comparison instead of throwing.
			if (columnIndex < dataTypes.Length)
			{
				return dataTypes[columnIndex];
			}
			return QuickTableComparingType.STRING;
		}

		public override GAIB GetCurrentInstrument()
		{
			if (data == null)
				return null;
			// The session account data's result is cast to InstrumentCache, and an object of any
			// other type throws InvalidCastException. The lookup then uses the tradable id and
			// route id that the record supplies.
			var dcache = (InstrumentCache)AppContext.AppSession().AccountData.__nd46f66c1183f27a705a3e7aa();
            return dcache.GetNonFixedInstrumentByTradableIdRouteId(data.__ned7deebb4254a3a96c71c510(), data.__n82958c72faafc60181053399());
        }

		public object getValue(int column)
        {
            switch (column)
            {
                case 0: return data.__nfe9b6ee940572e7d23660aec();
                case 1: return data.__n7cc704030d757c4950f53182();
                case 2: return data.__n97d78feca497226559c0304f();
                case 3: return data.__nb802c3abb8a4ab59adc8ccd1();
                default: return string.Empty;
            }
        }

		public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // A null value becomes an empty string, while the caller still gets the raw value
            // through the out parameter for sorting.
            return value?.ToString() ?? string.Empty;
        }

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		private readonly __nf7f242a5787cd059ac128b4f.MostTradedData data;

		/// <summary>
		/// Column 1 compares as INTEGER and columns 2 and 3 as NUMERIC, and the order must match
		/// columns and getValue.
		/// </summary>
		private static readonly QuickTableComparingType[] dataTypes = new QuickTableComparingType[4]
		{
			QuickTableComparingType.STRING,
			QuickTableComparingType.INTEGER,
			QuickTableComparingType.NUMERIC,
			QuickTableComparingType.NUMERIC
		};

		private static readonly ColumnParams[] columns = new ColumnParams[4]
		{
			new ColumnParams("AdditionalProperty.Instrument", 105, ColumnAlignment.STRING, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
			new ColumnParams("AdditionalProperty.Trades", 105, ColumnAlignment.INTEGER, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
			new ColumnParams("AdditionalProperty.ChangePR", 105, ColumnAlignment.INTEGER, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true),
			new ColumnParams("AdditionalProperty.Last", 105, ColumnAlignment.INTEGER, false, true, true, false, false, 0.0, 30, ColumnAlignment2.none, true)
		};
	}
}
