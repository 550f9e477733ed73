/*
 * A table row for one strike price of an underlying instrument, with two columns: a per-instance
 * id and the strike value. Each instance takes its id from a static counter, counting from "0" in
 * creation order. Column labels are the string forms of getValue's results, and the listener
 * methods store nothing.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountSelection;
using Accounts;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;

namespace OptionTrading
{
	public class StrikePriceItem : TableItemBase, ITableItem
	{
		/// <summary>
		/// Shared by all instances for the life of the process.
		/// </summary>
		private static int nextId;

		/// <summary>
		/// Both entries keep the enum's default value, so GetDataType gives the same type for both
		/// columns.
		/// </summary>
		private static readonly QuickTableComparingType[] columnTypes = new QuickTableComparingType[2];

		private static readonly ColumnParams[] columns = new ColumnParams[]
		{
			new ColumnParams("strikePrice.Name", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true),
			new ColumnParams("strikePrice.Strike", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true)
		};

		private readonly string itemId;
		private readonly IInstrument underlier;
		private readonly StrikePriceSettings strikePriceSettings;

		/// <summary>
		/// Zero when no settings were given.
		/// </summary>
		public decimal StrikePrice => (strikePriceSettings is null) ? 0m : (decimal)strikePriceSettings.StrikePrice;

		public string StrikeTooltip
		{
			get
			{
				if (strikePriceSettings is null || underlier is null)
				{
					return null;
				}
				string strikeVersion = strikePriceSettings.StrikeVersion;
				if (string.IsNullOrEmpty(strikeVersion))
				{
					return null;
				}
				// Null unless both the settings and the underlier exist and the strike version is
				// non-empty; otherwise the translated format gets the underlier's display name
				// joined directly to the version.
				return string.Format(Charting.Localization2.Translate("strikePrice.InfoTooltip"), underlier.DisplayName + strikeVersion);
			}
		}

		public StrikePriceItem(IInstrument underlier, StrikePriceSettings strikePriceSettings, SessionSettings sessionSettings)
		: base(sessionSettings)
		{
			// The post-increment means the first item's id is "0" and the next is "1".
			itemId = (nextId++).ToString();
			this.underlier = underlier;
			this.strikePriceSettings = strikePriceSettings;
		}

		public string ItemId => itemId;

		public int ColumnCount()
		{
			return columns.Length;
		}

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// An index other than 0 or 1 throws IndexOutOfRangeException.
			return columnTypes[columnIndex];
		}

		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return itemId;
			case 1:
				// The strike is returned as a double here, while the StrikePrice property returns
				// a decimal.
				return (strikePriceSettings is null) ? 0d : (double)strikePriceSettings.StrikePrice;
			default:
				return null;
			}
		}

		public virtual string getColumnLabel(int column, out object o)
		{
			// Columns other than 0 and 1 produce an empty label and a null value.
			o = getValue(column);
			if (o == null)
			{
				return "";
			}
			return o.ToString();
		}

		public ColumnParams GetColumnParams(int i)
		{
			return columns[i];
		}
	}
}
