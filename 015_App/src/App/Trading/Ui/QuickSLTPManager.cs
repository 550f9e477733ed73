/*
 * Keeps a shared list of quick stop-loss and take-profit offsets, builds context-menu items from
 * it and edits it in a single dialog. The static SLHotList is the saved list: LoadSettings parses
 * it from a stored string, SettingsItems writes it back, GetQuickSLTPMenu turns it into items, and
 * OnChangeSLTPClickHandler copies it into ActiveList, which OK copies back. A menu click reaches
 * ChangeSLTP, which hands the item to the callback PopulateMenu stored and then clears it. Items
 * are sorted by type, then value, and read as halves: stop-loss first, take-profit second.
 */
namespace App.Trading.Ui {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using System.Drawing;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using GridCellEditors;
    using App.Grid;
    using Themes;
    using GridRow = QuickTableControls.TableRow;
    using QuickTable = QuickTableControls.QuickTable;
    using GridItem = ITableItem2.ITableItem;
    using GridStyles = QuickTableControls;
    using GridAlignment = AccountSelection.ColumnAlignment;


    //	QuickSltpManagerForm class
    //
    public partial class QuickSltpManagerForm : AdvancedForm
    {
        #region Variables
        private static QuickSltpManagerForm OurInstance;
        /// <summary>
        /// These three items are shared by every menu that PopulateMenu fills; their handlers and
        /// the remove tags are set once in the static constructor.
        /// </summary>
        private static ToolStripMenuItem menu_NoStop = new ToolStripMenuItem();
        private static ToolStripMenuItem menu_NoTarget = new ToolStripMenuItem();
        private static ToolStripMenuItem menu_Customize = new ToolStripMenuItem();
        /// <summary>
        /// Stored format: each type's prefix, then each value followed by ';', with '|' between the
        /// two types; the defaults hold eight values for each type.
        /// </summary>
        private static string DefaultHotItems = "SL:5;10;15;20;25;50;75;100;" + SLTPSeperator + "TP:5;10;15;20;25;50;75;100;";
        /// <summary>
        /// Last loaded or last serialized form of SLHotList; LoadSettings and SettingsItems both
        /// overwrite it.
        /// </summary>
        private static string HotItems;
        private const string HotItemsPropertyName = "QuickSLTPManager.SLTPItems";
        private const string SLString = "SL:";
        private const string TPString = "TP:";
        private const char SLTPSeperator = '|';
        private const char ValueSeperator = ';';
        private static string TPOrderString;
        private static string SLOrderString;
        /// <summary>
        /// Code that splits this list in halves expects equal numbers of stop-loss and take-profit
        /// items.
        /// </summary>
        private static List<SltpItem> SLHotList = new List<SltpItem>();
        private System.ComponentModel.IContainer components;
        private AdvancedButton btnReset;
        private AdvancedButton btnOK;
        private AdvancedButton btnCancel;
        #endregion



        /// <summary>
        /// Working copy shown in the grid; it is dropped unless OK copies it into SLHotList.
        /// </summary>
        private List<SltpItem> ActiveList = new List<SltpItem>();



