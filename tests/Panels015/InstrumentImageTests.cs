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
        /// A vector picture drawn into a size of another shape keeps its proportions and fits inside it: a 300x200
        /// picture asked for at 160x100 is drawn 150x100, centred, with the strips at its sides left clear.
        /// </summary>
        [Fact]
        public void VectorPictureFitsASizeOfAnotherShape()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".svg");
            System.IO.File.WriteAllText(file, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"300\" height=\"200\"><rect width=\"300\" height=\"200\" fill=\"#ff0000\"/></svg>");
            try
            {
                using (Bitmap picture = ControlLayout.UiHelper.LoadSvgBitmap(file, new Size(160, 100)))
                {
                    Assert.Equal(new Size(160, 100), picture.Size);
                    Assert.Equal(0, picture.GetPixel(2, 50).A);
                    Assert.Equal(255, picture.GetPixel(80, 98).A);
                }
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }
    }
}
