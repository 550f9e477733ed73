/*
 * Provides two row types for the application's quick tables: one row per managed-account statistic
 * record and one row per named percentage point. Each row describes a fixed column schema through
 * static ColumnParams and comparison-type arrays indexed by column position. The table asks a row
 * for a raw value and a display label by column index. AccountStatisticsItem passes both requests
 * to the wrapped statistic by casting the column index to a statistic type, while PointTableItem
 * answers from its own two fields. Both fall back to Numeric comparison for indexes past their
 * type arrays.
 */
using AccountSelection;
using Accounts;
using Core2;
using ITableItem2;
using System.Collections.Generic;

namespace MarketDepth
{
    internal class AccountStatisticsItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Sort comparison type for each column, in the same order as columns; GetDataType reads it
        /// by index, so a new column needs an entry here at the same position.
        /// </summary>
        private static readonly com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[]
        {
            com.TalnoNor.Trading.util.QuickTableComparingType.Default,
            com.TalnoNor.Trading.util.QuickTableComparingType.Default,
            com.TalnoNor.Trading.util.QuickTableComparingType.Date,
            com.TalnoNor.Trading.util.QuickTableComparingType.Default,
            com.TalnoNor.Trading.util.QuickTableComparingType.Integer,
            com.TalnoNor.Trading.util.QuickTableComparingType.Default,
            com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
            com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
            com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
            com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
            com.TalnoNor.Trading.util.QuickTableComparingType.Default
        };

        /// <summary>
        /// Column schema in display order. The position of each entry is also the statistic type
        /// read for it, because getValue casts the column index to MamStatisticType, so reordering
        /// entries changes which statistic appears under each header.
        /// </summary>
        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("ManagedAccountStatisticsPanel.Table.Account", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
            new ColumnParams("AdditionalProperty.Symbol", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Symbol, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.Date", 65, ColumnAlignment.Center, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.OperationType", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.OperationID", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.Side", 65, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Side, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.Amount", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.OpenPrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.ClosePrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, false),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.Quantity", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.Quantity, true),
            new ColumnParams("ManagedAccountStatisticsPanel.Table.Currency", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true)
        };

        /// <summary>
        /// Stays null when the settings-only constructor is used; getValue then returns null and
        /// getColumnLabel returns an empty label.
        /// </summary>
        private ManagedAccounts.MamStatistic statistic;
        private List<IItemListener> listeners;

        public AccountStatisticsItem(SessionSettings sessionSettings) : base(sessionSettings)
        {
            listeners = new List<IItemListener>();
        }

        public AccountStatisticsItem(ManagedAccounts.MamStatistic mamStatistic, SessionSettings sessionSettings)
            : this(sessionSettings)
        {
            statistic = mamStatistic;
        }

        /// <summary>
        /// The row identity is the statistic's trade id as text, so two statistics with the same
        /// trade id get the same id.
        /// </summary>
        public string ItemId
        {
            get { return statistic.GetTradeId().ToString(); }

        }

        /// <summary>
        /// Registering a listener that is already in the list does nothing, so each listener is
        /// held once; removal likewise only acts on a listener that is present.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Returns the statistic's own formatted text for the column and hands back the raw value
        /// through value for sorting; for example column 4 takes both its text and its value from
        /// MamStatisticType value 4.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return statistic?.GetStatisticString((ManagedAccounts.MamStatisticType)column) ?? "";
        }

        public object getValue(int column)
        {
            return statistic?.GetStatisticValue((ManagedAccounts.MamStatisticType)column);
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
                listeners.Remove(listener);
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        /// <summary>
        /// Indexes inside the 11-entry array get their listed type; for example index 2 compares as
        /// Date, while index 11 or higher compares as Numeric.
        /// </summary>
        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            return (columnIndex < dataTypes.Length) ? dataTypes[columnIndex] :
                com.TalnoNor.Trading.util.QuickTableComparingType.Numeric;
        }
    }
    /// <summary>
    /// Row of a two-column name and percentage table whose values are set at construction or
    /// through the Name and Percent setters.
    /// </summary>
    internal class PointTableItem : TableItemBase, ITableItem
    {
        private static readonly com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[]
        {
            com.TalnoNor.Trading.util.QuickTableComparingType.Alpha,
            com.TalnoNor.Trading.util.QuickTableComparingType.Numeric
        };

        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.newAccountPerformance.TradePopulation.Name", 40, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true),
            new ColumnParams("panel.newAccountPerformance.TradePopulation.Percent", 30, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true)
        };

        private string name;
        private double percent;

        /// <summary>
        /// Takes session settings from the current application session, so callers of the public
        /// constructor do not pass any.
        /// </summary>
        private PointTableItem() : base(Core2.AppContext.AppSession().GetSessionSettings())
        { }
        public PointTableItem(string name, double percent) : this()
        {
            Name = name;
            Percent = percent;
        }

        public string Name { get => name; set => name = value; }
        public double Percent { get => percent; set => percent = value; }

        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            return (columnIndex < dataTypes.Length) ? dataTypes[columnIndex] : com.TalnoNor.Trading.util.QuickTableComparingType.Numeric;
        }

        /// <summary>
        /// The id is built from this object's hash code, not from Name or Percent.
        /// </summary>
        public string ItemId
        {
            get
            {
                return this.GetHashCode().ToString();
            }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Listener registration does nothing here; the row holds no listeners, so changing Name or
        /// Percent notifies no one.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {

        }

        public void removeItemListener(IItemListener listener)
        {

        }

        /// <summary>
        /// Column 1 uses the current culture's N format and appends a percent sign without scaling,
        /// so a Percent of 12.345 shows as 12.35% under a culture with two decimal digits and a dot
        /// separator. Any index other than 0 or 1 throws inside getValue before a label is built.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            if (column == 1)
                return string.Format("{0:N}", value) + "%";
            return value.ToString();
        }

        /// <summary>
        /// Only indexes 0 and 1 are valid, so the table must not ask for more columns than
        /// ColumnCount returns.
        /// </summary>
        public object getValue(int column)
        {
            if (column == 0)
                return Name;
            else if (column == 1)
                return Percent;
            else
                throw new System.NotSupportedException(string.Format("PointTableItem::getValue invalid index : {0}", column));
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

     
    }
}
