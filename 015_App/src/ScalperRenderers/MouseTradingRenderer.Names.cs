using System.Collections.Concurrent;
using System.Drawing;

namespace ScalperRenderers
{
    /// <summary>
    /// The column's state under the names the control and the tools use: its one text font (the theme's default font,
    /// set again by the control from the saved main text font), the opposite side's column and the tools' prices
    /// before a drag.
    /// </summary>
    internal partial class MouseTradingRenderer
    {
        // The side's caption ("Buy" / "Sell"), set on Localize beside the stop and limit captions.
        private string tag;

        public Font TextFont
        {
            get { return font; }
            set { font = value; }
        }

        // The renderer of the opposite side (scalperRenderer): the control sets it as TotalVolumeRenderer, the tools
        // place and remove their twin tools on it as LinkedRenderer, PairedRenderer and CompanionRenderer.

        // The overlay reads the column's visual trading controller under this name and hands it to the tools' button
        // clicks, where the column passes its visualTradingController.
        public Resources.VisualTradingController IsDarkTheme => visualTradingController;

        // The prices the tools were placed at before a drag, by tool id (toolIdToPriceCollection), which the order
        // tools read to put their cells back.
        public ConcurrentDictionary<string, double> InitialPrices => toolIdToPriceCollection;
    }
}
