/*
 * Shows the hits of a find-all search as rows of a read-only table and jumps to a hit when its row
 * is double-clicked. ShowResults stores the result list and writes one summary row, followed by
 * one row per hit that shows the owning panel's title and the text of the line at the hit's
 * offset. The double-click handler maps a row back into that same stored list, so the row order
 * ShowResults writes and the list index must stay in step.
 */
using System;
using System.Windows.Forms;
using App.Panels;
using Charting;
using Controls2;
using QuickTableControls;
using Resources;
using TableRow = QuickTableControls.TableRow;

namespace BuilderPanels
{
    [ScreenName("FindResultsPanel")]
    internal partial class FindResultsPanel : ApplicationPanelBase
    {
        public FindResultsPanel(Charting.AppContext app) : base(app)
        {
            SetSizeLimited(700, 300);
            PositionOnOwner();
            jbInit();
            SymbolLinkEnabled = (false);
            AccountLinkEnabled = (false);
            ShowToolBar = (false);
        }

        public override string PanelHeader
        {
            get
            {
                return Localization2.Translate("resources.Builder.Panels.findResultsPanel.Header");
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (resultsTable != null)
            {
                resultsTable.ThemeChanged();
                // Reapplied after the table's own theme update so that alternate rows keep the
                // header's color.
                resultsTable.AlternateRowBackColor = resultsTable.HeaderBackColor;
            }
        }

        public override void jbInit()
        {
            toolBar = new ChartActionToolStrip();
            resultsTable = new QuickTable();
            // An empty OutputMessage serves as the row template and gives the table its Time and
            // Message columns; headers are hidden, so only the text shows.
            resultsTable.BindTable(new OutputMessage(), null);
            resultsTable.AlternateRowBackColor = resultsTable.HeaderBackColor;
            resultsTable.AllowSorting = (false);
            resultsTable.HeaderVisible = (false);
            resultsTable.AllowColumnReorder = (false);
            resultsTable.AutoScrollToLast = (true);
            resultsTable.MaxRowCount = 10000;
            resultsTable.Mode = QuickTableMode.ReadOnly;
            resultsTable.ShowGridLines = (false);
            resultsTable.CellBorder = CellBorderStyle2.None;
            resultsTable.Dock = System.Windows.Forms.DockStyle.Fill;
            // The toolbar strip doubles as the table's right-click menu.
            resultsTable.ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)toolBar;
            resultsTable.RowDoubleClicked += OnResultRowDoubleClicked;
            this.Controls.Add(resultsTable);
            this.PanelIcon = Localizer.GetIcon("resources.Builder.Panels.findResultsPanel.ico");
            this.InactiveImage = Localizer.GetImage("resources.Builder.Panels.findResultsPanel.ico");
            this.ActiveImage = Localizer.GetImage("resources.Builder.Panels.Inverse.findResultsPanel.png");
            VisName = Localization2.Translate("builder.findresults.caption");
        }

        private void OnResultRowDoubleClicked(QuickTable table, TableRow row)
        {
            try
            {
                if (findResults == null)
                {
                    return;
                }

                // Table row 0 is the summary line, so the row at index 2 selects findResults[1];
                // the summary or no-results row gives -1 and is ignored.
                int row_index = table.Rows.IndexOf(row) - 1;
                if (row_index < 0)
                {
                    return;
                }
                // Selects the hit in its own panel's editor, from its offset to that offset plus
                // the length of its Text; any exception here is swallowed.
                findResults[row_index].Panel.Editor.SelectRange(findResults[row_index].Offset,
                                        findResults[row_index].Offset + findResults[row_index].Text.Length);
            }
            catch
            {
            }
        }

        public override string ToString()
        {
            return ("BUILDERFINDRESULTSPANEL");
        }

        /// <summary>
        /// what is the searched text, shown in the caption and the summary row; earlier rows are
        /// cleared before new ones are written, and an empty list yields a single no-results row.
        /// </summary>
        public void ShowResults(System.Collections.Generic.List<FindResult> results, string what)
        {
            resultsTable.IsLiveUpdating = (true);
            VisName = Localization2.Translate("builder.mainform.menu.findresults") + " for \"" + what + "\"";
            findResults = (results);
            resultsTable.ResetRows();
            if (results.Count == 0)
            {
                resultsTable.GetOrCreateRow(new OutputMessage(" Find all \"" + what + "\" : no results!",
                                        Charting.AppContext.Instance.GetSettings()));
                return;
            }

            resultsTable.GetOrCreateRow(new OutputMessage(" Find all \"" + what + "\" : " + results.Count + " matching\n",
                         Charting.AppContext.Instance.GetSettings()));
            for (int i = 0; i < results.Count; i++)
            {
                resultsTable.GetOrCreateRow(new OutputMessage(" " + results[i].Panel.Title + ":   \"" + results[i].Panel.Editor.GetLineTextAt(results[i].Offset) + "\"\n",
                      Charting.AppContext.Instance.GetSettings()));
            }
            resultsTable.IsLiveUpdating = (false);
        }
    }
}
