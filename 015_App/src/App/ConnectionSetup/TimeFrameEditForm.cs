/*
 * Implements a pop-up window that lets the user pick a time frame for an instrument and keep a
 * favorites list of time frames. At most one window is open at a time: the static instance field
 * blocks new windows until OnClosed clears it. The left side shows the favorites in a QuickTable,
 * and the right side hosts a TimeFramePropertiesPanel whose value is read when Apply or Add to
 * favorites is pressed. Choices go back to the caller through two callbacks. The selection
 * callback fires on Apply, on a row click or when the last row is removed. The list callback
 * always fires in OnClosed with the rows in table order.
 */
#region Using.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Actions;
using BrokerModels;
using Forms2;
using GridCellEditors;
#endregion

namespace App.ConnectionSetup
{
    using GridRow = QuickTableControls.TableRow;
    using QuickTable = QuickTableControls.QuickTable;
    using TimeFrameInfo = Charting3.TimeFrameInfo;
    using TimeFramePropertiesPanel = Screens.TimeFramePropertiesPanel;
    public partial class TimeFrameEditForm : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm
    {
        #region Fields.

        private ButtonPainter removeButtonPainter;

        private bool isEditMode;

        private bool favoritesAllowed;

        /// <summary>
        /// The one open window; ShowAtLocation and ShowCenteredOn do nothing while this is set, and
        /// OnClosed sets it back to null.
        /// </summary>
        private static TimeFrameEditForm instance;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel separatorPanel;

        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton editModeButton;

        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton applyButton;

        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton addToFavoritesButton;

        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel listOfFavoritesLabel;

        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel editModeLabel;

        /// <summary>
        /// The setter recomputes the form width. With left padding 1, left panel 158 and separator
        /// 1, edit mode gives 1 + 158 + 1 + 238 (0xEE) = 398 and view mode gives 160. The same 0xEE
        /// is used as the properties panel width.
        /// </summary>
        private bool IsEditMode { get => isEditMode; set { isEditMode = value; Width = Padding.Left + leftPanel.Width + separatorPanel.Width + (isEditMode ? 0xEE : 0); propertiesPanel.Visible = isEditMode; propertiesPanel.Width = 0xEE; } }

        #endregion

        private TimeFrameEditForm(bool allowFavorites, IInstrument instrument, Action<List<TimeFrameInfo>> savedListChanged, Action<TimeFrameInfo> selectedTFChanged, List<TimeFrameInfo> savedTFInfoItems)
        {
            // The first assignment is replaced at once by the caller's value.
            favoritesAllowed = true;
            favoritesAllowed = allowFavorites;
            InitializeComponent();
            HasCaption = false;
            isDrawCaptionSeparator = false;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            SetPadding(new System.Windows.Forms.Padding(1));
            onSavedListChanged = savedListChanged;
            onSelectedTimeFrameChanged = selectedTFChanged;
            // The table and removeButtonPainter must exist before ApplyLocalizedTexts,
            // ThemeChanged and FillFavoritesTable, because all three use them without null checks.
            InitializeFavoritesTable();
            ApplyLocalizedTexts();
            ThemeChanged();
            timeFramePropertiesPanel.LoadInstrumentPeriods(instrument);
            var isMarketList = instrument?.InstrType == InstrumentTypeEnum.MARKET_LIST;
            timeFramePropertiesPanel.SetMultiInstrumentMode(isMarketList);
            // savedTFInfoItems must not be null, because its Count is read here and in the loop
            // below.
            FillFavoritesTable(savedTFInfoItems);
            initialItems = new List<TimeFrameInfo>();
            for (var i = 0; i < savedTFInfoItems.Count; i++)
            {
                // Keeps a clone of each passed item, taken when the window opens.
                initialItems.Add(savedTFInfoItems[i].Clone() as TimeFrameInfo);
            }
            timeFramePropertiesPanel.ValidStateChanged += new System.Action<bool>(OnPropertiesValidityChanged);

            // Goes through the property so the width and the properties panel match view mode
            // before the window is shown.
            IsEditMode = false;
            StartPosition = FormStartPosition.Manual;

            if (!allowFavorites)
            {
                // Without favorites only the properties side is shown. The panel starts from the
                // first saved item, or from null when the list is empty.
                leftPanel.Visible = separatorPanel.Visible = editModeHeaderPanel.Visible = addToFavoritesButton.Visible = false;
                Width = Padding.Left + 0xEE;
                timeFramePropertiesPanel.arxn = savedTFInfoItems.FirstOrDefault();
                propertiesPanel.Visible = true;
            }
        }

