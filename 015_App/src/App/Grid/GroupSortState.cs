/*
 * Tracks up to three grouping levels for a grid. Each level holds a column index in GroupColumns,
 * where -1 means the slot is unused, and a sort direction in SortDirections, where 1 or -1 is the
 * value. Grouping counts only from slot 0 onward, so GroupLevel and IsGrouped look only at leading
 * slots. The ClearGrouping overloads reset column slots but keep the directions, and
 * ToggleSortOrder flips the direction of whichever level holds a given column.
 */
namespace App.Grid {
    using com.TalnoNor.Trading.gui.panel;
    using System.Windows.Forms;

    public class GroupSortState
    {
        public bool IsGrouped
        {
            get
            {
                return this.GroupColumns[0] != -1;
            }
        }

        public int GroupLevel
        {
            get
            {
                // Counts filled slots from slot 0 and stops at the first -1, so {4, -1, 7} gives
                // 1, not 2.
                if (this.GroupColumns[2] != -1 && this.GroupColumns[1] != -1 && this.GroupColumns[0] != -1)
                {
                    return 3;
                }
                if (this.GroupColumns[1] != -1 && this.GroupColumns[0] != -1)
                {
                    return 2;
                }
                if (this.GroupColumns[0] != -1)
                {
                    return 1;
                }
                return 0;
            }
        }

        public int[] GroupColumns = new int[3];

        public int[] SortDirections = new int[3];

        public GroupSortState()
        {
            this.GroupColumns[0] = -1;
            this.GroupColumns[1] = -1;
            this.GroupColumns[2] = -1;
            this.SortDirections[0] = 1;
            this.SortDirections[1] = 1;
            this.SortDirections[2] = 1;
        }

        public void ClearGrouping()
        {
            this.GroupColumns[0] = -1;
            this.GroupColumns[1] = -1;
            this.GroupColumns[2] = -1;
        }

        public void ClearGrouping(ItemSelectionMode groupLevel)
        {
            int num = (int)groupLevel;
            // The loop runs from num up to the last slot, so the given level and every deeper
            // level clear.
            for (int i = num; i < 3; i++)
            {
                this.GroupColumns[i] = -1;
            }
        }

        public SortOrder ToggleSortOrder(int columnIndex)
        {
            // Only the first slot holding columnIndex flips. A column that isn't grouped at any
            // level returns None and changes nothing. From the initial 1, the first toggle gives
            // -1, which returns Descending.
            for (int i = 0; i < 3; i++)
            {
                if (this.GroupColumns[i] == columnIndex)
                {
                    this.SortDirections[i] *= -1;
                    if (this.SortDirections[i] == -1)
                    {
                        return SortOrder.Descending;
                    }
                    return SortOrder.Ascending;
                }
            }
            return SortOrder.None;
        }
    }
}
