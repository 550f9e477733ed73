/*
 * Shows a header strip with an add button and a caption above a QuickTable grid whose rows come
 * from an ItemProvider. The constructor binds and configures the grid, then builds a row for each
 * item the provider already has, and finally applies the theme and the localized text. Each row
 * gets per-column styles from the provider, and then ItemAddedEvent is raised. Button clicks and
 * edits in the grid go to the provider first, which decides whether the row is removed or
 * refilled. They are then re-raised to outside subscribers with this control as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Accounts;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTableControls;

namespace AccountSelection
{
    /// <summary>
    /// GUI component representing a quick table.
    /// </summary>
    [Controls2.ScreenName("QuickTableControl")]
    public class QuickTableControl
        : UserControl, Resources.IThemeable, ILocalizable, CellBase
    {
        #region Private members
        /// <summary>
        /// Guid instance.
        /// </summary>
        private string guid;

        /// <summary>
        /// Grid instance.
        /// </summary>
        private QuickTable table;

        /// <summary>
        /// Data instance.
        /// </summary>
        private ItemProvider data = null;
        #endregion

        #region Events and delegates
        /// <summary>
        /// Event for dynamic adding of new items.
        /// </summary>
        public event Action<object, ITableItem> ItemAddedEvent;

        /// <summary>
        /// Event raised after an item is edited.
        /// </summary>
        public event QuickTable.AfterEditHandler AfterEditItemEvent;

        /// <summary>
        /// Event for button click.
        /// </summary>
        public event Action<object, ITableItem, int> AfterButtonItemEvent;

        /// <summary>
        /// Gets the unique id of this control.
        /// </summary>
        public string Guid
        {
            get { return guid; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public QuickTableControl(ItemProvider data)
        {
            // Assigned once per instance and only read through the Guid property.
            guid = GuidFactory.NewGuid();

            // Must run first, because panelTable, buttonAdd and labelHeader are created here and
            // used below; before this call they are null.
            InitializeComponent();

            this.data = data;

            table = new QuickTable();
            // Binds the grid to an item the provider creates with true (the Add button passes
            // false). This happens before HookUpItems asks the grid for rows.
            table.BindTable(this.data.CreateItem(true), null);
            table.AllowSorting = false;
            table.AllowColumnReorder = false;
            table.HeaderVisible = false; // Hide native header.
            table.AutoSizeRows = true;
            table.StretchLastColumn = true;
            table.ShowGridLines = false;
            table.DisplayMode = TableSelectionMode.FullRow;
            table.Dock = DockStyle.Fill;
            table.AfterButtonItem += OnAfterButtonItem;
            table.AfterEditItem += OnAfterEditItem;

            // The grid only becomes visible once it is added to panelTable, which carries a
            // 5-pixel top padding below the header strip.
            panelTable.Controls.Add(table);

            HookUpItems();

            ThemeChanged();
            // Reads data.HeaderKey, so this depends on data having been assigned above.
            Localize();
        }
        #endregion

        #region Item management
        /// <summary>
        /// Hooks up all items.
        /// </summary>
        private void HookUpItems()
        {
            foreach (ITableItem item in data.GetItems())
                HookUpItem(item);
        }

        /// <summary>
        /// Hooks up specific item.
        /// </summary>
        /// <param name="item">The item to hook up</param>
        private void HookUpItem(ITableItem item)
        {
            // Returns the existing row for the item or adds a new one, so hooking up an item twice
            // reuses its row.
            TableRow row = table.GetOrCreateRow(item);

            // For example, if the provider returns a style only for column 1, only cell 1 is
            // restyled and made non-editable; cells whose style is null keep their defaults.
            for (int i = 0; i < row.Cells.Count; i++)
            {
                CellStyle columnStyle = data.GetColumnStyle(i);
                if (columnStyle != null)
                {
                    row.Cells[i, true].Style = columnStyle;
                    row.Cells[i, true].IsEnabled = false;
                }
            }

            // Notify the business logic
            ItemAddedEvent?.Invoke(this, item);
        }

        /// <summary>
        /// Item button is clicked.
        /// </summary>
        private void OnAfterButtonItem(ITableItem item, int index)
        {
            // A true result removes the row, looked up by item.ItemId. AfterButtonItemEvent is
            // raised in both cases, after any removal, so subscribers may find the row already
            // gone.
            if (data.HandleButton(item, index))
            {
                // Item is to be removed from the grid
                table.RemoveRow(item.ItemId);
            }

            // Notify the business logic
            AfterButtonItemEvent?.Invoke(this, item, index);
        }

        /// <summary>
        /// Item is edited.
        /// </summary>
        private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            // A true result refreshes the row's cells from the item. Items that are not a
            // TableItemBase skip the refresh without error. AfterEditItemEvent is raised either
            // way.
            if (data.HandleEdit(sender, item, index, value, comboIndex))
            {
                // Cells need to be re-filled; notify the grid
                (item as TableItemBase)?.Row.RefreshColumns(item);
            }

            // Notify the business logic
            AfterEditItemEvent?.Invoke(this, item, index, value, comboIndex);
        }
        #endregion

        #region UI events
        /// <summary>
        /// Add button is clicked.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            // Goes through HookUpItem, so a new item gets the same column styling and
            // ItemAddedEvent as the initial items.
            HookUpItem(data.CreateItem(false));
        }
        #endregion

        #region Visual aspect
        /// <summary>
        /// Theme changed.
        /// </summary>
        public void ThemeChanged()
        {
            // Reapplies the grid theme and reloads the add icon from the current theme colors, so
            // this can be called again whenever the theme changes.
            table?.ThemeChanged();

            // Set button images
            buttonAdd.Image = AppContext2.Instance.ThemeColors
                .GetBitmap("common_icons.16x16_icon_add.png", false);
        }
        #endregion

        #region Localization
        /// <summary>
        /// Loads localized strings.
        /// </summary>
        public void Localize()
        {
            table?.Localize();

            // Set header text
            labelHeader.Text = Charting.Localization2.Translate(data.HeaderKey);
        }
        #endregion

        #region UI implementation
        /// <summary>
        /// Clean-up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes only the designer container. The grid and panels are child controls, so
            // base.Dispose disposes them through the Controls collection.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Automatically generated code by Windows Forms Designer
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelTop = new System.Windows.Forms.Panel();
            this.labelHeader = new AdvancedLabel();
            this.buttonAdd = new AdvancedButton();
            this.panelTable = new System.Windows.Forms.Panel();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonAdd)).BeginInit();
            this.SuspendLayout();
            this.panelTop.Controls.Add(this.labelHeader);
            this.panelTop.Controls.Add(this.buttonAdd);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(482, 21);
            this.panelTop.TabIndex = 0;
            this.labelHeader.CustomBackColor = System.Drawing.Color.Empty;
            this.labelHeader.CustomForeColor = System.Drawing.Color.Empty;
            this.labelHeader.CustomShadowColor = System.Drawing.Color.Empty;
            this.labelHeader.Dock = DockStyle.Fill;
            this.labelHeader.Location = new System.Drawing.Point(45, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.ShowToolTip = false;
            this.labelHeader.Size = new System.Drawing.Size(437, 21);
            this.labelHeader.TabIndex = 1;
            this.labelHeader.Text = "Header";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelHeader.TextAlignment = System.Drawing.StringAlignment.Center;
            this.labelHeader.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.buttonAdd.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonAdd.Checked = false;
            this.buttonAdd.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonAdd.Dock = DockStyle.Left;
            this.buttonAdd.Group = null;
            this.buttonAdd.Image = null;
            this.buttonAdd.ImageCheked = null;
            this.buttonAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonAdd.Location = new Point(0, 0);
            this.buttonAdd.MinimumDropDownSize = new Size(0, 0);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(21, 21);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Style = AdvancedButtonStyle.Standard;
            this.buttonAdd.Tooltip = null;
            this.buttonAdd.TooltipSubButton = null;
            this.buttonAdd.Click += new System.EventHandler(this.OnAddButtonClick);
            this.panelTable.Dock = DockStyle.Fill;
            this.panelTable.Location = new Point(0, 21);
            this.panelTable.Name = "panelTable";
            this.panelTable.Padding = new Padding(0, 5, 0, 0);
            this.panelTable.Size = new Size(482, 129);
            this.panelTable.TabIndex = 1;
            this.Controls.Add(this.panelTable);
            this.Controls.Add(this.panelTop);
            this.Name = "QuickTableControl";
            this.Size = new Size(482, 150);
            this.panelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.buttonAdd)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Private member fields
        /// <summary>
        /// Created in InitializeComponent and null until it runs.
        /// </summary>
        private System.Windows.Forms.Panel panelTop;
        private AdvancedLabel labelHeader;
        private AdvancedButton buttonAdd;
        private System.Windows.Forms.Panel panelTable;
        #endregion
        #endregion
    }
}