        #region Methods.

        private void OnPropertiesValidityChanged(bool state)
        {
            // Both buttons share the same enabled state. When the settings are invalid they show
            // the same "incorrect settings" tooltip.
            this.applyButton.SetEnabilityByIsAllowed(state, state ? global::Charting.Localization2.Translate("TimeFrameEditScreen.Apply.Tooltip") : global::Charting.Localization2.Translate("chart.timeframeselector.marketProfile.IncorrectSettings"));
            this.addToFavoritesButton.SetEnabilityByIsAllowed(state, state ? global::Charting.Localization2.Translate("TimeFrameEditScreen.Apply.Tooltip") : global::Charting.Localization2.Translate("chart.timeframeselector.marketProfile.IncorrectSettings"));
        }

        public static void ShowAtLocation(bool allowFavorites, IInstrument instrument, Action<List<TimeFrameInfo>> savedListChanged, Action<TimeFrameInfo> selectedTFChanged, List<TimeFrameInfo> savedTFInfoItems, Point location, System.Windows.Forms.Form parent)
        {
            // A second call while a window is open is ignored, including its callbacks and items.
            if (instance == null)
            {
                instance = new TimeFrameEditForm(allowFavorites, instrument, savedListChanged, selectedTFChanged, savedTFInfoItems);
                instance.Location = location;
                instance.Show(parent);
            }
        }

        public static void ShowCenteredOn(bool allowFavorites, IInstrument instrument, Action<List<TimeFrameInfo>> savedListChanged, Action<TimeFrameInfo> selectedTFChanged, List<TimeFrameInfo> savedTFInfoItems, System.Windows.Forms.Form parent)
        {
            if (instance == null)
            {
                instance = new TimeFrameEditForm(allowFavorites, instrument, savedListChanged, selectedTFChanged, savedTFInfoItems);
                // When parent has a parent of its own, its Bounds are in that parent's client
                // coordinates and are converted to screen coordinates first.
                var rect = parent.Parent != null
                               ? parent.Parent.RectangleToScreen(parent.Bounds)
                               : parent.Bounds;
                // Centers the window on the parent. For example, rect X 100 and width 800 with a
                // 160-wide window gives X = 100 + 400 - 80 = 420.
                var location = new Point(rect.X + ((rect.Width / 2) - (instance.Width / 2)),
                                        rect.Y + ((rect.Height / 2) - (instance.Height / 2)));
                instance.Location = location;
                instance.Show(parent);
            }
        }

        private void InitializeFavoritesTable()
        {
            removeButtonPainter = new ButtonPainter("common_icons.16x16_remove_table_row_default.png", "common_icons.16x16_remove_table_row_hover.png");
            removeButtonPainter.isPersistent = true;
            // This handler is removed again in OnClosed.
            removeButtonPainter.AdditionClicked += this.OnRemoveRowClicked;

            this.favoritesTable = new QuickTable();
            this.favoritesTable.qwv = GridAlignment.Stretch;
            // The table is bound with a row built from a null time frame, ahead of any real rows.
            this.favoritesTable.BindTable(new TimeFrameRow(null, AppContext.Instance.GetSettings()), null);
            this.favoritesTable.rde = true;
            this.favoritesTable.qwl = false;
            this.favoritesTable.qwj = false;
            this.favoritesTable.HeaderVisible = false;
            this.favoritesTable.ram = true;
            this.favoritesTable.rbf = false;
            this.favoritesTable.arqe = GridFlags.None;
            this.favoritesTable.Size = this.tablePanel.Size;
            this.favoritesTable.Dock = System.Windows.Forms.DockStyle.Fill;
            // Column 0 draws the remove icon, whose click is routed to OnRemoveRowClicked.
            this.favoritesTable.columns[0].rta = removeButtonPainter;
            this.favoritesTable.Click += this.FavoritesTable_Click;

            this.tablePanel.Controls.Add(this.favoritesTable);
        }

        private void OnRemoveRowClicked(GridRow row, Rectangle additionalActionRect)
        {
            if (row != null && row.Item != null)
            {
                this.favoritesTable.RemoveRow(row.Item.ItemId);
                // The table is never left empty. Removing the last row inserts a default time
                // frame, reports it as the selection and closes the window, so OnClosed reports a
                // list holding only that row.
                if (this.favoritesTable.Rows.Count == 0)
                {
                    var tf = new TimeFrameInfo(5, -1, ChartDataType.Default, string.Empty);
                    this.favoritesTable.GetOrCreateRow(new TimeFrameRow(tf, null));
                    this.onSelectedTimeFrameChanged?.Invoke(tf);
                    this.Close();
                }

                this.favoritesTable.UpdateAllItems(true);
            }
        }

