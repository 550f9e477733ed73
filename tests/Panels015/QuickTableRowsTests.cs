using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.util;
using QuickTableControls;
using Xunit;

namespace Tests.Panels015
{
    public class QuickTableRowsTests
    {
        /// <summary>A row of a two-column table (symbol, price), as the panels' row items are made.</summary>
        private class PriceRow : Accounts.TableItemBase, ITableItem2.ITableItem
        {
            private static readonly ColumnParams[] columns =
            {
                new ColumnParams("symbol", 100),
                new ColumnParams("price", 70)
            };

            private readonly string id;
            private readonly string symbol;
            private readonly double price;

            public PriceRow(string id, string symbol, double price)
                : base(null)
            {
                this.id = id;
                this.symbol = symbol;
                this.price = price;
            }

            public string ItemId => id;

            public int ColumnCount() => columns.Length;

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            public object getValue(int column) => column == 0 ? (object)symbol : price;

            public string getColumnLabel(int column, out object value)
            {
                value = getValue(column);
                return value.ToString();
            }

            public ColumnParams GetColumnParams(int i) => columns[i];

            public override QuickTableComparingType GetDataType(int columnIndex)
            {
                return columnIndex == 0 ? QuickTableComparingType.String : QuickTableComparingType.Double;
            }
        }

        /// <summary>
        /// A row of a name list grouped and ordered by two columns the table does not show (group, sort
        /// index), as the account details table lists its rows.
        /// </summary>
        private class OrderedRow : Accounts.TableItemBase, ITableItem2.ITableItem
        {
            private static readonly ColumnParams[] columns =
            {
                new ColumnParams("name", 100),
                new ColumnParams("group", 80) { Hidden = true },
                new ColumnParams("sortIndex", 80) { Hidden = true }
            };

            private readonly string name;
            private readonly string group;
            private readonly int sortIndex;

            public OrderedRow(string name, string group, int sortIndex)
                : base(null)
            {
                this.name = name;
                this.group = group;
                this.sortIndex = sortIndex;
            }

            public string ItemId => name;

            public int ColumnCount() => columns.Length;

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            public object getValue(int column) => column == 0 ? name : column == 1 ? (object)group : sortIndex;

            public string getColumnLabel(int column, out object value)
            {
                value = getValue(column);
                return value.ToString();
            }

            public ColumnParams GetColumnParams(int i) => columns[i];

            public override QuickTableComparingType GetDataType(int columnIndex)
            {
                return columnIndex == 2 ? QuickTableComparingType.Int : QuickTableComparingType.String;
            }
        }

        /// <summary>
        /// A MAM account row without an account (the table's template row) shows defaults in its quantity and fee columns.
        /// </summary>
        [Fact]
        public void MamRowWithoutAccountShowsDefaults()
        {
            OrderEntry2.MamAccountItem row = new OrderEntry2.MamAccountItem();
            object value;
            Assert.Equal("0", row.getColumnLabel(1, out value));
            Assert.Equal("", row.getColumnLabel(16, out value));
            Assert.Equal("0.0 %", row.getColumnLabel(17, out value));
            Assert.Equal("0.0 %", row.getColumnLabel(18, out value));
        }

        /// <summary>
        /// A grouped table sorted by a column it does not show still reads that column's values from the
        /// items: rows added to a group (GetOrCreateRow) land in the order of their sort index.
        /// </summary>
        [Fact]
        public void GroupedRowsTakeTheOrderOfAHiddenSortColumn()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new OrderedRow("", "", 0), null);
                table.SortColumnIndex = 2;
                table.SortAscending = true;
                table.SortColumnIndex2 = 1;
                form.Show();

                table.GetOrCreateRow(new OrderedRow("Margin", "Account", 2));
                table.GetOrCreateRow(new OrderedRow("Balance", "Account", 0));
                table.GetOrCreateRow(new OrderedRow("Equity", "Account", 1));

