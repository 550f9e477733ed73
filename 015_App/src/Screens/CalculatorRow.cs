/*
 * Table row for an option calculator that shows one translated label with a put value and a call
 * value, plus a hidden sort index. All rows share one static set of four column definitions.
 * getValue maps a column index to the raw value, getColumnLabel turns that value into display
 * text, and GetColumnParams marks the sort column hidden. The constructor stores the key, values,
 * sort index and decimal count that these methods read later.
 */
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Resources;
using System;
using System.Linq;
using TradeLogic;

namespace Screens
{
    public partial class CalculatorRow : TableItemBase, ITableItem2.ITableItem
    {
        public string ItemId
        {
            get
            {
                return localizationKey;
            }
        }

        public double PutValue
        {
            get
            {
                return putValue;
            }
            set
            {
                putValue = value;
            }
        }

        public double CallValue
        {
            get
            {
                return callValue;
            }
            set
            {
                callValue = value;
            }
        }

        /// <summary>
        /// decimalPlaces sets both the rounding and the format precision used by getColumnLabel.
        /// </summary>
        public CalculatorRow(string rowLocalizationKey, double rowPutValue, double rowCallValue, int sortIndex, int decimalPlaces, TradeHistory.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            localizationKey = rowLocalizationKey;
            PutValue = rowPutValue;
            CallValue = rowCallValue;
            sortOrder = sortIndex;
            decimals = decimalPlaces;
        }

        /// <summary>
        /// Builds the column definitions once for the type, so the header texts are translated only
        /// when the type is first used.
        /// </summary>
        static CalculatorRow()
        {
            columnParams = new ColumnParams[]
            {
                new ColumnParams("", 110, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams(Charting.Localization2.Translate("screen.OptionCalculator.Put"), 63, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams(Charting.Localization2.Translate("screen.OptionCalculator.Call"), 63, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("SortIndex", 0, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true)
            };
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// Listeners are not stored, so this row never notifies anyone of changes.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
        }

        public virtual void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Column 0 gives the translated label, columns 1 and 2 the put and call values, and column
        /// 3 the sort index. Any other index, or a failed translation, gives an empty string.
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return Charting.Localization2.Translate(localizationKey);
                    case 1:
                        return PutValue;
                    case 2:
                        return CallValue;
                    case 3:
                        return sortOrder;
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (column == 0)
            {
                if (o != null)
                {
                    return o.ToString();
                }
                return string.Empty;
            }
            try
            {
                // Casting the boxed value to double throws when it holds anything else, and the
                // catch below then returns an empty string.
                double num = (double)o;
                // NaN and infinities have no decimal form, so they show as blank.
                if (double.IsNaN(num) || double.IsPositiveInfinity(num) || double.IsNegativeInfinity(num))
                {
                    return string.Empty;
                }
                // A double too large for decimal throws here and also ends as an empty string.
                decimal num2 = Math.Round((decimal)num, decimals);
                // G treats decimals as significant digits, not places. With decimals 2, the value
                // 1234.567 rounds to 1234.57, and G2 gives "1.2E+03".
                string text = num2.ToString("G" + decimals);
                if (text.Contains('E'))
                {
                    // F switches to fixed notation with the set number of places, so the example
                    // above shows "1234.57".
                    text = num2.ToString("F" + decimals);
                }
                return text;
            }
            catch
            {
            }
            return string.Empty;
        }

        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams result = columnParams[i];
            if (i == 3)
            {
                result.Hidden = true;
            }
            return result;
        }
    }
}
