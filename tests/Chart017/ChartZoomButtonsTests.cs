using System.Linq;
using System.Windows.Forms;
using Charting;
using Xunit;

namespace Tests.Chart017
{
    public class ChartZoomButtonsTests
    {
        /// <summary>
        /// The chart of a full chart panel lays out its extended scroll bar: the zoom buttons show at
        /// the bottom right, a press on the lower one (plus) zooms in and one on minus beside it zooms
        /// out; a compact chart (as the embedded chart panels set it) shows none.
        /// </summary>
        [Fact]
        public void FullChartShowsZoomButtonsThatZoomInAndOut()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(600, 0.1));
                ChartTests.Paint(chart);
                ZoomButtonsRenderer buttons = chart.MainWindow2.OverlayRenderers.OfType<ZoomButtonsRenderer>().Single();
                Assert.True(buttons.Visible);
                double before = chart.MainWindow2.VisibleBarCount;
                MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, buttons.ButtonsRegion.Right - 10, buttons.ButtonsRegion.Y + 37, 0);
                Assert.True(buttons.ProcessMouseDown(chart.HitTestMouse(press)));
                double zoomed = chart.MainWindow2.VisibleBarCount;
                Assert.True(zoomed < before, "the plus button zoomed nothing");
                ChartTests.Paint(chart);
                press = new MouseEventArgs(MouseButtons.Left, 1, buttons.ButtonsRegion.Right - 35, buttons.ButtonsRegion.Y + 37, 0);
                Assert.True(buttons.ProcessMouseDown(chart.HitTestMouse(press)));
                Assert.True(chart.MainWindow2.VisibleBarCount > zoomed, "the minus button zoomed nothing");

                chart.ScaleSettings.CompactMode = true;
                chart.WindowsContainer.LayoutWindows();
                Assert.False(buttons.Visible);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A touchpad's wheel step smaller than one notch (delta 60) forward over the chart zooms in,
        /// as a full notch does.
        /// </summary>
        [Fact]
        public void WheelStepBelowOneNotchForwardZoomsIn()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(600, 0.1));
                ChartTests.Paint(chart);
                double before = chart.MainWindow2.VisibleBarCount;
                typeof(Control).GetMethod("OnMouseWheel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.None, 0, 200, 200, 60) });
                Assert.True(chart.MainWindow2.VisibleBarCount < before, "the wheel step did not zoom in");
            }
            finally
            {
                form.Close();
            }
        }
    }
}
