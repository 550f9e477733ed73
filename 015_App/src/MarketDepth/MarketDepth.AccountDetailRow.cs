using System;
using Accounts;
using ITableItem2;
using AccountSelection;
using Core2;
using com.TalnoNor.Trading.util;

namespace MarketDepth
{
    public partial class AccountDetailRow : TableItemBase, ITableItem
    {
        /// <summary>
        /// The row id is what saved settings are matched against when the panel is restored.
        /// </summary>
        public string ItemId => anzm;

        /// <summary>The localization key of the row's name (the account details widget titles its tiles by it).</summary>
        public string NameKey => anzn;

        /// <summary>The id of the row's value (the account details renderer formats the value by it).</summary>
        public string ValueId => anzm;

        /// <summary>The localization key of the row's tooltip, when the row has one.</summary>
        public string TooltipKey { get; set; }

        public string DisplayName { get => anzu; set => anzu = value; }
        public string SortOrder { get => anzv; set => anzv = value; }
        /// <summary>
        /// Used without session settings; control type 3 means the value cell gets no inline
        /// editor.
        /// </summary>
        public AccountDetailRow() : base(null) {
            anzl = 3;
            anzp = string.Empty;
            anzq = "General";
        }

        /// <summary>
        /// rowKey is stored twice, once as the key and once as the displayed name in column 0.
        /// </summary>
        public AccountDetailRow(string id, string rowKey, string RowValue, string GroupStr, string groupWeigh, int SortIndex, SessionSettings sessionSettings) : base(sessionSettings)
        {
            anzl = 3;
            anzp = string.Empty;
            anzq = "General";
            this.anzm = id;
            this.anzn = rowKey;
            this.anzo = rowKey;
            this.anzp = RowValue;
            this.anzq = GroupStr;
            anzs = SortIndex;
            anzr = groupWeigh;
        }
        /// <summary>
        /// Returns the number of columns in this table data object.
        /// </summary>
        /// <returns> Number of columns in table.</returns>
        public int ColumnCount()
        {
            // Always 4, the length of the static anzx array, whatever row this is.
            return anzx.Length;
        }

        /// <summary>
        /// Add a listener, which will be notified when IItem changed.
        /// </summary>
        /// <param name="listener">Listener to add</param>
        public void addItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Remove a listener.
        /// </summary>
        /// <param name="listener">Listener to remove</param>
        public  void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Get value for column.
        /// </summary>
        /// <param name="column">Column number. First column index is 0. This mapping is also
        /// specified in getColumns().</param>
        /// <returns> Value for column in this row.</returns>
        public object getValue(int column)
        {
            // Columns are 0 name, 1 value, 2 group, 3 sort index; any other index returns an empty
            // string.
            try
            {
                switch (column)
                {
                    case 0:
                        return anzo;
                    case 1:
                        return anzp;
                    case 2:
                        return anzq;
                    case 3:
                        return anzs;
                    default:
                        return "";
                }
            }
            catch (Exception ex) { Utils.LogException(ex); return ""; }
        }
        public override string GetGroupWeight(int i)
        {
            // Every column reports the same group weight for the row.
            return anzr;
        }
        public virtual string getColumnLabel(int column,out object o)
        {
            o = getValue(column);
            // Column 4 is always shown blank even though getValue was still called for it.
            if (column == 4) return string.Empty;
            if (o == null) return "";
            return o.ToString();

        }

         public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Columns beyond the four typed ones compare as numbers.
            if (columnIndex < anzw.Length)
            {
                return anzw[columnIndex];
            }
            else
            {
                return QuickTableComparingType.Double;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
           // anzx is static, so setting iwr here changes the shared ColumnParams for every row;
           // indexes outside 0 to 3 throw.
           ColumnParams columnParams = anzx[i];
              if (i == 2 || i == 3)
              {
                  // Group and sort index columns are always forced to have iwr set.
                  columnParams.Hidden = true;
              }
            return columnParams;
        }
        private static QuickTableComparingType[] anzw = new QuickTableComparingType[4]
        {
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.Int
        };
        private static ColumnParams[] anzx =
        {
            new ColumnParams("AccountDetailesPanel.quickTable.Name", 200, ColumnAlignment.Left, false, true, false, false, false, 0.0,30, ColumnAlignment2.Left, true),
            new ColumnParams("AccountDetailesPanel.quickTable.Value", 200, ColumnAlignment.Left, false, true, false, false, false, 0.0,30, ColumnAlignment2.Left, true),
            new ColumnParams("Group", 80, ColumnAlignment.Left, false, false, true, false, false, 0.0,30, ColumnAlignment2.Left, true),
            new ColumnParams("SortIndex", 80, ColumnAlignment.Left, false, false, true, false, false, 0.0,30, ColumnAlignment2.Left, true)
        };
    }
} // class AccountDetailRow
