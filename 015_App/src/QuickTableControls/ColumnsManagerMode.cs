namespace QuickTableControls
{
    /// <summary>Which page the column manager of a table opens on.</summary>
    public enum ColumnsManagerMode
    {
        Default,
        Columns,
        SettingsTab,
        PredefinedFilters,
        AlertsActive,
        AlertsHidden
    }
}
