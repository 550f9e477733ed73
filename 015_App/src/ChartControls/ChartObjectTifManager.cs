/*
 * Edits a list of chart time frames shown as rows of a table. The Add button opens a time-frame
 * dropdown just below it. Choosing a time frame adds a row unless a row with the same value
 * already exists, and a row's button removes that row; each addition or removal raises
 * PropsForChanges. ExportProperties packs the rows into a TimeFramesFilter inside a property named
 * property.Visibility. LoadProperties rebuilds the rows from such a property and selects the
 * ChartCurrentTF time frame in the dropdown.
 */
using AccountSelection;
using ChartToolbars;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ControlIdentity;
using Controls2;
using Core2;
using OrderEntry2;
using Parties;
using QuickTableControls;
using Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TableItems;

namespace ChartControls
{
    [ScreenName("ChartObjectTFManager")]
    public class ChartObjectTifManager : UserControl, ITifManager, ITranslatable, CellBase
    {
        /// <summary>
        /// Identifier taken once from GuidFactory in the constructor and exposed through Guid.
        /// </summary>
        private string _guid;
        private IContainer components = null;
        private TimeFrameSelector _addTableMenu;
        private AdvancedButton _addTifButton;
        private QuickTable _tifsTable;

        public string Guid => _guid;

        public ChartObjectTifManager()
        {
            _guid = GuidFactory.PopGuid();
            InitializeComponent();

            _tifsTable.BindTable(new ChartObjectTimeFrameTableItem(new TimeFrame()), null);
            _tifsTable.ColumnsImportanceList = new ChartActionToolStrip();
            _tifsTable.LeftStaticColumn = false;
            _tifsTable.SelectedCellPersistence = false;
            _tifsTable.ShowTipMessage = true;
            _tifsTable.Visible = true;
            _addTifButton.Text = string.Empty;
            // These two subscriptions are the add path, through the dropdown, and the remove path,
            // through the table's row button.
            _addTableMenu.TimeFrameChanged += new Action<Control, TimeFrame>(HandleCellButtonClick);
            _tifsTable.AfterButtonItem += new QuickTable.AfterButtonHandler(TifsTable_AfterButtonItem);
            _tifsTable.tipMessageText = Localizer.GetString("ChartObjectTFManager.tipMessageText");
            ThemeChanged();
        }

        private void HandleCellButtonClick(Control arg1, TimeFrame arg2)
        {
            TimeFrame tfValue = arg2;
            // Finds duplicates by a linear scan comparing GetValue results. On a match the method
            // returns without adding a row or raising PropsForChanges.
            foreach (TableRow row in _tifsTable.Rows)
            {
                if ((row.Tag as ChartObjectTimeFrameTableItem).TFValue.GetValue() == tfValue.GetValue())
                {
                    return;
                }
            }
            TableRow insertedRow = _tifsTable.GetOrCreateRow(new ChartObjectTimeFrameTableItem(tfValue));
            // Each new row needs its cell styles: a read-only first column and an editable second
            // column carrying the remove images.
            SetFormatToTTFRows(insertedRow);
            // Called directly, with null arguments, only to raise PropsForChanges after the row is
            // added.
            _tifsTable_RowClick(null, null);
            UpdateTableVisibility();
        }


        private void AddTFButton_Click(object sender, EventArgs e)
        {
            // The button's Location is in its parent's coordinates, so the parent converts it to
            // screen coordinates, and adding the height drops the menu under the button's bottom
            // edge. With the button at (0,0) and 21 pixels high, the menu opens 21 pixels below
            // the parent's top-left corner on screen.
            System.Drawing.Point buttonLocation = _addTifButton.Parent.PointToScreen(_addTifButton.Location);
            buttonLocation.Y += _addTifButton.Height;
            _addTableMenu.ShowDropDown(buttonLocation);
        }

        public void ApplyChanges()
        {
        }

        public void UpdateTableVisibility()
        {
            // Shows the table whether or not it has any rows.
            _tifsTable.Visible = true;
        }

        public void ExportProperties(ArrayList arrayProperties)
        {
            // Ends any edit still in progress before the rows are read.
            if (_tifsTable.IsEditing)
            {
                _tifsTable.EndEdit(true);
            }
            PropertyItem.AddLocFieldToProps(arrayProperties, "ChartObjectTFList");
            PropertyItem chartObjectTFsProp = new PropertyItem();
            chartObjectTFsProp.Name = "property.Visibility";
            chartObjectTFsProp.Category = "ChartObjectTFList";
            // The filter receives the rows' time frames in table order. An empty table yields an
            // empty filter, which is still added to the properties.
            TimeFramesFilter filter = new TimeFramesFilter();
            foreach (TableRow row in _tifsTable.Rows)
            {
                ChartObjectTimeFrameTableItem tableRow = (ChartObjectTimeFrameTableItem)row.Tag;
                filter.AddAvailableTF(tableRow.TFValue);
            }
            chartObjectTFsProp.Value = filter;
            arrayProperties.Add(chartObjectTFsProp);
        }

