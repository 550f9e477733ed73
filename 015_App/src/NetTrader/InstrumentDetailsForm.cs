/*
 * Shows a captioned popup holding a three-column table of string rows. ShowDetails builds one
 * shared instance on first use and reuses it afterwards. On each call it refreshes the table
 * theme, sets the title, replaces all headers and rows, and shows the popup at the given point.
 * Dispose clears the shared reference, so the next ShowDetails after disposal builds a fresh form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using QuickTables;
using Grid;
using AppSettings;


namespace NetTrader
{
    [ControlName("InstrumentDetailsPopupForm")]
    public class InstrumentDetailsForm : TabChildControlAdvanced
    {
        private QuickTable2 tableDetails;
        private static InstrumentDetailsForm instrumentDetailsPopupForm;
        private System.ComponentModel.IContainer components = null;

        private InstrumentDetailsForm() : base()
        {
            this.tableDetails = new QuickTable2();
            InitializeComponent();

            this.HasCaption = true;
            this.DrawThemeFooter = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Padding = new Padding(3);
            this.ShowInTaskbar = false;
            // 
            // tableDetails
            // 
            this.tableDetails.SetTableParams(new InstrumentDetailRow(), null);
            this.tableDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableDetails.ShowHeaderPanel = false;
            this.tableDetails.HighlightRowOnMouse = true;
            this.tableDetails.AllowTotal = false;
            this.tableDetails.NoRowSelection = true;
            this.tableDetails.ComparerProvider = new AccountToolStrip();

            this.Controls.Add(this.tableDetails);
        }

        public static void ShowDetails(string FormText, string column0Name, string column1Name, string column2Name,
                                                          List<string[]> rowColumnValues, Point screenLocation)
        {
            // Built only when no instance exists; Dispose resets the field, so a disposed form is
            // never reused.
            if(instrumentDetailsPopupForm == null)
                instrumentDetailsPopupForm = new InstrumentDetailsForm();

            // Applies the current theme on every showing, because the shared form may have been
            // built under an earlier theme.
            instrumentDetailsPopupForm.RefreshTheme();
            instrumentDetailsPopupForm.Text = FormText;
            instrumentDetailsPopupForm.FillInstrumentsDetailsTable(column0Name, column1Name, column2Name, rowColumnValues);
            instrumentDetailsPopupForm.ShowForm(screenLocation);
        }

        private void FillInstrumentsDetailsTable(string column0Name, string column1Name, string column2Name, List<string[]> rowColumnValues)
        {
            // Headers are overwritten on each call, so one popup can show differently labelled
            // data each time.
            tableDetails.tableColumns[0].HeaderText = column0Name;
            tableDetails.tableColumns[1].HeaderText = column1Name;
            tableDetails.tableColumns[2].HeaderText = column2Name;
            // Drops any sort column chosen earlier before the old rows are cleared and new ones
            // added.
            tableDetails.SortedColumnIndex = -1;
            tableDetails.MainDataClear();
            foreach (var row in rowColumnValues)
                tableDetails.AddRow(new InstrumentDetailRow(row[0], row[1], row[2], AppContext2.AppContext.CurrentUser().GetSessionSettings()));
            tableDetails.Repaint();
            tableDetails.Refresh(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            { components.Dispose(); }

            // Clearing the shared field makes the next ShowDetails build a new form instead of
            // using this disposed one.
            instrumentDetailsPopupForm = null;
            base.Dispose(disposing);
        }

        public void RefreshTheme()
        {
            tableDetails.ThemeChanged();
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // InstrumentDetailsPopupForm
            //
            this.ClientSize = new System.Drawing.Size(296, 220);
            this.Name = "InstrumentDetailsPopupForm";
            this.Text = "";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
