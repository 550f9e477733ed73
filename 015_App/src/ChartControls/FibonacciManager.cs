/*
 * Edits a chart's Fibonacci levels: a table with one row per level and a scrollable panel showing
 * the selected level's own properties. LoadFibonacciProperties builds rows from property items in
 * the "property.Fibonacci" group, whose names carry a numeric level index after a "Level"-style
 * prefix. Edits made in the table's value cell or in the panel never mutate a level's options in
 * place. A clone is changed and assigned back, the row is refreshed, and PropertiesChanged is
 * raised. FillProperties writes the current rows back into a property list, replacing the earlier
 * level entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AccountSelection;
using Controls2;
using Core2;
using CoreTypes;
using QuickTableControls;
using Resources;
using TableItems;
// A level's options are the chart's Fibonacci level (its value, line and caption style).
using FibonacciOptions = Charting.FibonacciLevel;

namespace ChartControls
{
    /// <summary>
    /// Manager for quicktable with fibonacci levels
    /// </summary>
    [ScreenName("FibonacciManager")]
    public class FibonacciManager : UserControl, ITifManager, ILocalizable, IThemeable, CellBase
    {
        private void InitializeComponent()
        {
            this.addNewLevelButton = new AdvancedButton();
            this.quickTable = new QuickTable();
            this.propertiesPanel = new AdvancedControls.AdvancedScrollablePanel();
            this.SuspendLayout();
            // 
            // AddNewLevel_button
            // 
            this.addNewLevelButton.AccessibleRole = AccessibleRole.PushButton;
            this.addNewLevelButton.Location = new Point(0, 0);
            this.addNewLevelButton.Name = "AddNewLevel_button";
            this.addNewLevelButton.Size = new Size(45, 21);
            this.addNewLevelButton.TabIndex = 5;
            this.addNewLevelButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.addNewLevelButton.Style = AdvancedButtonStyle.Standard;
            this.addNewLevelButton.Cursor = Cursors.Hand;
            this.addNewLevelButton.DialogResult = DialogResult.None;
            this.addNewLevelButton.Click += OnAddNewLevelClick;

            this.quickTable.AllowDrop = true;
            this.quickTable.RowHeight = 18;
            this.quickTable.Location = new Point(0, 27);
            this.quickTable.Name = "quickTable";
            this.quickTable.AllowReorder = false;
            this.quickTable.Size = new Size(418, 150);
            this.quickTable.SortColumnIndex = -1;
            this.quickTable.IsLiveUpdating = false;
            this.quickTable.TabIndex = 6;
            this.quickTable.Text = "quickTable";

            this.propertiesPanel.AllowDrop = true;
            this.propertiesPanel.Location = new Point(0, 197);
            this.propertiesPanel.Name = "panelProperties";
            this.propertiesPanel.Size = new Size(425, 155);
            this.propertiesPanel.TabIndex = 6;
            this.propertiesPanel.Text = "panelProperties";
            this.propertiesPanel.SetBackColor(Color.Transparent);

            // 
            // FibonacciManager
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.quickTable);
            this.Controls.Add(this.propertiesPanel);
            this.Controls.Add(this.addNewLevelButton);
            this.Name = "FibonacciManager";
            this.Size = new Size(408, 363);
            this.ResumeLayout(false);
        }

        #region ITifManager interface
        /// <summary>
        /// Maps the interface's Visible onto the control's own visibility.
        /// </summary>
        bool ITifManager.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        public void ApplyChanges()
        {
        }

        /// <summary>
        /// Any edit in progress is ended first, so the rows read below reflect it. Every item in
        /// the Fibonacci group except the one named "IsFibbonacci" is removed. Then one item per
        /// table row is appended, named by the row's level key and holding its options object, in
        /// table row order.
        /// </summary>
        public void FillProperties(ArrayList arrayProperties)
        {
            if (quickTable.IsEditing)
                quickTable.EndEdit(true);

            // Items are collected and removed afterwards, because removing from an ArrayList while
            // enumerating it with foreach throws InvalidOperationException.
            ArrayList toRemove = new ArrayList();
            foreach (object o in arrayProperties)
            {
                if (o is PropertyItem)
                {
                    PropertyItem pr = o as PropertyItem;
                    if (pr.Group == "property.Fibonacci")
                    {
                        if (!(pr.Name == "IsFibbonacci"))
                            toRemove.Add(o);
                    }
                }
            }
            foreach (object o in toRemove)
            {
                arrayProperties.Remove(o);
            }

            // update
            ArrayList fibProperties = new ArrayList();
            foreach (TableRow row in quickTable.Rows)
            {
                PropertyItem Properties = new PropertyItem();
                Properties.Group = "property.Fibonacci";
                FibonacciTableItem item = (FibonacciTableItem)row.Item;
                Properties.Name = item.LevelEntry.Key;
                Properties.Value = item.Options;
                fibProperties.Add(Properties);
            }
            arrayProperties.AddRange(fibProperties);
        }

        public void CancelChanges()
        {
        }
        #endregion

        /// <summary>
        /// Add new row to fibonacci table
        /// </summary>
        private void OnAddNewLevelClick(object sender, EventArgs e)
        {
            // The new index is one past the highest existing index, starting at 0. For example,
            // keys "Level0" and "Level3" give 4.
            int index = 0;
            foreach (TableRow item in quickTable.Rows)
            {
                try
                {
                    // TrimStart removes any leading characters from the set L, e, v, l, so
                    // "Level12" becomes "12". A key that fails to parse is skipped by the empty
                    // catch.
                    int ix = Convert.ToInt32((item.Item as FibonacciTableItem).LevelEntry.Key.TrimStart("Level".ToCharArray()));
                    if (index <= ix)
                    {
                        index = ix + 1;
                    }
                }
                catch
                { }
            }
            // A new level starts at value 0.0. It is selected and scrolled into view so it can be
            // edited straight away.
            FibonacciTableItem tItem = new FibonacciTableItem(index, new FibonacciOptions(0.0));
            TableRow row = quickTable.GetOrCreateRow(tItem);
            SetupRowColumns(row, tItem);
            quickTable.ClearSelectedItems();
            quickTable.SelectItem(row);
            quickTable.ScrollToRow(row);
            // Adding a row counts as a change, so listeners learn of the new level.
            OnPropertiesChanged(null, null);
        }




        /// <summary>
        /// Decides whether the value column's lower bound is -10000 or 0.
        /// </summary>
        bool enableNegativeValues = true;

        ArrayList fibonacciProperties;
        internal void LoadFibonacciProperties(ArrayList propsForfibonacci)
        {
            fibonacciProperties = propsForfibonacci;
            // Defaults to true when the list has no "EnableNegativeFibonacciValue" entry.
            enableNegativeValues = (bool)PropertyItem.GetValue(propsForfibonacci, "EnableNegativeFibonacciValue", true);

            // Existing rows are discarded, so loading replaces the table instead of merging into
            // it.
            quickTable.ResetRows();
            foreach (Object o in propsForfibonacci)
            {
                if (o is PropertyItem)
                {
                    PropertyItem Properties = o as PropertyItem;
                    if (Properties.Group == "property.Fibonacci")
                    {
                        // Items in the group whose value is not a Fibonacci level, such as flags,
                        // are skipped.
                        FibonacciOptions tValue = Properties.Value as FibonacciOptions;
                        if (tValue != null)
                        {
                            // Level names here must parse as integers once the prefix characters
                            // are trimmed, because this parse has no catch around it.
                            FibonacciTableItem tItem = new FibonacciTableItem(Convert.ToInt32(Properties.Name.TrimStart("Level".ToCharArray())), tValue);
                            TableRow row = quickTable.GetOrCreateRow(tItem);
                            SetupRowColumns(row, tItem);
                        }
                    }
                }
            }
            // The first row is selected only when nothing is selected yet, leaving an existing
            // selection untouched.
            if (quickTable.Rows.Count > 0 && quickTable.SelectedRows.Count == 0)
                quickTable.SelectItem(quickTable.Rows[0]);
        }

        /// <summary>
        /// Column 0 is enabled with a default style. Column 1 is numeric, ranges from -10000 or 0
        /// up to 10000, with two decimals and a step of 0.01. Column 2 shows the theme's remove
        /// icons.
        /// </summary>
        private void SetupRowColumns(TableRow row, FibonacciTableItem tItem)
        {
            CellStyle tColumn = new CellStyle();
            #region PERCENT
            tColumn = new CellStyle();
            row.Cells[0, true].Style = tColumn;
            row.Cells[0, true].IsEnabled = true;
            #endregion

            #region VALUE
            tColumn = new CellStyle();
            tColumn.Kind = 1;
            if (enableNegativeValues)
                tColumn.Minimum = -10000;
            else
                tColumn.Minimum = 0;

            tColumn.Maximum = 10000;
            tColumn.DecimalPlaces = 2;
            tColumn.Increment = 0.01m;
            row.Cells[1, true].Style = tColumn;
            row.Cells[1, true].IsEnabled = false;
            #endregion

            #region REMOVE BUTTON
            tColumn = new CellStyle();
            tColumn.Kind = 174;
            tColumn.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            tColumn.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            row.Cells[2, true].Style = tColumn;
            row.Cells[2, true].IsEnabled = false;
            #endregion
        }


        /// <summary>
        /// Parameters change event
        /// </summary>
        public event EventHandler PropertiesChanged;

        /// <summary>
        /// Listeners always receive a null sender and null arguments.
        /// </summary>
        private void OnPropertiesChanged(object sender, EventArgs e)
        {
            if (PropertiesChanged != null)
                PropertiesChanged(null, null);
        }

        /// <summary>
        /// Unique object Guid
        /// </summary>
        public string Guid
        {
            get
            {
                return panelGuid;
            }
        }



        /// <summary>
        /// Simple UC with quicktable to edit FIB levels
        /// </summary>
        public FibonacciManager()
        {
            enableNegativeValues = true;
            panelGuid = GuidFactory.NewGuid();
            InitializeComponent();
            quickTable.BindTable(new FibonacciTableItem(-1, new FibonacciOptions(0.0)), null);
            quickTable.DisplayMode = TableSelectionMode.Default;
            // Value edits, remove-button clicks and selection changes on the table are all routed
            // to the handlers below.
            quickTable.AfterEditItem += OnAfterEdit;
            quickTable.AfterButtonItem += OnButtonClicked;
            quickTable.SelectionChanged += OnSelectionChanged;
            quickTable.ShowColumnMenu = false;
            quickTable.AllowSorting = false;
            quickTable.AutoSizeColumns = true;
            this.addNewLevelButton.Text = string.Empty;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Only the first selected row is used, even when several rows are selected.
        /// </summary>
        private FibonacciTableItem GetSelectedItem()
        {
            System.Collections.Generic.List<TableRow> handles = quickTable.SelectedTableRows;
            if (handles.Count == 0)
            {
                return null;
            }
            FibonacciTableItem row = handles[0].Item as FibonacciTableItem;
            if (row == null)
            {
                return null;
            }
            return row;
        }

        /// <summary>
        /// The panel is hidden when nothing is selected. Otherwise its property controls are
        /// rebuilt from the selected level's options, and changes flow to OnPropertyChanged.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            FibonacciTableItem row = GetSelectedItem();

            if (row == null)
            {
                propertiesPanel.Visible = false;
                return;
            }

            propertiesPanel.Visible = true;
            global::App.Binding.PropertiesForm.BuildPropertyControls(propertiesPanel, row.Options.Properties, () =>
            {
                AdvancedLayoutHelper.ClearProperties(propertiesPanel, null);
            }, OnPropertyChanged, false, true, true, 425, null, 8, 15);
        }
        /// <summary>
        /// The changed property is applied to a clone through its callBack, and the clone replaces
        /// the row's options. The row's columns are then redrawn and listeners are notified.
        /// </summary>
        private void OnPropertyChanged(PropertyItem obj)
        {
            FibonacciTableItem row = GetSelectedItem();
            if (row == null)
            {
                return;
            }

            FibonacciOptions options = row.Options.Clone();
            options.callBack(new ArrayList() { obj });
            row.Options = options;
            row.Row.RefreshColumns(row);
            OnPropertiesChanged(null, null);
        }

        #region ITheme interface

        public void ThemeChanged()
        {
            quickTable.ThemeChanged();
            addNewLevelButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
        }

        public void Localize()
        {
            Charting.Localization2.Translate("FibonacciTableItem.Value");
            addNewLevelButton.Tooltip = Charting.Localization2.Translate("FibonacciManager.AddNewLevel.Tooltip");
        }
        #endregion

        /// <summary>
        /// Removes the row by its item id and reports the change.
        /// </summary>
        private void OnButtonClicked(ITableItem item, int index)
        {
            quickTable.RemoveRow(item.ItemId);
            OnPropertiesChanged(null, null);
        }

        /// <summary>
        /// The edited cell value is converted to a double and stored as the level on a cloned
        /// options object. The row and table are then repainted and listeners are notified.
        /// </summary>
        private void OnAfterEdit(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            FibonacciTableItem tItem = (FibonacciTableItem)item;
            FibonacciOptions tValue = tItem.Options.Clone();
            tValue.Level = Convert.ToDouble(value);
            tItem.Options = tValue;
            tItem.Row.RefreshColumns(tItem);
            quickTable.RequestRepaint();
            OnPropertiesChanged(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private string panelGuid;
        private IContainer components = null;
        private AdvancedButton addNewLevelButton;
        private QuickTable quickTable;
        private AdvancedControls.AdvancedScrollablePanel propertiesPanel;
    }
}
