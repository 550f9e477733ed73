using com.TalnoNor.Trading.util;
using QuickTable = QuickTableControls.QuickTable;

namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {

        /// <summary>
        /// Whether one more row fits under the panel's row limit; unlike IsRowLimitExceeded it tells the user
        /// nothing (the basket adds its rows quietly).
        /// </summary>
        public static bool CanAddRow(string panelName, QuickTable table)
        {
            int limit = GetThrottleLimit(panelName, Utils.ThrottlingControlType.ROWS);
            return limit == -1 || table.RowCount < limit;
        }
    }
}
