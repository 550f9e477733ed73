/*
 * Holds one name and value row in a two-column parameter table: the parameter name in column 0 and
 * its value as text in column 1. The value is stored as given and turned into a string only when
 * the table asks for it. Ids come from a counter shared by all rows of this type, and Dispose and
 * the listener methods do nothing.
 */
using System;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Core2;

namespace App.Panels
{
    public class AutoTradingParamRow : TableItemBase, ITableItem2.ITableItem, IDisposable
    {
        /// <summary>
        /// This counter is separate from the one in AutoTradingItem, so the two types can give out
        /// the same id strings.
        /// </summary>
        private static int counter = 0;
        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.AutoTrading.Param"     , 80, ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true),
            new ColumnParams("panel.AutoTrading.Value"     ,110, ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true),
        };

        public string ParamName
        {
            get { return paramName; }
            set { paramName = value; }
        }
        public object ParamValue
        {
            get { return paramValue; }
            set { paramValue = value; }
        }
        private string paramName;
        private object paramValue;
        public string ItemId => itemId;

        private string itemId;

        /// <summary>
        /// Name and value stay null, so column 0 then returns null and its label is an empty
        /// string.
        /// </summary>
        public AutoTradingParamRow(SessionSettings sett)
            : base(sett)
        {
            counter++;
            itemId = counter.ToString();
        }

        public AutoTradingParamRow(SessionSettings sett, string name, object value)
            : base(sett)
        {
            counter++;
            itemId = counter.ToString();

            paramName = name;
            paramValue = value;
        }
        public void Dispose()
        {
        }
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
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0: return ParamName;
                    // A null value shows as an empty string rather than throwing.
                    case 1: return paramValue != null ? paramValue.ToString() : "";
                    default: return "";
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
                return "";
            }
        }
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            // The label is never null: null values become an empty string.
            return o == null ? "" : o.ToString();
        }
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams columnParams = columns[i];
            if (i == 2)
                columnParams.Editable = true;
            return columnParams;
        }
    }
}
