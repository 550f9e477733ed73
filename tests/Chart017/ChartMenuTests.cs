using System;
using System.Linq;
using System.Windows.Forms;
using App.Panels;
using Charting;
using Xunit;

namespace Tests.Chart017
{
    public class ChartMenuTests
    {
        /// <summary>
        /// The chart panel's context menu, assigned to a chart and opened, shows a text on each of its
        /// items; its Window > Export data item writes the chart's bars to a CSV file, Drawing > Line
        /// arms the line tool and Chart style > Line draws the bars as a line (the menu's clicks run
        /// through the chart's action processor).
        /// </summary>
        [Fact]
        public void ChartMenuItemsHaveTextsAndTheirClicksRunTheChartsCommands()
        {
            Form form;
            AdvancedChartControl chart = ChartTests.OpenChart(out form);
            ContextMenuStrip menu = AdvancedChartContextMenu.GetInstance(chart);
            string file = null;
            try
            {
                chart.ApplyCashItem(new ChartTests.InstrumentBars(ChartTests.Bars(60, 0.5), ChartTests.EurUsd()));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                chart.ViewSettings.RangeStart = new DateTime(2026, 12, 1);
                // A mouse press on the chart assigns the menu to it, before each opening.
                void Open()
                {
                    ((IAssignableMenu)menu).Assign(chart);
                    menu.Show(chart, new System.Drawing.Point(100, 100));
                    Application.DoEvents();
                }
                Open();

                ToolStripMenuItem[] items = menu.Items.OfType<ToolStripMenuItem>().Where(item => item.Available).ToArray();
                Assert.True(items.Length > 5);
                Assert.All(items, item => Assert.False(string.IsNullOrEmpty(item.Text)));
                ToolStripMenuItem Item(ChartActionType type) => menu.Items.OfType<ToolStripMenuItem>().Single(item => ((ChartAction)item.Tag).ActionType == type);
                ToolStripMenuItem Child(ToolStripMenuItem parent, object details) => parent.DropDownItems.OfType<ToolStripMenuItem>().Single(item => Equals(((ChartAction)item.Tag).Details, details));

                com.TalnoNor.Trading.util.Utils.ExportSettings = null;
                ToolStripMenuItem export = Item(ChartActionType.Window).DropDownItems.OfType<ToolStripMenuItem>().Single(item => ((ChartAction)item.Tag).ActionType == ChartActionType.ExportData);
                Assert.Equal(Charting.Localization2.Translate("panel.menu.export"), export.Text);
                export.PerformClick();
                file = System.IO.Directory.GetFiles(com.TalnoNor.Trading.util.Utils.ExportSettings.DirectoryName, "*.csv").OrderByDescending(System.IO.File.GetLastWriteTimeUtc).First();
                Assert.Equal(61, System.IO.File.ReadAllLines(file).Length);

                Open();
                Child(Item(ChartActionType.Drawing), com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line).PerformClick();
                Assert.Equal(com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.Line, chart.ToolCreator.CurrentTool.ToolType);
                Open();
                Child(Item(ChartActionType.ChartStyle), new ChartStyleOption(ChartStyleKind.Line)).PerformClick();
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, chart.MainPriceRenderer.dhv);
            }
            finally
            {
                if (file != null)
                {
                    System.IO.File.Delete(file);
                }
                menu.Close();
                ((IAssignableMenu)menu).UnAssign(chart);
                form.Close();
            }
        }

        /// <summary>
        /// The drawing button of the chart panel's tool strip shows the drawing tools' strip beside the
        /// chart (which then starts right of it), and a second click hides it again. Shown in a window
        /// as large as the program's, the strip holds its buttons, and a click on the shapes' button arms
        /// its tool (the rectangle).
        /// </summary>
        [Fact]
        public void ToolStripsDrawingButtonShowsAndHidesTheDrawingTools()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            // The control the panels send their UI work to (the main window, in the program).
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                form.Size = new System.Drawing.Size(1600, 1000);
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Application.DoEvents();
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                Control button = (Control)typeof(AdvancedChartPanel2).GetField("toolsButton", flags).GetValue(panel);
                Control tools = (Control)typeof(AdvancedChartPanel2).GetField("chartToolBar", flags).GetValue(panel);
                void Click()
                {
                    typeof(Control).GetMethod("OnClick", flags).Invoke(button, new object[] { EventArgs.Empty });
                    Application.DoEvents();
                }
                // The strip starts hidden.
                Assert.False(tools.Visible);

