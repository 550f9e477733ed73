using com.TalnoNor.Trading.util;
using QuickTable = QuickTableControls.QuickTable;

namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        /// <summary>
        /// The server's limit of a panel's rows or of its count (GetThrottleLimit: the VALUE_THROTLING_* rules);
        /// -1 when there is none.
        /// </summary>
        public static int GetRowLimit(string panelName, Utils.ThrottlingControlType kind)
        {
            return GetThrottleLimit(panelName, kind);
        }

        /// <summary>
        /// Whether one more row fits under the panel's row limit; unlike IsRowLimitExceeded it tells the user
        /// nothing (the basket adds its rows quietly).
        /// </summary>
        public static bool CanAddRow(string panelName, QuickTable table)
        {
            int limit = GetThrottleLimit(panelName, Utils.ThrottlingControlType.ROWS);
            return limit == -1 || table.RowCount < limit;
        }

        /// <summary>The workspace shown now (ActiveWorkspace), as the chart panel walks its panels.</summary>
        public Workspace Workspace
        {
            get { return ActiveWorkspace; }
        }
    }
}
