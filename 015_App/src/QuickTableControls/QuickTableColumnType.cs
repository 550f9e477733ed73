namespace QuickTableControls
{
    /// <summary>Where the values of a column come from: the rows (qcommon) or a formula script.</summary>
    public enum QuickTableColumnType
    {
        qcommon,
        formula
    }
}
