namespace Positions
{
    using System.Collections.Generic;
    using Accounts;
    using QuickTableControls;

    /// <summary>
    /// The positions of the rows the table shows now (rows hidden by a filter or a collapsed group left out),
    /// for the "reverse all for account" item, with their count.
    /// </summary>
    public partial class PositionsPanel
    {
        private List<OrderTypes.Position2> GetVisibleRows(ref int count)
        {
            var positions = new List<OrderTypes.Position2>();
            if (PositionStore != null)
            {
                for (int i = 0; i < PositionStore.Rows.Count; i++)
                {
                    TableRow row = PositionStore.Rows[i];
                    if (row != null && row.IsShown && row.Item is PositionRow item && item.Position != null)
                        positions.Add(item.Position);
                }
            }
            count = positions.Count;
            return positions;
        }
    }
}
