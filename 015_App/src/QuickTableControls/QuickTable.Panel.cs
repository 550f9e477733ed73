using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TableAlerts;
using Condition2 = OrderTypes.Condition;

namespace QuickTableControls
{
    /// <summary>
    /// The table as the panels and the panel base (App.Panels.ApplicationPanelBase) reach it:
    /// its row filter and text filter, the group column, the count label handler, the layout,
    /// and the switches of the panel settings screen, under the names those files use.
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>The alert that filters the rows (the panel's show-selected/show-others filter).</summary>
        public TableAlert RowFilter
        {
            get { return filterGroups; }
            set { filterGroups = value; }
        }

        /// <summary>The text filter of the search box.</summary>
        public TextFilterAlert TextFilter
        {
            get { return textFilter; }
            set { textFilter = value; }
        }

        /// <summary>The text filter, when it is on the table's rows narrow to it.</summary>
        public TextFilterAlert Secondary
        {
            get { return searchTrigger; }
        }

        /// <summary>The table's alerts (its filters and colourings).</summary>
        public AlertModel AlertSettings
        {
            get { return filterModel; }
        }

        /// <summary>The table filters its rows.</summary>
        public bool IsEnabled
        {
            get { return filterEnabled; }
            set { filterEnabled = value; }
        }

        /// <summary>Some filter of the table is on.</summary>
        public bool HasFilter
        {
            get
            {
                return filterGroups != null && filterGroups.Enabled2 || searchTrigger != null && searchTrigger.Enabled2
                    || filterModel != null && filterModel.HasFilters();
            }
        }

        /// <summary>Drops the filter of one column.</summary>
        public void ClearColumnFilter(int columnIndex, bool refresh)
        {
            textBoxColumn_FilterUpdated(columnIndex, null, false);
        }

        /// <summary>The panel menu offers the table's alerts.</summary>
        public bool CanShowExceptions { get; set; } = true;

        /// <summary>The settings screen offers auto-sorting.</summary>
        public bool AutoSortAvailable { get; set; } = true;

        /// <summary>The table has a sort of its own when none is chosen.</summary>
        public bool HasDefaultSort { get; set; }

        public GridLineStyle GridLines
        {
            get { return gridLineStyle; }
            set { gridLineStyle = value; }
        }

        /// <summary>A click on a header does not sort.</summary>
        public bool SortLocked
        {
            get { return sortLocked; }
            set { sortLocked = value; }
        }

        /// <summary>The rows are a tree (parent rows get their own colour).</summary>
        public bool HasParentRows
        {
            get { return isHierarchical || treeMode; }
        }

        public bool AlternateRowsEnabled
        {
            get { return alternateRows; }
            set { alternateRows = value; }
        }

        /// <summary>The panel's count label handler: (count text, a filter is on, visible/total text).</summary>
        public AmountTextHandler AmountText
        {
            get { return countLabelChanged; }
            set { countLabelChanged = value; }
        }

        /// <summary>
        /// The menu the table shows on a right click on its rows (OnMouseDown; a click on the header shows the column
        /// menu). The control's own ContextMenuStrip stays the empty strip the table is made with, so the framework's
        /// context-menu message opens no second menu over these.
        /// </summary>
        public ContextMenuStrip PopupMenu
        {
            get { return contextMenu; }
            set { contextMenu = value; }
        }

        /// <summary>The item the table is bound to (BindTable).</summary>
        public ITableItem Data
        {
            get { return tableItem; }
        }

        /// <summary>Column filters are applied after the rows are filtered by the alerts.</summary>
        public bool ColumnsFilterPostProcess { get; set; }

        /// <summary>No data-quality mark is drawn on the cells.</summary>
        public bool DisableQualityIndicator { get; set; }

        /// <summary>The columns' filter menus are offered without the filter manager.</summary>
        public bool ImplicitFilterAvailable { get; set; }

        /// <summary>The table follows the panel's symbol and account links.</summary>
        public bool IsLinked { get; set; } = true;

        /// <summary>Shows the rows anew after the link changed.</summary>
        public void ApplyLink()
        {
            UpdateAllItems(true);
        }

        public void UpdateItems()
        {
            UpdateAllItems(false);
        }

        /// <summary>Sets the texts of the headers and menus in the current language.</summary>
        public void UpdateTexts(bool refresh)
        {
            Localize();
            if (refresh)
                Invalidate();
        }

        /// <summary>Applies a saved layout (a template's or the panel's own).</summary>
        public void LoadLayoutFromXMLNode(XmlElement element, bool isDefault)
        {
            LoadXml(element);
        }

    }
}
