using System;
using System.Collections.Generic;
using System.Globalization;

namespace Statements
{
    /// <summary>
    /// One row of an account statement: the value of each statement column (account, symbol, date, operation,
    /// amounts, prices, ids, details) and its text as the statement table shows it.
    /// </summary>
    public class StatementRecord
    {
        private readonly Dictionary<StatementColumn, object> values = new Dictionary<StatementColumn, object>();

        /// <summary>Sets a column's value (null: the column is empty).</summary>
        public void SetColumnValue(StatementColumn column, object value)
        {
            values[column] = value;
        }

        /// <summary>The column's value (null when the row has none).</summary>
        public object GetColumnValue(StatementColumn column)
        {
            return values.TryGetValue(column, out var value) ? value : null;
        }

        /// <summary>The column's text: dates in the local date and time format, numbers as they are, empty for no value.</summary>
        public string GetColumnText(StatementColumn column)
        {
            object value = GetColumnValue(column);
            switch (value)
            {
                case null:
                    return string.Empty;
                case DateTime time:
                    return time == DateTime.MinValue ? string.Empty : time.ToString("G", CultureInfo.CurrentCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.CurrentCulture);
                default:
                    return value.ToString();
            }
        }

        /// <summary>The row's details text (the Details column).</summary>
        public string GetDetails()
        {
            return GetColumnText(StatementColumn.Details);
        }
    }
}
