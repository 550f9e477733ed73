using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.util;
using QuickTableControls;
using Xunit;

namespace Tests.Panels015
{
    public class TableHeaderClickTests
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
        /// A left click on a column's header (pressed and released on it, as the mouse gives it to the table) sorts
        /// the rows by that column, ascending; a second click turns the order round, which rows added later keep.
        /// </summary>
        [Fact]
        public void HeaderClickSortsByTheColumn()
        {
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                form.Show();
                table.GetOrCreateRow(new PriceRow("1", "GOLD", 2400.5));
                table.GetOrCreateRow(new PriceRow("2", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("3", "OIL", 78.2));
                Application.DoEvents();

                Rectangle header = table.Columns[1].HeaderBounds;
                Assert.True(header.Width > 0 && header.Height > 0, "the price column has no header");
                Point onHeader = new Point(header.X + header.Width / 3, header.Y + header.Height / 2);

                Click(table, onHeader);
                // The sort command queues the table's sort as a background job; it is run here as that job runs it.
                table.SortRowsAsync(null);
                Assert.Equal(new[] { "EURUSD", "OIL", "GOLD" }, Symbols(table));

                Click(table, onHeader);
                table.SortRowsAsync(null);
                Assert.Equal(new[] { "GOLD", "OIL", "EURUSD" }, Symbols(table));

                // A row added later takes its place in that order at the table's next updates (their sort job runs on the
                // tables' worker, which the program starts).
                Utils.StartQuickTableProcessor();
                table.GetOrCreateRow(new PriceRow("4", "SILVER", 30.5));
                Assert.True(Tests.Core018.PositionTests.WaitFor(() =>
                {
                    table.ProcessUpdates();
                    return Symbols(table).SequenceEqual(new[] { "GOLD", "OIL", "SILVER", "EURUSD" });
                }), "the added row stays out of the sorted order: " + string.Join(" ", Symbols(table)));
                form.Close();
            }
        }

        /// <summary>
        /// A left click on a column's filter button (the right end of its header) opens the column's filter menu with
        /// the column's values; ticking one leaves only the rows that hold it.
        /// </summary>
        [Fact]
        public void FilterButtonClickFiltersByTheTickedValue()
        {
            ContextMenuStrip menu = (ContextMenuStrip)typeof(QuickTableColumn).GetField("filterMenu", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                QuickTable table = new QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                table.BindTable(new PriceRow("0", "", 0), null);
                form.Show();
                table.GetOrCreateRow(new PriceRow("1", "GOLD", 2400.5));
                table.GetOrCreateRow(new PriceRow("2", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("3", "OIL", 78.2));
                Application.DoEvents();
                try
                {
                    Rectangle button = table.Columns[0].FilterButtonBounds;
                    Assert.True(button.Width > 0 && button.Height > 0, "the symbol column has no filter button");
                    Click(table, new Point(button.X + button.Width / 2, button.Y + button.Height / 2));

                    Assert.True(menu.Visible, "the filter menu did not open");
                    ToolStripMenuItem gold = menu.Items.OfType<ToolStripMenuItem>().First(item => item.Text == "GOLD");
                    gold.PerformClick();
                    Assert.Equal(new[] { "GOLD" }, Symbols(table));
                }
                finally
                {
                    menu.Close();
                    form.Close();
                }
            }
        }

        private static void Click(Control control, Point point)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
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
