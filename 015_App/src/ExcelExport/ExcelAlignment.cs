namespace ExcelExport
{
    /// <summary>
    /// A cell's horizontal alignment in the Excel export, valued as Excel's own alignment constants.
    /// </summary>
    public enum ExcelAlignment
    {
        Center = -4108
    }
}
