using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using AccountSelection;
using com.TalnoNor.Trading.util;
using QuickTableControls;
using Tests.Connect006;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>
    /// A grouped table's paint, and the panels of a workspace read back as at a restart, against the stand-in server.
    /// </summary>
    public class TableAndRestoreTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TableAndRestoreTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>A row of a symbol list grouped by exchange, as the gainers/losers list groups its rows.</summary>
        private class ExchangeRow : Accounts.TableItemBase, ITableItem2.ITableItem
        {
            private static readonly ColumnParams[] columns =
            {
                new ColumnParams("symbol", 100),
                new ColumnParams("exchange", 100)
            };

            private readonly string symbol;
            private readonly string exchange;

            public ExchangeRow(string symbol, string exchange)
                : base(null)
            {
                this.symbol = symbol;
                this.exchange = exchange;
            }

            public string ItemId => symbol;

            public int ColumnCount() => columns.Length;

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            public object getValue(int column) => column == 0 ? symbol : exchange;

            public string getColumnLabel(int column, out object value)
            {
                value = getValue(column);
                return value.ToString();
            }

            public ColumnParams GetColumnParams(int i) => columns[i];

            public override QuickTableComparingType GetDataType(int columnIndex)
            {
                return QuickTableComparingType.String;
            }
        }

        /// <summary>
        /// A table grouped by a column (SortColumnIndex2, as the group-by menus set it) paints each group's bar in the
        /// theme's group colours: every bar is filled with the group back colour (a group that threw stopped the paint
        /// before the next group's bar), and a collapsed group's bar shows its name.
        /// </summary>
        [Fact]
        public void GroupedTablePaintsItsGroupBars()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new ExchangeRow("", ""), null);
                table.SortColumnIndex2 = 1;
                form.Show();
                table.GetOrCreateRow(new ExchangeRow("EUR/USD", "STANDIN"));
                table.GetOrCreateRow(new ExchangeRow("XYZ", "OTHER"));
                table.CollapseAllGroups();
                Application.DoEvents();

                using (Bitmap picture = new Bitmap(table.Width, table.Height))
                {
                    table.DrawToBitmap(picture, new Rectangle(0, 0, table.Width, table.Height));
                    QuickTableControls.GroupRow[] groups = table.rows.OfType<QuickTableControls.GroupRow>().ToArray();
                    Assert.Equal(2, groups.Length);
                    foreach (QuickTableControls.GroupRow group in groups)
                    {
                        Assert.True(group.Bounds.Height > 0, "the group's bar was not laid out");
                        Color bar = picture.GetPixel(group.Bounds.Right - 60, group.Bounds.Top + group.Bounds.Height / 2);
                        Assert.Equal(table.GroupBackColor.ToArgb(), bar.ToArgb());
                        bool label = false;
                        for (int x = group.Bounds.Left + 26; x < group.Bounds.Left + 60; x++)
                            for (int y = group.Bounds.Top; y < group.Bounds.Bottom; y++)
                                label |= picture.GetPixel(x, y).ToArgb() != bar.ToArgb();
                        Assert.True(label, "the collapsed group's name is not drawn");
                    }
                }
                form.Close();
            }
        }

        /// <summary>
        /// The positions panel grouped by symbol (its group-by menu): a click on a group row collapses the group and a
        /// second click expands it again, collapsing all (a ctrl+click) hides every group's rows, and a workspace written
        /// and read back as at a restart brings the groups back as they were left (the table's groupsState).
        /// </summary>
        [Fact]
        public void GroupRowClickTogglesItsGroupAndTheGroupsComeBackAfterARestart()
        {
            var cache = Tests.Core018.PositionTests.Connect(server.Address);
            var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
            var book = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
            int before = book.Positions2.Count;
            foreach (string tradable in new[] { "1001", "1002" })
                cache.ConnectionManager.PlaceOrder(Tests.Core018.PositionTests.MarketOrder(cache, cache.Instruments.GetInstrumentByTradableRoute(tradable, 1), Tests.Core018.PositionTests.Buy, account));
            Assert.True(Tests.Core018.PositionTests.WaitFor(() => book.Positions2.Count >= before + 2), "the fills made no positions");
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace restored = null;
            try
            {
                workspace.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                QuickTable table = panel.PositionStore;
                Assert.True(PumpUntil(() => !table.IsUpdating && new[] { "EUR/USD", "GBP/USD" }.All(s => table.Rows.Any(r => r.Cells[0, true].Text == s))), "the positions are not listed");
                table.SortColumnIndex2 = 0;
                table.RebuildGroups(null);
                QuickTableControls.GroupRow[] groups = table.rows.OfType<QuickTableControls.GroupRow>().Where(g => g.GroupName.EndsWith("/USD")).ToArray();
                Assert.Equal(2, groups.Length);
                QuickTableControls.GroupRow group = groups[0];
                Assert.True(PumpUntil(() => group.Bounds.Height > 0), "the group row is not laid out");
                MethodInfo mouseDown = typeof(QuickTable).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, group.Bounds.Left + 150, group.Bounds.Top + group.Bounds.Height / 2, 0);
                mouseDown.Invoke(table, new object[] { click });
                Assert.False(group.IsExpanded || group.ChildRows.Any(r => r.ParentExpanded), "the click did not collapse the group");
                mouseDown.Invoke(table, new object[] { click });
                Assert.True(group.IsExpanded && group.ChildRows.All(r => r.ParentExpanded), "the second click did not expand the group");
                table.CollapseAllGroups();
                Assert.DoesNotContain(groups, g => g.IsExpanded);
                table.ExpandAllGroups();
                mouseDown.Invoke(table, new object[] { click });

                XmlDocument saved = workspace.BuildXmlDocument();
                Close(workspaces, workspace);
                workspace = null;
                workspaces.AddNewWorkspace();
                restored = workspaces.ActiveWorkspace;
                using (MemoryStream stream = new MemoryStream())
                {
                    saved.Save(stream);
                    Assert.True(restored.LoadFromStream(stream, "restored.wrk"));
                }
                restored.ApplyXmlSettings();
                // The settings read back start a populate (a fill on the pool) and queue the groups' rebuild on the tables'
                // worker: both end before the start's populate fills the table again, and the groups are read after that fill.
                panel = Assert.Single(restored.PanelList.Cast<App.Panels.ApplicationPanelBase>());
                Utils.StartQuickTableProcessor();
                bool regrouped = false;
                Utils.QueueJob(new Charting.WorkItem(state => regrouped = true, null));
                Assert.True(PumpUntil(() => regrouped && !Populating(panel)), "the restored settings' populate or regrouping did not end");
                restored.PopulateAllPanels(null);
                table = panel.PositionStore;
                Func<string, QuickTableControls.GroupRow> find = name => Tests.Core018.PositionTests.RowsOf(table).OfType<QuickTableControls.GroupRow>().FirstOrDefault(g => g.GroupName == name);
                Assert.True(PumpUntil(() => !Populating(panel) && !table.IsUpdating && find(group.GroupName) != null && find(groups[1].GroupName) != null), "the positions are not grouped after the restart");
                Assert.False(find(group.GroupName).IsExpanded || find(group.GroupName).ChildRows.Any(r => r.ParentExpanded), "the collapsed group came back expanded");
                Assert.True(find(groups[1].GroupName).IsExpanded, "the expanded group came back collapsed");
                // The regrouping the restored layout queues, run over groups as the populate makes them (expanded).
                table.ExpandAllGroups();
                table.RebuildGroups(null);
                Assert.False(find(group.GroupName).ChildRows.Any(r => r.ParentExpanded), "the regrouping showed the collapsed group's rows");
            }
            finally
            {
                if (workspace != null)
                    Close(workspaces, workspace);
                if (restored != null)
                    Close(workspaces, restored);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The positions panel, whose second row of its first populate starts another populate, as a second
        /// populate at the start (PopulateAllPanels) can while the first still fills the table on the pool.</summary>
        private class RepopulatedPositionsPanel : Positions.PositionsPanel
        {
            private int made;

            public RepopulatedPositionsPanel()
                : base(Charting.AppContext.Instance, false)
            {
            }

            public override Accounts.PositionRow CreatePositionItem(OrderTypes.Position2 pos, TradeHistory.SessionSettings sessionSettings)
            {
                if (pos != null && ++made == 2)
                    typeof(Positions.PositionsPanel).GetMethod("PopulatePositions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
                return base.CreatePositionItem(pos, sessionSettings);
            }
        }

        /// <summary>
        /// The positions panel grouped by symbol with its groups collapsed, its table's state (groupsState) read back by a
        /// new panel as at a restart, and a second populate started while the first fills the table: the groups come back
        /// collapsed (the second populate saved the groups the first had just made, open, over the restored state).
        /// </summary>
        [Fact]
        public void APopulateStartedDuringAnotherKeepsTheRestoredCollapsedGroups()
        {
            var cache = Tests.Core018.PositionTests.Connect(server.Address);
            var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
            var book = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
            int before = book.Positions2.Count;
            foreach (string tradable in new[] { "1001", "1002" })
                cache.ConnectionManager.PlaceOrder(Tests.Core018.PositionTests.MarketOrder(cache, cache.Instruments.GetInstrumentByTradableRoute(tradable, 1), Tests.Core018.PositionTests.Buy, account));
            Assert.True(Tests.Core018.PositionTests.WaitFor(() => book.Positions2.Count >= before + 2), "the fills made no positions");
            MethodInfo populate = typeof(Positions.PositionsPanel).GetMethod("PopulatePositions", BindingFlags.NonPublic | BindingFlags.Instance);
            Positions.PositionsPanel closed = new Positions.PositionsPanel(Charting.AppContext.Instance, false), restored = new RepopulatedPositionsPanel();
            try
            {
                closed.PositionStore.SortColumnIndex2 = 0;
                populate.Invoke(closed, null);
                closed.PositionStore.CollapseAllGroups();
                restored.PositionStore.SortColumnIndex2 = 0;
                restored.PositionStore.callBack(new System.Collections.ArrayList { closed.PositionStore.SaveState() });
                populate.Invoke(restored, null);
                QuickTableControls.GroupRow[] groups = restored.PositionStore.rows.OfType<QuickTableControls.GroupRow>().ToArray();
                Assert.True(groups.Length >= 2, "the positions are not grouped");
                Assert.DoesNotContain(groups, g => g.IsExpanded);
            }
            finally
            {
                closed.Dispose();
                restored.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The positions panel grouped by symbol with its groups collapsed, then ungrouped by its group-by item on the
        /// same column (ApplicationPanelBase.OnGroupByItemClicked, whose rebuild runs on the tables' worker): every
        /// position row is shown again, not only those of the groups that were expanded.
        /// </summary>
        [Fact]
        public void UngroupingWithACollapsedGroupShowsItsRows()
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
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                QuickTable table = panel.PositionStore;
                Assert.True(PumpUntil(() => !table.IsUpdating && table.Rows.Any(r => r.Cells[0, true].Text == "EUR/USD")), "the position is not listed");
                ClickGroupBy(panel, 0);
                Assert.Contains(table.Rows, r => r is QuickTableControls.GroupRow);
                table.CollapseAllGroups();
                ClickGroupBy(panel, 0);
                Assert.Equal(-1, table.SortColumnIndex2);
                Assert.DoesNotContain(table.Rows, r => r is QuickTableControls.GroupRow || !r.ParentExpanded);
            }
            finally
            {
                Close(workspaces, workspace);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The positions panel grouped by its open price, a column of doubles, by its group-by item after the symbol (its
        /// groups' state saved): one group row for each price shown, holding the positions of that price (the rebuild's
        /// key read a double as an int, threw, and made no group), and the groups stay open through a save of the
        /// table's state and a rebuild (the new groups were left unexpanded, so that state closed them).
        /// </summary>
        [Fact]
        public void GroupingByANumberColumnMakesAGroupForEachValue()
        {
            var cache = Tests.Core018.PositionTests.Connect(server.Address);
            var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
            foreach (string tradable in new[] { "1001", "1002" })
                cache.ConnectionManager.PlaceOrder(Tests.Core018.PositionTests.MarketOrder(cache, cache.Instruments.GetInstrumentByTradableRoute(tradable, 1), Tests.Core018.PositionTests.Buy, account));
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                workspace.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                QuickTable table = panel.PositionStore;
                Assert.True(PumpUntil(() => !table.IsUpdating && new[] { "EUR/USD", "GBP/USD" }.All(s => table.Rows.Any(r => r.Cells[0, true].Text == s))), "the positions are not listed");
                ClickGroupBy(panel, 0);
                table.SaveState();
                ClickGroupBy(panel, 3);
                TableRow[] positions = table.Rows.Where(r => !(r is QuickTableControls.GroupRow)).ToArray();
                QuickTableControls.GroupRow[] groups = table.Rows.OfType<QuickTableControls.GroupRow>().ToArray();
                Assert.Equal(positions.Select(r => r.Cells[3, true].Text).Distinct().OrderBy(t => t), groups.Select(g => g.GroupName).OrderBy(t => t));
                Assert.All(groups, g => Assert.All(g.ChildRows, r => Assert.Equal(g.GroupName, r.Cells[3, true].Text)));
                Assert.Equal(positions.Length, groups.Sum(g => g.ChildRows.Count));
                // The groups' state saved (as a scheme change or the workspace's save does), then the groups made again.
                table.SaveState();
                table.RebuildGroups(null);
                Assert.All(positions, r => Assert.True(r.ParentExpanded));
            }
            finally
            {
                Close(workspaces, workspace);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The orders panel grouped by symbol by its group-by item, then a colour scheme change, which the main window
        /// gives each docked panel in turn (MainForm.ApplyTheme): the panel's theme loop passes over the group rows, which
        /// have no remove cell (its throw there ended the change for the panels after it), and each order row takes the
        /// new remove icon.
        /// </summary>
        [Fact]
        public void SchemeChangeWithTheOrdersGroupedGivesEachOrderRowItsIcon()
        {
            var cache = Tests.Core018.PositionTests.Connect(server.Address);
            var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
            var eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
            cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, Tests.Core018.PositionTests.Buy, 1, 0.5, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                workspace.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("ORDERSPANEL");
                QuickTable table = panel.PositionStore;
                Assert.True(PumpUntil(() => !table.IsUpdating && table.Rows.Any(r => r.Cells[0, true].Text == "EUR/USD")), "the order is not listed");
                ClickGroupBy(panel, 0);
                Assert.Contains(table.Rows, r => r is QuickTableControls.GroupRow);
                TableRow[] orders = table.Rows.Where(r => r.Item != null).ToArray();
                Image[] before = orders.Select(r => r.Cells[46, true].Style.Image).ToArray();

                App.Runtime.ThemeManager.Instance.ApplyTheme(com.TalnoNor.Trading.ThemeCode.Light, false);
                panel.ThemeChanged();

                Assert.All(orders.Zip(before, (row, old) => new { row, old }), o => Assert.NotSame(o.old, o.row.Cells[46, true].Style.Image));
            }
            finally
            {
                App.Runtime.ThemeManager.Instance.ApplyTheme(com.TalnoNor.Trading.ThemeCode.Dark, false);
                Close(workspaces, workspace);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The orders panel grouped by the price by its group-by item, two limit orders at one price, one of them moved
        /// to another price (its row stays in the group it was made in), then both cancelled: no group row is left
        /// without its orders (the removal looked the group up by the moved row's new price, found none, and the old
        /// group kept its header).
        /// </summary>
        [Fact]
        public void CancelledOrdersLeaveNoGroupOfTheirPrice()
        {
            var cache = Tests.Core018.PositionTests.Connect(server.Address);
            var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
            var eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
            var orders = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                workspace.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("ORDERSPANEL");
                QuickTable table = panel.PositionStore;
                Assert.True(PumpUntil(() => !table.IsUpdating), "the orders are not listed");
                ClickGroupBy(panel, 6);
                int count = orders.Orders.Count;
                foreach (double quantity in new[] { 1, 2 })
                    cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, Tests.Core018.PositionTests.Buy, quantity, 0.31, double.NaN, 10008, 10030, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PumpUntil(() => orders.Orders.Count == count + 2 && Tests.Core018.PositionTests.RowsOf(table).Count(r => r.Item != null && r.Cells[6, true].Text.StartsWith("0.31")) == 2), "the orders are not listed");
                OrderTypes.ProtectiveOrder[] placed = orders.Orders.Where(o => o.Price == 0.31).ToArray();
                OrderTypes.ProtectiveOrder moved = placed[1];
                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(moved.PositionId, moved.Instrument, moved.Amount, moved.OrderType, moved.TimeInForce, 0.32, 0, moved.BoundOrderId, account, moved.Operation, null, DateTime.MinValue, false, Charting.ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PumpUntil(() => Tests.Core018.PositionTests.RowsOf(table).Any(r => r.Item != null && r.Cells[6, true].Text.StartsWith("0.32"))), "the order's new price is not shown");
                cache.ConnectionManager.CancelOrderList(placed.Select(o => o.PositionId).ToList(), null, null, Charting.ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PumpUntil(() => orders.Orders.Count == count && !Tests.Core018.PositionTests.RowsOf(table).Any(r => r.Item != null && r.Cells[6, true].Text.StartsWith("0.3"))), "the cancelled orders are still listed");
                TableRow[] rows = Tests.Core018.PositionTests.RowsOf(table);
                Assert.DoesNotContain(rows.OfType<QuickTableControls.GroupRow>(), g => !g.ChildRows.Any(rows.Contains));
            }
            finally
            {
                Close(workspaces, workspace);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>Clicks the panel's group-by item of a column and waits for the tables' worker to rebuild the groups.</summary>
        private static void ClickGroupBy(App.Panels.ApplicationPanelBase panel, int column)
        {
            MethodInfo groupBy = typeof(App.Panels.ApplicationPanelBase).GetMethod("OnGroupByItemClicked", BindingFlags.NonPublic | BindingFlags.Instance);
            Utils.StartQuickTableProcessor();
            groupBy.Invoke(panel, new object[] { null, new ToolStripItemClickedEventArgs(new ToolStripMenuItem { Tag = new App.Panels.GroupByTag(0, column) }) });
            // The worker runs its jobs in turn, so one queued after the rebuild has run once the rebuild is done.
            bool rebuilt = false;
            Utils.QueueJob(new Charting.WorkItem(state => rebuilt = true, null));
            Assert.True(PumpUntil(() => rebuilt), "the tables' worker did not rebuild the groups");
        }

        /// <summary>
        /// A workspace holding the heatmap and the builder's find panel, written (BuildXmlDocument, as the close does)
        /// and read back into a workspace as the start does (its panels made by their saved names, their settings set,
        /// then populated with their modes): each panel comes back allowed, the find panel as the one the find keys
        /// show, and the heatmap draws its map.
        /// </summary>
        [Fact]
        public void HeatmapAndFindPanelComeBackAllowedFromTheWorkspace()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (Builder.BuilderManager.Instance == null)
                Builder.BuilderManager.Startup();
            new App.Panels.AccessControl(Charting.AppContext.Instance);
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace restored = null;
            try
            {
                App.Panels.AccessControl.Instance.OpenPanel("NAME_HEATMAP_PANEL");
                BuilderPanels.FindPanel.ShowPanel(Charting.AppContext.Instance, workspace);
                XmlDocument saved = workspace.BuildXmlDocument();
                Close(workspaces, workspace);
                workspace = null;

                workspaces.AddNewWorkspace();
                restored = workspaces.ActiveWorkspace;
                using (MemoryStream stream = new MemoryStream())
                {
                    saved.Save(stream);
                    Assert.True(restored.LoadFromStream(stream, "restored.wrk"));
                }
                restored.ApplyXmlSettings();
                restored.PopulateAllPanels(null);

                App.Panels.ApplicationPanelBase[] panels = restored.PanelList.Cast<App.Panels.ApplicationPanelBase>().ToArray();
                Assert.Equal(new[] { "NAME_HEATMAP_PANEL", "BUILDERFINDPANEL" }, panels.Select(p => p.ToString()).ToArray());
                Assert.All(panels, p => Assert.Equal(FormActivation.PanelState.Enabled, p.m_panelMode));
                Assert.Same(panels[1], BuilderPanels.FindPanel.Current);
                var area = (GradationScale.HeatmapAreaControl)panels[0].Controls.Find("HeatmapAreaControl", true).Single();
                Assert.True(PumpUntil(() => area.MapContainer.Sectors.Count > 0), "the heatmap shows no map");
            }
            finally
            {
                if (workspace != null)
                    Close(workspaces, workspace);
                if (restored != null)
                    Close(workspaces, restored);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A panel detached by its caption menu (panel.caption.Detach) with keep on top left off, written and read back into
        /// a workspace as at a restart, comes back detached, one of the panels its workspace tab shows and hides.
        /// </summary>
        [Fact]
        public void PanelDetachedWithoutKeepOnTopComesBackDetached()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace restored = null;
            try
            {
                new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL").IsDetached = true;
                XmlDocument saved = workspace.BuildXmlDocument();
                Close(workspaces, workspace);
                workspace = null;

                workspaces.AddNewWorkspace();
                restored = workspaces.ActiveWorkspace;
                using (MemoryStream stream = new MemoryStream())
                {
                    saved.Save(stream);
                    Assert.True(restored.LoadFromStream(stream, "restored.wrk"));
                }
                restored.ApplyXmlSettings();

                App.Panels.ApplicationPanelBase panel = Assert.Single(restored.ShownPanels);
                Assert.True(panel.IsDetached && !panel.IsFloating);
            }
            finally
            {
                if (workspace != null)
                    Close(workspaces, workspace);
                if (restored != null)
                    Close(workspaces, restored);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A detached high/low list (its own start position is CenterScreen) moved and resized, written and read back into
        /// a workspace as at a restart, shows again at the place and size it had when its tab shows it.
        /// </summary>
        [Fact]
        public void DetachedPanelComesBackWhereItWas()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace restored = null;
            Rectangle place = new Rectangle(40, 60, 500, 340);
            try
            {
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("NAME_ALGORITHM_HIGH_LOW_LIST_PANEL");
                panel.IsDetached = true;
                panel.Bounds = place;
                XmlDocument saved = workspace.BuildXmlDocument();
                Close(workspaces, workspace);
                workspace = null;

                workspaces.AddNewWorkspace();
                restored = workspaces.ActiveWorkspace;
                using (MemoryStream stream = new MemoryStream())
                {
                    saved.Save(stream);
                    Assert.True(restored.LoadFromStream(stream, "restored.wrk"));
                }
                restored.ApplyXmlSettings();
                panel = Assert.Single(restored.ShownPanels);
                panel.Visible = true;

                Assert.Equal(place, panel.Bounds);
            }
            finally
            {
                if (workspace != null)
                    Close(workspaces, workspace);
                if (restored != null)
                    Close(workspaces, restored);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A detached panel (panel.caption.Detach) goes with its workspace's window when the main window disposes that
        /// at exit, instead of being left to Mono's finalizers (where its error bubbles, owned by it, laid it out again
        /// and its Invoke met a main window already gone).
        /// </summary>
        [Fact]
        public void DetachedPanelGoesWithItsWorkspaceWindow()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                panel.IsDetached = true;
                workspace.HostForm.Dispose();
                Assert.True(panel.IsDisposed);
            }
            finally
            {
                Close(workspaces, workspace);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A find panel read back from a workspace (made while no editor is active) and shown by the find key once an
        /// editor is the active panel offers that editor's document in its look-in list.
        /// </summary>
        [Fact]
        public void RestoredFindPanelOffersTheCurrentDocument()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (Builder.BuilderManager.Instance == null)
                Builder.BuilderManager.Startup();
            var access = new App.Panels.AccessControl(Charting.AppContext.Instance);
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace restored = null;
            try
            {
                BuilderPanels.FindPanel.ShowPanel(Charting.AppContext.Instance, workspace);
                XmlDocument saved = workspace.BuildXmlDocument();
                Close(workspaces, workspace);
                workspace = null;

                workspaces.AddNewWorkspace();
                restored = workspaces.ActiveWorkspace;
                using (MemoryStream stream = new MemoryStream())
                {
                    saved.Save(stream);
                    Assert.True(restored.LoadFromStream(stream, "restored.wrk"));
                }
                restored.ApplyXmlSettings();
                restored.PopulateAllPanels(null);
                BuilderPanels.FindPanel find = BuilderPanels.FindPanel.Current;
                var editor = (BuilderPanels.EditorsPanel)access.CreatePanel("BUILDEREDITORSPANEL");
                restored.AddPanel(editor, true);
                restored.ActivePanel = editor;

                BuilderPanels.FindPanel.ShowPanel(Charting.AppContext.Instance, restored);

                Assert.Same(find, BuilderPanels.FindPanel.Current);
                var lookIn = find.Controls.Find("lookinComboBox", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox>().Single();
                Assert.Contains(Charting.Localization2.Translate("builder.findform.current_doc"), lookIn.Items.Cast<object>().Select(i => i.ToString()));
            }
            finally
            {
                if (workspace != null)
                    Close(workspaces, workspace);
                if (restored != null)
                    Close(workspaces, restored);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static void Close(TalnoNor.Workspaces.WorkspaceManager workspaces, TalnoNor.Workspaces.Workspace workspace)
        {
            foreach (App.Panels.ApplicationPanelBase panel in workspace.PanelList.Cast<object>().OfType<App.Panels.ApplicationPanelBase>().ToList())
            {
                workspace.RemovePanel(panel);
                panel.Dispose();
            }
            workspaces.CloseWorkspace(workspace, false);
        }

        /// <summary>
        /// Runs the UI thread's messages until the condition holds (false after the time).
        /// </summary>
        internal static bool PumpUntil(Func<bool> condition, int milliseconds = 10000)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Whether the positions panel's populate is under way: set when it starts, on the caller's thread, and cleared once
        /// its fill on the pool has ended (the table's IsUpdating is set only when that fill begins).
        /// </summary>
        internal static bool Populating(App.Panels.ApplicationPanelBase panel)
        {
            return (bool)typeof(Positions.PositionsPanel).GetField("_populating", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
        }
    }
}
