using QuickTableControls;

namespace BuilderPanels
{
    public partial class OptimizerPanel
    {
        /// <summary>The table of optimization results (the view's first table; the parent panel searches and edits it).</summary>
        internal QuickTable myInputTable
        {
            get { return resultsTable; }
        }

        /// <summary>The table of walk-forward steps (the view's second table).</summary>
        internal QuickTable myResultsTable
        {
            get { return walkForwardTable; }
        }

        /// <summary>The script item's settings the optimizer shows (the IDE's active item).</summary>
        internal Builder.BackTestSettings Settings
        {
            get { return CurrentSettings; }
        }

        /// <summary>The name of the table GetActiveTable last found under the cursor (the parent panel's header).</summary>
        internal string myScannerToolPanelStr
        {
            get { return activeTableName; }
        }
    }
}