        #region Constructors
        /// <summary>
        /// A closed and disposed form is replaced by a new one, so callers get a live window, but
        /// the new one starts with an empty ActiveList.
        /// </summary>
        public static QuickSltpManagerForm Instance
        {
            get
            {
                if (OurInstance == null || OurInstance.IsDisposed)
                {
                    OurInstance = new QuickSltpManagerForm();

                }
                return OurInstance;
            }
        }
        /// <summary>
        /// Static field initializers run before this body, so the menu items exist when the
        /// instance constructor and ApplyLocalizedText set their text; LoadSettings then falls back
        /// to DefaultHotItems when no stored property is found.
        /// </summary>
        static QuickSltpManagerForm()
        {
            menu_NoStop.Click += new EventHandler(OnMenuItemClickHandler);
            menu_NoTarget.Click += new EventHandler(OnMenuItemClickHandler);
            menu_Customize.Click += new EventHandler(OnChangeSLTPClickHandler);
            // The remove items carry a value of 0 and the generic origin, which ChangeSLTP passes
            // on unchanged.
            menu_NoStop.Tag = new SltpMenuTag(new SltpItem(SltpType.RemoveSL, 0), PlacedFrom.OTHER, false, null);
            menu_NoTarget.Tag = new SltpMenuTag(new SltpItem(SltpType.RemoveTP, 0), PlacedFrom.OTHER, false, null);

            Instance.ApplyLocalizedText();
            LoadSettings(null);
        }
        /// <summary>
        /// Order matters: ThemeChanged needs the grid that InitializerSQLListActive creates, and
        /// ApplyLocalizedText needs the buttons that InitializeComponent creates.
        /// </summary>
        private QuickSltpManagerForm() : base(false)
        {
            InitializeComponent();
            InitializerSQLListActive();
            ThemeChanged();
            ApplyLocalizedText();
        }
        private void InitializerSQLListActive()
        {
            chlSltpgridActive = new QuickTable();
            chlSltpgridActive.BindTable(new SltpGridItem(), null);
            chlSltpgridActive.AllowUserToAddRows = true;
            chlSltpgridActive.PrimaryStyle = new GridStyles.CellStyle();
            chlSltpgridActive.SecondaryStyle = new GridStyles.CellStyle();
            chlSltpgridActive.AllowDelete = false;
            chlSltpgridActive.AllowColumnResize = false;
            chlSltpgridActive.AllowUserToResizeRows = false;
            chlSltpgridActive.AllowColumnReorder = false;
            // Every cell edit goes through OnReorderRows, which rejects duplicates before storing
            // the new value.
            chlSltpgridActive.AfterEditItem += OnReorderRows;
            // Column 0 holds stop-loss values and column 1 take-profit values, matching the index
            // test in OnReorderRows.
            QuickTableControls.QuickTableColumn AdvGridSLColumn = chlSltpgridActive.Columns[0];
            QuickTableControls.QuickTableColumn AdvGridTPColumn = chlSltpgridActive.Columns[1];
            GridAlignment Alignment = GridAlignment.Center;
            AdvGridTPColumn.Alignment = Alignment;
            AdvGridSLColumn.Alignment = Alignment;

            chlSltpgridActive.Location = new System.Drawing.Point(12, 30);
            chlSltpgridActive.Size = new System.Drawing.Size(303, 162);
            chlSltpgridActive.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.Controls.Add(chlSltpgridActive);
        }
        #endregion

        /// <summary>
        /// Also sets the static label strings that GetQuickSLTPMenu puts into each item's text, so
        /// menus built afterwards use the current language.
        /// </summary>
        public void ApplyLocalizedText()
        {
            Text = global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Title");
            TPOrderString = global::Charting.Localization2.Translate("panel.orders.TP");
            SLOrderString = global::Charting.Localization2.Translate("panel.orders.SL");
            menu_NoStop.Text = global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Remove") + " " + SLOrderString;
            menu_NoTarget.Text = global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Remove") + " " + TPOrderString;
            menu_Customize.Text = global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Customize");

            btnReset.Text = global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.ResetButton");
            btnCancel.Text = global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.CancelButton");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.BackColor = ThemeManager.GetInstance().ActiveTheme.Colors.Window_BackgroundColor;
            chlSltpgridActive.ThemeChanged();
        }

