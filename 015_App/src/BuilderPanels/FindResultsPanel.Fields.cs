using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Panels;
using Charting;
using Controls2;
using QuickTableControls;
using Resources;
using TableRow = QuickTableControls.TableRow;

namespace BuilderPanels
{
    partial class FindResultsPanel
    {
        private QuickTable resultsTable;
        private ChartActionToolStrip toolBar;
        private List<FindResult> findResults;
    }
}