                Click();
                Assert.True(tools.Visible);
                // Shown, it holds its buttons, and a click on the shapes' button arms the rectangle.
                ToolStrip strip = (ToolStrip)tools;
                Assert.All(strip.Items.Cast<ToolStripItem>().Where(item => item.Placement == ToolStripItemPlacement.Main),
                    item => Assert.True(strip.ClientRectangle.Contains(item.Bounds), "a button at " + item.Bounds + " in the strip's " + strip.ClientRectangle));
                panel.Chart.ApplyCashItem(new ChartTests.InstrumentBars(ChartTests.Bars(60, 0.5), ChartTests.EurUsd()));
                Application.DoEvents();
                ToolStripItem shapes = strip.Items.Cast<ToolStripItem>().Single(item => Equals(((OrderEntry2.DrawingToolbarButton)item.Tag).Action.Details, com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.Rectangle));
                MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, shapes.Bounds.X + 15, shapes.Bounds.Y + 15, 0);
                foreach (string step in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                    typeof(Control).GetMethod(step, flags).Invoke(strip, new object[] { press });
                Assert.Equal(com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.Rectangle, panel.Chart.ToolCreator.CurrentTool?.ToolType);
                Click();
                Assert.False(tools.Visible);
                // Shown again, the drawing tools stand beside the chart, not under it.
                Click();
                Assert.True(panel.Chart.Parent.Left >= tools.Right, "chart at " + panel.Chart.Parent.Left + ", tools to " + tools.Right);
            }
            finally
            {
                ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The overlay button of the chart panel's tool strip opens the overlay dialog (the instrument to lay over the
        /// chart), the button standing checked while the dialog shows.
        /// </summary>
        [Fact]
        public void ToolStripsOverlayButtonOpensTheOverlayDialog()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            Timer timer = new Timer { Interval = 100 };
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Application.DoEvents();
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                var button = (com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton)typeof(AdvancedChartPanel2).GetField("overlayButton", flags).GetValue(panel);
                bool checkedWhileShown = false;
                ChartOverlays.OverlayScreen dialog = null;
                // The dialog is modal: it is cancelled once it shows.
                timer.Tick += (sender, e) =>
                {
                    dialog = Application.OpenForms.OfType<ChartOverlays.OverlayScreen>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    timer.Stop();
                    checkedWhileShown = button.Checked;
                    dialog.DialogResult = DialogResult.Cancel;
                };
                timer.Start();
                typeof(Control).GetMethod("OnClick", flags).Invoke(button, new object[] { EventArgs.Empty });

                Assert.NotNull(dialog);
                Assert.True(checkedWhileShown);
                Assert.False(button.Checked);
            }
            finally
            {
                timer.Dispose();
                ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The style combo of the chart panel's tool strip lists the chart's styles, draws each item of
        /// its list, and a style picked in it (Line) draws the chart's bars in that style.
        /// </summary>
        [Fact]
        public void ToolStripsStyleComboListsTheStylesAndDrawsThePickedOne()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Chart.ApplyCashItem(new ChartTests.InstrumentBars(ChartTests.Bars(60, 0.5), ChartTests.EurUsd()));
                panel.Chart.ViewSettings.Instrument = ChartTests.EurUsd();
                panel.Chart.ViewSettings.CurrentSelection = new Charting3.TimeFrameInfo(5, -1);
                Application.DoEvents();
                var combo = (com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)typeof(AdvancedChartPanel2)
                    .GetField("drawingStyleCombobox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
                object[] styles = combo.Items.Cast<com.TalnoNor.Trading.util.Utils.ComboItem>().Select(item => item.value).ToArray();
                Assert.Contains(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Candle, styles);
                Assert.Contains(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, styles);

                int line = Array.IndexOf(styles, com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line);
                using (var bitmap = new System.Drawing.Bitmap(120, 25))
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Black);
                    combo.RiseCustomDrawing(combo, new AdvancedControls.CustomDrawEventArgs(graphics, combo.Font, new System.Drawing.Rectangle(0, 0, 120, 25), line,
                        DrawItemState.None, System.Drawing.Color.White, System.Drawing.Color.Black, false, false));
                    Assert.Contains(Enumerable.Range(0, 120).SelectMany(x => Enumerable.Range(0, 25).Select(y => bitmap.GetPixel(x, y).R)), red => red > 128);
                }

                combo.SelectedIndex = line;
                Application.DoEvents();
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, panel.Chart.MainPriceRenderer.dhv);
            }
            finally
            {
                ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The chart's menu, opened by a right click (which also hands the chart control its context-menu
        /// message), closes at a click elsewhere in the program (a workspace tab), so that it does not stay open
        /// over another chart and act on the hidden one.
        /// </summary>
        [Fact]
        public void ChartMenuClosesAtAClickElsewhere()
        {
            Form form;
            AdvancedChartControl chart = ChartTests.OpenChart(out form);
            ContextMenuStrip menu = AdvancedChartContextMenu.GetInstance(chart);
            try
            {
                chart.ApplyCashItem(new ChartTests.InstrumentBars(ChartTests.Bars(60, 0.5), ChartTests.EurUsd()));
                chart.ContextMenuOverride = menu;
                ((IAssignableMenu)menu).Assign(chart);
                Assert.Same(menu, chart.GetContextMenu(new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0), chart));
                Application.DoEvents();
                Assert.True(menu.Visible);
                chart.ContextMenuStrip.Show(chart, new System.Drawing.Point(100, 100));
                Application.DoEvents();
                Assert.True(menu.Visible);
                // The window system's loop closes the open menu at a press elsewhere while that menu holds the menu capture.
                Assert.Same(menu, typeof(Application).GetField("keyboard_capture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
            }
            finally
            {
                menu.Close();
                ((IAssignableMenu)menu).UnAssign(chart);
                form.Close();
            }
        }

        /// <summary>
        /// The chart's Properties command opens the panel settings window; a group clicked in it (View)
        /// shows an editor for each of the panel's settings of that group.
        /// </summary>
        [Fact]
        public void SettingsWindowsGroupShowsItsEditors()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            Form settings = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                // The settings window asks the builder whether the panel is one of its own.
                if (Builder.BuilderManager.Instance == null)
                    Builder.BuilderManager.Startup();
                panel.ShowScreen(ScreenType.ShowSettings, null);
                Application.DoEvents();
                settings = Application.OpenForms.OfType<Screens.PanelSettingsScreen>().Single();
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                System.Reflection.PropertyInfo category = typeof(Screens.PanelSettingsScreen).GetProperty("SelectedCategory", flags);
                category.SetValue(settings, Enum.Parse(category.PropertyType, "View"));
                var page = (Control)typeof(Screens.PanelSettingsScreen).GetField("categoryScrollablePanel", flags).GetValue(settings);
                string[] view = panel.Properties.OfType<ChartStyles.PropertyItem>().Where(item => item.Group == "property.appearance" && item.IsVisible)
                    .Select(item => item.Name).ToArray();
                Assert.NotEmpty(view);
                Assert.All(view, name => Assert.NotEmpty(page.Controls.Find(name, true)));
            }
            finally
            {
                settings?.Close();
                ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// Disposes the chart panel with the margin box its order entry keeps outside its controls, so that
        /// no table of the panel is left to the finalizer after the window system closed.
        /// </summary>
        internal static void ClosePanel(AdvancedChartPanel2 panel)
        {
            if (panel == null)
                return;
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            object orderEntry = typeof(AdvancedChartPanel2).GetField("_orderEntry", flags).GetValue(panel);
            (typeof(OrderEntry.AdvancedOrderEntry).GetField("marginInfoControl", flags)?.GetValue(orderEntry) as Control)?.Dispose();
            panel.Dispose();
        }
    }
}
