/*
 * Draws the Size column of the scalper ladder. For each skin row with a positive size it prints
 * the formatted size and, unless bars are off, fills a bar whose length is that size relative to a
 * maximum. Fields choose the bar style (full row or 4 px strip), which rows draw from the right,
 * and where the maximum comes from. The Properties getter exposes these fields as DynProperty
 * items, and callBack writes them back from the edited list. Draw relies on the brushes and string
 * formats that ThemeChanged builds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using AccountsUi;
using App.Assets;
using com.TalnoNor.Trading.util;
using Localization;
using Scalper;

namespace App.Scalper.Rendering
{
    internal class ScalperSizeRenderer : ResizableBarBase
    {
        /// <summary>
        /// FullCells makes the bar fill the whole row height; any other value draws a 4 px strip,
        /// unless bars are turned off entirely.
        /// </summary>
        private FullCellsMode _fullCellsMode;

        private SizeBarsMode _sizebarType;

        private double _customMaxVolumeSize;

        /// <summary>
        /// When true, rows that are not Bid use the ask brush and grow from the right edge; when
        /// false every row is drawn like a bid row, from the left.
        /// </summary>
        private bool _antagonistic;

        private StringFormat _leftStyle;

        private StringFormat _rightStyle;

        private StringFormat _topRightStyle;

        private StringFormat _bottomLeftStyle;

        private Color _askColor1;

        private Brush _askBrush;

        private Color _bidColor1;

        private Brush _bidBrush;

        private Color _sizebarColor1;

        private Brush _sizebarBrush;

        /// <summary>
        /// Each colour setter disposes the previous brush before creating a new one, so the brush
        /// always matches the stored colour.
        /// </summary>
        Color _askColor
        {
            get => _askColor1;
            set
            {
                _askColor1 = value;
                _askBrush?.Dispose();
                _askBrush = new SolidBrush(_askColor1);
            }
        }

        Color _bidColor
        {
            get => _bidColor1;
            set
            {
                _bidColor1 = value;
                _bidBrush?.Dispose();
                _bidBrush = new SolidBrush(_bidColor1);
            }
        }

        Color _sizebarColor
        {
            get => _sizebarColor1;
            set
            {
                _sizebarColor1 = value;
                _sizebarBrush?.Dispose();
                _sizebarBrush = new SolidBrush(_sizebarColor1);
            }
        }

        public override string ColumnId => "Size";

        /// <summary>
        /// Bars default to scaling against the skin's MaxSize; the custom maximum of 1000 is
        /// multiplied by the instrument's LotSize in Draw.
        /// </summary>
        public ScalperSizeRenderer(ScalperSettings settings, ScalperLadder model) : base(settings, model)
        {
            _sizebarType = SizeBarsMode.RelativeByVolume;
            _customMaxVolumeSize = 1000;
            _antagonistic = true;
        }

        public override void Draw(Graphics gr)
        {
            base.Draw(gr);

            // Rows and row height come from the skin, so without one only the base background is
            // drawn.
            if (_activeSkin == null) return;

            for (int i = 0; i < _activeSkin.ScalperRows.Count; i++)
            {
                PriceLevel row = _activeSkin.ScalperRows[i];

                int y = _Bounds.Y + i * _activeSkin.RowHeight;

                Rectangle rect = new Rectangle(_Bounds.X, y, _Bounds.Width, _activeSkin.RowHeight);

                if (row.PriceType == CellHighlight.Center)  // center row bg
                    gr.FillRectangle(_activeColorSet.CenterRowBackground, rect);

                // Rows with zero or negative size get neither text nor bar.
                if (row.Size > 0)
                {
                    string sizeString = Level2QuoteRow.FormatSize(row.Size, LotsMode.Lots, false, 0, _activeSkin.Instrument);

                    SizeF szf = gr.MeasureString(sizeString, _activeColorSet.Font);

                    // Only RelativeByMaxVolume uses the user-set maximum (times LotSize); every
                    // other mode, None included, uses the skin's MaxSize.
                    double maxVolumeSize = _sizebarType == SizeBarsMode.RelativeByMaxVolume ? _customMaxVolumeSize * _activeSkin.Instrument.LotSize : _activeSkin.MaxSize;

                    // Example: size 500, maximum 2000 and width 80 give 500 / 2000 * 80 = 20 px
                    // after truncation; a size above the maximum would exceed the width, so the
                    // next lines clamp it.
                    int sizeBarWidth = (int)(row.Size / maxVolumeSize * _Bounds.Width);
                    if (sizeBarWidth > _Bounds.Width)
                        sizeBarWidth = _Bounds.Width;

                    StringFormat strf = null;
                    Rectangle strRect;

                    Brush br = null;

                    // In None mode the bar rectangle is still computed but never filled; only the
                    // brush and the text alignment it picks are used.
                    if (_sizebarType == SizeBarsMode.None)
                    {
                        if (row.PriceType == CellHighlight.Bid || !_antagonistic)
                        {
                            br = _bidBrush;
                            strf = _rightStyle;
                            strRect = new Rectangle(_Bounds.Left, y, sizeBarWidth, _activeSkin.RowHeight);
                        }
                        else
                        {
                            br = _askBrush;
                            strf = _leftStyle;
                            strRect = new Rectangle(_Bounds.Right - sizeBarWidth, y, sizeBarWidth, _activeSkin.RowHeight);
                        }
                    }
                    else if (_fullCellsMode == FullCellsMode.FullCells)
                    {
                        if (row.PriceType == CellHighlight.Bid || !_antagonistic)
                        {
                            br = _bidBrush;
                            strf = _rightStyle;
                            strRect = new Rectangle(_Bounds.Left, y, sizeBarWidth, _activeSkin.RowHeight);
                        }
                        else
                        {
                            br = _askBrush;
                            strf = _leftStyle;
                            strRect = new Rectangle(_Bounds.Right - sizeBarWidth, y, sizeBarWidth, _activeSkin.RowHeight);
                        }
                    }
                    else
                    {
                        // Strip mode: bid-side bars are a 4 px strip on the bottom of the row with
                        // text aligned Near/Near (top-left); the others are a strip 1 px below the
                        // top with text Far/Far (bottom-right), so text and bar sit at opposite
                        // corners.
                        if (row.PriceType == CellHighlight.Bid || !_antagonistic)
                        {
                            br = _bidBrush;
                            strf = _bottomLeftStyle;
                            strRect = new Rectangle(_Bounds.Left, y + _activeSkin.RowHeight - 4, sizeBarWidth, 4);
                        }
                        else
                        {
                            br = _askBrush;
                            strf = _topRightStyle;
                            strRect = new Rectangle(_Bounds.Right - sizeBarWidth, y + 1, sizeBarWidth, 4);
                        }
                    }

                    // The bar is filled before the text is drawn, so the number stays visible on
                    // top of it.
                    if (_sizebarType != SizeBarsMode.None)
                        gr.FillRectangle(_sizebarBrush, strRect);

                    // The text is laid out in the whole row rect, not in strRect; strf only sets
                    // where it sits within the row.
                    gr.DrawString(sizeString, _activeColorSet.Font, br, rect, strf);
                }
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            _leftStyle = Utils.LeftStringFormat;
            _rightStyle = Utils.RightStringFormat;

            // Far on both axes puts text at the bottom-right of the row, and the Near/Near format
            // below puts it at the top-left. NoWrap keeps the size on one line.
            _topRightStyle = new StringFormat();
            _topRightStyle.Alignment = StringAlignment.Far;
            _topRightStyle.LineAlignment = StringAlignment.Far;
            _topRightStyle.FormatFlags |= StringFormatFlags.NoWrap;

            _bottomLeftStyle = new StringFormat();
            _bottomLeftStyle.Alignment = StringAlignment.Near;
            _bottomLeftStyle.LineAlignment = StringAlignment.Near;
            _bottomLeftStyle.FormatFlags |= StringFormatFlags.NoWrap;

            // Ask and bid text both start with the same theme colour; callBack can later change
            // each one on its own.
            _askColor = _bidColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperSizeRendererFontColor;

            _sizebarColor = AppContext2.ThemeManager.Current2().ThemePalette.ScalperSizeRendererSizeBarColor;
        }

        public override void Localize()
        {
            base.Localize();

            _columnName = _columnName = Localizer.Get("property.size");
        }

        /// <summary>
        /// Each item's key is the name callBack looks for, so the two must change together. The
        /// getter reads current field values, so the list reflects the state at the time of the
        /// call.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                var depthGroup = "#1#" + Localizer.Get("property.SeparatorGroup.BaseSettings");

                var dp = new DynProperty("property.Scalper.ScalperSizeRenderer.FullCellsBars", _fullCellsMode == FullCellsMode.FullCells, 4, "property.appearance");
                dp.SortIndex = 25;
                dp.SeparatorGroup = depthGroup;
                properties.Add(dp);

                dp = new DynProperty("property.Scalper.ScalperSizeRenderer.Antagonistic", _antagonistic, 4, "property.appearance");
                dp.SortIndex = 20;
                dp.SeparatorGroup = depthGroup;
                properties.Add(dp);


                var colorGroup = "#6#" + Localizer.Get("property.SeparatorGroup.SizeBarColors");

                // The combo lists only the two relative modes, so None cannot be chosen from it.
                // The item is marked as parent of CustomMaxVolumeSize.
                dp = new DynProperty("property.Scalper.ScalperSizeRenderer.SizeBarType", (int)_sizebarType, 185, "property.colors_param");
                dp.COMBOBOX_TYPE = 0;
                dp.SortIndex = 1;
                dp.DynPropertyRelationType = DynPropertyRelationTypes.Parent;
                dp.AssignedProperty = new List<string> { "property.Scalper.ScalperSizeRenderer.CustomMaxVolumeSize" };
                dp.ObjectVariants = new List<Utils.ComboItem> {
                    new Utils.ComboItem( Localizer.Get("property.enum.SizeRendererBarsType.RelativeByVolume"), (int)SizeBarsMode.RelativeByVolume),
                    new Utils.ComboItem( Localizer.Get("property.enum.SizeRendererBarsType.RelativeByMaxVolume"), (int)SizeBarsMode.RelativeByMaxVolume)
                }.ToArray();
                dp.SeparatorGroup = colorGroup;
                properties.Add(dp);


                // The maximum is passed as an int, which drops any fraction. It is enabled only
                // while the bar type is RelativeByMaxVolume, and its minimum is 1.
                dp = new DynProperty("property.Scalper.ScalperSizeRenderer.CustomMaxVolumeSize", (int)_customMaxVolumeSize, 0, "property.colors_param");
                dp.SortIndex = 2;
                dp.EnabilityValue = new[] { (int)SizeBarsMode.RelativeByMaxVolume };
                dp.Enabled = _sizebarType == SizeBarsMode.RelativeByMaxVolume;
                dp.SeparatorGroup = colorGroup;
                dp.Minimal = 1;
                properties.Add(dp);

                // Colours are passed as PairColor with the second colour turned off; callBack
                // reads back only Color1.
                dp = new DynProperty("Scalper.ScalperSizeRenderer.AskSizeBarsFontColor", new PairColor(_askColor, Color.Empty) { DisableColor2 = true }, 183, "property.colors_param");
                dp.SortIndex = 3;
                dp.SeparatorGroup = colorGroup;
                properties.Add(dp);

                dp = new DynProperty("Scalper.ScalperSizeRenderer.BidSizeBarsFontColor", new PairColor(_bidColor, Color.Empty) { DisableColor2 = true }, 183, "property.colors_param");
                dp.SortIndex = 4;
                dp.SeparatorGroup = colorGroup;
                properties.Add(dp);

                return properties;
            }
        }

        /// <summary>
        /// A setting changes only when its item is found and, for most keys, when the value has the
        /// expected type; otherwise the current value stays. Assigning the colours goes through the
        /// setters, which rebuild the brushes.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            DynProperty dp = DynProperty.FindProperty(properties, "property.Scalper.ScalperSizeRenderer.FullCellsBars");

            if (dp != null && dp.Value is bool)
            {
                _fullCellsMode = ((bool)dp.Value) ? FullCellsMode.FullCells : FullCellsMode.SizeBars;
            }

            dp = DynProperty.FindProperty(properties, "property.Scalper.ScalperSizeRenderer.Antagonistic");

            if (dp != null && dp.Value is bool)
            {
                _antagonistic = (bool)dp.Value;
            }

            dp = DynProperty.FindProperty(properties, "property.Scalper.ScalperSizeRenderer.SizeBarColor");

            if (dp != null && dp.Value is int)
            {
                _sizebarColor = Color.FromArgb((int)dp.Value);
            }

            dp = DynProperty.FindProperty(properties, "property.Scalper.ScalperSizeRenderer.SizeBarType");

            if (dp != null && dp.Value is int)
            {
                _sizebarType = (SizeBarsMode)(int)dp.Value;
            }

            dp = DynProperty.FindProperty(properties, "property.Scalper.ScalperSizeRenderer.CustomMaxVolumeSize");

            if (dp != null)
            {
                _customMaxVolumeSize = (int)dp.Value;
            }

            dp = DynProperty.FindProperty(properties, "Scalper.ScalperSizeRenderer.AskSizeBarsFontColor");
            PairColor pc = dp?.Value as PairColor;

            if (pc != null)
            {
                _askColor = pc.Color1;
            }

            dp = DynProperty.FindProperty(properties, "Scalper.ScalperSizeRenderer.BidSizeBarsFontColor");
            pc = dp?.Value as PairColor;

            if (pc != null)
            {
                _bidColor = pc.Color1;
            }
        }
    }
}
