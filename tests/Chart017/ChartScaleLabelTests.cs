using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Charting;
using com.TalnoNor.Trading.cache.Tools;
using Xunit;

namespace Tests.Chart017
{
    /// <summary>The cross-hair's price label on the log scale, and a text drawing kept over a restart.</summary>
    public class ChartScaleLabelTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        public ChartScaleLabelTests(Tests.Connect006.StandInServer server)
        {
        }

        /// <summary>
        /// On the logarithmic price scale the cross-hair's label shows the price at the cursor, as the
        /// plain scale shows it (the cursor's value is in the scale's units).
        /// </summary>
        [Fact]
        public void CrossHairLabelShowsThePriceOnTheLogScale()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                ChartTests.Paint(chart);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true), false);
                var instrument = ChartTests.EurUsd();
                double cursor = chart.CurrentSeries.Settings.LogScale.ToScale(115.5);
                MethodInfo format = typeof(CrossHairRenderer).GetMethod("FormatPrice", BindingFlags.Static | BindingFlags.NonPublic);
                string label = (string)format.Invoke(null, new object[] { chart.MainWindow, null, instrument, cursor, chart.CurrentSeries });
                Assert.Equal(instrument.formatPrice(115.5, true), label);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A text drawing saved at exit (the tool manager's settings in program.ini) comes back at the
        /// next start as a text drawing with its text and its place.
        /// </summary>
        [Fact]
        public void SavedTextDrawingComesBackAtTheNextStart()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            ChartTools.ToolManager tools = ChartTools.ToolManager.Instance;
            ChartTools2.TextTool text = (ChartTools2.TextTool)ChartTools.DrawingTool.CreateTool(DataCacheToolToolType.Text, false);
            ChartTools.DrawingTool restored = null;
            try
            {
                text.Text = "Hello";
                text.Points[0][0] = 1000;
                text.Points[0][1] = 115.5;
                tools.AddTool(text);
                XmlDocument saved = new XmlDocument();
                saved.AppendChild(saved.ImportNode(tools.ToolsXml, true));
                tools.RemoveTool(text);
                IList list = (IList)typeof(ChartTools.ToolManager).GetField("tools", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tools);
                int count = list.Count;
                tools.ToolsXml = saved.DocumentElement;
                restored = (ChartTools.DrawingTool)list[count];
                Assert.Equal("Hello", Assert.IsType<ChartTools2.TextTool>(restored).Text);
                Assert.Equal(115.5, restored.Points[0][1], 6);
            }
            finally
            {
                tools.RemoveTool(text);
                if (restored != null)
                    tools.RemoveTool(restored);
                form.Close();
            }
        }
    }
}
