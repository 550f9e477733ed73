using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// How the grouped grid groups its rows: up to three group columns (-1: none at that level) and
    /// the sort direction of each level (1 ascending, -1 descending).
    /// </summary>
    public class GroupingState
    {
        public int[] GroupColumns = new int[] { -1, -1, -1 };
        public int[] Directions = new int[] { 1, 1, 1 };

        /// <summary>Grouped at all: the first level has a column.</summary>
        public bool IsActive
        {
            get { return GroupColumns[0] != -1; }
        }

        /// <summary>How many levels are grouped (the levels in use from the first on).</summary>
        public int Depth
        {
            get
            {
                int depth = 0;
                while (depth < GroupColumns.Length && GroupColumns[depth] != -1)
                    depth++;
                return depth;
            }
        }

        /// <summary>
        /// Flips the direction of the level grouped by the column and returns the new order; None when
        /// the column groups no level.
        /// </summary>
        public SortOrder ToggleDirection(int columnIndex)
        {
            for (int i = 0; i < Depth; i++)
            {
                if (GroupColumns[i] == columnIndex)
                {
                    Directions[i] = -Directions[i];
                    return Directions[i] == 1 ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
            return SortOrder.None;
        }
    }
}
