/*
 * Elliott wave drawing tool whose point count and line color depend on the tool type given to the
 * constructor. It also has a text font and label colors that can be edited. Properties adds the
 * font and label-color items to the base list, and callBack reads them back under the same keys.
 * callBack keeps the current values when an item is missing or has the wrong type. Each label
 * color setter also rebuilds its brush, so a color set through its property always has a matching
 * brush.
 */
using System.Collections;
using ChartStyles;
using AppHost;
using System.Drawing;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2
{
    using AppContext2 = AppHost.AppContext2;
    class ElliottTool : DrawingTool
    {
        private Font textFont;

        private Color labelForeColor;

        private Brush labelForeBrush;

        private Color labelBackColor;

        private Brush labelBackBrush;

        public Font TextFont
        {
            get
            {
                return textFont;
            }
            set
            {
                textFont = value;
            }
        }

        /// <summary>
        /// Setting the color also replaces LabelForeBrush with a new SolidBrush of that color, but
        /// assigning the field directly would leave the old brush in place.
        /// </summary>
        Color LabelForeColor
        {
            get
            {
                return labelForeColor;
            }
            set
            {
                labelForeColor = value;
                LabelForeBrush = new SolidBrush(labelForeColor);
            }
        }

        public Brush LabelForeBrush
        {
            get
            {
                return labelForeBrush;
            }
            set
            {
                labelForeBrush = value;
            }
        }

        /// <summary>
        /// Like LabelForeColor, this setter rebuilds LabelBackBrush every time it is set.
        /// </summary>
        Color LabelBackColor
        {
            get
            {
                return labelBackColor;
            }
            set
            {
                labelBackColor = value;
                LabelBackBrush = new SolidBrush(labelBackColor);
            }
        }

        public Brush LabelBackBrush
        {
            get
            {
                return labelBackBrush;
            }
            set
            {
                labelBackBrush = value;
            }
        }

        /// <summary>
        /// The minimum follows gcq.Length instead of a fixed number.
        /// </summary>
        public override int MinPointsCount
        {
            get
            {
                return gcq.Length;
            }
        }

        public ElliottTool(DataCacheToolToolType toolType)
        {
            gdp = toolType;
            // The font and label colors come from the application font list and the active theme
            // when the tool is created.
            TextFont = new Font(AppContext2.GetInstance().FontList.TextFont(),
                    FontStyle.Regular);
            LabelForeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BilletForeColor;
            LabelBackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BilletBackColor;

            // Impulse, Triangle and TripleCombo get six points; Correction and DoubleCombo get
            // four, and each type gets its own fixed color. Any other type allocates no points and
            // sets no color here.
            switch (gdp)
            {
                case DataCacheToolToolType.ElliottImpulse:
                    AllocatePoints(6);
                    this.Color = System.Drawing.ColorTranslator.FromHtml("#00FF0D");
                    break;

                case DataCacheToolToolType.ElliottCorrection:
                    AllocatePoints(4);
                    this.Color = System.Drawing.ColorTranslator.FromHtml("#EBB400");
                    break;

                case DataCacheToolToolType.ElliottTriangle:
                    AllocatePoints(6);
                    this.Color = System.Drawing.ColorTranslator.FromHtml("#EB3300");
                    break;

                case DataCacheToolToolType.ElliottTripleCombo:
                    AllocatePoints(6);
                    this.Color = System.Drawing.ColorTranslator.FromHtml("#EB00C8");
                    break;

                case DataCacheToolToolType.ElliottDoubleCombo:
                    AllocatePoints(4);
                    this.Color = System.Drawing.ColorTranslator.FromHtml("#00FFE1");
                    break;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList v = base.Properties;

                // The keys chart.drawing.font and chart.tools.labelcolors must match the keys
                // callBack looks up.
                PropertyItem prop = new PropertyItem(
                                    "chart.drawing.font",
                                    TextFont,
                                    26,
                                    "property.appearance");
                v.Add(prop);

                prop = new PropertyItem("chart.tools.labelcolors",
                       new ColorPair(this.LabelForeColor, this.LabelBackColor), 183, "property.appearance");
                v.Add(prop);

                return v;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // The base values are applied first. A missing item, or a value that is not a Font or
            // ColorPair, leaves the current setting unchanged.
            base.callBack(properties);

            PropertyItem prop = PropertyItem.Find(properties, "chart.drawing.font");
            if (prop != null)
            {
                Font font = prop.Value as Font;
                if (font != null)
                    this.TextFont = font;
            }

            prop = PropertyItem.Find(properties, "chart.tools.labelcolors");
            if (prop != null)
            {
                ColorPair colors = prop.Value as ColorPair;
                if (colors != null)
                {
                    // Going through the color setters rebuilds both brushes.
                    this.LabelForeColor = colors.FirstColor;
                    this.LabelBackColor = colors.SecondColor;
                }
            }
        }
    }
}