        private void ApplyButton_Click(object sender, System.EventArgs e)
        {
            this.onSelectedTimeFrameChanged?.Invoke(this.timeFramePropertiesPanel.arxn);
            this.Close();
        }

        private void AddToFavoritesButton_Click(object sender, System.EventArgs e)
        {
            var timeFrameInfoItem = this.timeFramePropertiesPanel.arxn;

            var addNew = true;
            // A linear scan with TimeFrameInfo.AreEqual keeps duplicates out of the favorites.
            for (var i = 0; i < this.favoritesTable.Rows.Count; i++)
            {
                var item = this.favoritesTable.Rows[i].Item as TimeFrameRow;
                if (item != null && TimeFrameInfo.AreEqual(item.atvk, timeFrameInfoItem))
                {
                    addNew = false;
                    break;
                }
            }

            if (addNew)
            {
                // Unlike rows from FillFavoritesTable, this row gets null settings and no akve
                // value.
                this.favoritesTable.GetOrCreateRow(new TimeFrameRow(this.timeFramePropertiesPanel.arxn, null));
            }
        }

        private void EditModeButton_Click(object sender, System.EventArgs e)
        {
            this.IsEditMode = !this.IsEditMode;
        }

        private void FavoritesTable_Click(object sender, EventArgs e)
        {
            // Only acts when a row is selected and arrl equals GridSortOrder.Service. In that case
            // the window closes even if the row is not a TimeFrameRow.
            if (this.favoritesTable.SelectedRows.Count > 0 && this.favoritesTable.arrl == GridSortOrder.Service)
            {
                var rowData = this.favoritesTable.SelectedRows[0] as TimeFrameRow;
                if (rowData != null)
                {
                    this.onSelectedTimeFrameChanged?.Invoke(rowData.atvk);
                }

                this.Close();
            }
        }

        private void FillFavoritesTable(List<TimeFrameInfo> savedTFInfoItems)
        {
            // Clears the table first, so refilling does not add rows on top of the old ones.
            this.favoritesTable.ResetRows();
            for (var i = 0; i < savedTFInfoItems.Count; i++)
            {
                var rowData = new TimeFrameRow(savedTFInfoItems[i], AppContext.Instance.GetSettings())
                {
                    akve = this.timeFramePropertiesPanel.uuj(savedTFInfoItems[i]),
                };
                this.favoritesTable.GetOrCreateRow(rowData);
            }
        }

        private void OnPropertiesHeightChanged(int newHeight)
        {
            // Only the layout without favorites follows the properties panel's height. For
            // example, newHeight 285 plus the 40-high buttons panel gives 325.
            if (!this.favoritesAllowed)
            {
                this.Height = this.propertiesButtonsPanel.Height + newHeight;
            }
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            // Losing focus closes the window, except while SessionState.oqq is set.
            if (instance != null && SessionState.oqq == null)
            {
                this.Close();
            }

            base.OnDeactivate(e);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            if (this.onSavedListChanged != null)
            {
                // Rows that are not TimeFrameRow are skipped, and the order of the table rows is
                // kept.
                var list = new List<TimeFrameInfo>();
                for (var i = 0; i < this.favoritesTable.Rows.Count; i++)
                {
                    if (this.favoritesTable.Rows[i].Item is TimeFrameRow rowData)
                    {
                        list.Add(rowData.atvk);
                    }
                }

                // This runs on every close, including Apply and row selection, so the caller
                // always gets the final favorites list.
                this.onSavedListChanged(list);
            }

            this.removeButtonPainter.AdditionClicked -= this.OnRemoveRowClicked;
            this.timeFramePropertiesPanel.RecalculatePanelHeight -= new System.Action<int>(this.OnPropertiesHeightChanged);
            base.OnClosed(e);
            // Cleared last, after the callbacks and base.OnClosed, so a later Show call can create
            // a fresh window.
            instance = null;
        }

