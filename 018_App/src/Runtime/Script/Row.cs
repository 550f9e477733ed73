/*
 * Gives read-only access to one item of a table model, by column index or by column name. The
 * constructor builds a name-to-index map from the column array, and the named getters look up the
 * index and then ask the item. FillByItem swaps the item so that one Row can walk several items
 * with the same columns; Dispose and the finalizer drop the item reference.
 */
using App.Panels;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Runtime.Script
{
    /// <summary>
    /// Строка доступная только для чтения
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class Row : IDisposable
    {
        #region Fields

        private readonly Dictionary<string, int> columnsMap;
        private readonly string[] columns;

        /// <summary>
        /// Элемент, соответствующий этой строке
        /// </summary>
        private ITableModel item;
        #endregion

        #region Properties

        /// <summary>
        /// Количество колонок
        /// </summary>
        public int Count
        {
            get
            {
                return item.ColumnCount();
            }

        }

        /// <summary>
        /// Текущий счет
        /// </summary>
        public com.TalnoNor.Trading.cache.Account Account
        {
            get { return item.GetCurrentAccount(); }
        }

        /// <summary>
        /// Текущий инструмент
        /// </summary>
        public IInstrument Instrument
        {
            get { return item.GetCurrentInstrument(); }
        }

        #endregion

        public object GetValue(int columnIndex)
        {
            return item.getValue(columnIndex);
        }

        public object GetValue(string columnName)
        {
            if (columnName == null)
            {
                throw new ArgumentNullException("columnName");
            }

            int columnIndex;
            if (columnsMap.TryGetValue(columnName, out columnIndex))
            {
                return item.getValue(columnIndex);
            }

            // An unknown name returns null, the same result as a null cell value, so callers
            // cannot tell the two apart.
            return null;
        }

        public string GetValueFormatted(int columnIndex)
        {
            object obj;
            // Returns the item's label text for the column and discards the out value.
            return item.getColumnLabel(columnIndex, out obj);
        }

        public string GetValueFormatted(string columnName)
        {
            if (columnName == null)
            {
                throw new ArgumentNullException("columnName");
            }

            int columnIndex;
            if (!columnsMap.TryGetValue(columnName, out columnIndex))
            {
                return null;
            }

            object obj;
            return item.getColumnLabel(columnIndex, out obj);
        }

        public string GetColumnName(int columnIndex)
        {
            // Reads the array directly, so an index out of range throws IndexOutOfRangeException.
            return columns[columnIndex];
        }

        #region Initialize

        internal Row(ITableModel item, string[] columns)
        {
            this.item = item;

            this.columnsMap = new Dictionary<string, int>();
            for (int i = 0; i < columns.Length; i++)
            {
                // With duplicate column names, the later index wins.
                this.columnsMap[columns[i]] = i;
            }

            this.columns = columns;
        }

        #endregion

        #region Internal Methods

        internal void FillByItem(ITableModel item)
        {
            // The map built at construction is kept, so the new item is read with the old column
            // positions.
            this.item = item;
        }

        #endregion

        #region IDisposable Members

        ~Row()
        {
            (this as IDisposable).Dispose();
        }

        public void Dispose()
        {
            // After this, every member that reads item throws NullReferenceException until
            // FillByItem supplies a new item.
            this.item = null;
        }

        #endregion
    }

}
