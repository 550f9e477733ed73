/*
 * Lets the user choose which time zones the session lists, using a checkable grid of every system
 * time zone sorted by offset and name. A static field holds one form instance: Instance reuses it
 * or recreates it, and closing the form clears it. The constructor builds the grid and fills it,
 * then applies the theme and the text. LoadTimeZones copies the session's zone ids into
 * SelectedZoneIds, check changes edit that copy, and only OK writes it back. Reset writes to the
 * session directly and reloads the grid.
 */
using System;

using System.ComponentModel;

using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
// A row of the selector's grid offering one time zone.
using TimeZoneItem = Screens.TimeZoneTable;

namespace App.ConnectionSetup {
    public partial class TimeZoneSelectorForm : AdvancedForm {
        public System.Collections.Generic.List<string> SelectedZoneIds;

        private static TimeZoneSelectorForm instance = null;

        private System.ComponentModel.IContainer components = null;

        private AdvancedButton okButton;

        private AdvancedButton cancelButton;

        private AdvancedButton resetButton;

        /// <summary>
        /// A visible form is brought to the front and returned. A null or disposed form is replaced
        /// by a new one. A hidden form that is not disposed is returned as it is.
        /// </summary>
        public static TimeZoneSelectorForm Instance {
            get {
                if (instance != null && instance.Visible) {
                    instance.BringToFront();
                } else if (instance == null || instance.IsDisposed) {
                    instance = new TimeZoneSelectorForm();
                }

                return instance;
            }
        }

        private TimeZoneSelectorForm() : base(false) {
            InitializeComponent();
            instance = this;
            // The grid must exist before ThemeChanged runs, because that override calls the grid's
            // ThemeChanged.
            CreateGrid();
            LoadTimeZones();
            ThemeChanged();
            ApplyLocalization();
        }

        public override void ThemeChanged() {
            base.ThemeChanged();
            timeZoneGrid.ThemeChanged();
            BackColor = ThemeManager.GetInstance().ActiveTheme.Colors.Window_BackgroundColor;
        }

        private void ApplyLocalization() {
            okButton.Text = global::Charting.Localization2.Translate("screen.TimeZoneSelector.butOK");
            cancelButton.Text = global::Charting.Localization2.Translate("screen.TimeZoneSelector.butCancel");
            resetButton.Text = global::Charting.Localization2.Translate("screen.TimeZoneSelector.butResetToDefault");
            resetButton.Tooltip = global::Charting.Localization2.Translate("screen.TimeZoneSelector.butResetToDefault.ToolTip");
            Text = global::Charting.Localization2.Translate("screen.TimeZoneSelector.title");
        }

        private void CreateGrid() {
            timeZoneGrid = new QuickTableControls.QuickTable();
            timeZoneGrid.BindTable(new TimeZoneItem(), null);
            Controls.Add(timeZoneGrid);
            // The grid keeps an 8-pixel margin on the left and right and leaves a strip along the
            // bottom for the buttons; its four-side anchor keeps this layout when the form is
            // resized.
            timeZoneGrid.Size = new System.Drawing.Size(Width - 16, Height - 87);
            timeZoneGrid.Location = new System.Drawing.Point(8, 30);
            timeZoneGrid.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            timeZoneGrid.AllowSorting = false;
            timeZoneGrid.AllowColumnReorder = false;
            timeZoneGrid.AllowColumnResize = false;
            timeZoneGrid.AllowDrop = false;
            timeZoneGrid.ShowContextMenu = false;
            timeZoneGrid.AllowMultiSelect = false;
            timeZoneGrid.FullRowSelect = true;
            timeZoneGrid.AutoSizeColumns = true;
            timeZoneGrid.ItemSorter = new QuickTableControls.DefaultItemSorter();
            timeZoneGrid.ShowRowNumbers = false;
            timeZoneGrid.CheckOnClick = true;
            timeZoneGrid.AfterEditItem += TimeZoneGrid_RowCheckChanged;
        }

        private void LoadTimeZones() {
            timeZoneGrid.ResetRows();
            timeZoneGrid.IsUpdating = true;
            // Copying into a new list keeps check changes away from the session's own list until
            // OK writes them back.
            string[] array = new string[AppContext.Instance.GetSession().TimeZoneIds.Count];
            AppContext.Instance.GetSession().TimeZoneIds.CopyTo(array);
            SelectedZoneIds = new System.Collections.Generic.List<string>(array);
            System.Collections.Generic.List<System.TimeZoneInfo> list = new System.Collections.Generic.List<System.TimeZoneInfo>(System.TimeZoneInfo.GetSystemTimeZones());
            // TimeZoneInfoComparer orders the zones by offset and breaks ties by display name.
            list.Sort(new TimeZoneInfoComparer());
            foreach (System.TimeZoneInfo timeZone in list) {
                TimeZoneItem item = new TimeZoneItem(timeZone);
                timeZoneGrid.GetOrCreateRow(item);
                GridCellEditors.CellEditorFactory editor = new GridCellEditors.CellEditorFactory();
                // A row starts checked only when its zone is the session's active time zone; when
                // there is no active zone, no row is checked.
                item.Row.Cells[0, true].Checked = ((AppContext.Instance.GetSession().ActiveTimeZone != null) ? (AppContext.Instance.GetSession().ActiveTimeZone.Id == timeZone.Id) : false);
                if (item.Row.Cells[0, true].Checked) {
                    item.Row.Cells[0, true].Text = "";
                }

                item.Row.Cells[0, true].Style = editor;
                item.Row.Cells[0, true].Style.Kind = 4;
            }

            timeZoneGrid.IsUpdating = false;
            timeZoneGrid.ApplyLink();
        }

