using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Charting;
using com.TalnoNor.Trading.cache.Tools;
using Xunit;

namespace Tests.Chart017
{
    /// <summary>The cross-hair's price label and a drawing on the log scale, a text drawing's edit box on placing it, its text from its settings, and a text drawing kept over a restart.</summary>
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
        /// On the inverted price scale the price read at a pixel (the cursor's price) is the price
        /// an indicator pane draws at that pixel.
        /// </summary>
        [Fact]
        public void PriceAtAPixelOnTheInvertedScaleIsDrawnAtThatPixel()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                ChartWindow pane = chart.CreateOverlayWindow();
                chart.WindowsContainer.LayoutWindows();
                pane.AutoScale = false;
                pane.SetMinMaxScale(200, 100, null, true);
                ChartTests.Paint(chart);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.InvertScale, pane, true), false);
                ChartTests.Paint(chart);
                Assert.True(pane.IsInverted);
                Assert.True(pane.ClientRectangle.Top > 0);
                int y = pane.ClientRectangle.Top + pane.ClientRectangle.Height / 3;
                double price = pane.Axes.PriceToPixel(y);
                Assert.InRange(pane.Axes.PriceToValue(price), y - 0.5, y + 0.5);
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

        /// <summary>
        /// Placing a text drawing opens its edit box on the chart; the text typed there and taken
        /// with Enter is the placed drawing's text.
        /// </summary>
        [Fact]
        public void PlacedTextDrawingOpensItsEditBox()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            ChartTools.ToolManager tools = ChartTools.ToolManager.Instance;
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Text, true), false);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 200, 200);
                ChartTests.Paint(chart);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, 200, 200);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, 200, 200);
                TextBox box = Assert.Single(chart.Controls.OfType<TextBox>());
                box.Text = "Hello";
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
                ChartDrawing text = Assert.Single(chart.MainWindow2.Tools.Tools);
                Assert.Equal("Hello", Assert.IsType<ChartTools2.TextTool>(text.Tool).Text);
                Assert.Empty(chart.Controls.OfType<TextBox>());
            }
            finally
            {
                foreach (ChartDrawing drawing in new System.Collections.Generic.List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    tools.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// The text typed into a text drawing's settings (the property editor hands back its own copies
        /// of the drawing's fields) becomes the drawing's text.
        /// </summary>
        [Fact]
        public void TextTypedInTheDrawingsSettingsIsTaken()
        {
            ChartTools2.TextTool text = (ChartTools2.TextTool)ChartTools.DrawingTool.CreateTool(DataCacheToolToolType.Text, false);
            App.Drawing.TextTool drawing = new App.Drawing.TextTool(text);
            ArrayList edited = App.Binding.PropertiesForm.GetPropertyValues(drawing.Properties);
            ChartStyles.PropertyItem.Find(edited, "chart.tools.Text").Value = "Hello";
            drawing.callBack(edited);
            Assert.Equal("Hello", text.Text);
        }

        /// <summary>
        /// A trend line drawn on the chart stays at its prices when the price scale is switched to
        /// logarithmic: its ends stand where the log scale shows their prices.
        /// </summary>
        [Fact]
        public void DrawingStaysAtItsPricesOnTheLogScale()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            ChartTools.ToolManager tools = ChartTools.ToolManager.Instance;
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Line, true), false);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 100, 300);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, 100, 300);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, 400, 100);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, 400, 100);
                ChartDrawing line = Assert.Single(chart.MainWindow2.Tools.Tools);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true), false);
                ChartTests.Paint(chart);
                CashItemSettings scale = chart.CurrentSeries.Settings;
                for (int i = 0; i < 2; i++)
                {
                    int y = line.ScreenPoints[i][1];
                    double shown = scale.LogScale.FromScale(chart.MainWindow.Axes.PriceToPixel(y));
                    double pixel = System.Math.Abs(scale.LogScale.FromScale(chart.MainWindow.Axes.PriceToPixel(y + 1)) - shown);
                    Assert.InRange(line.Tool.Points[i][1], shown - pixel, shown + pixel);
                }
            }
            finally
            {
                foreach (ChartDrawing drawing in new System.Collections.Generic.List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    tools.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// A price label whose price stands on the bottom pixel row of the price scale is drawn: its
        /// box, pinned just above the scale's bottom edge, is filled with the label's colour.
        /// </summary>
        [Fact]
        public void PriceLabelOnTheScalesBottomRowIsDrawn()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                ChartTests.Paint(chart);
                ChartWindow window = chart.MainWindow;
                System.Drawing.Rectangle scale = (window.PriceScale ?? window.LeftPriceScale).Rectangle;
                System.Drawing.Color fill = System.Drawing.Color.FromArgb(255, 200, 30, 30);
                int filled = 0;
                using (var bitmap = new System.Drawing.Bitmap(chart.Width, chart.Height))
                using (var gr = System.Drawing.Graphics.FromImage(bitmap))
                using (var brush = new System.Drawing.SolidBrush(fill))
                {
                    ChartDrawingUtils.DrawPriceLabel(gr, window, 0, brush, "100.00", null, null, null, scale.Bottom);
                    for (int x = scale.Left; x < scale.Right; x++)
                        for (int y = scale.Top; y < scale.Bottom; y++)
                            if (bitmap.GetPixel(x, y).ToArgb() == fill.ToArgb())
                                filled++;
                }
                Assert.True(filled > 100, "label pixels: " + filled);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