                List<string> names = new List<string>();
                foreach (TableRow row in table.rows)
                {
                    if (!(row is QuickTableControls.GroupRow))
                        names.Add(row.Cells[0, true].Text);
                }
                Assert.Equal(new[] { "Balance", "Equity", "Margin" }, names);
                form.Close();
            }
        }

        /// <summary>
        /// A row added to a group that sorts after every row already in it goes to the group's end: rows added
        /// in their sort order keep it (InsertRowSorted).
        /// </summary>
        [Fact]
        public void GroupedRowAddedLastInOrderGoesToTheGroupsEnd()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new OrderedRow("", "", 0), null);
                table.SortColumnIndex = 2;
                table.SortAscending = true;
                table.SortColumnIndex2 = 1;
                form.Show();

                table.GetOrCreateRow(new OrderedRow("Balance", "Account", 0));
                table.GetOrCreateRow(new OrderedRow("Equity", "Account", 1));
                table.GetOrCreateRow(new OrderedRow("Margin", "Account", 2));

                List<string> names = new List<string>();
                foreach (TableRow row in table.rows)
                {
                    if (!(row is QuickTableControls.GroupRow))
                        names.Add(row.Cells[0, true].Text);
                }
                Assert.Equal(new[] { "Balance", "Equity", "Margin" }, names);
                form.Close();
            }
        }

        /// <summary>
        /// Rows added to a table (GetOrCreateRow, as the panels add their items) take their cells' values and
        /// texts from the item, and the table's sort (SortRowsAsync, as its refresh runs it) puts them in the
        /// order of the sort column: descending by price.
        /// </summary>
        [Fact]
        public void RowsShowTheirItemsValuesInSortOrder()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                table.SortColumnIndex = 1;
                table.SortAscending = false;
                form.Show();

                table.GetOrCreateRow(new PriceRow("1", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("2", "GOLD", 2400.5));
                table.GetOrCreateRow(new PriceRow("3", "OIL", 78.2));
                table.SortRowsAsync(null);
                Application.DoEvents();

                List<string> symbols = new List<string>();
                foreach (TableRow row in table.rows)
                {
                    symbols.Add(row.Cells[0, true].Text);
                }
                Assert.Equal(new[] { "GOLD", "OIL", "EURUSD" }, symbols);
                Assert.Equal(2400.5, table.rows[0].Cells[1, true].Value);
                form.Close();
            }
        }

        /// <summary>
        /// The history viewer's bar rows (BarTableModel) sorted by a price column (Close) come in the order of the prices'
        /// values, not of their texts.
        /// </summary>
        [Fact]
        public void BarRowsSortByCloseAsNumbers()
        {
            System.Type model = typeof(Models.BarData).Assembly.GetType("QuickTables.BarTableModel");
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable((ITableItem2.ITableItem)System.Activator.CreateInstance(model), null);
                table.SortColumnIndex = 4;
                table.SortAscending = true;
                form.Show();

                double[] closes = { 100, 9, 10 };
                for (int i = 0; i < closes.Length; i++)
                {
                    Charting3.BaseInterval bar = new Charting3.BaseInterval { LeftTicks = new System.DateTime(2026, 1, 5).AddMinutes(i).Ticks };
                    bar.Values = new[] { 1.0, closes[i], 1.0, 1.0 };
                    table.GetOrCreateRow((ITableItem2.ITableItem)System.Activator.CreateInstance(model, new Models.BarData(bar)));
                }
                table.SortRowsAsync(null);
                Application.DoEvents();

                List<object> sorted = new List<object>();
                foreach (TableRow row in table.rows)
                {
                    sorted.Add(row.Cells[4, true].Value);
                }
                Assert.Equal(new object[] { 9.0, 10.0, 100.0 }, sorted);
                form.Close();
            }
        }

        /// <summary>A formula column's script that gives the column's sort type.</summary>
        private class SortTypeScript : IColumnScript
        {
            private readonly QuickTableComparingType type;

            public SortTypeScript(QuickTableComparingType type)
            {
                this.type = type;
            }

            public string GetName() => "script";
            public string GetFullPath() => "script.cs";
            public string GetFileName() => "script.cs";
            public ColumnScriptKind GetColumnType() => ColumnScriptKind.Value;
            public QuickTableComparingType GetComparingType() => type;
            public void Reinitialize() { }
            public object GetParameters() => null;
            public void SetParameters(object parameters) { }
        }

        /// <summary>
        /// Saved columns applied to a table replace its formula column by a new one at the same place, which gets a sort
        /// type of its own, not the removed column's.
        /// </summary>
        [Fact]
        public void AppliedFormulaColumnSortsByItsOwnType()
        {
            FieldInfo mode = typeof(QuickTableColumn).GetField("columnMode", BindingFlags.Instance | BindingFlags.NonPublic);
            QuickTable table = new QuickTable();
            table.BindTable(new PriceRow("0", "", 0), null);
            QuickTableColumn numbers = table.CreateColumn(ColumnAlignment2.None);
            mode.SetValue(numbers, 1);
            numbers.ColumnScript = new SortTypeScript(QuickTableComparingType.Double);
            table.AddColumn(numbers);
            Assert.Equal(QuickTableComparingType.Double, table.ColumnDataTypes[2]);

            QuickTableColumn saved = new QuickTableColumn(table) { Key = "texts" };
            mode.SetValue(saved, 1);
            saved.ColumnScript = new SortTypeScript(QuickTableComparingType.String);
            table.ApplyColumns(new List<QuickTableColumn> { saved });
            Assert.Equal(3, table.Columns.Count);
            Assert.Equal(QuickTableComparingType.String, table.ColumnDataTypes[2]);
        }

        /// <summary>
        /// The table paints its rows' texts: a row's first cell holds drawn text (pixels of more than the
        /// row's background colour), and the column's sort command (what a header click asks for) orders the
        /// rows by that column, the second time the other way round.
        /// </summary>
        [Fact]
        public void RowsPaintTheirTextsAndSortByTheColumnCommand()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                form.Show();

                table.GetOrCreateRow(new PriceRow("1", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("2", "GOLD", 2400.5));
                table.GetOrCreateRow(new PriceRow("3", "OIL", 78.2));
                Application.DoEvents();

                using (Bitmap picture = new Bitmap(table.Width, table.Height))
                {
                    table.DrawToBitmap(picture, new Rectangle(0, 0, table.Width, table.Height));
                    Rectangle cell = table.rows[0].Cells[0, true].Bounds;
                    Assert.True(cell.Width > 0 && cell.Height > 0);
                    HashSet<int> colours = new HashSet<int>();
                    for (int x = cell.Left; x < cell.Right; x++)
                    {
                        for (int y = cell.Top; y < cell.Bottom; y++)
                        {
                            colours.Add(picture.GetPixel(x, y).ToArgb());
                        }
                    }
                    Assert.True(colours.Count > 2, "the first cell shows no text");
                }

                QuickTableColumn price = table.Columns[1];
                // The command queues the table's sort as a background job; it is run here as that job runs it.
                price.ProcessCommand(com.TalnoNor.Trading.controls.QuickTableColumnCommand.Sort, price);
                table.SortRowsAsync(null);
                Assert.Equal(new[] { "EURUSD", "OIL", "GOLD" }, Symbols(table));
                price.ProcessCommand(com.TalnoNor.Trading.controls.QuickTableColumnCommand.Sort, price);
                table.SortRowsAsync(null);
                Assert.Equal(new[] { "GOLD", "OIL", "EURUSD" }, Symbols(table));
                form.Close();
            }
        }

        /// <summary>
        /// A table as the positions panel leaves it paints a selected row's texts on the selection colour, and
        /// Ctrl+A selects every row; a table the alerts manager sets to one row (SingleRow) keeps one.
        /// </summary>
        [Fact]
        public void SelectedRowIsPaintedAndCtrlASelectsAllUnlessSingleRow()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                form.Show();
                table.GetOrCreateRow(new PriceRow("1", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("2", "GBPUSD", 1.2));
                table.SelectRow(table.rows[0]);
                Application.DoEvents();

                using (Bitmap picture = new Bitmap(table.Width, table.Height))
                {
                    table.DrawToBitmap(picture, new Rectangle(0, 0, table.Width, table.Height));
                    Rectangle cell = table.rows[0].Cells[0, true].Bounds;
                    Assert.True(cell.Width > 0 && cell.Height > 0, "the selected row was not painted");
                    HashSet<int> colours = new HashSet<int>();
                    for (int x = cell.Left; x < cell.Right; x++)
                    {
                        for (int y = cell.Top; y < cell.Bottom; y++)
                        {
                            colours.Add(picture.GetPixel(x, y).ToArgb());
                        }
                    }
                    Assert.True(colours.Count > 2, "the selected row shows no text");
                    Assert.Contains(table.SelectionBackColor.ToArgb(), colours);
                }

                MethodInfo key = typeof(QuickTable).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
                key.Invoke(table, new object[] { new Message(), Keys.Control | Keys.A });
                Assert.Equal(2, table.SelectedRows.Count);
                table.DisplayMode = TableSelectionMode.SingleRow;
                table.SelectRow(table.rows[0]);
                key.Invoke(table, new object[] { new Message(), Keys.Control | Keys.A });
                Assert.Single(table.SelectedRows);
                form.Close();
            }
        }

        /// <summary>
        /// An empty table wide enough for its empty text and the image beside it (the high/low list's tables, which
        /// wait for data) draws the text in its middle.
        /// </summary>
        [Fact]
        public void EmptyWideTableDrawsItsEmptyText()
        {
            using (Form form = new Form { Size = new Size(600, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                table.EmptyText = Charting.Localization2.Translate("general.WaitingForData");
                form.Show();
                Application.DoEvents();

                using (Bitmap picture = new Bitmap(table.Width, table.Height))
                {
                    table.DrawToBitmap(picture, new Rectangle(0, 0, table.Width, table.Height));
                    HashSet<int> colours = new HashSet<int>();
                    for (int x = table.Width / 2; x < table.Width; x++)
                    {
                        for (int y = table.Height / 2 - 8; y < table.Height / 2 + 8; y++)
                        {
                            colours.Add(picture.GetPixel(x, y).ToArgb());
                        }
                    }
                    Assert.True(colours.Count > 2, "the empty table shows no text");
                }
                form.Close();
            }
        }

        /// <summary>
        /// A table wheel-scrolled to its end shows its first row again once it is made taller, and one scrolled to its
        /// end that loses rows (a cancel of all orders) shows every row left: the size change and the removal clamp the
        /// scroll place after the table's next paint (ScrollToCurrent).
        /// </summary>
        [Fact]
        public void ScrolledTableShowsItsFirstRowWhenMadeTallerOrWhenRowsLeave()
        {
            using (Form form = new Form { Size = new Size(400, 200) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                form.Show();
                for (int i = 1; i <= 17; i++)
                    table.GetOrCreateRow(new PriceRow(i.ToString(), "S" + i, i));
                LetRepaintsRun();
                MethodInfo wheel = typeof(QuickTable).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance);
                wheel.Invoke(table, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 50, -1200) });
                LetRepaintsRun();
                Assert.True(table.GetBorderWidth() > 0, "the wheel did not scroll the table");

                form.Size = new Size(400, 700);
                LetRepaintsRun();
                Assert.Equal(0, table.GetBorderWidth());

                form.Size = new Size(400, 200);
                LetRepaintsRun();
                wheel.Invoke(table, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 50, -1200) });
                LetRepaintsRun();
                Assert.True(table.GetBorderWidth() > 0, "the wheel did not scroll the smaller table");
                for (int i = 1; i <= 15; i++)
                    table.RemoveRow(i.ToString());
                LetRepaintsRun();
                Assert.Equal(0, table.GetBorderWidth());
                form.Close();
            }
        }

        /// <summary>Lets the table's queued repaints and what runs after them run.</summary>
        private static void LetRepaintsRun()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A row of a table whose rows can be dragged (AllowRowDrag, as the watch list sets it) dragged below the
        /// last row and dropped there goes to the end of the table.
        /// </summary>
        [Fact]
        public void RowDroppedBelowTheLastRowGoesToTheEnd()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill, AllowRowDrag = true };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                form.Show();

                table.GetOrCreateRow(new PriceRow("1", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("2", "GOLD", 2400.5));
                table.GetOrCreateRow(new PriceRow("3", "OIL", 78.2));
                Application.DoEvents();
                using (Bitmap picture = new Bitmap(table.Width, table.Height))
                    table.DrawToBitmap(picture, new Rectangle(0, 0, table.Width, table.Height));
                List<string> before = Symbols(table);
                TableRow first = table.rows[0];
                TableRow last = table.rows[2];

                // The drag of the first row over the table's empty part below the last row, and its drop there.
                Point below = table.PointToScreen(new Point(first.Bounds.Left + 10, last.Bounds.Bottom + 20));
                DataObject data = new DataObject(new object[] { first });
                DragEventArgs drag = new DragEventArgs(data, 0, below.X, below.Y, DragDropEffects.Copy, DragDropEffects.Copy);
                typeof(Control).GetMethod("OnDragOver", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { drag });
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { drag });

                Assert.Equal(new[] { before[1], before[2], before[0] }, Symbols(table));
                form.Close();
            }
        }

        private static List<string> Symbols(QuickTable table)
        {
            List<string> symbols = new List<string>();
            foreach (TableRow row in table.GetVisibleRows())
            {
                symbols.Add(row.Cells[0, true].Text);
            }
            return symbols;
        }
    }
}
