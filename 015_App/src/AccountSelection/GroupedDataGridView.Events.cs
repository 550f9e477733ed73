using System.Drawing;
using System.Windows.Forms;

namespace AccountSelection
{
    partial class GroupedDataGridView
    {
        // what the grid tells its owner, and the owner's answers
        public delegate void GroupToggledHandler(string groupValue);
        public delegate void SwapRowsHandler(DataGridViewRow row1, DataGridViewRow row2);
        public delegate int NewRowRequestedHandler();
        public delegate void DeleteRowHandler(DataGridViewRow row);
        public delegate void CellButtonClickHandler(int columnIndex, int rowIndex);
        public delegate void CellLinkClickHandler(int columnIndex, int rowIndex);
        public delegate void CellCheckBoxClickHandler(int columnIndex, int rowIndex, bool value);
        public delegate void CellNumericChangedHandler(int columnIndex, int rowIndex, double value);
        public delegate void CellComboChangedHandler(int columnIndex, int rowIndex, object selectedItem);
        /// <summary>The text of a total cell (id null: the grand total, else the group's id).</summary>
        public delegate string FormatTotalHandler(string id, double value, int columnIndex);
        /// <summary>A row whose item left the grid (its RowState id).</summary>
        public delegate void ItemRemovedHandler(string id);

        // the handlers behind the events (added and removed lock-free in GroupedDataGridView.cs)
        private GroupToggledHandler Expanded;
        private GroupToggledHandler Collapsed;
        private SwapRowsHandler SwapRows;
        private new NewRowRequestedHandler NewRowNeeded;
        private DeleteRowHandler DeleteRowNeed;
        private CellButtonClickHandler CellButtonClick;
        private CellLinkClickHandler CellLinkClick;
        private CellCheckBoxClickHandler CellCheckBoxClick;
        private CellNumericChangedHandler CellNumericupDownValueChanged;
        private CellComboChangedHandler CellComboSelectedindexChanged;
        private FormatTotalHandler NeedFormatTotal;
        private ItemRemovedHandler OnRemoveEscapedItem;
        private MouseEventHandler MouseDragDrop;

        // the state of the mouse, of editing and of redraw suspension
        private int dragRowIndex;
        private int dragColumnIndex;
        private int mouseDownColumn;
        private int hoverState;
        private int newRowColumn;
        private bool cellDragMode;
        private Rectangle editHoverRect;
        private Rectangle filterArea;
        private Rectangle triggerArea;
        private bool redrawSuspended;
        private bool suspendEnabled;
        private bool wasVisible;
        private ScrollBars savedScrollBars;
        private bool clearing;

        // the grid's options
        private bool trackSortChanges;
        private bool sortDisabled;
        private bool groupSingleRows;
        private bool totalRowSelectable;
        private bool showUserStatus;
        private bool showTopGroupTotals;
        private bool showGroupTotalsText;
        private bool columnWeightsLocked;
        private string emptyText;
        private string emptySpaceHint;
        private Image watermark;
        private Image infoIcon;

        // printing
        private string printTitle;
        private int printTableIndex;
        private int printRowHeight;
        private int printHeaderHeight;
        private Image printHeaderImage;

        // the icons every grid draws (loaded once)
        private static Image onlineIcon;
        private static Image offlineIcon;
        private static Image filterIcon;
        private static Image filterComboIcon;
        private static Image groupOrderDownIcon;
        private static Image groupOrderUpIcon;
        private static Image headerOrderDownIcon;
        private static Image headerOrderUpIcon;
    }
}
