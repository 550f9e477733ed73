/*
 * A two-point info line whose colors and font come from the active theme, with its own background
 * brush kept in step with the background color. Its editor list starts with font and font color,
 * then keeps only a fixed set of base entries. callBack lets the base read its entries first and
 * then applies font color and font.
 */
#region

using System.Collections;
using System.Drawing;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache.Tools;

#endregion

namespace ChartTools2
{
    public partial class InfoLineTool : DrawingTool
    {
        public Color BackgroundColor
        {
            get => _backgroundColor;
            // An equal color returns early and makes no brush. Otherwise the old brush is disposed
            // before its replacement is created. BackgroundBrush stays null until a color
            // differing from the current one is assigned.
            set
            {
                if (_backgroundColor == value)
                {
                    return;
                }

                _backgroundColor = value;
                if (_backgroundBrush != null)
                {
                    _backgroundBrush.Dispose();
                }

                _backgroundBrush = new SolidBrush(_backgroundColor);
            }
        }

        public Brush BackgroundBrush => _backgroundBrush;

        public InfoLineTool()
        {
            ToolType = DataCacheToolToolType.InfoLine;
            AllocatePoints(2);
        }

        public override int MaxPointsCount => 2;

        public override int MinPointsCount => 2;

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;

            // Each theme change overwrites the background, text and line colors and the font,
            // replacing whatever the editor set earlier.
            BackgroundColor = colors.Chart_InfoLine_BackgroundColor;
            ForeColor = colors.Chart_InfoLine_ForegroundColor;
            Color = colors.Chart_InfoLine_LineColor;
            Font = AppHost.AppContext2.GetInstance().FontList.Chart_Font();
        }


        public override ArrayList Properties
        {
            get
            {
                ArrayList res = base.Properties;
                ArrayList lp = new ArrayList();
                lp.Add(new PropertyItem("Font", Font, 26,
                    "property.appearance"));
                // The text color travels as an ARGB int and is turned back with Color.FromArgb in
                // callBack.
                PropertyItem fontColor = new PropertyItem("Font Color", ForeColor.ToArgb(),
                    2, "property.appearance");
                lp.Add(fontColor);
                // Base entries outside the listed groups and names are dropped, and the two font
                // entries come before the ones kept.
                foreach (PropertyItem pe in res)
                {
                    if (pe.Group == "property.Points"
                        || pe.Group == "property.hidden"
                        || pe.Name == "Stick to period"
                        || pe.Name == "Color"
                        || pe.Name == "property.IsSyncActive"
                        || pe.Name == "IsBackground"
                        || pe.Group == "property.Visibility"
                        || pe.Name == "IsLockLocation"
                    )
                    {
                        lp.Add(pe);
                    }
                }

                return lp;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem val = PropertyItem.Find(properties, "Font Color");
            if (val != null)
            {
                ForeColor = Color.FromArgb((int)val.Value);
            }

            val = PropertyItem.Find(properties, "Font");
            if (val != null)
            {
                Font = (Font)val.Value;
            }
        }

        #region Fields

        protected internal Color _backgroundColor;

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush _backgroundBrush;

        #endregion
    }
}