        /// <summary>
        /// The tooltips set here for the two property buttons are replaced by
        /// OnPropertiesValidityChanged whenever the validity state changes.
        /// </summary>
        public void ApplyLocalizedTexts()
        {
            this.Text = global::Charting.Localization2.Translate("screen.AggregationSettings");
            this.timeFramePropertiesPanel.LocalizeControls();
            this.applyButton.Text = global::Charting.Localization2.Translate("TimeFrameEditScreen.Apply");
            this.applyButton.Tooltip = global::Charting.Localization2.Translate("TimeFrameEditScreen.Apply.Tooltip");
            this.addToFavoritesButton.Text = global::Charting.Localization2.Translate("TimeFrameEditScreen.AddToFavorites");
            this.addToFavoritesButton.Tooltip = global::Charting.Localization2.Translate("TimeFrameEditScreen.AddToFavorites.Tooltip");
            this.editModeButton.Text = global::Charting.Localization2.Translate("TimeFrameEditScreen.Edit");
            this.editModeButton.Tooltip = global::Charting.Localization2.Translate("TimeFrameEditScreen.Edit.Tooltip");
            this.editModeLabel.Text = global::Charting.Localization2.Translate("TimeFrameEditScreen.EditMode");
            this.listOfFavoritesLabel.Text = global::Charting.Localization2.Translate("TimeFrameEditScreen.ListOfFavorites");
            this.removeButtonPainter.ToolTipText = global::Charting.Localization2.Translate("TimeFrameEditScreen.Remove.Tooltip");
        }

