using System.Runtime.CompilerServices;

namespace Positions
{
    /// <summary>The names the statement panel calls on its table, its refresh button's style and the button enums.</summary>
    internal static class StatementPanelNames
    {
        private static readonly ConditionalWeakTable<QuickTableControls.QuickTable, object> bulkInsert = new ConditionalWeakTable<QuickTableControls.QuickTable, object>();

        extension(QuickTableControls.QuickTable table)
        {
            /// <summary>Rows are being inserted one batch at a time (set around each insert; held with the table).</summary>
            public bool BulkInsertMode
            {
                get { return bulkInsert.TryGetValue(table, out var value) && (bool)value; }
                set
                {
                    bulkInsert.Remove(table);
                    bulkInsert.Add(table, value);
                }
            }

        }
    }
}
