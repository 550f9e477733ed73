using System.Collections.Generic;

namespace QuickTableControls
{
    /// <summary>
    /// The columns a table showed anew while new columns were being applied: their cells are read
    /// once more when the columns are applied.
    /// </summary>
    public class ColumnMonitor
    {
        private readonly List<int> columns = new List<int>();

        public ColumnMonitor()
        {
            IsColumnsNotApply = true;
        }

        /// <summary>False while new columns are being applied (the columns shown meanwhile are collected).</summary>
        public bool IsColumnsNotApply { get; set; }

        public bool LockColumnsWidth { get; set; }

        public bool HasToRefreshAllColumns
        {
            get { return columns.Count > 0; }
        }

        public void Add(int index)
        {
            if (!IsColumnsNotApply && !columns.Contains(index))
                columns.Add(index);
        }

        /// <summary>The collected columns; the list starts empty again.</summary>
        public int[] GetColumnIndexList()
        {
            int[] result = columns.ToArray();
            columns.Clear();
            return result;
        }
    }
}
