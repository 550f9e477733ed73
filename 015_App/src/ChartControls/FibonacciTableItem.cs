/*
 * Shows one Fibonacci level as a three-column table row: a localized level caption with its index,
 * the level's numeric value, and a delete column. The column widths and sort types sit in two
 * static arrays built once by the static constructor. GetDataType, GetColumnParams and ColumnCount
 * read those arrays, and getColumnLabel and getValue branch on the same indices 0 to 2. LevelEntry
 * gives the same row as a key and value pair for callers that gather all levels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AccountSelection;
using Accounts;
using ITableItem2;
using Resources;
// A level's options are the chart's Fibonacci level (its value, line and caption style).
using FibonacciOptions = Charting.FibonacciLevel;

namespace ChartControls
{
    internal partial class FibonacciTableItem : TableItemBase, ITableItem
    {
        public KeyValuePair<string, double> LevelEntry
        {
            get
            {
                // The key joins the index to a fixed prefix, so level 3 with value 0.618 gives
                // ("Level3", 0.618).
                return new KeyValuePair<string, double>("Level" + level.ToString(), Options.Level);
            }
        }
        public FibonacciOptions Options
        {
            get { return options; }
            set { options = value; }
        }
        public FibonacciTableItem(int level, FibonacciOptions options) : this()
        {
            this.level = level;
            // A null argument is replaced by a default FibonacciOptions, so LevelEntry and
            // getValue can read Options.Level right after construction.
            if (options == null)
                Options = new FibonacciOptions();
            else
                Options = options;
        }
        /// <summary>
        /// The public constructor chains here so the base class always gets the application
        /// settings.
        /// </summary>
        FibonacciTableItem() : base(Charting.AppContext.Instance.GetSettings())
        {
        }
        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            // The index is used as it is, so a column outside 0 to 2 throws
            // IndexOutOfRangeException from the array.
            return dataTypes[columnIndex];
        }
        public string ItemId => GetHashCode().ToString();

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public string getColumnLabel(int column, out object value)
        {
            // Column 0 returns the raw index as the value and a translated caption as the label.
            if (column == 0)
            {
                value = level;
                return $"{Charting.Localization2.Translate("property.Level")} {level.ToString()}";
            }
            if (column == 1)
            {
                value = Options.Level;
                return Options.Level.ToString();
            }
            if (column == 2)
            {
                // The delete column shows no label here, while getValue returns the translated
                // delete text for that column.
                value = "";
                return "";
            }
            // The out parameter must be assigned before the throw can compile.
            value = null;
            throw new NotSupportedException($"FibonacciTableItem::getColumnLabel invalid index : {column}");
        }
        public object getValue(int column)
        {
            if (column == 0)
            {
                return level;
            }
            if (column == 1)
            {
                return Options.Level;
            }
            if (column == 2)
            {
                return Charting.Localization2.Translate("optimizer.del");
            }
            throw new NotSupportedException($"FibonacciTableItem::getValue invalid index : {column}");
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        /// <summary>
        /// The entries of both arrays must stay in the column order used by getValue and
        /// getColumnLabel, and the same length, because ColumnCount takes only the columnParams
        /// length.
        /// </summary>
        static FibonacciTableItem()
        {
            dataTypes = new[]
            {
            com.TalnoNor.Trading.util.QuickTableComparingType.Default,
            com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
            com.TalnoNor.Trading.util.QuickTableComparingType.Default,
        };
            columnParams = new ColumnParams[]
            {
                new ColumnParams("FibonacciTableItem.Level", 30),
                new ColumnParams("FibonacciTableItem.Value", 30),
                new ColumnParams("FibonacciTableItem.Delete", 15),
            };

        }
    }
}
