namespace QuickTableControls
{
    /// <summary>A table (the panels' GetColumns): another table can be assigned to it (AssignedTable), and it gives its rows for an export.</summary>
    public interface IQuickTableHost
    {
        /// <summary>The shown rows as text, with the headers (for an export or a printed report).</summary>
        DataTableResult GetExportDataTable(System.Collections.Generic.List<int> visibleColumns = null, bool reverseRows = false);

        /// <summary>The table's columns (the settings screen edits copies of them).</summary>
        System.Collections.Generic.List<QuickTableColumn> Columns { get; }

        /// <summary>Called before and after the settings screen applies edited columns (ApplyColumns).</summary>
        void BeforeApplyNewColumns();

        void AfterApplyNewColumns();
    }
}
