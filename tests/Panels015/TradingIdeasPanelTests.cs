using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class TradingIdeasPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TradingIdeasPanelTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The sidebar's trading ideas flyout (a sliding panel) opens to its width, and its close button slides it
        /// shut: the panel closes and the sidebar's callback runs, though the form can't be made narrower than its
        /// least width.
        /// </summary>
        [Fact]
        public void TheFlyoutsCloseButtonSlidesItShutAndClosesIt()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            Type panelType = typeof(OrderEntry2.SidebarControl).Assembly.GetType("TradingIdeas.TradingIdeasPanelV2");
            Form form = null;
            try
            {
                PositionTests.Connect(server.Address);
                form = new Form();
                form.Show();
                bool closed = false;
                var show = new object[] { (Action)(() => closed = true), new OrderEntry2.TradingIdeasButton { IsToggleButton = true } };
                panelType.GetMethod("ShowPanel").Invoke(null, new object[] { show[0], show[1], form.Bounds, form });
                // The sidebar's flyout is on screen (its window made) while it slides open.
                var panel = (Form)panelType.GetField("m_panel", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                panel.Show();
                panelType.BaseType.GetMethod("ShowPanelAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, show);
                Pump(() => panel.Width == 335);
                Assert.Equal(335, panel.Width);

                typeof(App.Panels.ApplicationPanelBase).GetMethod("CloseAction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, null);
                Pump(() => closed);
                Assert.True(closed, "the flyout did not close");
                Assert.True(panel.IsDisposed, "the flyout is still there");
            }
            finally
            {
                ((Form)panelType.GetField("m_panel", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Close();
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static void Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
        }
    }
}
