namespace App.Panels
{
    /// <summary>What an item of a panel's "group by" menu stands for: the grouping level and the column (-1 for none).</summary>
    public class GroupByTag
    {
        public GroupByTag(int level, int columnIndex, string columnName = null)
        {
            Level = level;
            ColumnIndex = columnIndex;
            ColumnName = columnName;
        }

        public int Level { get; private set; }

        public int ColumnIndex { get; private set; }

        public string ColumnName { get; private set; }
    }
}
