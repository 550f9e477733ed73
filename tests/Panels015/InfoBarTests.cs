using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using App.Runtime;
using BlotterRenderers;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Trading.Orders;
using Xunit;

namespace Tests.Panels015
{
    public class InfoBarTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public InfoBarTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The info bar's account group (one of the account's values) and symbols group (EUR/USD with the last
        /// price and change columns), saved with the workspace and restored, each get a renderer that takes a
        /// place on the bar and draws.
        /// </summary>
        [Fact]
        public void InfoBarShowsTheChosenAccountValuesAndSymbolsAfterRestore()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            try
            {
                Account account = PositionTests.Connect(server.Address).AccountCache.FindUserByLogin("demo").Accounts[0];
                string key;
                using (Accounts.AccountRow row = new Accounts.AccountRow(account, Charting.AppContext.Instance.GetSettings(), account.assetBalanceDefault, account.assetBalanceDefault.Asset))
                {
                    key = App.Panels.AccountDetailsPanel.GetVisibleItemKeys(row).First();
                }
                AccountInfoBarGroup accounts = new AccountInfoBarGroup(0) { Accounts = new List<string> { account.AccountLogin } };
                accounts.AddItem(new AccountInfoBarItem(-1, key));
                SymbolInfoBarGroup symbols = new SymbolInfoBarGroup(1, new List<int> { 3, 13 });
                symbols.SetInstruments(new List<InstrumentDescription> { TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD").InstrumentDescription });

                AccountInfoBarGroup restoredAccounts = new AccountInfoBarGroup(0);
                restoredAccounts.callBack(accounts.Properties);
                SymbolInfoBarGroup restoredSymbols = new SymbolInfoBarGroup(1, new List<int>());
                restoredSymbols.callBack(symbols.Properties);
                foreach (InfoBarGroup group in new InfoBarGroup[] { restoredAccounts, restoredSymbols })
                {
                    using (RendererList renderers = new RendererList())
                    using (Bitmap bitmap = new Bitmap(800, 36))
                    using (Graphics gr = Graphics.FromImage(bitmap))
                    {
                        renderers.AddRenderer(group);
                        Assert.Equal(1, renderers.RendererCount);
                        Assert.False(renderers.AllRenderersHidden);
                        Assert.True(renderers.LayoutRenderers(gr, 0) > 20);
                        renderers.DrawAll(gr);
                        Assert.Contains(Enumerable.Range(0, bitmap.Width * bitmap.Height), i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).A != 0);
                    }
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
