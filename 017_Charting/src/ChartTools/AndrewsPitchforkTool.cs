/*
 * Sets up the three-point pitchfork tool. InitBlock sets the tool type and the perspective line
 * style, and derives a dotted pen from the current style pen that DotPen2 exposes. Properties
 * appends a ray style editor with its colour hidden, and callBack reads that entry back into
 * StyleRay, accepting either a LineStyle object or a bare integer style.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// Эндрюса вилы
    /// </summary>
    public partial class AndrewsPitchforkTool : ChartDrawingTool
    {
        public Pen DotPen2 => dotPen;

        public AndrewsPitchforkTool()
        {
            AllocatePoints(3);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            ToolType = DataCacheToolToolType.AndrewsPitchFork;
            lineStyle = LineStyle.LinePerspective;
            // The pen is cloned so that switching it to dotted does not change StylePen. Because
            // the copy is taken during InitBlock, later changes to StylePen reach this pen only
            // when InitBlock runs again.
            dotPen = StylePen.Clone() as Pen;
            dotPen.DashStyle = DashStyle.Dot;
        }

        public override int MinPointsCount => 3;

        public override int MaxPointsCount => 3;

        /// <summary>
        /// Свойства
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                // Colour is passed as Color.Empty and hidden because only the ray's style is
                // edited here, and the width is fixed at 1.
                var dynProperty = new DynProperty("property.Ray style", new Localization.LineStyle(Color.Empty, rayStyle, 1)
                {
                    HideColor = true,
                    ColorEditor = true
                }, 187, "property.appearance");
                dynProperty.SortIndex = 11;
                var dynProperty2 = dynProperty;
                dynProperty2.PropertyComment = Localization.Localizer.Translate("property.chart.rayStyle");
                properties.Add(dynProperty2);
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty propertyByName = DynProperty.FindProperty(properties, "property.Ray style");
            if (propertyByName != null)
            {
                // Both checks run: a LineStyle value supplies its Style, and an int is used as the
                // style directly.
                if (propertyByName.Value is Localization.LineStyle)
                {
                    StyleRay = ((Localization.LineStyle)propertyByName.Value).Style;
                }
                if (propertyByName.Value is int)
                {
                    StyleRay = (int)propertyByName.Value;
                }
            }
        }
    }
}
