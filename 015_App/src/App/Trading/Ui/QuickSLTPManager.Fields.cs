namespace App.Trading.Ui {
    using AccountSelection;
    using Accounts;
    using com.TalnoNor.Trading.util;
    using ITableItem2;
    using QuickTable = QuickTableControls.QuickTable;

    public partial class QuickSltpManagerForm
    {
        // The Customize dialog's grid: one row per SL / TP pair of the presets.
        private QuickTable chlSltpgridActive;

        // The panel's modify call that the last built menu hands a clicked entry to.
        private ModifyScreenCallback _showModifyScreen;
    }

    public partial class SltpMenuTag
    {
        public PlacedFrom placedFrom;
    }

    /// <summary>
    /// The kind of a preset or menu entry; the presets sort by it, so SL entries come before TP ones.
    /// </summary>
    public enum SltpType
    {
        None,
        SL,
        TP,
        RemoveSL,
        RemoveTP
    }

    /// <summary>
    /// A panel's modify call for a quick SL/TP entry: the SL and/or TP leg, the offset in ticks (0 removes the
    /// leg), the place the menu was opened from and whether the offset is in points of the given size.
    /// </summary>
    public delegate void ModifyScreenCallback(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, bool isQuickSLTP, int offset, PlacedFrom inModifyFromScreen, string focusControl, bool usePointSize, double? pointSize);

    /// <summary>
    /// A row of the Customize dialog: an SL preset (column 0) beside a TP preset (column 1).
    /// </summary>
    public class SltpGridItem : TableItemBase, ITableItem
    {
        private static QuickTableComparingType[] dataTypes;
        private static ColumnParams[] columns;

        public SltpItem SL;
        public SltpItem TP;

        static SltpGridItem()
        {
            dataTypes = new QuickTableComparingType[] { QuickTableComparingType.Int, QuickTableComparingType.Int };
            columns = new ColumnParams[]
            {
                new ColumnParams("QuickSLTPManager.SLoffset", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                new ColumnParams("QuickSLTPManager.TPoffset", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
            };
        }

        public SltpGridItem()
            : base(global::Charting.AppContext.Instance.GetSettings())
        {
        }

        public SltpGridItem(SltpItem sl, SltpItem tp)
            : this()
        {
            SL = sl;
            TP = tp;
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        public string ItemId
        {
            get
            {
                return GetHashCode().ToString();
            }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return value?.ToString() ?? "";
        }

        public object getValue(int column)
        {
            SltpItem item = column == 0 ? SL : column == 1 ? TP : null;
            return item?.Value;
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
    }
}
