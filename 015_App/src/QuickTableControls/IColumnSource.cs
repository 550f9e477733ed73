using System.Collections.Generic;
using App.Panels;

namespace QuickTableControls
{
    /// <summary>The table a column belongs to, as the column sees it.</summary>
    public interface IColumnSource
    {
        List<QuickTableColumn> tableColumns { get; }

        bool AllowTotal { get; }

        ColumnMonitor MonitoringNewColumns { get; }

        ApplicationPanelBase ParentApplicationPanelNew { get; }

        void CallColumnVisibleChanged(int index);

        bool disableColoringMode_columnProperty { get; }

        System.Collections.Hashtable textBoxColumn_ValuesNeeded(int columnIndex, bool skipNotVisibleRows = true);

        void textBoxColumn_FilterUpdated(int columnIndex, List<OrderTypes.Condition> comparers, bool useOrRules);
    }
}
