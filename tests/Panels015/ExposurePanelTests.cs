using System;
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
    public class ExposurePanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ExposurePanelTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
            // The control the program's account lists post to (the main window, made on the UI thread).
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
        }

        /// <summary>
        /// The currency exposure panel (Terminal menu, EXPOSITIONPANEL) restored from a saved workspace is
        /// reinitialized as the main window does after the restore: its account selector reloads the accounts
        /// with no saved choice, which leaves the lookup its own default.
        /// </summary>
        [Fact]
        public void ExposurePanelReinitializesAfterAWorkspaceRestore()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                // As the panel factory makes it (PanelManager.CreateExposurePanel).
                panel = new App.Panels.CurrencyExposurePanel(Charting.AppContext.Instance);
                panel.SetPanelMode(null);
                panel.populate();
                panel.ReInitialize();
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