        private void OnResetToDefaultHandler(object sender, EventArgs e)
        {
            if (OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.ResetDefault"), global::Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Title"), MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // Snapshots the saved state because LoadSettings and OnChangeSLTPClickHandler both
                // work through the static SLHotList and HotItems.
                List<SltpItem> savedHotList = new List<SltpItem>(SLHotList);
                string savedHotItems = HotItems;
                HotItems = DefaultHotItems;
                // An empty property list leaves the lookup nothing to find, so SLHotList is
                // rebuilt from the defaults before the handler copies it into the grid.
                LoadSettings(new ArrayList());
                OnChangeSLTPClickHandler(sender, e);
                // The defaults now live only in the working copy; the saved list changes on OK.
                SLHotList.Clear();
                SLHotList.AddRange(savedHotList);
                HotItems = savedHotItems;
            }

        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            SLHotList.Clear();
            for (int i = 0; i < this.ActiveList.Count; i++)
            {
                // Copies into new items so SLHotList and ActiveList share no objects; the settings
                // are written only when SettingsItems is read.
                SLHotList.Add(new SltpItem(ActiveList[i].SLTPType, ActiveList[i].Value));
            }
            this.Close();
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Static so it can serve as the Customize item's click handler; each call rebuilds the
        /// grid from SLHotList and drops any edits not confirmed with OK.
        /// </summary>
        static private void OnChangeSLTPClickHandler(object sender, EventArgs e)
        {
            // IsUpdating brackets the row rebuild; rows are marked dirty and refreshed only after
            // it is cleared.
            Instance.chlSltpgridActive.IsUpdating = true;
            Instance.chlSltpgridActive.ResetRows();

            SLHotList.Sort(new SltpItemComparer());
            Instance.ActiveList.Clear();

            for (int i = 0; i < SLHotList.Count; i++)
            {
                Instance.ActiveList.Add(new SltpItem(SLHotList[i].SLTPType, SLHotList[i].Value));
            }

            // Row i pairs item i with item i + Count/2. With the default 8 stop-loss and 8
            // take-profit items, middle is 8 and row 0 shows items 0 and 8. With an odd count the
            // last item gets no row.
            int middle = Instance.ActiveList.Count / 2;
            for (int i = 0; i < middle; i++)
            {
                SltpGridItem row = new SltpGridItem(Instance.ActiveList[i], Instance.ActiveList[i + middle]);
                Instance.chlSltpgridActive.GetOrCreateRow(row);

                Instance.ConfigRow(row.Row);
            }

            Instance.chlSltpgridActive.IsUpdating = false;
            Instance.chlSltpgridActive.MarkRowsDirty();
            Instance.chlSltpgridActive.Refresh();

            Instance.Show();
            Instance.BringToFront();
        }

        static private void OnMenuItemClickHandler(object sender, EventArgs e)
        {
            ChangeSLTP(sender, e);
        }

        /// <summary>
        /// Runs after each cell edit; index is the edited column and value the new cell content,
        /// which is converted to int before anything else is checked.
        /// </summary>
        private void OnReorderRows(object sender, GridItem row, int index, object value, int comboIndex)
        {
            SltpGridItem bbSLTPRow = (SltpGridItem)row;
            int posToCheck = System.Convert.ToInt32(value);

            if (index >= 0 && index <= 1)
            {
                SltpItem aoToCheck = null;
                // Rejects a value that another item of the same type already has; items are
                // compared by reference, so the edited item does not match itself. Setting a
                // stop-loss cell to 10 while another stop-loss holds 10 shows the message and
                // keeps the old value. The item is picked inside the loop, so with an empty
                // ActiveList it stays null and nothing is stored.
                for (int searchFrom = 0; searchFrom < ActiveList.Count; searchFrom++)
                {
                    aoToCheck = index == 0 ? bbSLTPRow.SL : bbSLTPRow.TP;

                    if (aoToCheck != ActiveList[searchFrom] && aoToCheck.SLTPType == ActiveList[searchFrom].SLTPType && ActiveList[searchFrom].Value == posToCheck)
                    {
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus("Same value already exist", (string)null);
                        return;
                    }
                }

                if (row != null && aoToCheck != null)
                {
                    aoToCheck.Value = posToCheck;
                }
                if (bbSLTPRow != null)
                    bbSLTPRow.Row?.RefreshColumns(bbSLTPRow);
            }
            // Runs for every column index, including edits outside the two checked columns.
            chlSltpgridActive.MarkRowsDirty();
        }

