using System.Drawing;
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
    }
}
