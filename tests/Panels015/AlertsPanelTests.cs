using System.Linq;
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
    public class AlertsPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AlertsPanelTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The alerts manager opened from the sidebar's toggle button (AlertsManagerScreen.ShowDocked): a new
        /// alert with no instrument (no default symbol, an empty watchlist) can't be created, its Create button
        /// is off; a second click on the sidebar button (unchecking it) closes the manager.
        /// </summary>
        [Fact]
        public void NewAlertWithoutSymbolCantBeCreatedAndTheSidebarButtonTogglesTheManager()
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
            Form form = null;
            try
            {
                PositionTests.Connect(server.Address);
                form = new Form();
                form.Show();
                OrderEntry2.AlertsButton button = new OrderEntry2.AlertsButton { IsToggleButton = true };
                button.Checked = true;
                App.Alerts.AlertsManagerScreen.ShowDocked(() => button.Checked = false, button, form.Bounds, form);
                var manager = Application.OpenForms.OfType<App.Alerts.AlertsManagerScreen>().Single();
                ((AdvancedButton)manager.Controls.Find("addAlertButton", true).Single()).PerformClick();
                var editor = Application.OpenForms.OfType<App.Alerts.AlertScreen>().Single();
                Assert.False(((AdvancedButton)editor.Controls.Find("applyButton", true).Single()).Enabled, "an alert without an instrument can be created");
                editor.Close();

                button.Checked = false;
                Application.DoEvents();
                Assert.Empty(Application.OpenForms.OfType<App.Alerts.AlertsManagerScreen>());
            }
            finally
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f is App.Alerts.AlertScreen || f is App.Alerts.AlertsManagerScreen).ToList())
                    open.Close();
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
