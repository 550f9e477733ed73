/*
 * Shows a reusable popup with a three-column table of instrument details. ShowPopup lazily creates
 * the single instance, refreshes its theme, sets the title, refills the table from the given rows
 * and shows it at the screen location. Disposal clears the static instance, so the next call
 * builds a fresh form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Screens
{
    [Controls2.ScreenNameAttribute("InstrumentDetailsPopupForm")]
    public partial class InstrumentDetailsPopupForm : AdvancedControls.AdvancedPopupForm
    {
        private InstrumentDetailsPopupForm()
        {
            // The table exists before InitializeComponent and is bound with a template row, so its
            // three columns are ready for header text in FillTable.
            resultsTable = new QuickTableControls.QuickTable();
            InitializeComponent();
            HasCaption = true;
            DrawThemeFooter = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Padding = new Padding(3);
            ShowInTaskbar = false;

            resultsTable.BindTable(new InstrumentDetailRow(), null);
            resultsTable.Dock = DockStyle.Fill;
            resultsTable.ShowFilterRow = false;
            resultsTable.FullRowSelect = true;
            resultsTable.AllowTotal = false;
            resultsTable.AutoSizeColumns = true;
            resultsTable.PopupMenu = new ChartActionToolStrip();
            this.Controls.Add(resultsTable);
        }

        public static void ShowPopup(string FormText, string column0Name, string column1Name, string column2Name, List<string[]> rowColumnValues, Point screenLocation)
        {
            if (instance == null)
            {
                instance = new InstrumentDetailsPopupForm();
            }
            instance.RefreshTheme();
            instance.Text = FormText;
            instance.FillTable(column0Name, column1Name, column2Name, rowColumnValues);
            instance.ShowForm(screenLocation, null);
        }

        /// <summary>
        /// Each array must hold at least three strings, and any extras are ignored. An empty list
        /// leaves an empty table.
        /// </summary>
        private void FillTable(string column0Name, string column1Name, string column2Name, List<string[]> rowColumnValues)
        {
            resultsTable.tableColumns[0].HeaderText = column0Name;
            resultsTable.tableColumns[1].HeaderText = column1Name;
            resultsTable.tableColumns[2].HeaderText = column2Name;
            // The sort index and old rows are cleared first, so nothing from a previous popup
            // remains.
            resultsTable.SortColumnIndex = -1;
            resultsTable.ResetRows();
            foreach (string[] rowColumnValue in rowColumnValues)
            {
                resultsTable.GetOrCreateRow(new InstrumentDetailRow(rowColumnValue[0], rowColumnValue[1], rowColumnValue[2], Charting.AppContext.Instance.GetSettings()));
            }
            resultsTable.SortColumns();
            resultsTable.UpdateAllItems(false);
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            // Clearing the static reference makes ShowPopup build a new form instead of reusing a
            // disposed one.
            instance = null;
            base.Dispose(disposing);
        }

        public void RefreshTheme()
        {
            // The table's theme is refreshed before the form's own theme.
            resultsTable.ThemeChanged();
            base.ThemeChanged();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new Size(296, 220);
            this.Name = "InstrumentDetailsPopupForm";
            this.Text = "";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