        private void TimeZoneGrid_RowCheckChanged(object sender, ITableItem item, int index, object value, int comboIndex) {
            TimeZoneItem zoneItem = item as TimeZoneItem;
            // Checking a row adds its zone id to SelectedZoneIds and unchecking removes the first
            // occurrence; the row is then redrawn.
            if ((bool)value) {
                SelectedZoneIds.Add(zoneItem.TimeZone.Id);
            } else {
                SelectedZoneIds.Remove(zoneItem.TimeZone.Id);
            }

            zoneItem.Row.RefreshColumns(zoneItem);
        }

        private void OkButton_Click(object sender, System.EventArgs e) {
            // Clear and AddRange keep the same session list object and give it the selected ids.
            AppContext.Instance.GetSession().TimeZoneIds.Clear();
            AppContext.Instance.GetSession().TimeZoneIds.AddRange(SelectedZoneIds);
            Close();
        }

        /// <summary>
        /// Closing without writing drops every check change, since only SelectedZoneIds held them.
        /// </summary>
        private void CancelButton_Click(object sender, System.EventArgs e) {
            Close();
        }

        private void ResetButton_Click(object sender, System.EventArgs e) {
            // Reset changes the session at once, without waiting for OK. With defaults A and B and
            // active zone C the list becomes A, B, C, and LoadTimeZones then rebuilds
            // SelectedZoneIds and the grid from it.
            AppContext.Instance.GetSession().TimeZoneIds.Clear();
            AppContext.Instance.GetSession().TimeZoneIds.AddRange(AppContext.Instance.GetSession().DefaultTimeZoneIds);
            if (AppContext.Instance.GetSession().ActiveTimeZone != null && !AppContext.Instance.GetSession().TimeZoneIds.Contains(AppContext.Instance.GetSession().ActiveTimeZone.Id)) {
                AppContext.Instance.GetSession().TimeZoneIds.Add(AppContext.Instance.GetSession().ActiveTimeZone.Id);
            }

            LoadTimeZones();
        }

        protected override void OnClosed(System.EventArgs e) {
            // Clearing the field makes the next Instance access build a fresh form.
            instance = null;
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            okButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            resetButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)okButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cancelButton).BeginInit();
            SuspendLayout();
            okButton.Checked = false;
            okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            okButton.Image = null;
            okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            okButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            okButton.Location = new System.Drawing.Point(244, 464);
            okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            okButton.Name = "butOK";
            okButton.Size = new System.Drawing.Size(98, 25);
            okButton.TabIndex = 0;
            okButton.Style = AdvancedButtonStyle.Blue;
            okButton.Click += new System.EventHandler(OkButton_Click);
            okButton.Text = "butOK";
            okButton.Tooltip = null;
            cancelButton.Checked = false;
            cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            cancelButton.Image = null;
            cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            cancelButton.Location = new System.Drawing.Point(346, 464);
            cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            cancelButton.Name = "butCancel";
            cancelButton.Size = new System.Drawing.Size(98, 25);
            cancelButton.TabIndex = 0;
            cancelButton.Style = AdvancedButtonStyle.Standard;
            cancelButton.Click += new System.EventHandler(CancelButton_Click);
            cancelButton.Text = "butCancel";
            cancelButton.Tooltip = null;
            resetButton.Checked = false;
            resetButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            resetButton.DialogResult = System.Windows.Forms.DialogResult.None;
            resetButton.Image = null;
            resetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            resetButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            resetButton.Location = new System.Drawing.Point(16, 464);
            resetButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            resetButton.Name = "butResetToDefault";
            resetButton.Size = new System.Drawing.Size(120, 25);
            resetButton.TabIndex = 0;
            resetButton.Style = AdvancedButtonStyle.Standard;
            resetButton.Click += new System.EventHandler(ResetButton_Click);
            resetButton.Text = "butResetToDefault";
            resetButton.Tooltip = null;
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            base.ClientSize = new System.Drawing.Size(460, 505);
            MinimumSize = new System.Drawing.Size(460, 505);
            base.Controls.Add(cancelButton);
            base.Controls.Add(okButton);
            base.Controls.Add(resetButton);
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            base.Name = "TimeZoneSelector";
            Text = "TimeZoneSelector";
            ((System.ComponentModel.ISupportInitialize)okButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)cancelButton).EndInit();
            ResumeLayout(false);
        }
    }
}
