/*
 * Draws the price column of the ladder: one cell per visible price level, with the formatted price
 * centered in it. A cell's background and text color follow its level flags in a fixed order of
 * precedence: own buy order, own sell order, high, low, settlement, previous settlement. The last
 * four of these also add a short prefix to the left of the price when there is room. Visibility
 * switches and color pairs are exchanged through Properties and callBack, and ThemeChanged resets
 * colors and string formats from the palette. Each color setter stores the color and builds the
 * brush that Draw reads.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Localization;
using Scalper;

namespace App.Scalper.Rendering
{
    internal partial class PriceRenderer : ResizableBarBase
    {
        public override string ColumnId
        {
            get { return "Price"; }
        }

        /// <summary>
        /// Each assignment creates a fresh brush; Draw only reads the brush and never the color.
        /// </summary>
        private Color _bestBidFontColor {
            get { return _bestBidFontPenColor; }
            set {
                _bestBidFontPenColor = value;
                _bestBidFontBrush = new SolidBrush(_bestBidFontPenColor);
            }
        }

        private Color _bestAskFontColor {
            get { return _bestAskFontPenColor; }
            set {
                _bestAskFontPenColor = value;
                _bestAskFontBrush = new SolidBrush(_bestAskFontPenColor);
            }
        }

        private Color _bestBidCellColor {
            get { return _bestBidCellBrushColor; }
            set {
                _bestBidCellBrushColor = value;
                _bestBidCellBrush = new SolidBrush(_bestBidCellBrushColor);
            }
        }

        private Color _bestAskCellColor
        {
            get { return _bestAskCellBrushColor; }
            set
            {
                _bestAskCellBrushColor = value;
                _bestAskCellBrush = new SolidBrush(_bestAskCellBrushColor);
            }
        }

        private Color _priceCellFontColor
        {
            get { return _priceFontPenColor; }
            set
            {
                _priceFontPenColor = value;
                _priceFontBrush = new SolidBrush(_priceFontPenColor);
            }
        }

        private Color _settlementPriceFontColor
        {
            get { return _settlementPriceFontPenColor; }
            set
            {
                _settlementPriceFontPenColor = value;
                _settlementPriceFontBrush = new SolidBrush(_settlementPriceFontPenColor);
            }
        }

        private Color _settlementPriceCellColor
        {
            get { return _settlementPriceCellBrushColor; }
            set
            {
                _settlementPriceCellBrushColor = value;
                _settlementPriceCellBrush = new SolidBrush(_settlementPriceCellBrushColor);
            }
        }

        private Color _prevSettlementPriceFontColor
        {
            get { return _prevSettlementPriceFontPenColor; }
            set
            {
                _prevSettlementPriceFontPenColor = value;
                _prevSettlementPriceFontBrush = new SolidBrush(_prevSettlementPriceFontPenColor);
            }
        }

        private Color _prevSettlementPriceCellColor
        {
            get { return _prevSettlementPriceCellBrushColor; }
            set
            {
                _prevSettlementPriceCellBrushColor = value;
                _prevSettlementPriceCellBrush = new SolidBrush(_prevSettlementPriceCellBrushColor);
            }
        }
        
        public PriceRenderer(ScalperSettings settings, ScalperLadder model)
            :base (settings, model)
        {
            // The high/low, settlement, previous settlement and spread switches all start out on.
            _highLowVisible = true;
            _settlementVisible = true;
            _prevSettlementVisible = true;
            _spreadVisible = true;
        }

        public override void Draw(Graphics gr)
        {
            base.Draw(gr);

            if (_model == null)
                return;

            // Each row is RowHeight pixels tall and starts at _bounds.Y + i * RowHeight, the same
            // layout GridRenderer uses for its horizontal lines.
            for (int i = 0; i < _model.VisibleLev2Items.Count; i++)
            {
                PriceLevel data = _model.VisibleLev2Items[i];
                int y = _bounds.Y + i * _model.RowHeight;
                Rectangle renderRect = new Rectangle(_bounds.X, y, _bounds.Width, _model.RowHeight);
                Brush fontBrush = _priceFontBrush;
                string letter = string.Empty;
                // A level with no flags keeps the plain price brush and gets no background fill.
                if (data.Level2Type != LevelFlag.None)
                {
                    Brush backBrush = Brushes.Transparent;
                    // Flags are tested in order and only the first match applies, so a level that
                    // has both an own buy order and the day high shows only the buy colors.
                    if (data.Level2Type.HasFlag(LevelFlag.MyBuyOrder))
                    {
                        backBrush = _bestBidCellBrush;
                        fontBrush = _bestBidFontBrush;
                    }
                    else if(data.Level2Type.HasFlag(LevelFlag.MySellOrder))
                    {
                        backBrush = _bestAskCellBrush;
                        fontBrush = _bestAskFontBrush;
                    }
                    else if(data.Level2Type.HasFlag(LevelFlag.High) && _highLowVisible)
                    {
                        letter = "H:";
                        backBrush = _settings.BrushAsk;
                        fontBrush = _settings.BrushFontAskPrice;
                    }
                    else if(data.Level2Type.HasFlag(LevelFlag.Low) && _highLowVisible)
                    {
                        letter = "L:";
                        backBrush = _settings.BrushBid;
                        fontBrush = _settings.BrushFontBidPrice;
                    }
                    else if(data.Level2Type.HasFlag(LevelFlag.Settlement) && _settlementVisible)
                    {
                        letter = "S:";
                        backBrush = _settlementPriceCellBrush;
                        fontBrush = _settlementPriceFontBrush;
                    }
                    else if (data.Level2Type.HasFlag(LevelFlag.PrevSettlement) && _prevSettlementVisible)
                    {
                        letter = "Ps:";
                        backBrush = _prevSettlementPriceCellBrush;
                        fontBrush = _prevSettlementPriceFontBrush;
                    }
                    // When flags are set but no branch matches, the fill uses the transparent
                    // brush and the cell looks unflagged.
                    gr.FillRectangle(backBrush, renderRect);
                }
                string text = _model.ChartInfo.formatPrice(data.Price, true);
                // The line highlight is painted after the flag background, so it lies over it, and
                // before the text, so the text stays on top.
                if (data.PriceLineType == CellHighlight.Line)
                {
                    gr.FillRectangle(_settings.BrushBidAskBackgroundLine, renderRect);
                }
                gr.DrawString(text, _settings.FontBidPrice, fontBrush, renderRect, _stringFormatPriceValue);
                if (!string.IsNullOrEmpty(letter))
                {
                    // The prefix goes in the space left of the centered price and is drawn only if
                    // more than 3 pixels remain. For example, a cell 100 wide, text 40 wide and a
                    // prefix 12 wide leave (100 - 40) / 2 - 12 = 18. The prefix box then starts 18
                    // pixels in and is 14 wide, and its right-aligned text ends about where the
                    // price begins, 30 pixels in.
                    int textWidth = (int)gr.MeasureString(text, _settings.FontBidPrice).Width;
                    int letterWidth = (int)gr.MeasureString(letter, _settings.FontBidPrice).Width;
                    if ((renderRect.Width - textWidth) / 2 - letterWidth > 3)
                    {
                        Rectangle lrect = new Rectangle(renderRect.X + (renderRect.Width - textWidth) / 2 - letterWidth,
                            renderRect.Y, letterWidth + 2, renderRect.Height);
                        gr.DrawString(letter, _settings.FontBidPrice, fontBrush, lrect, _stringFormatPriceNameLeft);
                    }
                }
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Both string formats come from shared Utils values: the general format for the
            // centered price and right alignment for the prefix.
            _stringFormatPriceValue = Utils.GeneralStringFormat;
            _stringFormatPriceNameLeft = Utils.StringFormatRightAlign;

            // The settlement and previous-settlement font colors written here through their
            // backing fields are assigned again below through their setters. So they end up with
            // the price font color, and their brushes are built only at that point.
            _bestAskFontColor = _settlementPriceFontPenColor = _prevSettlementPriceFontPenColor = ThemeManager.Current2().ThemePalette.ScalperPriceRendererBestAskFontColor;
            _bestBidFontColor = ThemeManager.Current2().ThemePalette.ScalperPriceRendererBestBidFontColor;
            _bestAskCellColor = ThemeManager.Current2().ThemePalette.ScalperPriceRendererBestAskCellColor;
            _bestBidCellColor = ThemeManager.Current2().ThemePalette.ScalperPriceRendererBestBidCellColor;
            _priceCellFontColor = _settlementPriceFontColor = _prevSettlementPriceFontColor = ThemeManager.Current2().ThemePalette.ScalperPriceRendererPriceFontColor;
            // The settlement cell colors are fixed RGB values rather than palette entries, so
            // every theme change resets them to these values and replaces any colors chosen
            // through callBack.
            _settlementPriceCellColor = Color.FromArgb(93, 129, 18);
            _prevSettlementPriceCellColor = Color.FromArgb(165, 116, 00);
        }

        public override void Localize()
        {
            base.Localize();
            // The column header shows the translated price label.
            HeaderText = Localizer.getTranslation("property.price");
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList baseList = base.Properties;
                string separatorBaseSettings = "#1#" + Localizer.getTranslation("property.SeparatorGroup.BaseSettings");
                string separatorLev1Colors = "#2#" + Localizer.getTranslation("property.SeparatorGroup.Level1Colors");

                // Each color setting is a PairColor with the font color first and the cell color
                // second; callBack reads Color1 and Color2 back in that same order.
                var prop = new DynProperty("property.Scalper.ScalperPriceRenderer.BestAskColor", new PairColor(_bestAskFontColor, _bestAskCellColor), 183, "property.colors_param")
                {
                    SortIndex = 0,
                    SeparatorGroup = separatorLev1Colors
                };
                baseList.Add(prop);

                // Only the best ask key carries the "property." prefix, and callBack must look
                // each key up by exactly the same string.
                prop = new DynProperty("Scalper.ScalperPriceRenderer.BestBidColor", new PairColor(_bestBidFontColor, _bestBidCellColor), 183, "property.colors_param")
                {
                    SortIndex = 5,
                    SeparatorGroup = separatorLev1Colors,
                };
                baseList.Add(prop);

                prop = new DynProperty("Scalper.ScalperPriceRenderer.SettlementVisible", _settlementVisible, 4, "property.appearance")
                {
                    SortIndex = 52,
                    SeparatorGroup = separatorBaseSettings
                };
                baseList.Add(prop);
               
                prop = new DynProperty("Scalper.ScalperPriceRenderer.PreviousSettlementVisible", _prevSettlementVisible, 4, "property.appearance")
                {
                    SortIndex = 53,
                    SeparatorGroup = separatorBaseSettings
                };
                baseList.Add(prop);

                string separatorExtension = "#3#" + Localizer.getTranslation("property.SeparatorGroup.Extension");

                // Both settlement color pairs share sort index 1 in the extension group.
                prop = new DynProperty("Scalper.ScalperPriceRenderer.SettlementPriceColor", new PairColor(_settlementPriceFontColor, _settlementPriceCellColor), 183, "property.colors_param")
                {
                    SortIndex = 1,
                    SeparatorGroup = separatorExtension
                };
                baseList.Add(prop);

                prop = new DynProperty("Scalper.ScalperPriceRenderer.PrevSettlementPriceColor", new PairColor(_prevSettlementPriceFontColor, _prevSettlementPriceCellColor), 183, "property.colors_param")
                {
                    SortIndex = 1,
                    SeparatorGroup = separatorExtension
                };
                baseList.Add(prop);
                return baseList;
            }
        }
        
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            // A missing property, or a value of the wrong type, leaves the current colors
            // unchanged.
            var prop = DynProperty.FindProperty(properties, "property.Scalper.ScalperPriceRenderer.BestAskColor");
            var pair = prop?.Value as PairColor;
            if (pair != null)
            {
                _bestAskFontColor = pair.Color1;
                _bestAskCellColor = pair.Color2;
            }

            prop = DynProperty.FindProperty(properties, "Scalper.ScalperPriceRenderer.BestBidColor");
            pair = prop?.Value as PairColor;
            if (pair != null)
            {
                _bestBidFontColor = pair.Color1;
                _bestBidCellColor = pair.Color2;
            }

            // The high/low switch is read from the key HighLowRenderer publishes for its own
            // visibility, so hiding that bar also turns off the H: and L: markings here.
            prop = DynProperty.FindProperty(properties, "property.Scalper.ScalperHighLowRenderer.Visible");
            if (prop != null && prop.Value is bool)
                _highLowVisible = (bool)prop.Value;

            prop = DynProperty.FindProperty(properties, "Scalper.ScalperPriceRenderer.SettlementVisible");
            // Visibility values are applied only when the property exists and holds a bool.
            if (prop?.Value is bool)
                _settlementVisible = (bool)prop.Value;

            prop = DynProperty.FindProperty(properties, "Scalper.ScalperPriceRenderer.PreviousSettlementVisible");
            if (prop?.Value is bool)
                _prevSettlementVisible = (bool)prop.Value;

            prop = DynProperty.FindProperty(properties, "Scalper.ScalperPriceRenderer.SettlementPriceColor");
            pair = prop?.Value as PairColor;
            if (pair != null)
            {
                _settlementPriceFontColor = pair.Color1;
                _settlementPriceCellColor = pair.Color2;
            }

            prop = DynProperty.FindProperty(properties, "Scalper.ScalperPriceRenderer.PrevSettlementPriceColor");
            pair = prop?.Value as PairColor;
            if (pair != null)
            {
                _prevSettlementPriceFontColor = pair.Color1;
                _prevSettlementPriceCellColor = pair.Color2;
            }
        }
    }
}
