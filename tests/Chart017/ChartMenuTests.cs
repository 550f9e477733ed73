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
                chart.DataSource.Instrument = ChartTests.EurUsd();
                chart.DataSource.RangeStart = new DateTime(2026, 12, 1);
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
                Assert.Equal(Localization.Localizer.GetString("panel.menu.export"), export.Text);
                export.PerformClick();
                file = System.IO.Directory.GetFiles(com.TalnoNor.Trading.util.Utils.ExportSettings.DirectoryName, "*.csv").OrderByDescending(System.IO.File.GetLastWriteTimeUtc).First();
                Assert.Equal(61, System.IO.File.ReadAllLines(file).Length);

                Open();
                Child(Item(ChartActionType.Drawing), com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line).PerformClick();
                Assert.Equal(com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.Line, chart.ToolManager.CurrentTool.ToolType);
                Open();
                Child(Item(ChartActionType.ChartStyle), new ChartStyleOption(ChartStyleKind.Line)).PerformClick();
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, chart.MainPriceRenderer.DrawingType);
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
    }
}
