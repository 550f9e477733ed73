using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using App.Trees;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using Xunit;
using IInstrument = Trading.Orders.IInstrument;

namespace Tests.Panels015
{
    /// <summary>The instruments' pictures as the symbol lookups show them: the type badge and the country flag.</summary>
    public class InstrumentImageTests
    {
        private static IInstrument Setup()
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
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            com.TalnoNor.Trading.message.InstrumentMessage message = new com.TalnoNor.Trading.message.InstrumentMessage { Name = "EURUSD", Descr = "Euro", Precision = 5, PointSize = 0.00001, LotSize = 1, InstrType = InstrumentTypeEnum.FOREX };
            return new Trading.Orders.CachedInstrument(app.TradeManager.ActiveCache, app.TradeManager.DCache, message, "1001", 1);
        }

        /// <summary>
        /// The symbol box shows the chosen instrument's type badge before its text, and the badge's hover variant
        /// while its drop-down button is hovered.
        /// </summary>
        [Fact]
        public void SymbolBoxShowsTheTypeBadgeAndItsHoverVariant()
        {
            IInstrument eurUsd = Setup();
            _ = Screens.MainForm.Instance.Handle;
            using (AccountLookup.AdvancedSymbolLookup lookup = new AccountLookup.AdvancedSymbolLookup((UserSession)null, SubscriptionFlags.InstrumentLookup, null))
            {
                typeof(AccountLookup.AdvancedSymbolLookup).GetProperty("SelectedInstrument").SetValue(lookup, eurUsd);
                Image badge = (Image)typeof(AccountLookup.AdvancedSymbolLookup).GetField("instrumentIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lookup);
                Image hoverBadge = (Image)typeof(AccountLookup.AdvancedSymbolLookup).GetField("instrumentIconAlt", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lookup);
                Assert.NotNull(badge);
                Assert.NotNull(hoverBadge);
                Assert.NotSame(badge, hoverBadge);
            }
        }

        /// <summary>
        /// The symbol lookup's list gives each instrument row the flag of the instrument's country (225: the United
        /// States); an instrument of no known country has none.
        /// </summary>
        [Fact]
        public void LookupListRowsCarryTheCountryFlag()
        {
            IInstrument eurUsd = Setup();
            IInstrument noCountry = Setup();
            eurUsd.CountryId = 225;
            SymbolLookup.SymbolLookupForm list = SymbolLookup.SymbolLookupForm.Instance2;
            InstrumentQuickTree tree = (InstrumentQuickTree)typeof(AccountLookup.AdvancedSymbolLookupDropDownForm)
                .GetProperty("instrumentTree", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            typeof(SymbolLookup.SymbolLookupForm).GetMethod("Populate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[]
            {
                tree, new List<IInstrument> { eurUsd, noCountry }, string.Empty, new Func<string, IInstrument, bool>((text, instrument) => true),
                null, null, null, null, false, null, null, true, null, App.Trees.SelectionMode.Single, false
            });
            Assert.Equal(2, tree.RootNodes.Count);
            Assert.NotNull(tree.RootNodes[0].FlagImage);
            Assert.Null(tree.RootNodes[1].FlagImage);
        }

        /// <summary>
        /// An alert card shows its instrument's logo in the logo box: with no logo file, the first letter of the
        /// instrument's description on a square badge of the box's size.
        /// </summary>
        [Fact]
        public void AlertCardShowsTheInstrumentLogo()
        {
            com.TalnoNor.Trading.Alerts.InstrumentAlert alert = new com.TalnoNor.Trading.Alerts.InstrumentAlert(1, null);
            alert.Instrument = Setup();
            using (AlertCards.AlertCard card = new AlertCards.AlertCard())
            {
                System.Threading.Tasks.Task fill = card.FillByInstrumentAlertAsync(alert);
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                while (!fill.IsCompleted && watch.ElapsedMilliseconds < 10000)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Image logo = ((PictureBox)typeof(AlertCards.AlertCard).GetField("logoPictureBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card)).Image;
                Assert.NotNull(logo);
                Assert.Equal(new Size(24, 24), logo.Size);
            }
        }
    }
}
