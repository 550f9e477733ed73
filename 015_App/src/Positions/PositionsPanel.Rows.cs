namespace Positions
{
    using System;
    using Accounts;
    using QuickTableControls;
    using com.TalnoNor.Trading.util;

    /// <summary>
    /// The cell settings of a position row, made each time a row is added (the positions twin of
    /// the orders panel's PopulateRow; the older rendering of this panel does the same in
    /// UpdateRowCells): the symbol cell's text, the stop-loss (10), advanced SL/TP (50) and
    /// take-profit (11) cells, and the close button (45).
    /// </summary>
    public partial class PositionsPanel
    {
        private void BuildPositionRow(TableRow row)
        {
            try
            {
                PositionRow item = row?.Item as PositionRow;
                if (PositionStore == null || item == null)
                {
                    return;
                }
                OrderTypes.Position2 position = item.Position;
                for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                {
                    CellStyle cp = null;
                    switch (i)
                    {
                        case 0:
                            row.Cells[i, true].FormattedText = Utils.GetInstrumentText(position?.GetInstrument());
                            break;
                        // A position with no stop-loss order whose instrument and account allow
                        // none keeps its SL cells read-only; the take-profit cell likewise.
                        case 10:
                        case 50:
                            cp = new CellStyle { Kind = 174, Wrap = false };
                            if (position != null && position.GetStopLossOrder() == null
                                && !Utils.IsStopLossAllowed(position.GetInstrument(), position.GetAccount()))
                            {
                                row.Cells[i, true].ReadOnlyCondition = () => true;
                            }
                            break;
                        case 11:
                            cp = new CellStyle { Kind = 174, Wrap = false };
                            if (position != null && position.GetTakeProfitOrder() == null
                                && !Utils.IsTakeProfitAllowed(position.GetInstrument(), position.GetAccount()))
                            {
                                row.Cells[i, true].ReadOnlyCondition = () => true;
                            }
                            break;
                        case 45:
                            cp = new CellStyle { Kind = 174 };
                            cp.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                            cp.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                            break;
                    }
                    // Frozen columns keep their own settings; only the cells given a style above
                    // take it.
                    if (cp != null && !PositionStore.tableColumns[i].Frozen)
                    {
                        row.Cells[i, true].Style = cp;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }
    }
}
