using com.TalnoNor.Trading.util;

namespace QuickTableControls
{
    /// <summary>The sort and group settings a comparer takes from its table when it is made.</summary>
    public partial class RowComparer : System.Collections.Generic.IComparer<TableRow>
    {
        private readonly int _sortColumn;
        private readonly bool _sortAscending;
        private readonly int _groupColumn;
        private readonly bool _groupAscending;
        private readonly bool _groupByInt;
        private readonly QuickTableComparingType _sortType;
    }
}
