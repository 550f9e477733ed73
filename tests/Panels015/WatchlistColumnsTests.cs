using System.Windows.Forms;
using Accounts;
using QuickTableControls;
using Xunit;
using ColumnKind = WatchlistColumns.ColumnKind;

namespace Tests.Panels015
{
    public class WatchlistColumnsTests
    {
        /// <summary>
        /// The watchlist's table, bound to its row type as the watchlist panel binds it, has every column the
        /// panel places and watches (the override limits, the spot band override, open P/L and OSPG after the
        /// row's quote columns), and they start hidden.
        /// </summary>
        [Fact]
        public void WatchlistTableHasTheColumnsThePanelPlaces()
        {
            using (Form form = new Form())
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new WatchlistItem((TradeHistory.SessionSettings)null), null);

                ColumnKind[] placed =
                {
                    ColumnKind.COMMODITY_SPEC_OVERRIDE_TOTAL_LIMIT, ColumnKind.COMMODITY_SPEC_OVERRIDE_LIMIT,
                    ColumnKind.BAND_SPOT_OVERRIDE, ColumnKind.OPEN_PNL, ColumnKind.OSPG
                };
                Assert.Equal((int)ColumnKind.OSPG + 1, table.tableColumns.Count);
                foreach (ColumnKind kind in placed)
                {
                    Assert.Equal((int)kind, table.tableColumns[(int)kind].Index);
                    Assert.False(table.tableColumns[(int)kind].Visible);
                }
            }
        }
    }
}