        public void CancelChanges()
        {
        }

        void TifsTable_AfterButtonItem(GridItem item, int index)
        {
            // Removes the row identified by the item's ItemId, then raises PropsForChanges in the
            // same way that adding a row does.
            _tifsTable.RemoveRow(item.ItemId);
            _tifsTable_RowClick(null, null);
            UpdateTableVisibility();
        }

        private void SetFormatToTTFRows(TableRow row)
        {
            CellStyle insertItemCell = new CellStyle();
            insertItemCell = new CellStyle();
            row.Cells[0, true].Control = insertItemCell;
            row.Cells[0, true].ReadOnly = true;

            insertItemCell = new CellStyle();
            // Column 1 uses the remove icons, normal and hover, as its dropdown button images,
            // with a dropdown 174 pixels wide.
            insertItemCell.DropDownWidth = 174;
            insertItemCell.DropDownButtonImage = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            insertItemCell.DropDownHoverButtonImage = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            row.Cells[1, true].Control = insertItemCell;
            row.Cells[1, true].ReadOnly = false;
        }
        /// <summary>
        ///  Распаковка и заполнение таблицы TF
        /// </summary>
        internal void LoadProperties(ArrayList props)
        {
            // Clears the existing rows first, so loading replaces the list rather than extending
            // it.
            _tifsTable.ResetRows();
            PropertyItem prop = PropertyItem.Find(props, "ChartCurrentTF");
            if (prop != null)
            {
                // The ChartCurrentTF value is cast to TimeFrame without a check, so that property
                // must hold a TimeFrame.
                _addTableMenu.SelectedTimeFrame = (TimeFrame)prop.Value;
            }
            foreach (object propItem in props)
            {
                if (propItem is PropertyItem)
                {
                    PropertyItem propObj = propItem as PropertyItem;
                    if (propObj.Name == "property.Visibility")
                    {
                        TimeFramesFilter tfa = propObj.Value as TimeFramesFilter;
                        // Skips properties with another name and any whose value is not a
                        // TimeFramesFilter with a TFList. Rows are added in the TFList
                        // dictionary's enumeration order, and no PropsForChanges is raised while
                        // loading.
                        if (tfa != null && tfa.TFList != null)
                        {
                            foreach (KeyValuePair<int, TimeFrame> item in tfa.TFList)
                            {
                                ChartObjectTimeFrameTableItem tfValue = new ChartObjectTimeFrameTableItem(item.Value);
                                TableRow insertedRow = _tifsTable.GetOrCreateRow(tfValue);
                                SetFormatToTTFRows(insertedRow);
                            }
                        }
                    }
                }
            }
            UpdateTableVisibility();
        }

        public void ThemeChanged()
        {
            _tifsTable.ThemeChanged();
            _addTifButton.Image = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
        }

        public event EventHandler PropsForChanges;

        private void _tifsTable_RowClick(object sender, EventArgs e)
        {
            // Raises PropsForChanges with a null sender and null arguments, so handlers learn only
            // that the list changed.
            if (PropsForChanges != null)
            {
                PropsForChanges(null, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            _addTableMenu = new TimeFrameSelector();
            _addTifButton = new AdvancedButton();
            _tifsTable = new QuickTable();
            SuspendLayout();

            _addTableMenu.Visible = false;

            _addTifButton.Checked = false;
            _addTifButton.Cursor = Cursors.Hand;
            _addTifButton.DialogResult = DialogResult.None;
            _addTifButton.Image = null;
            _addTifButton.ImageAlign = ContentAlignment.MiddleCenter;
            _addTifButton.Location = new Point(0, 0);
            _addTifButton.Name = "addTifButton";
            _addTifButton.Size = new Size(45, 21);
            _addTifButton.TabIndex = 0;
            _addTifButton.TabStop = true;
            _addTifButton.Style = AdvancedButtonStyle.Standard;
            _addTifButton.Text = "Add";
            _addTifButton.Click += new EventHandler(AddTFButton_Click);

            _tifsTable.AllowDrop = true;
            _tifsTable.RowHeight = 18;
            _tifsTable.Location = new Point(0, 27);
            _tifsTable.Name = "tifsTable";
            _tifsTable.AllowReorder = false;
            _tifsTable.Size = new Size(418, 373);
            _tifsTable.SortColumnIndex = -1;
            _tifsTable.IsLiveUpdating = false;
            _tifsTable.TabIndex = 6;
            _tifsTable.Text = "tifsTable";

            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.Transparent;
            Controls.Add(_addTableMenu);
            Controls.Add(_addTifButton);
            Controls.Add(_tifsTable);
            Name = "ChartObjectTifManager";
            ResumeLayout(false);
        }

        /// <summary>
        /// Forwards the interface's Visible to the control's own Visible property.
        /// </summary>
        bool ITifManager.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }
    }
}
