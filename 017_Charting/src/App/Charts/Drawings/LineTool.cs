/*
 * Line drawing with two points, labelled on the left and showing only the price by default. After
 * the base class restores the common properties, callBack reads the ray style, font, ray mode,
 * label colors, label location and data format from the saved property list. Each of these is
 * applied only when present, except the ray mode, which is read on every call.
 */
using System.Collections;
using System.Drawing;
using Runtime.Script.Charts.Drawings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;
using Localization;

namespace App.Charts.Drawings
{
    public class LineTool : ChartDrawingTool
    {
        /// <summary>
        /// Saved as an int under "chart.tools.Line.dataFormat" and cast back in callBack.
        /// </summary>
        public enum LineDataFormat
        {
            PriceAndTime = 0,
            OnlyPrice = 1
        }

        internal LabelLocation m_iLableLocation;
        internal LineDataFormat m_iDataFormat;

        public LineTool()
            : base()
        {
            m_iLableLocation = LabelLocation.Left;
            m_iDataFormat = LineDataFormat.OnlyPrice;
            m_ToolType = DataCacheToolToolType.Line;
            // Two points are allocated, matching MinPointsCount.
            AllocatePoints(2);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
        }

        override public int MinPointsCount
        {
            get { return 2; }
        }

        override public void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty rayStyleProp = DynProperty.FindProperty(properties, "property.Ray style");
            if (rayStyleProp != null)
            {
                // The ray style may be stored either as a LineStyle object or as a raw int, and
                // both are accepted.
                if (rayStyleProp.Value is LineStyle)
                {
                    StyleRay = ((LineStyle)rayStyleProp.Value).Value;
                }
                if (rayStyleProp.Value is int)
                {
                    StyleRay = (int)rayStyleProp.Value;
                }
            }
            
            DynProperty propFont = DynProperty.FindProperty(properties, "chart.drawing.font");
            if (propFont != null)
                m_font = (Font)propFont.Value;

            // Unlike the other properties, this is assigned on every call, whatever ReadRayMode
            // returns.
            m_sKey = ChartDrawingTool.ReadRayMode(properties);

            DynProperty propLabelColors = DynProperty.FindProperty(properties, "LableColors");
            if (propLabelColors != null && propLabelColors.Value is PairColor)
            {
                // Color1 of the pair is the label text color and Color2 its background.
                Color color = ((PairColor)propLabelColors.Value).Color1;
                Color bgcolor = ((PairColor)propLabelColors.Value).Color2;
                BilletForeColor = color;
                BilletBackColor = bgcolor;
            }
            DynProperty propLabel = DynProperty.FindProperty(properties, "chart.tools.label.labelLocation");
            if (propLabel != null && propLabel.Value is int)
            {
                // Any int is cast to the enum as it stands.
                m_iLableLocation = (LabelLocation)(int)propLabel.Value;
            }
            DynProperty propDataProp = DynProperty.FindProperty(properties, "chart.tools.Line.dataFormat");
            if (propDataProp != null && propDataProp.Value is int)
            {
                m_iDataFormat = (LineDataFormat)(int)propDataProp.Value;
            }
            DynProperty propLevelLabelMargin = DynProperty.FindProperty(properties, "chart.drawing.billet.backgr");
            if (propLevelLabelMargin != null)
            {
                // Applied after the LableColors pair, so when both are present these ARGB ints
                // override the pair's colors.
                BilletBackColor = Color.FromArgb((int)propLevelLabelMargin.Value);
            }
            DynProperty propLevelLabelTextColor = DynProperty.FindProperty(properties, "chart.drawing.fontColor");
            if (propLevelLabelTextColor != null)
            {
                BilletForeColor = Color.FromArgb((int)propLevelLabelTextColor.Value);
            }
        }
    }
}
