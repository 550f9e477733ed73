/*
 * Edits a list of Fibonacci levels shown as table rows, each with a level number, a numeric value
 * and a remove image, plus a properties panel for the selected level's value.
 * LoadFibonacciProperties fills the table from a property list. Cell edits and property-panel
 * changes replace a row's DoubleFormat and raise PropsForFibonacciChanged. WriteProperties writes
 * the rows back into a property list. Each value cell gets its allowed range from the
 * EnableNegativeFibonacciValue setting, so rows must be built after that setting is read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using com.TalnoNor.Trading.util;
using QuickTables;
using Ui3;
using HotKeys;
using AppSettings;
using Localization;
using Theming;

using com.TalnoNor.Trading.controls.AdvancedStyle;


namespace App.Trading.Ui {
    [ControlName("FibonacciManager")]
    public class FibonacciManager : UserControl, IVisibleControl, ISupportLocalize, IUpdateConfirmation, IContentControl  {
        private string Guid_;
        private ArrayList propertyArray;
        /// <summary>
        /// Holds the EnableNegativeFibonacciValue setting, true until a load; when true, value
        /// cells accept -10000 to 10000, otherwise 0 to 10000.
        /// </summary>
        private bool _SettingsChanged;
        private System.ComponentModel.IContainer components = null;
        private AdvancedButton AddNewLevel_button;
        private QuickTable2 quickTable;
        private ScrollablePanel propertiesControl;

        public string Guid {
            get {
                return Guid_;
            }
        }

        public FibonacciManager() {
            _SettingsChanged = true;
            Guid_ = GuidGenerator.NewGuid();
            InitializeComponent();

            // Initial item with level -1 and value 0; LoadFibonacciProperties clears it along with
            // all other rows.
            quickTable.AddItem(new FibonacciTableItem(-1, new DoubleFormat(0)), null);

            quickTable.SelectionMode = QuickTables.SelectionMode.FullRow;
            quickTable.AfterEdit += new QuickTable2.CellEditedHandler(quickTable_AfterEdit);
            quickTable.AfterButton += new QuickTable2.CellButtonHandler(quickTable_AfterButton);
            quickTable.SelectionChanged += new EventHandler(quickTable_SelectionChanged);

            quickTable.AllowColumnMove = false;
            quickTable.AllowColumnResize = false;
            quickTable.FillLastColumn = true;
            AddNewLevel_button.Text = string.Empty;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Returns null when no row is selected or the first selected row's tag isn't a
        /// FibonacciTableItem.
        /// </summary>
        private FibonacciTableItem GetSelectedLevel() {
            List<TreeRow> list = quickTable.SelectedItems;
            if (list.Count == 0)
                return null;
            FibonacciTableItem item = list[0].Tag as FibonacciTableItem;
            if (item == null)
                return null;
            return item;
        }

        /// <summary>
        /// Binds the selected item's DoubleFormat properties into the panel, and OnPropChanged
        /// receives each edited property.
        /// </summary>
        private void quickTable_SelectionChanged(object sender, EventArgs e) {
            FibonacciTableItem item = GetSelectedLevel();
            if (item == null) {
                propertiesControl.Visible = false;
                return;
            }
            propertiesControl.Visible = true;
            ActionCallback closeBtn = () => { ActionDispatcher.ClosePopup(propertiesControl, null); };

            ActionDispatcher.BindProperties(propertiesControl, item.Value.Properties, closeBtn, new Action<DynProperty>(OnPropChanged), false, true, true, 425, null, 8, 15);
        }

        /// <summary>
        /// Applies the change to a Clone and assigns it back instead of editing the instance in
        /// place; after a load that instance is the one held by the caller's property list. The row
        /// is then redrawn and listeners are notified.
        /// </summary>
        private void OnPropChanged(DynProperty obj) {
            FibonacciTableItem item = GetSelectedLevel();
            if (item == null)
                return;
            DoubleFormat arg = item.Value.Clone(); 
            arg.callBack(new ArrayList() { obj });
            item.Value = arg;
            item.Row.RefreshAllCells(item);

            RaiseItemChanged();
        }

        public void ThemeChanged() {
            quickTable.ThemeChanged();
            this.AddNewLevel_button.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
        }

        public void Localize() {
            Localizer.GetString("FibonacciTableItem.Value");
            AddNewLevel_button.Tooltip = Localizer.GetString("FibonacciManager.AddNewLevel.Tooltip");
        }

        /// <summary>
        /// Any cell button click removes that row's item and notifies listeners; the third column
        /// carries the remove images.
        /// </summary>
        private void quickTable_AfterButton(GridItem item, int index) {
            quickTable.RemoveItem(item.ItemId);
            RaiseItemChanged();
        }

        /// <summary>
        /// The edited value is converted to double and applied to a clone through setPrecision, and
        /// the rows are re-sorted because the value changed.
        /// </summary>
        private void quickTable_AfterEdit(object sender, GridItem item, int index, object value, int comboIndex) {
            FibonacciTableItem tItem = (FibonacciTableItem)item;
            DoubleFormat prop = tItem.Value.Clone();
            prop.setPrecision(Convert.ToDouble(value));
            tItem.Value = prop;
            tItem.Row.RefreshAllCells(tItem);

            quickTable.SortRows();
            RaiseItemChanged();
        }

        public void ApplyChanges() {

        }

        /// <summary>
        /// Every property.Fibonacci entry except IsFibbonacci is removed, then one entry per table
        /// row is appended in row order, named by the level key and holding its DoubleFormat. A
        /// pending cell edit is ended first so the current value is written.
        /// </summary>
        public void WriteProperties(ArrayList arrayProperties) {
            if (quickTable.IsEditing) {
                quickTable.EndEdit(true);
            }

            // Matches are collected first because removing from an ArrayList while foreach walks
            // it throws InvalidOperationException.
            ArrayList removedProperties = new ArrayList();
            foreach (object obj in arrayProperties) {
                if (obj is DynProperty) {
                    DynProperty prop = obj as DynProperty;

                    if (prop.Group == "property.Fibonacci" && prop.Name != "IsFibbonacci") {
                        removedProperties.Add(obj);
                    }
                }
            }

            foreach (object obj in removedProperties) {
                arrayProperties.Remove(obj);
            }

            ArrayList list = new ArrayList();

            foreach (TreeRow row in quickTable.Items) {
                DynProperty prop = new DynProperty();
                prop.Group = "property.Fibonacci";
                FibonacciTableItem item = (FibonacciTableItem)row.Tag;
                prop.Name = item.Level.Key;
                prop.Value = item.Value;

                list.Add(prop);
            }

            arrayProperties.AddRange(list);
        }

        public void CancelChanges() {

        }

        /// <summary>
        /// The new level number is one above the highest numeric suffix among the level keys.
        /// TrimStart drops any leading 'L', 'e', 'v' or 'l' characters, so keys Level0 and Level2
        /// give 0 and 2, and the new level is 3. The empty catch skips keys that don't parse and
        /// tags that aren't items, and an empty table gives 0.
        /// </summary>
        private void AddNewLevel_button_Click(object sender, EventArgs e) {

            int maxPriority = 0;
            foreach (TreeRow row in quickTable.Items) {
                try {
                    int temp = Convert.ToInt32((row.Tag as FibonacciTableItem).Level.Key.TrimStart("Level".ToCharArray()));
                    if (maxPriority <= temp)
                        maxPriority = temp + 1;
                } catch {
                };
            }

            FibonacciTableItem item = new FibonacciTableItem(maxPriority, new DoubleFormat(0));

            TreeRow row2 = quickTable.AddNewRow(item);

            InitializeRowTemplates(row2, item);

            quickTable.ImplicitTableCheck();

            quickTable.SelectItem(row2);
            quickTable.StartEdit(row2);
            RaiseItemChanged();
        }

        /// <summary>
        /// The flag is read before any row is built because InitializeRowTemplates uses it for the
        /// value range. Only property.Fibonacci entries whose value is a DoubleFormat become rows,
        /// so IsFibbonacci is skipped. Each such entry's name must be Level followed by an integer,
        /// or Convert.ToInt32 throws. The first row is selected if none is.
        /// </summary>
        internal void LoadFibonacciProperties(ArrayList propsForfibonacci) {

            propertyArray = propsForfibonacci;
            _SettingsChanged = (bool)DynProperty.GetValue(propsForfibonacci, "EnableNegativeFibonacciValue", true);
            quickTable.RemoveAll();
            foreach (Object obj in propsForfibonacci) {
                if (obj is DynProperty) {
                    DynProperty propertyiInfo = obj as DynProperty;

                    if (propertyiInfo.Group == "property.Fibonacci") {
                        DoubleFormat df = propertyiInfo.Value as DoubleFormat;
                        if (df != null) {
                            FibonacciTableItem item = new FibonacciTableItem(Convert.ToInt32(propertyiInfo.Name.TrimStart("Level".ToCharArray())), df);

                            TreeRow row = quickTable.AddNewRow(item);

                            InitializeRowTemplates(row, item);
                        }


                    }
                }
            }

            if (quickTable.Items.Count > 0 && quickTable.SelectedIndices.Count == 0)
                quickTable.SelectItem(quickTable.Items[0]);
        }

        /// <summary>
        /// Column 0 gets a default template; column 1 gets a numeric one with the range from
        /// _SettingsChanged, a 0.01 step and two decimals; column 2 gets the remove icon for its
        /// normal and hover states.
        /// </summary>
        private void InitializeRowTemplates(TreeRow row, FibonacciTableItem tItem) {
            CellFormat tmp;
            CellFormat intTemp;
            CellFormat bitmapTemp;

            tmp = new CellFormat();
            row.Items[0].CellTemplate = tmp;
            row.Items[0].HasTemplate = true;

            intTemp = new CellFormat();

            intTemp.Type = 1;
            if (_SettingsChanged) intTemp.MinValue = -10000; else intTemp.MinValue = 0; 
            intTemp.MaxValue = 10000;
            intTemp.step = (decimal)0.01;
            intTemp.Decimals = 2;

            row.Items[1].CellTemplate = intTemp;
            row.Items[1].HasTemplate = false;

            bitmapTemp = new CellFormat();

            bitmapTemp.Type = 174;
            bitmapTemp.NormalImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            bitmapTemp.HoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

            row.Items[2].CellTemplate = bitmapTemp;
            row.Items[2].HasTemplate = false;
        }

        public event EventHandler PropsForFibonacciChanged;

        /// <summary>
        /// Sender and arguments are both null, so handlers can't use either.
        /// </summary>
        private void RaiseItemChanged() {
            if (PropsForFibonacciChanged != null)
                PropsForFibonacciChanged(null, null);
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.AddNewLevel_button = new AdvancedButton();
            this.quickTable = new QuickTable2();
            this.propertiesControl = new ScrollablePanel();
            this.SuspendLayout();
            // 
            // AddNewLevel_button
            // 
            this.AddNewLevel_button.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.AddNewLevel_button.Location = new System.Drawing.Point(0, 0);
            this.AddNewLevel_button.Name = "AddNewLevel_button";
            this.AddNewLevel_button.Size = new System.Drawing.Size(45, 21);
            this.AddNewLevel_button.SubItemsExpandWidth = 14;
            this.AddNewLevel_button.TabIndex = 5;
            this.AddNewLevel_button.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.AddNewLevel_button.AdvancedButtonStyle = AdvancedButtonStyle.Explorer;
            this.AddNewLevel_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.AddNewLevel_button.DialogResult = System.Windows.Forms.DialogResult.None;
            this.AddNewLevel_button.Click += new System.EventHandler(this.AddNewLevel_button_Click);
            // 
            // quickTable
            // 
            this.quickTable.AllowDrop = true;
            this.quickTable.RowHeight = 18;
            this.quickTable.Location = new System.Drawing.Point(0, 27);
            this.quickTable.Name = "quickTable";
            this.quickTable.ShowTotals = false;
            this.quickTable.Size = new System.Drawing.Size(418, 150);
            this.quickTable.SortedColumnIndex = -1;
            this.quickTable.ShowHeader = false;
            this.quickTable.TabIndex = 6;
            this.quickTable.Text = "quickTable";
            // 
            // propertiesControl
            // 
            this.propertiesControl.AllowDrop = true;
            this.propertiesControl.Location = new System.Drawing.Point(0, 197);
            this.propertiesControl.Name = "panelProperties";
            this.propertiesControl.Size = new System.Drawing.Size(425, 155);
            this.propertiesControl.TabIndex = 6;
            this.propertiesControl.Text = "panelProperties";
            this.propertiesControl.SetBackgroundColor(System.Drawing.Color.Transparent);
            // 
            // FibonacciManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.quickTable);
            this.Controls.Add(this.propertiesControl);
            this.Controls.Add(this.AddNewLevel_button);
            this.Name = "FibonacciManager";
            this.Size = new System.Drawing.Size(408, 363);
            this.ResumeLayout(false);
        }

        private void propertiesControl_PopupClose() {
            ActionDispatcher.ClosePopup(propertiesControl, null);
        }


        #region IVisibleControl Members

        /// <summary>
        /// Forwards to the control's own Visible property.
        /// </summary>
        bool IVisibleControl.Visible {
            get {
                return Visible;
            }
            set {
                Visible = value;
            }
        }

        #endregion

    }
}
