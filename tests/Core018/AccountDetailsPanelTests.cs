using System.Linq;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class AccountDetailsPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AccountDetailsPanelTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The account details (the main window's widget panel) show the logged-in account; after the
        /// user logs in again, the main window populates the same panel once more and it shows the new
        /// session's account, its rows of the earlier session let go.
        /// </summary>
        [Fact]
        public void AccountDetailsShowTheAccountOfTheNewSessionAfterLoggingInAgain()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            // The control the program's account lists post to (the main window, made on the UI thread).
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                using (App.Panels.AccountDetailsPanel panel = new App.Panels.AccountDetailsPanel(Charting.AppContext.Instance, Charting.AppContext.Instance.GetSettings()))
                {
                    panel.SetPanelMode();
                    panel.populate();
                    Account first = panel.GetAccount();
                    Assert.Same(cache.AccountCache.FindUserByLogin("demo").Accounts[0], first);

                    TradeApplication.Instance.Connections.DisconnectAll();
                    cache = PositionTests.Connect(server.Address);
                    panel.ReInitialize();
                    panel.populate();

                    Account second = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                    Assert.NotSame(first, second);
                    Assert.Same(second, panel.GetAccount());
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A row the user hid in the account details stays hidden when the panel builds its rows again over
        /// the earlier ones (CreateProviderItems, as ReInitialize does), a row shown by default too.
        /// </summary>
        [Fact]
        public void HiddenDefaultRowStaysHiddenWhenTheRowsAreBuiltAgain()
        {
            SessionSettings settings = Charting.AppContext.Instance.GetSettings();
            VerticalPanelProviders.VerticalPanelDataProvider2 provider = new VerticalPanelProviders.VerticalPanelDataProvider2(settings);
            provider.AllItems = App.Panels.AccountDetailsPanel.CreateProviderItems(provider, settings);
            com.TalnoNor.Trading.controls.cache.VerticalPanelDataProviderItem row =
                provider.AllItems.First(x => x.visible && App.Panels.AccountDetailsPanel.IsDefaultVisibleColumn(x.Id));
            row.visible = false;

            provider.AllItems = App.Panels.AccountDetailsPanel.CreateProviderItems(provider, settings);

            Assert.False(provider.AllItems.Single(x => x.Id == row.Id).visible);
        }
    }
}
