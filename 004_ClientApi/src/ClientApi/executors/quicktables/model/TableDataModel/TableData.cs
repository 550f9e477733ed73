/*
 * Top-level table record with a GUID and a name that owns the table's column and row lists.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.executors.quicktables.model.TableDataModel
{
    /// <summary>
    /// TableData
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class TableData
    {
        public string GUID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Both lists start empty and cannot be reassigned outside the class, so they are filled in
        /// place.
        /// </summary>
        public System.Collections.Generic.List<ColumnData> ColumnsData { get; private set; } = new System.Collections.Generic.List<ColumnData>();
        public List<RowData> RowsData { get; private set; } = new List<RowData>();
    }
}