        public override void ThemeChanged()
        {
            // The base theme is applied first, then the colors below override it. favoritesTable
            // and removeButtonPainter must already exist here.
            base.ThemeChanged();
            timeFramePropertiesPanel.ApplyTheme();
            var themeColors = ThemeManager.Current().ActiveTheme.Colors;
            favoritesTable.BackColor = favoritesTable.arqn = tableButtonPanel.BackColor = leftPanel.BackColor = propertiesPanel.BackColor = themeColors.ContentBackGroundColor;
            favoritesTable.arqo = themeColors.TimeFrameEditForm_TableRow_BackgroudDefaultColor;
            removeButtonPainter.FillColor = themeColors.TimeFrameEditForm_TableRow_BackgroudHoverColor;
            removeButtonPainter.HoverFillColor = themeColors.TimeFrameEditForm_TableRow_ForegroundHoverColor;
            editModeHeaderPanel.BackColor = listOfFavoritesHeaderPanel.BackColor = themeColors.TimeFrameEditForm_TableHeaderBackColor;
            editModeLabel.CustomForeColor = listOfFavoritesLabel.CustomForeColor = themeColors.TimeFrameEditForm_TableHeaderForeColor;
            separatorPanel.BackColor = themeColors.TimeFrameEditForm_SeparatorColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// WinForms docks controls from the last added to the first. So leftPanel (158 wide) docks
        /// left first, then the 1-pixel separator, and propertiesPanel fills the rest. For this
        /// reason the Fill panel is added before the Left panels in mainPanel and in each
        /// sub-panel. The RecalculatePanelHeight handler attached here is removed in OnClosed.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainPanel = new AdvancedControls.AdvancedPanel();
            this.propertiesPanel = new AdvancedControls.AdvancedPanel();
            this.timeFramePropertiesPanel = new TimeFramePropertiesPanel();
            this.editModeHeaderPanel = new AdvancedControls.AdvancedPanel();
            this.editModeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.propertiesButtonsPanel = new AdvancedControls.AdvancedPanel();
            this.applyButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.addToFavoritesButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.separatorPanel = new System.Windows.Forms.Panel();
            this.leftPanel = new AdvancedControls.AdvancedPanel();
            this.tablePanel = new AdvancedControls.AdvancedPanel();
            this.tableButtonPanel = new AdvancedControls.AdvancedPanel();
            this.editModeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.listOfFavoritesHeaderPanel = new AdvancedControls.AdvancedPanel();
            this.listOfFavoritesLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.mainPanel.SuspendLayout();
            this.propertiesPanel.SuspendLayout();
            this.editModeHeaderPanel.SuspendLayout();
            this.propertiesButtonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.applyButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.addToFavoritesButton)).BeginInit();
            this.leftPanel.SuspendLayout();
            this.tableButtonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editModeButton)).BeginInit();
            this.listOfFavoritesHeaderPanel.SuspendLayout();
            this.SuspendLayout();

            this.mainPanel.Controls.Add(this.propertiesPanel);
            this.mainPanel.Controls.Add(this.separatorPanel);
            this.mainPanel.Controls.Add(this.leftPanel);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(386, 350);
            this.mainPanel.TabIndex = 1;

            this.propertiesPanel.Controls.Add(this.timeFramePropertiesPanel);
            this.propertiesPanel.Controls.Add(this.editModeHeaderPanel);
            this.propertiesPanel.Controls.Add(this.propertiesButtonsPanel);
            this.propertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertiesPanel.Location = new System.Drawing.Point(163, 0);
            this.propertiesPanel.Name = "propertiesPanel";
            this.propertiesPanel.Size = new System.Drawing.Size(223, 350);
            this.propertiesPanel.TabIndex = 2;

            this.timeFramePropertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeFramePropertiesPanel.Location = new System.Drawing.Point(0, 25);
            this.timeFramePropertiesPanel.Name = "timeFramePropertiesPanel";
            this.timeFramePropertiesPanel.Size = new System.Drawing.Size(223, 285);
            this.timeFramePropertiesPanel.TabIndex = 2;
            this.timeFramePropertiesPanel.Text = "TimeFramePopupForm";
            this.timeFramePropertiesPanel.RecalculatePanelHeight += new System.Action<int>(this.OnPropertiesHeightChanged);

            this.editModeHeaderPanel.Controls.Add(this.editModeLabel);
            this.editModeHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.editModeHeaderPanel.Location = new System.Drawing.Point(0, 0);
            this.editModeHeaderPanel.Name = "editModeHeaderPanel";
            this.editModeHeaderPanel.Size = new System.Drawing.Size(223, 25);
            this.editModeHeaderPanel.TabIndex = 1;

            this.editModeLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.editModeLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.editModeLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.editModeLabel.Location = new System.Drawing.Point(7, 0);
            this.editModeLabel.Name = "editModeLabel";
            this.editModeLabel.ShowToolTip = false;
            this.editModeLabel.Size = new System.Drawing.Size(216, 25);
            this.editModeLabel.TabIndex = 0;
            this.editModeLabel.Text = "advancedLabel1";
            this.editModeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.editModeLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.editModeLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;

            this.propertiesButtonsPanel.Controls.Add(this.applyButton);
            this.propertiesButtonsPanel.Controls.Add(this.addToFavoritesButton);
            this.propertiesButtonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.propertiesButtonsPanel.Location = new System.Drawing.Point(0, 310);
            this.propertiesButtonsPanel.Name = "propertiesButtonsPanel";
            this.propertiesButtonsPanel.Padding = new System.Windows.Forms.Padding(7);
            this.propertiesButtonsPanel.Size = new System.Drawing.Size(223, 40);
            this.propertiesButtonsPanel.TabIndex = 0;

            this.applyButton.Checked = false;
            this.applyButton.CustomBorderPen = null;
            this.applyButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.applyButton.Group = null;
            this.applyButton.Image = null;
            this.applyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.applyButton.ImageCheked = null;
            this.applyButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.applyButton.Location = new System.Drawing.Point(145, 7);
            this.applyButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.applyButton.Name = "applyButton";
            this.applyButton.NotAllowedReasonMainButtons = null;
            this.applyButton.Size = new System.Drawing.Size(85, 26);
            this.applyButton.TabIndex = 1;
            this.applyButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.applyButton.Text = "advancedButton2";
            this.applyButton.ToolStripItemGroupIndex = -1;
            this.applyButton.ToolStripItemText = "advancedButton2";
            this.applyButton.Tooltip = null;
            this.applyButton.TooltipDirection = AdvancedControls.TooltipPlacement.Below;
            this.applyButton.TooltipSubButton = null;
            this.applyButton.Click += this.ApplyButton_Click;

            this.addToFavoritesButton.Checked = false;
            this.addToFavoritesButton.CustomBorderPen = null;
            this.addToFavoritesButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.addToFavoritesButton.Group = null;
            this.addToFavoritesButton.Image = null;
            this.addToFavoritesButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addToFavoritesButton.ImageCheked = null;
            this.addToFavoritesButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.addToFavoritesButton.Location = new System.Drawing.Point(6, 7);
            this.addToFavoritesButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.addToFavoritesButton.Name = "addToFavoritesButton";
            this.addToFavoritesButton.NotAllowedReasonMainButtons = null;
            this.addToFavoritesButton.Size = new System.Drawing.Size(132, 26);
            this.addToFavoritesButton.TabIndex = 0;
            this.addToFavoritesButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.addToFavoritesButton.Text = "advancedButton1";
            this.addToFavoritesButton.ToolStripItemGroupIndex = -1;
            this.addToFavoritesButton.ToolStripItemText = "advancedButton1";
            this.addToFavoritesButton.Tooltip = null;
            this.addToFavoritesButton.TooltipDirection = AdvancedControls.TooltipPlacement.Below;
            this.addToFavoritesButton.TooltipSubButton = null;
            this.addToFavoritesButton.Click += this.AddToFavoritesButton_Click;

            this.separatorPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.separatorPanel.Location = new System.Drawing.Point(158, 0);
            this.separatorPanel.Name = "separatorPanel";
            this.separatorPanel.Size = new System.Drawing.Size(1, 350);
            this.separatorPanel.TabIndex = 1;

            this.leftPanel.Controls.Add(this.tablePanel);
            this.leftPanel.Controls.Add(this.tableButtonPanel);
            this.leftPanel.Controls.Add(this.listOfFavoritesHeaderPanel);
            this.leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftPanel.Location = new System.Drawing.Point(0, 0);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.Size = new System.Drawing.Size(158, 350);
            this.leftPanel.TabIndex = 0;

            this.tablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanel.Location = new System.Drawing.Point(0, 25);
            this.tablePanel.Name = "tablePanel";
            this.tablePanel.Size = new System.Drawing.Size(158, 285);
            this.tablePanel.TabIndex = 1;

            this.tableButtonPanel.Controls.Add(this.editModeButton);
            this.tableButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableButtonPanel.Location = new System.Drawing.Point(0, 310);
            this.tableButtonPanel.Name = "tableButtonPanel";
            this.tableButtonPanel.Padding = new System.Windows.Forms.Padding(7);
            this.tableButtonPanel.Size = new System.Drawing.Size(158, 40);
            this.tableButtonPanel.TabIndex = 0;

            this.editModeButton.Checked = false;
            this.editModeButton.CustomBorderPen = null;
            this.editModeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.editModeButton.Group = null;
            this.editModeButton.Image = null;
            this.editModeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.editModeButton.ImageCheked = null;
            this.editModeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.editModeButton.Location = new System.Drawing.Point(7, 7);
            this.editModeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.editModeButton.Name = "editModeButton";
            this.editModeButton.NotAllowedReasonMainButtons = null;
            this.editModeButton.Size = new System.Drawing.Size(144, 26);
            this.editModeButton.TabIndex = 0;
            this.editModeButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.editModeButton.Text = "editModeButton";
            this.editModeButton.ToolStripItemGroupIndex = -1;
            this.editModeButton.ToolStripItemText = "editModeButton";
            this.editModeButton.Tooltip = null;
            this.editModeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Below;
            this.editModeButton.TooltipSubButton = null;
            this.editModeButton.Click += this.EditModeButton_Click;

            this.listOfFavoritesHeaderPanel.Controls.Add(this.listOfFavoritesLabel);
            this.listOfFavoritesHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.listOfFavoritesHeaderPanel.Location = new System.Drawing.Point(0, 0);
            this.listOfFavoritesHeaderPanel.Name = "listOfFavoritesHeaderPanel";
            this.listOfFavoritesHeaderPanel.Size = new System.Drawing.Size(158, 25);
            this.listOfFavoritesHeaderPanel.TabIndex = 0;

            this.listOfFavoritesLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.listOfFavoritesLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.listOfFavoritesLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.listOfFavoritesLabel.Location = new System.Drawing.Point(7, 0);
            this.listOfFavoritesLabel.Name = "listOfFavoritesLabel";
            this.listOfFavoritesLabel.Size = new System.Drawing.Size(151, 25);
            this.listOfFavoritesLabel.TabIndex = 0;
            this.listOfFavoritesLabel.Text = "advancedLabel1";
            this.listOfFavoritesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.listOfFavoritesLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.listOfFavoritesLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;

            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 350);
            this.Controls.Add(this.mainPanel);
            this.Name = "TimeFrameEditForm";
            this.Text = "TimeFrameEditForm";

            this.mainPanel.ResumeLayout(false);
            this.propertiesPanel.ResumeLayout(false);
            this.editModeHeaderPanel.ResumeLayout(false);
            this.propertiesButtonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.applyButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.addToFavoritesButton)).EndInit();
            this.leftPanel.ResumeLayout(false);
            this.tableButtonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.editModeButton)).EndInit();
            this.listOfFavoritesHeaderPanel.ResumeLayout(false);

            this.ResumeLayout(false);
        }

        #endregion
    }
}