        /// <summary>
        /// The callback stored here serves only the next ChangeSLTP call, which clears it, so a
        /// menu must be populated again before it can reach the modify screen.
        /// </summary>
        static public void PopulateMenu(ToolStripMenuItem quickSLTPItem, ModifyScreenCallback showModifyScreen, bool removeSLVisible, bool removeTPVisible, bool slTpVisible, PlacedFrom ModifyFromScreen, bool usePointSize = false, double? pointSize = null, OrderTypes.ProtectiveOrder orderToChangeSlTp = null)
        {
            Instance._showModifyScreen = showModifyScreen;
            // The remove and customize items are shared by the panels' menus: they leave the menu that held them
            // last (Mono's collections do not, and draw an item only in the menu that laid it out last).
            menu_NoStop.Owner = menu_NoTarget.Owner = menu_Customize.Owner = null;
            // The old items are removed and the list is rebuilt from the current SLHotList, so
            // values confirmed with OK appear the next time the menu is populated.
            quickSLTPItem.DropDownItems.Clear();
            quickSLTPItem.DropDownItems.AddRange(GetQuickSLTPMenu(removeSLVisible, removeTPVisible, slTpVisible, ModifyFromScreen, usePointSize, pointSize, orderToChangeSlTp).ToArray());
        }

        static private List<ToolStripItem> GetQuickSLTPMenu(bool removeSLVisible, bool removeTPVisible, bool slTpVisible, PlacedFrom ModifyFromScreen, bool usePointSize = false, double? pointSize = null, OrderTypes.ProtectiveOrder orderToChangeSlTp = null)
        {
            // Point mode needs both the flag and a point size; otherwise values are labelled as
            // ticks and printed without a format.
            var showPoints = usePointSize && pointSize != null;

            string itemText = showPoints ? global::Charting.Localization2.Translate("panel.orders.points") : global::Charting.Localization2.Translate("panel.orders.ticks");
            // In point mode the value is multiplied by the point size and printed with as many
            // decimals as Utils reports for that size; for example, 10 at a point size of 0.01
            // prints as 0.1.
            Func<double, string> translateTo = s => {
                return !showPoints ? s.ToString() : s.ToString("N" + Utils.GetDecimalPlaces((decimal)pointSize.Value).ToString());};

            // Sorting by type, then value lets the first half be read as stop-loss items and the
            // second half as take-profit items.
            SLHotList.Sort(new SltpItemComparer());
            int middle = SLHotList.Count / 2;

            List<ToolStripItem> listSLTP = new List<ToolStripItem>();

            if (slTpVisible)
            {
                // Stop-loss items are added from largest to smallest, and take-profit items
                // further down run from smallest to largest, so the remove items sit in the middle
                // of the menu.
                for (int j = middle - 1; j >= 0; j--)
                {
                    string showChange = "";
                    // With an order given, each item also shows the price it would produce:
                    // CalculatePrice applies the value to the order's price, negated for stop-loss
                    // when GetSide() returns 10000 and not negated for any other side; take-profit
                    // uses the opposite signs. Without an instrument no price is shown.
                    if (orderToChangeSlTp != null)
                    {
                        var stopPrice = orderToChangeSlTp.GetPrice();
                        var multiplier = orderToChangeSlTp.GetSide() == 10000 ? -1m : 1m;

                        showChange = orderToChangeSlTp.Instrument != null ? " / " + orderToChangeSlTp.Instrument.formatPrice((double)orderToChangeSlTp.Instrument.CalculatePrice(stopPrice, SLHotList[j].Value * multiplier, true), true) : "";
                    }

                    ToolStripMenuItem itemSL = new System.Windows.Forms.ToolStripMenuItem(SLOrderString + " " + translateTo(SLHotList[j].Value * (showPoints ? pointSize.Value : 1)) + " " + itemText + showChange);
                    // The tag holds the same SltpItem object as SLHotList, together with the
                    // origin and the point-size settings that ChangeSLTP passes on.
                    itemSL.Tag = new SltpMenuTag(SLHotList[j], ModifyFromScreen, usePointSize, pointSize);
                    itemSL.Click += new System.EventHandler(OnMenuItemClickHandler);
                    listSLTP.Add(itemSL);
                }
            }

            // The remove items are always listed and are only disabled when not allowed.
            menu_NoStop.Enabled = removeSLVisible;
            listSLTP.Add(menu_NoStop);

            listSLTP.Add(new ToolStripSeparator());

            menu_NoTarget.Enabled = removeTPVisible;
            listSLTP.Add(menu_NoTarget);

            if (slTpVisible)
            {
                for (int j = middle; j < SLHotList.Count; j++)
                {
                    string showChange = "";
                    if (orderToChangeSlTp != null)
                    {
                        var stopPrice = orderToChangeSlTp.GetPrice();
                        var multiplier = orderToChangeSlTp.GetSide() == 10000 ? 1m : -1m;

                        showChange = orderToChangeSlTp.Instrument != null ? " / " + orderToChangeSlTp.Instrument.formatPrice((double)orderToChangeSlTp.Instrument.CalculatePrice(stopPrice, SLHotList[j].Value * multiplier, true), true) : "";
                    }

                    ToolStripMenuItem itemTP = new System.Windows.Forms.ToolStripMenuItem(TPOrderString+ " " + translateTo(SLHotList[j].Value  * (showPoints ? pointSize.Value : 1)) + " " + itemText + showChange);
                    itemTP.Tag = new SltpMenuTag(SLHotList[j], ModifyFromScreen, usePointSize, pointSize);
                    itemTP.Click += new System.EventHandler(OnMenuItemClickHandler);
                    listSLTP.Add(itemTP);
                }
            }

            listSLTP.Add(new ToolStripSeparator());

            // Customize is always the last item and opens the editing dialog.
            listSLTP.Add(menu_Customize);
            return listSLTP;
        }

