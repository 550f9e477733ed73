/*
 * Draws grid lines over the ladder: vertical lines at the right edge of each column renderer in
 * _renderers, and horizontal lines at the top of each visible price row, filtered by _gridType.
 * The grid pen is rebuilt whenever the theme or a settings callback assigns the grid color.
 * Properties and callBack carry that color as an ARGB integer and the grid type as an integer
 * combo value. Draw skips every line until a color has been set, because the pen starts out null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Localization;
using Scalper;

namespace App.Scalper.Rendering
{
    internal partial class GridRenderer : LadderRendererBase
    {
        /// <summary>
        /// Setting the color builds the new pen before disposing the old one, so _gridPen never
        /// refers to a disposed pen between the two steps.
        /// </summary>
        private Color _gridColor
        {
            get { return _gridPenColor; }
            set
            {
                _gridPenColor = value;
                Pen oldPen = _gridPen;
                _gridPen = new Pen(_gridPenColor, 1);
                if (oldPen != null)
                    oldPen.Dispose();
            }
        }

        public GridRenderer(ScalperLadder model)
            :base (model)
        {
            _renderers = new List<ResizableBarBase>();
            // Both line directions are drawn by default.
            _gridType = GridType.HorizontalVertical;
        }

        public override void Draw(Graphics gr)
        {
            base.Draw(gr);

            // In the vertical pass each line spans the full grid height at the x of a column's
            // right edge.
            if (_gridType == GridType.Vertical || _gridType == GridType.HorizontalVertical)
                for (int i = 0; i < _renderers.Count; i++)
                {
                    ResizableBarBase rend = _renderers[i];
                    if(_gridPen != null)
                        gr.DrawLine(_gridPen, rend._bounds.Right, _bounds.Top, rend._bounds.Right, _bounds.Bottom);
                }

            if (_gridType == GridType.Horizontal || _gridType == GridType.HorizontalVertical)
                for (int i = 0; i < _model.VisibleLev2Items.Count; i++)
                {
                    // Each row starts RowHeight pixels below the previous one; with _bounds.Y = 40
                    // and RowHeight = 20, row 2 gets its line at y = 80. Only row tops get lines,
                    // so nothing is drawn below the last row.
                    int y = _bounds.Y + i * _model.RowHeight;
                    // As in the vertical pass, the line is skipped while the pen is still null.
                    if (_gridPen != null)
                        gr.DrawLine(_gridPen, _bounds.Left, y, _bounds.Right, y);
                }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The palette color goes through the setter, which rebuilds the pen that Draw uses.
            _gridColor = ThemeManager.Current2().ThemePalette.ScalperGridColor;
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList list = base.Properties;

                // The color is stored as an ARGB integer, which callBack turns back into a Color.
                var prop = new DynProperty("property.Scalper.LadderViewGridRenderer.GridColor", _gridColor.ToArgb(),
                    2, "property.colors_param")
                {
                    SortIndex = 8, SeparatorGroup = "#1#" + Localizer.getTranslation("property.SeparatorGroup.TableColors")
                };
                list.Add(prop);

                // The grid type goes out as its integer enum value, and each combo item pairs a
                // translated label with that same integer.
                prop = new DynProperty("property.Scalper.LadderViewGridRenderer.GridType", (int)_gridType,
                    185, "property.appearance")
                {
                    COMBOBOX_TYPE = 0,
                    ObjectVariants = new object[]
                    {
                        new Utils.ComboItem(Localizer.getTranslation("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.VerticalHorizontal"), (int)GridType.HorizontalVertical),
                        new Utils.ComboItem(Localizer.getTranslation("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.Horizontal"), (int)GridType.Horizontal),
                        new Utils.ComboItem(Localizer.getTranslation("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.Vertical"), (int)GridType.Vertical),
                        new Utils.ComboItem(Localizer.getTranslation("property.Scalper.LadderViewGridRenderer.GridType.comboPopTypeItem.None"), (int)GridType.None)
                    }
                };
                    prop.SortIndex = 10;
                    prop.SeparatorGroup = "#1#" + Localizer.getTranslation("property.SeparatorGroup.BaseSettings");
                list.Add(prop);

                return list;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            var prop = DynProperty.FindProperty(properties, "property.Scalper.LadderViewGridRenderer.GridColor");

            // A missing value, or one that is not an integer, leaves the current setting
            // unchanged.
            if (prop != null && prop.Value is int)
                _gridColor = Color.FromArgb((int)prop.Value);

            prop = DynProperty.FindProperty(properties, "property.Scalper.LadderViewGridRenderer.GridType");
            // Any integer is cast to GridType; a value that matches none of the checked members
            // draws no lines, just as None does.
            if (prop != null && prop.Value is int)
                _gridType = (GridType)(int)prop.Value;
        }
    }
}
