using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class MarketDepthTests
    {
        /// <summary>The market depth panel's quote box is made (and sized) before it has a font; the font the level-2
        /// panel then gives it re-measures the box: a larger font gives a larger box.</summary>
        [Fact]
        public void QuoteBoxIsSizedByTheFontItIsGiven()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            using (var quotePanel = new Positions.QuotePanel())
            {
                // Its brushes and images, which Dispose frees (the level-2 panel themes it after making it).
                quotePanel.ThemeChanged();
                quotePanel.ItemFont = new Font(FontFamily.GenericSansSerif, 8f);
                Size small = quotePanel.Size;
                quotePanel.ItemFont = new Font(FontFamily.GenericSansSerif, 16f);

                Assert.True(quotePanel.Size.Width > small.Width && quotePanel.Size.Height > small.Height);
            }
        }

        /// <summary>The ladder view (Terminal menu, LADDER_VIEW) is made by the panel factory (its ladder's columns are
        /// set up by its base's constructor), and its ladder's paint copies its drawing onto the paint's Graphics (and
        /// lets go of its device context).</summary>
        [Fact]
        public void LadderViewIsMadeByThePanelFactory()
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
            if (TradeApplication.Instance.TradeManager.DCache == null)
            {
                TradeApplication.Instance.TradeManager.AddVendor("Local");
                TradeApplication.Instance.TradeManager.ApplyActiveConnections(new System.Collections.Generic.List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            // The ladder follows the main window's background tick.
            _ = Screens.MainForm.Instance.Handle;
            using (App.Panels.ApplicationPanelBase ladder = new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("LADDER_VIEW"))
            {
                Assert.NotNull(ladder);
                // Its ladder's paint copies the ladder's drawing onto the device context of the paint's Graphics.
                System.Windows.Forms.Control view = Descendants(ladder).OfType<Scalper.ScalperControlBase>().Single();
                using (Bitmap screen = new Bitmap(200, 200))
                using (Graphics graphics = Graphics.FromImage(screen))
                {
                    typeof(System.Windows.Forms.Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(view, new object[] { new System.Windows.Forms.PaintEventArgs(graphics, new Rectangle(0, 0, 200, 200)) });
                }
            }
            Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
        }

        internal static IEnumerable<System.Windows.Forms.Control> Descendants(System.Windows.Forms.Control control)
        {
            return control.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }

    public class MarketDepthVwapTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        private readonly Tests.Connect006.StandInServer server;

        public MarketDepthVwapTests(Tests.Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>The depth panel's VWAP cell, switched on in its quote box on EUR/USD of a session with the stand-in,
        /// shows the day's volume-weighted average price as its value, calculated from the connection's history and the
        /// live quotes; a layout that hands the quote box new cells (a loaded workspace, settings applied to the panel)
        /// starts it at once.</summary>
        [Fact]
        public void VwapCellShowsTheAveragePriceOfTheDay()
        {
            new Tests.Chart017.ChartHistoryTests(server).Connect();
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            _ = Screens.MainForm.Instance.Handle;
            using (var panel = new Positions.MarketDepthPanel(Charting.AppContext.Instance))
            {
                OrderEntry2.DetailQuoteDesign quotes = MarketDepthTests.Descendants(panel).OfType<OrderEntry2.DetailQuoteDesign>().First();
                // The instrument as the header's symbol box hands it on.
                typeof(Positions.MarketDepthPanel).GetMethod("OnSymbolChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, new object[] { TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD") });
                System.Xml.XmlElement layout = quotes.XmlSettings;
                ((System.Xml.XmlElement)layout.SelectSingleNode("item[@name='VWAP+']")).SetAttribute("visible", "True");
                quotes.XmlSettings = layout;
                OrderEntry2.DetailQuote cell = quotes.FindItem("VWAP+").Quote;

                System.DateTime deadline = System.DateTime.UtcNow.AddSeconds(20);
                double vwap;
                while (!double.TryParse(cell.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vwap) && System.DateTime.UtcNow < deadline)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(vwap > 0.5 && vwap < 2, cell.Value);
            }
            TradeApplication.Instance.Connections.DisconnectAll();
        }
    }
}
