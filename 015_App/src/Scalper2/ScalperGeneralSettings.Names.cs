using System.Drawing;

namespace Scalper2
{
    /// <summary>
    /// The settings under the names the ladder's renderers read them by: the main text font (PriceFont, Font),
    /// the high/low price cell and font brushes, the new-order pen, and the bid/ask brushes of the high-low bar's labels and ends,
    /// which take the ladder's best bid/ask cell and font colours of the current theme.
    /// </summary>
    internal partial class ScalperGeneralSettings
    {
        private SolidBrush bidBackBrush;
        private SolidBrush bidForeBrush;
        private SolidBrush askBackBrush;
        private SolidBrush askForeBrush;

        public Font PriceFont => textFont;

        public SolidBrush HighPriceCellBrush => highBrush;

        public SolidBrush HighPriceFontBrush => highFontBrush;

        public SolidBrush LowPriceCellBrush => lowBrush;

        public SolidBrush LowPriceFontBrush => lowFontBrush;

        public SolidBrush BidBackBrush => bidBackBrush;

        public SolidBrush BidForeBrush => bidForeBrush;

        public SolidBrush AskBackBrush => askBackBrush;

        public SolidBrush AskForeBrush => askForeBrush;

        // The mouse-trading column outlines the row a click would place a new order at with the new-order pen.
        public Pen scalperSelectedToolPen => newOrderPen;

        // The fill of a row of kind Animate. The ladder's rebuild marks no row Animate, so nothing draws with it and
        // it is given no colour.
        private SolidBrush animationBrush;

        public SolidBrush AnimationBrush => animationBrush;

        /// <summary>How the mouse-trading column lists the positions and the orders of a level in its popup
        /// (None: as they come).</summary>
        public Scalper.PopupSortType PositionsSortType { get; set; }

        public Scalper.PopupSortType OrdersSortType { get; set; }

        // The text of the column's tooltip (the info values' colour) and the fill of the last-price row, from the theme.
        private Color additionalInfoForeColor;
        private SolidBrush lastPriceBrush;

        public Color scalperAdditionalInfoForeColor => additionalInfoForeColor;

        public SolidBrush scalperLastPriceBrush => lastPriceBrush;

        /// <summary>Rebuilds the bid/ask brushes from the theme; ThemeChanged calls it.</summary>
        private void BidAskThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            bidBackBrush = new SolidBrush(colors.ScalperPriceRendererBestBidCellColor);
            bidForeBrush = new SolidBrush(colors.ScalperPriceRendererBestBidFontColor);
            askBackBrush = new SolidBrush(colors.ScalperPriceRendererBestAskCellColor);
            askForeBrush = new SolidBrush(colors.ScalperPriceRendererBestAskFontColor);
            additionalInfoForeColor = colors.Scalper_Info_TextValueColor;
            lastPriceBrush = new SolidBrush(colors.Scalper_PositionInfo_Buy_BackGrountColor);
        }
    }
}
