/*
 * Pairs a column kind with a column name, both fixed at construction because their setters are
 * private.
 */
using com.TalnoNor.Trading.message;

using com.TalnoNor.Trading;

namespace App.Alerts
{
    public class ColumnDefinition
    {
        private ColumnKind _columnType;
        private string _columnName;

        public ColumnKind ColumnType
        {
            get
            {
                return _columnType;
            }

            private set
            {
                _columnType = value;
            }
        }

        public string ColumnName
        {
            get
            {
                return _columnName;
            }

            private set
            {
                _columnName = value;
            }
        }

        /// <summary>
        /// The raw integer is cast to ColumnKind without a range check, so a number with no named
        /// member is still stored as is.
        /// </summary>
        public ColumnDefinition(int columnType, string columnName)
        {
            ColumnType = (ColumnKind)columnType;
            ColumnName = columnName;
        }
    }
}
