namespace DebugVisualization
{
    /// <summary>
    /// A table's alignment as the script data edit form sets it: every column of the table (made by SetDefaultHeaders
    /// before) takes that alignment; read back, the first column's (Left with no columns).
    /// </summary>
    internal static class QuickTableAlignmentNames
    {
        extension(QuickTableControls.QuickTable table)
        {
            public AccountSelection.ColumnAlignment Alignment
            {
                get { return table.tableColumns.Count > 0 ? table.tableColumns[0].Alignment : AccountSelection.ColumnAlignment.Left; }
                set
                {
                    foreach (QuickTableControls.QuickTableColumn column in table.tableColumns)
                        column.Alignment = value;
                }
            }
        }
    }
}