        /// <summary>
        /// Both cells share one editor setup for whole numbers, with a step of 1 and a minimum of
        /// 1, and both cells are then disabled.
        /// </summary>
        private void ConfigRow(GridRow row)
        {
            CellEditorFactory SLStyle = new CellEditorFactory();

            SLStyle = new CellEditorFactory();
            SLStyle.EditorKind = 0;
            SLStyle.DecimalPlaces = 0;
            SLStyle.Increment = 1;
            SLStyle.MinimumValue = 1;
            row.Cells[0, true].Style = row.Cells[1, true].Style = SLStyle;
            row.Cells[0, true].IsEnabled = row.Cells[1, true].IsEnabled = false;
        }

        /// <summary>
        /// Every path, including the early returns and an exception, reaches finally and clears the
        /// stored callback, so even an ignored click uses it up.
        /// </summary>
        static private void ChangeSLTP(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem clickedMenu = sender as ToolStripMenuItem;
                if (clickedMenu == null || !(clickedMenu.Tag is SltpMenuTag))
                    return;

                SltpMenuTag settingsData = clickedMenu.Tag as SltpMenuTag;

                if (settingsData.SLHotItem == null)
                    return;

                SltpItem selectedSLHot = settingsData.SLHotItem;

                bool isSLMenu = false;
                bool isTPMenu = false;

                // Remove items count as their own side's menu; an item of type None sets neither
                // flag but is still passed to the callback.
                if (selectedSLHot.SLTPType == SltpType.SL || selectedSLHot.SLTPType == SltpType.RemoveSL)
                {
                    isSLMenu = true;
                }
                else if (selectedSLHot.SLTPType == SltpType.TP || selectedSLHot.SLTPType == SltpType.RemoveTP)
                {
                    isTPMenu = true;
                }

                if (Instance._showModifyScreen != null)
                {
                    // Remove items pass their value of 0; other items pass their offset as stored,
                    // before any point-size scaling, with the point size handed on separately.
                    Instance._showModifyScreen(isSLMenu, isTPMenu, false, false, true, selectedSLHot.Value, settingsData.placedFrom, null, settingsData.UsePointSize, settingsData.PointSize);
                }
            }
            catch (Exception ex)
            {
                // Errors from the callback are logged and not rethrown, so they do not escape the
                // menu click.
                Utils.LogException(ex);
            }
            finally
            {

                Instance._showModifyScreen = null;
            }
        }

