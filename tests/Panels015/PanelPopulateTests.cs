using System.Collections.Generic;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class PanelPopulateTests
    {
        /// <summary>A panel that counts how often the base connects it to the data cache (where the positions and
        /// orders panels subscribe to the cache's events).</summary>
        private class CountingPanel : App.Panels.ApplicationPanelBase
        {
            public int Connections;

            public CountingPanel()
                : base(Charting.AppContext.Instance, false)
            {
            }

            protected override void OnConnectToCore()
            {
                Connections++;
                base.OnConnectToCore();
            }

            public List<OrderTypes.Condition> AccountFilters(List<com.TalnoNor.Trading.cache.Account> accounts)
            {
                return BuildAccountFilters(accounts, 1);
            }
        }

        private static CountingPanel NewPanel()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            // The session's data cache, as the connection's after logon (AddVendor, ApplyActiveConnections).
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            return new CountingPanel();
        }

        /// <summary>
        /// A panel the user may open (the mode the panel factory gives an allowed panel, Enabled) is connected to
        /// the data cache by its populate, once however often it is populated; a panel he may not open
        /// (Disabled) is not.
        /// </summary>
        [Fact]
        public void AllowedPanelConnectsToTheDataCacheOnce()
        {
            using (CountingPanel allowed = NewPanel())
            using (CountingPanel denied = NewPanel())
            {
                allowed.SetPanelMode(FormActivation.PanelState.Enabled);
                allowed.populate();
                allowed.populate();
                Assert.Equal(1, allowed.Connections);

                denied.SetPanelMode(FormActivation.PanelState.Disabled);
                denied.populate();
                Assert.Equal(0, denied.Connections);
            }
        }

        /// <summary>
        /// The account filter a panel builds for its account lookup's "All" item (as the accounts panel's
        /// lookup selects it first) holds no condition, so the panel's table hides none of the accounts.
        /// </summary>
        [Fact]
        public void AllItemOfTheAccountLookupFiltersNoAccount()
        {
            using (CountingPanel panel = NewPanel())
            {
                Assert.Null(panel.AccountFilters(new List<com.TalnoNor.Trading.cache.Account> { AccountLookup.AccountLookup2.AllAccountItem }));
            }
        }

        /// <summary>
        /// The basket panel (Terminal menu, BASKETPANEL) is made by the panel factory, though its designer's images and
        /// texts are not among this build's resources.
        /// </summary>
        [Fact]
        public void BasketPanelIsMadeByThePanelFactory()
        {
            NewPanel().Dispose();
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            using (App.Panels.ApplicationPanelBase basket = new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BASKETPANEL"))
            {
                Assert.NotNull(basket);
            }
        }
    }
}
