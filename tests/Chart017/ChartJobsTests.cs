using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Panels;
using Charting;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using Xunit;
using TradeHistory;
using Tests.Connect006;

namespace Tests.Chart017
{
    /// <summary>
    /// The chart's jobs not covered elsewhere: the price scale's log mode and the volume profile
    /// study, each through the chart's action processor.
    /// </summary>
    public class ChartJobsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ChartJobsTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The price scale's logarithmic mode (the chart menu's Y-axis scale command, through the
        /// action processor) on bars rising by the same step from 100 to 1000: drawn as a line,
        /// they rise evenly on the plain scale and ever less steeply on the log scale.
        /// </summary>
        [Fact]
        public void LogScaleDrawsEqualStepsEverFlatter()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 15));
                chart.ViewSettings.DrawingType = AdvancedChartDrawingType.Line;
                // The line's row at its left end, middle and right end, top-down.
                Func<double> middle = () =>
                {
                    List<int> rows = LineRows(chart).Where(row => row >= 0).ToList();
                    Assert.True(rows.Count > 5);
                    return (rows[rows.Count / 2] - rows.Last()) / (double)(rows.First() - rows.Last());
                };
                Assert.InRange(middle(), 0.4, 0.6);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true));
                Assert.InRange(middle(), 0.1, 0.35);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The volume profile (the chart menu's study, its entry shown and run through the action processor) on the chart of
        /// EUR/USD at the stand-in (account and instrument as the chart panel hands them): the
        /// profile of the visible bars gets its data and is drawn beside the bars, more than 1000
        /// pixels in colours the chart had not shown, over more than ten price levels, on the plain and the logarithmic price scale;
        /// the chart's volume profile command hides it again.
        /// </summary>
        [Fact]
        public void VolumeProfileDrawsTheProfileOfTheVisibleBars()
        {
            Form form = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                Dictionary<int, int> before = ChartTests.Paint(chart);
                Func<Dictionary<int, int>, int> added = colours => colours.Where(c => !before.ContainsKey(c.Key)).Sum(c => c.Value);

                // The context menu's Tools > Volume > Volume profile entry: shown (the server grants the function) and run.
                ChartAction entry = ChartAction.Create(ChartActionType.Tools, DataCacheToolToolType.VolumeProfile, true);
                Assert.True(chart.ActionProcessor.GetAdvancedChartActionState(entry).IsVisible, "the menu hides the volume profile");
                chart.ActionProcessor.ProcessAdvancedChartAction(entry);
                Assert.True(Pumped(() => chart.VolumeProfileActive && chart.RightVolumeProfile.HasData && !chart.RightVolumeProfile.IsLoading), "the profile got no data");
                // Its levels come from the prices of the ticks of the visible bars, not from one or two empty ones.
                int levels = ((System.Collections.IDictionary)typeof(VolumeProfileRenderer).GetField("volumeData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart.RightVolumeProfile)).Count;
                Assert.True(levels > 10, "the profile has " + levels + " price levels");
                // It covers the whole period it asks for (the visible bars, longer than the stand-in's latest 5000 ticks), back to the period's first bar.
                VolumeProfileRenderer profile = chart.RightVolumeProfile;
                // (Its answers come one after the other, the newest first; a live bar opened since the load has no trades of it.)
                List<Charting3.BaseInterval> period = null;
                Assert.True(Pumped(() =>
                {
                    List<Charting3.BaseInterval> bars = chart.CurrentSeries.CashItem.b;
                    period = bars.GetRange(0, bars.Count - 1).FindAll(bar => bar.LeftTicks >= profile.StartDate.Ticks && bar.LeftTicks < profile.EndDate.Ticks);
                    return period.Count > 10 && period.TrueForAll(bar => bar.Info != null);
                }), "the profile's period has bars without their trades");
                Dictionary<int, int> withProfile = ChartTests.Paint(chart);
                int shown = added(withProfile);
                Assert.True(shown > 1000);
                // On the logarithmic price scale its rows are drawn as well, about as wide and as many.
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true));
                int onLog = added(ChartTests.Paint(chart));
                Assert.True(onLog > shown * 3 / 4, "the profile is drawn on the log scale in " + onLog + " pixels, on the plain one in " + shown);

                // Hidden, the colours its rows are filled with (the volumes' and the largest's) are gone; the chart's bars, the live one too, have neither.
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.VolumeProfile, null, true));
                Dictionary<int, int> hidden = ChartTests.Paint(chart);
                int left = ChartTests.Count(hidden, profile.positiveBrush.Color) + ChartTests.Count(hidden, profile.maxValueBrush.Color);
                Assert.True(left == 0, "the hidden profile is still drawn in " + left + " pixels");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The volume profile of the EUR/USD chart at the stand-in, set (as its properties editor
        /// sets it) to a custom price step of two ticks: its rows are still drawn beside the bars,
        /// in more than 500 pixels of the volumes' and the largest's colours.
        /// </summary>
        [Fact]
        public void VolumeProfileDrawsItsRowsWithACustomPriceStep()
        {
            Form form = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.Tools, DataCacheToolToolType.VolumeProfile, true));
                VolumeProfileRenderer profile = chart.RightVolumeProfile;
                Assert.True(Pumped(() => chart.VolumeProfileActive && profile.HasData && !profile.IsLoading), "the profile got no data");

                double step = 2 * (double)chart.CurrentInstrument.MinimumPipsSize(false);
                profile.callBack(new System.Collections.ArrayList
                {
                    new ChartStyles.PropertyItem("RightVolumeProfile.PriceStep", 1, 185, "property.VolumeProfile"),
                    new ChartStyles.PropertyItem("RightVolumeProfile.CustomStep", step, 0, "property.VolumeProfile")
                });
                Assert.True(Pumped(() => profile.HasData && !profile.IsLoading), "the profile got no data at the custom step");
                Dictionary<int, int> painted = ChartTests.Paint(chart);
                int rows = ChartTests.Count(painted, profile.positiveBrush.Color) + ChartTests.Count(painted, profile.maxValueBrush.Color);
                Assert.True(rows > 500, "the profile's rows are drawn in " + rows + " pixels");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The volume profile shown on a chart panel comes back, with the profile of the visible bars, in the
        /// panel opened from its saved settings (as the workspace saves and reads them at a restart).
        /// </summary>
        [Fact]
        public void VolumeProfileComesBackWithTheSavedPanel()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                Func<XmlElement[], AdvancedChartPanel2> open = saved =>
                {
                    var opened = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                    form.Controls.Add(opened);
                    opened.Show();
                    Array.ForEach(saved, opened.SetXmlSettings);
                    opened.Chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                    opened.Chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                    Assert.True(Pumped(() => opened.Chart.CurrentSeries != null && opened.Chart.CurrentSeries.Count > 50 && !opened.Chart.IsLoading), "no bars reached the chart");
                    return opened;
                };
                panel = open(new XmlElement[0]);
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.Tools, DataCacheToolToolType.VolumeProfile, true));
                Assert.True(Pumped(() => panel.Chart.RightVolumeProfile.HasData));
                XmlElement[] settings = { panel.GetXmlSettings(true, true, false), panel.GetXmlSettings(false, true, false) };
                ChartMenuTests.ClosePanel(panel);

                panel = open(settings);
                VolumeProfileRenderer profile = panel.Chart.RightVolumeProfile;
                Assert.True(Pumped(() => panel.Chart.VolumeProfileActive && profile.Visible && profile.HasData && !profile.IsLoading), "the profile did not come back");
                Assert.True(profile.EndDate - profile.StartDate > TimeSpan.FromMinutes(10), "the profile's range is " + profile.StartDate + " - " + profile.EndDate);
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>Waits for the condition, pumping the chart's thread's messages meanwhile.</summary>
        private static bool Pumped(Func<bool> condition)
        {
            return Tests.Core018.PositionTests.WaitFor(() =>
            {
                Application.DoEvents();
                return condition();
            });
        }

        /// <summary>The top row of the line's colour in each 25th column of the main window (-1 where none).</summary>
        private static IEnumerable<int> LineRows(AdvancedChartControl chart)
        {
            chart.RenderTimer.Invalidated = true;
            chart.RenderTimer.RedrawIfNeeded();
            int line = chart.MainPriceRenderer.linePen.Color.ToArgb();
            using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                Rectangle area = chart.MainWindow2.ClientRectangle;
                for (int x = area.Left; x < area.Right; x += 25)
                {
                    int row = -1;
                    for (int y = area.Top; y < area.Bottom && row < 0; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() == line) row = y;
                    yield return row;
                }
            }
        }
    }
}