        /// <summary>
        /// Reading this rebuilds HotItems from SLHotList as a side effect. Null items and items of
        /// the remove or None types are skipped. Example: stop-loss 5 and 10 with take-profit 20
        /// give "SL:5;10;|TP:20;".
        /// </summary>
        public static ArrayList SettingsItems
        {
            get
            {
                StringBuilder builtSL = new StringBuilder(SLString);
                StringBuilder builtTP = new StringBuilder(TPString);

                for (int i = 0; i < SLHotList.Count; i++)
                {
                    SltpItem item = SLHotList[i];
                    if (item == null) continue;

                    string HotValue = item.Value.ToString() + ValueSeperator;

                    if (item.SLTPType == SltpType.SL)
                        builtSL.Append(HotValue);
                    else if (item.SLTPType == SltpType.TP)
                        builtTP.Append(HotValue);
                }

                HotItems = builtSL.ToString() + SLTPSeperator + builtTP.ToString();

                return new ArrayList() { new AppPaths.ConnectionField(HotItemsPropertyName, HotItems, 3, "property.hidden")};
            }
        }

        /// <summary>
        /// A missing property gives the defaults. The stored string must split on '|' into exactly
        /// two parts, or SLHotList stays empty. Each part is expected to begin with its
        /// three-character prefix, which Remove cuts off by length without checking the text.
        /// </summary>
        public static void LoadSettings(ArrayList properties)
        {
            PropertyItem HotItemsProperty = PropertyItem.Find(properties, HotItemsPropertyName);
            HotItems = (HotItemsProperty != null) ? (HotItemsProperty.Value).ToString() : DefaultHotItems;

            SLHotList.Clear();

            string[] SeperateSLTPvalues = HotItems.Split(SLTPSeperator);

            // If either side is empty right after its prefix, the whole string is replaced by the
            // defaults; for example, "SL:|TP:5;" loads the eight default values of each type.
            if (SeperateSLTPvalues != null && SeperateSLTPvalues.Length == 2)
                if (string.IsNullOrEmpty(SeperateSLTPvalues[0].Remove(0, SLString.Length)) || string.IsNullOrEmpty(SeperateSLTPvalues[1].Remove(0, TPString.Length)))
                {
                    HotItems = DefaultHotItems;
                    SeperateSLTPvalues = HotItems.Split(SLTPSeperator);
                }

            if (SeperateSLTPvalues != null && SeperateSLTPvalues.Length == 2)
            {
                LoadFromStr(SltpType.SL, true, SeperateSLTPvalues[0].Remove(0, SLString.Length));
                LoadFromStr(SltpType.TP, false, SeperateSLTPvalues[1].Remove(0, TPString.Length));
            }

        }
        /// <summary>
        /// Splitting drops empty entries, so the trailing ';' after the last value adds nothing:
        /// "5;10;" yields 5 and 10. Items are appended, so the caller clears SLHotList first, and
        /// an entry that is not an integer makes Convert.ToInt32 throw after the earlier entries
        /// have been added.
        /// </summary>
        static private void LoadFromStr(SltpType type, bool SL, string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                string[] seperatevalues = values.Split(new char[] { ValueSeperator }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < seperatevalues.Length; i++)
                {
                    SltpItem item = new SltpItem(type, Convert.ToInt32(seperatevalues[i]));
                    SLHotList.Add(item);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out the three buttons anchored to the bottom; ApplyLocalizedText later replaces the
        /// Reset and Cancel captions, while OK keeps its text.
        /// </summary>
        private void InitializeComponent() {
            this.btnReset = new AdvancedButton();
            this.btnOK = new AdvancedButton();
            this.btnCancel = new AdvancedButton();
            this.SuspendLayout();
            // 
            // ResetButton
            // 
            this.btnReset.Location = new System.Drawing.Point(12, 211);
            this.btnReset.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnReset.Name = "ResetButton";
            this.btnReset.Size = new System.Drawing.Size(98, 25);
            this.btnReset.Style = AdvancedButtonStyle.Blue;
            this.btnReset.AutoSize = false;
            this.btnReset.TabIndex = 6;
            this.btnReset.Text = "Reset to default";
            this.btnReset.Tooltip = null;
            this.btnReset.Click += new System.EventHandler(this.OnResetToDefaultHandler);
            // 
            // OKButton
            // 
            this.btnOK.Location = new System.Drawing.Point(114, 211);
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Name = "OKButton";
            this.btnOK.Size = new System.Drawing.Size(98, 25);
            this.btnOK.Style = AdvancedButtonStyle.Blue;
            this.btnOK.AutoSize = false;
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            this.btnOK.Tooltip = null;
            this.btnOK.Click += new System.EventHandler(this.OnButtonOKClick);
            // 
            // CancelButton
            // 
            this.btnCancel.Location = new System.Drawing.Point(216, 211);
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Name = "CancelButton";
            this.btnCancel.Size = new System.Drawing.Size(98, 25);
            this.btnCancel.Style = AdvancedButtonStyle.CancelButton;
            this.btnCancel.AutoSize = false;
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Tooltip = null;
            this.btnCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
            // 
            // QuickSltpManagerForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Text = "QuickSLTPManager";
            this.MinimumSize = new System.Drawing.Size(326, 245);
            this.Size = new Size(326, 245);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// One quick offset: its type and a whole-number value, which the menu shows as ticks or scales
    /// to points.
    /// </summary>
    public class SltpItem
    {
        public int Value;
        public SltpType SLTPType = SltpType.None;

        public SltpItem(SltpType SLTPType, int Value)
        {
            this.SLTPType = SLTPType;
            this.Value = Value;
        }

        public override string ToString()
        {
            return SLTPType.ToString() + " " + Value.ToString();
        }
    }

    public partial class SltpMenuTag
    {
        /// <summary>
        /// Carries what ChangeSLTP needs from a clicked item: the offset, the screen it came from
        /// and the point-size settings.
        /// </summary>
        public SltpItem SLHotItem;
        public bool UsePointSize;
        public double? PointSize;

        public SltpMenuTag(SltpItem inSltpItem, PlacedFrom inModifyFromScreen, bool usePointSize = false, double? pointSize = null)
        {
            SLHotItem = inSltpItem;
            placedFrom = inModifyFromScreen;
            UsePointSize = usePointSize;
            PointSize = pointSize;
        }
    }

    public class SltpItemComparer : IComparer<SltpItem>
    {
        /// <summary>
        /// Orders by the numeric value of the type first, so items of one type stay together, then
        /// by value within a type.
        /// </summary>
        public int Compare(SltpItem item1, SltpItem item2)
        {
            int result = ((int)item1.SLTPType).CompareTo((int)item2.SLTPType);
            if (item1.SLTPType == item2.SLTPType)
            {
                result = item1.Value.CompareTo(item2.Value);
            }
            return result;
        }
    }
}
