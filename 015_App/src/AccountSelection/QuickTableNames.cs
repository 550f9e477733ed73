namespace AccountSelection
{
    /// <summary>The quick table's last column takes the rest of the width (its StretchLastColumn) under the name the quick table control sets.</summary>
    internal static class QuickTableNames
    {
        extension(QuickTableControls.QuickTable table)
        {
            public bool FillLastColumn
            {
                get { return table.StretchLastColumn; }
                set { table.StretchLastColumn = value; }
            }
        }
    }
}
