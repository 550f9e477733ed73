/*
 * Holds one panel's column payload: its name and GUID, an orientation flag that starts false, and
 * a list of column values that starts empty.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.executors.quicktables.model
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal class TableColumnData
    {
        public string PanelName;
        public string GUID;
        public bool IsVertical = false;
        public List<object> ColumnData = new List<object>();
    }
}
