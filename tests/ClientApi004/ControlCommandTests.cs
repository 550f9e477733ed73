using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.util;
using QuickTableControls;
using Xunit;
using AdvancedButton = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton;
using AdvancedComboBox = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox;
using AdvancedDateTimePicker = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker;
using AdvancedForm = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm;
using AdvancedTextBox = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox;
using AdvancedTabItem = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem;
using AdvancedTabStrip = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip;
using ApiResponse = ClientApi.api.ResponseModel.ApiResponse;
using Command = Model.Command;

namespace Tests.ClientApi004
{
    public class ControlCommandTests
    {
        private class Window : AdvancedForm
        {
        }

        /// <summary>
        /// The GUID a control of the program carries while the client API is installed beside it
        /// (SessionIdProvider gives one only then).
        /// </summary>
        private static string Identify(object control)
        {
            string guid = System.Guid.NewGuid().ToString();
            for (var type = control.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField("<Guid>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    field.SetValue(control, guid);
                    return guid;
                }
            }
            return null;
        }

        /// <summary>
        /// The control jobs of the command tree, routed from its root as the dispatcher does, reach
        /// the controls of an open window by their GUIDs: get/tree lists the window's controls,
        /// get/control describes one (a list with its items), action/click clicks a button,
        /// action/settext writes into a text box, action/select selects a list's item by name,
        /// action/scroll turns the mouse wheel over a control and panels/get/visible tells that the
        /// window shows.
        /// </summary>
        [Fact]
        public void ControlJobsReachTheControlsOfAnOpenWindow()
        {
            var form = new Window { ShowInTaskbar = false };
            var button = new AdvancedButton { Text = "Go" };
            var box = new AdvancedTextBox();
            var combo = new AdvancedComboBox();
            combo.Items.Add("one");
            combo.Items.Add("two");
            form.Controls.Add(button);
            form.Controls.Add(box);
            form.Controls.Add(combo);
            string formGuid = Identify(form), buttonGuid = Identify(button), boxGuid = Identify(box), comboGuid = Identify(combo);
            int wheel = 0;
            button.MouseWheel += (s, e) => wheel += e.Delta;
            int clicks = 0;
            button.Click += (s, e) => clicks++;
            form.Show();
            try
            {
                var tree = new List<Command> { new Model.RootCommand() };
                string p = "({\"GUID\":\"" + formGuid + "\"";
                ApiResponse r = Command.Execute(tree, "get/tree" + p + "})");
                Assert.True(r.Success, r.Message);
                string treeJson = Newtonsoft.Json.JsonConvert.SerializeObject(r.Data);
                Assert.Contains(buttonGuid, treeJson);
                Assert.Contains(comboGuid, treeJson);
                r = Command.Execute(tree, "get/control" + p + ",\"controlGUID\":\"" + comboGuid + "\"})");
                Assert.True(r.Success, r.Message);
                Assert.Contains("\"Items\":[\"one\",\"two\"]", Newtonsoft.Json.JsonConvert.SerializeObject(r.Data));
                r = Command.Execute(tree, "action/click" + p + ",\"controlGUID\":\"" + buttonGuid + "\"})");
                Assert.True(r.Success, r.Message);
                Assert.Equal(1, clicks);
                r = Command.Execute(tree, "action/settext" + p + ",\"controlGUID\":\"" + boxGuid + "\",\"text\":\"abc\"})");
                Assert.True(r.Success, r.Message);
                Assert.Equal("abc", box.Text);
                r = Command.Execute(tree, "action/select" + p + ",\"controlGUID\":\"" + comboGuid + "\",\"itemName\":\"two\"})");
                Assert.True(r.Success, r.Message);
                Assert.Equal("two", combo.SelectedItem);
                r = Command.Execute(tree, "action/scroll" + p + ",\"controlGUID\":\"" + buttonGuid + "\",\"mouseWheelDelta\":-120})");
                Assert.True(r.Success, r.Message);
                Assert.Equal(-120, wheel);
                r = Command.Execute(tree, "panels/get/visible" + p + "})");
                Assert.True(r.Success, r.Message);
                Assert.True(((ClientApi.api.ResponseModel.StatusValue<bool>)r.Data).Status);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }
        /// <summary>
        /// get/tree of a window holding a tab strip with no tab (which cannot be described, its
        /// selected tab being none) still lists the window's other controls, and action/select of a
        /// tab name that no tab has is answered with an error and keeps the selected tab.
        /// </summary>
        [Fact]
        public void TreeAndTabSelectionSkipWhatIsNotThere()
        {
            var form = new Window { ShowInTaskbar = false };
            var button = new AdvancedButton { Text = "Go" };
            var emptyStrip = new AdvancedTabStrip();
            var strip = new AdvancedTabStrip();
            var first = new AdvancedTabItem("first");
            strip.TabItems.AddTabItem(first);
            strip.TabItems.AddTabItem(new AdvancedTabItem("second"));
            strip.SelectedTabItem = first;
            form.Controls.Add(button);
            form.Controls.Add(emptyStrip);
            form.Controls.Add(strip);
            string formGuid = Identify(form), buttonGuid = Identify(button), stripGuid = Identify(strip);
            form.Show();
            try
            {
                var tree = new List<Command> { new Model.RootCommand() };
                string p = "({\"GUID\":\"" + formGuid + "\"";
                ApiResponse r = Command.Execute(tree, "get/tree" + p + "})");
                Assert.True(r.Success, r.Message);
                Assert.Contains(buttonGuid, Newtonsoft.Json.JsonConvert.SerializeObject(r.Data));
                r = Command.Execute(tree, "action/select" + p + ",\"controlGUID\":\"" + stripGuid + "\",\"itemName\":\"third\"})");
                Assert.False(r.Success);
                Assert.Same(first, strip.SelectedTabItem);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }
        /// <summary>
        /// calendar/set/date puts the date and time into the program's date picker of an open window,
        /// found by its GUID, as its own drop-down does (the picker tells of the change); a GUID no
        /// open control has is answered with an error.
        /// </summary>
        [Fact]
        public void CalendarJobSetsTheDateOfAnOpenWindowsPicker()
        {
            // The culture source the picker reads its date format from, as the program's start sets it.
            App.Runtime.ThemeManager.Grids = new App.Runtime.CultureProvider(Charting.Localization2.GetCulture);
            var form = new Window { ShowInTaskbar = false };
            var picker = new AdvancedDateTimePicker();
            form.Controls.Add(picker);
            string pickerGuid = Identify(picker);
            int changes = 0;
            picker.ValueChanged += (s, e) => changes++;
            form.Show();
            try
            {
                var tree = new List<Command> { new Model.RootCommand() };
                ApiResponse r = Command.Execute(tree, "calendar/set/date({\"controlGUID\":\"" + pickerGuid + "\",\"dateTime\":\"2026-03-05T14:30:00\"})");
                Assert.True(r.Success, r.Message);
                Assert.Equal(new System.DateTime(2026, 3, 5, 14, 30, 0), picker.Value);
                Assert.True(changes > 0);

                r = Command.Execute(tree, "calendar/set/date({\"controlGUID\":\"" + System.Guid.NewGuid() + "\",\"dateTime\":\"2026-03-05T14:30:00\"})");
                Assert.False(r.Success);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }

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
        /// quicktables/rows gives the rows of the quick tables of a window with their cells' values
        /// (a numeric column too), quicktables/columns the columns with the values a checklist
        /// filter of a column offers.
        /// </summary>
        [Fact]
        public void QuickTableJobsReadTheTableOfAnOpenWindow()
        {
            var form = new Window { ShowInTaskbar = false, Size = new System.Drawing.Size(400, 300) };
            var table = new QuickTable { Dock = DockStyle.Fill };
            form.Controls.Add(table);
            table.BindTable(new PriceRow("0", "", 0), null);
            string formGuid = Identify(form);
            form.Show();
            try
            {
                table.GetOrCreateRow(new PriceRow("1", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("2", "GOLD", 2400.5));
                // The paint gives the cells the bounds the rows' export reads.
                table.Refresh();
                var tree = new List<Command> { new Model.RootCommand() };
                string p = "({\"GUID\":\"" + formGuid + "\"})";

                ApiResponse rows = Command.Execute(tree, "quicktables/rows" + p);
                Assert.True(rows.Success, rows.Message);
                string rowsJson = Newtonsoft.Json.JsonConvert.SerializeObject(rows.Data);
                Assert.Contains("\"Value\":\"GOLD\"", rowsJson);
                Assert.Contains("\"Value\":2400.5", rowsJson);

                ApiResponse columns = Command.Execute(tree, "quicktables/columns" + p);
                Assert.True(columns.Success, columns.Message);
                string columnsJson = Newtonsoft.Json.JsonConvert.SerializeObject(columns.Data);
                Assert.Contains("\"HeaderKey\":\"price\"", columnsJson);
                Assert.Contains("\"symbol\":{\"EURUSD\":false,\"GOLD\":false}", columnsJson);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }
        /// <summary>
        /// quicktables/action/filter ticks a value of a column's checklist filter (as the column's filter menu does,
        /// on the main window's thread): only the rows with that value stay in the table, as quicktables/rows then
        /// shows.
        /// </summary>
        [Fact]
        public void QuickTableFilterJobFiltersTheRowsOfAnOpenWindow()
        {
            // The main window, whose thread the filter is applied on, made as at the program's start.
            App.Runtime.ThemeManager.Colors = new App.Runtime.BitmapLoader(Charting.Localization2.GetBitmap);
            App.Runtime.ThemeManager.CursorSource = new App.Runtime.CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            App.Runtime.ThemeManager.Buttons = new App.Runtime.IconLoader(Charting.Localization2.GetIcon);
            App.Runtime.ThemeManager.Lookup = new App.Runtime.StringLoader(Charting.Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeHistory.TradeApplication app = TradeHistory.TradeApplication.Instance ?? new TradeHistory.TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            _ = Screens.MainForm.Instance.Handle;
            var form = new Window { ShowInTaskbar = false, Size = new System.Drawing.Size(400, 300) };
            var table = new QuickTable { Dock = DockStyle.Fill };
            form.Controls.Add(table);
            table.BindTable(new PriceRow("0", "", 0), null);
            string formGuid = Identify(form);
            form.Show();
            try
            {
                table.GetOrCreateRow(new PriceRow("1", "EURUSD", 1.1));
                table.GetOrCreateRow(new PriceRow("2", "GOLD", 2400.5));
                table.Refresh();
                var tree = new List<Command> { new Model.RootCommand() };
                string p = "({\"GUID\":\"" + formGuid + "\"";

                ApiResponse r = Command.Execute(tree, "quicktables/action/filter" + p + ",\"columnKey\":\"symbol\",\"filterType\":\"EURUSD\",\"value\":\"true\"})");
                Assert.True(r.Success, r.Message);
                Assert.True(WaitFor(() => !RowsJson(tree, p).Contains("GOLD")), "the filtered row stayed");
                Assert.Contains("EURUSD", RowsJson(tree, p));
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }

        private static string RowsJson(List<Command> tree, string p)
        {
            ApiResponse rows = Command.Execute(tree, "quicktables/rows" + p + "})");
            Assert.True(rows.Success, rows.Message);
            return Newtonsoft.Json.JsonConvert.SerializeObject(rows.Data);
        }

        /// <summary>Waits for a condition, pumping the window messages (the invoked work) meanwhile.</summary>
        private static bool WaitFor(System.Func<bool> condition)
        {
            System.DateTime deadline = System.DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (System.DateTime.UtcNow > deadline)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }
    }
}
