using System.Collections;
using System.Collections.Generic;

namespace AccountSelection
{
    partial class GroupedDataGridView
    {
        partial class ColumnSortNode
        {
            public Dictionary<string, ColumnSortNode> Children;
        }

        partial class RowSorter
        {
            /// <summary>The sort columns in order of precedence.</summary>
            public List<int> SortColumns;
            /// <summary>Column index -> 1 (ascending) or -1 (descending).</summary>
            public Hashtable Directions;
            /// <summary>Column index -> how its values compare (ColumnAlignment).</summary>
            public Hashtable SortRules;
            /// <summary>The single sort column came from a plain header click (not kept as a setting).</summary>
            public bool HasTemporaryColumn;
            /// <summary>The grid's grouping: rows are ordered by their groups first.</summary>
            public GroupingState Grouping;
            /// <summary>The last column index sort settings may name (-1: no limit).</summary>
            public int MaxColumnIndex;
            /// <summary>Comparisons made in the current sort pass.</summary>
            public int CompareCount;
        }
    }
}
