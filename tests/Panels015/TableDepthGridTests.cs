using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using QuickTableControls;
using Tests.Connect006;
using Xunit;

namespace Tests.Panels015
{
    public class TableDepthGridTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TableDepthGridTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The market-depth grid (App.Tables.QuickTable) draws its content into its back buffer and copies it to the
        /// screen in its paint (a memory context, the buffer selected into it, BitBlt): on screen its header row
        /// shows the header's fill and the columns' names, not an empty control.
        /// </summary>
        [Fact]
        public void DepthGridShowsItsHeaderOnScreen()
        {
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(400, 300), BackColor = Color.Magenta })
            {
                App.Tables.QuickTable grid = new App.Tables.QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                // The shown window is resized, as the workspace lays out a new panel: the grid makes its back buffer of
                // the new size and has its content drawn into it.
                form.Size = new Size(420, 300);
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 1500)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                Rectangle header = grid.RectangleToScreen(new Rectangle(0, 0, grid.Width, 25));
                HashSet<int> colours = new HashSet<int>();
                using (Bitmap screen = new Bitmap(header.Width, header.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(screen))
                    {
                        graphics.CopyFromScreen(header.Location, Point.Empty, header.Size);
                    }
                    for (int x = 0; x < screen.Width; x++)
                    {
                        for (int y = 0; y < screen.Height; y++)
                        {
                            colours.Add(screen.GetPixel(x, y).ToArgb());
                        }
                    }
                }
                Assert.True(colours.Count > 2, "the grid's header is not drawn: " + colours.Count + " colour(s)");
                form.Close();
            }
        }

        /// <summary>
        /// The depth grid's export with its default arguments (as the depth panel's Export writes it) heads its columns
        /// as the grid shows them by default: size, price, market participant.
        /// </summary>
        [Fact]
        public void DepthGridExportHeadsItsShownColumns()
        {
            using (App.Tables.QuickTable grid = new App.Tables.QuickTable())
            {
                Assert.Equal(new[] { "panel.Level2.Size", "panel.Level2.Price", "panel.Level2.MPID" }.Select(Charting.Localization2.Translate), grid.GetExportDataTable().Headers);
            }
        }

        /// <summary>
        /// The positions panel's grid lines item (property.gridShow, as the panel lists it for its settings dialog): its
        /// combo entry "all" applied through the panel's callBack (as the dialog's OK) makes the table draw a vertical line
        /// after its first column and a horizontal one under a row, "none" neither, and the item listed again shows the
        /// entry picked.
        /// </summary>
        [Fact]
        public void GridLinesItemDrawsThePickedLinesAndShowsThePick()
        {
            var cache = Tests.Core018.PositionTests.Connect(server.Address);
            var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
            cache.ConnectionManager.PlaceOrder(Tests.Core018.PositionTests.MarketOrder(cache, cache.Instruments.GetInstrumentByTradableRoute("1001", 1), Tests.Core018.PositionTests.Buy, account));
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                workspace.HostForm.Show();
                workspace.HostForm.Size = new Size(800, 600);
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                QuickTable table = panel.PositionStore;
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                while ((table.IsUpdating || TableAndRestoreTests.Populating(panel) || table.Rows.Count == 0 || table.Rows[0].Bounds.Height == 0) && watch.ElapsedMilliseconds < 10000)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(table.Rows.Count > 0 && table.Rows[0].Bounds.Height > 0, "the position is not listed");

                foreach (var pick in new[] { new { Key = "property.gridType.all", Lines = true }, new { Key = "property.gridType.none", Lines = false } })
                {
                    ArrayList properties = panel.Properties;
                    Charting.DynProperty item = Charting.DynProperty.FindProperty(properties, "property.gridShow");
                    Utils.ComboItem entry = item.Items.Cast<Utils.ComboItem>().Single(i => i.Text == Charting.Localization2.Translate(pick.Key));
                    item.Value = entry.value;
                    panel.callBack(properties);
                    // The callBack's populate (its zero positions item) fills the table again on the pool: read after that fill.
                    Assert.True(TableAndRestoreTests.PumpUntil(() => !TableAndRestoreTests.Populating(panel)), pick.Key + ": the populate did not end");

                    using (Bitmap picture = new Bitmap(table.Width, table.Height))
                    {
                        table.DrawToBitmap(picture, new Rectangle(0, 0, table.Width, table.Height));
                        Rectangle row = Tests.Core018.PositionTests.RowsOf(table)[0].Bounds;
                        Rectangle first = table.Columns.Where(c => c.HeaderBounds.Width > 0).OrderBy(c => c.HeaderBounds.Left).First().HeaderBounds;
                        int grid = table.SeparatorColor.ToArgb();
                        Assert.True(pick.Lines == (picture.GetPixel(first.Right, row.Top + row.Height / 2).ToArgb() == grid), pick.Key + ": the vertical line is " + (pick.Lines ? "not drawn" : "drawn"));
                        Assert.True(pick.Lines == (picture.GetPixel(first.Left + 3, row.Bottom - 1).ToArgb() == grid), pick.Key + ": the horizontal line is " + (pick.Lines ? "not drawn" : "drawn"));
                    }
                    Assert.Equal(entry.value, Charting.DynProperty.FindProperty(panel.Properties, "property.gridShow").Value);
                }
            }
            finally
            {
                foreach (App.Panels.ApplicationPanelBase panel in workspace.PanelList.Cast<object>().OfType<App.Panels.ApplicationPanelBase>().ToList())
                {
                    workspace.RemovePanel(panel);
                    panel.Dispose();
                }
                workspaces.CloseWorkspace(workspace, false);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The market depth's grid lines item on EUR/USD: "all" applied through the panel's callBack draws its tables'
        /// lines below the header in the depth's grid colour (the theme's, as a new panel gets it), "none" none.
        /// </summary>
        [Fact]
        public void DepthGridLinesItemDrawsThePickedLines()
        {
            new Tests.Chart017.ChartHistoryTests(server).Connect();
            App.Runtime.ThemeManager.Colors = new App.Runtime.BitmapLoader(Charting.Localization2.GetBitmap);
            App.Runtime.ThemeManager.CursorSource = new App.Runtime.CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            App.Runtime.ThemeManager.Buttons = new App.Runtime.IconLoader(Charting.Localization2.GetIcon);
            App.Runtime.ThemeManager.Lookup = new App.Runtime.StringLoader(Charting.Localization2.Translate);
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm.myDesignMode = false;
            _ = Screens.MainForm.Instance.Handle;
            using (var panel = new Positions.MarketDepthPanel(Charting.AppContext.Instance) { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(500, 600) })
            {
                panel.Show();
                typeof(Positions.MarketDepthPanel).GetMethod("OnSymbolChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, new object[] { TradeHistory.TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD") });
                int grid = panel.DepthView.FocusedItemForeColor.ToArgb();
                foreach (var pick in new[] { new { Key = "property.gridType.all", Lines = true }, new { Key = "property.gridType.none", Lines = false } })
                {
                    ArrayList properties = panel.Properties;
                    Charting.DynProperty item = Charting.DynProperty.FindProperty(properties, "property.gridShow");
                    item.Value = item.Items.Cast<Utils.ComboItem>().Single(i => i.Text == Charting.Localization2.Translate(pick.Key)).value;
                    panel.callBack(properties);

                    int drawn = 0;
                    System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                    while (watch.ElapsedMilliseconds < (pick.Lines && drawn == 0 ? 15000 : 1500))
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                        drawn = 0;
                        foreach (App.Tables.QuickTable table in MarketDepthTests.Descendants(panel).OfType<App.Tables.QuickTable>().Where(t => t.Visible && t.Height > 100))
                        {
                            // Below the header (25 pixels), which draws its own column separators.
                            Rectangle rows = table.RectangleToScreen(new Rectangle(0, 26, table.Width, 75));
                            using (Bitmap screen = new Bitmap(rows.Width, rows.Height))
                            {
                                using (Graphics graphics = Graphics.FromImage(screen))
                                {
                                    graphics.CopyFromScreen(rows.Location, Point.Empty, rows.Size);
                                }
                                for (int x = 0; x < screen.Width; x++)
                                    for (int y = 0; y < screen.Height; y++)
                                        drawn += screen.GetPixel(x, y).ToArgb() == grid ? 1 : 0;
                            }
                        }
                    }
                    Assert.True(pick.Lines ? drawn > 200 : drawn == 0, pick.Key + ": " + drawn + " pixel(s) of the grid colour");
                }
                panel.Close();
            }
            TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
        }
    }
}
