/*
 * Configures the three-point ABC pattern tool, whose wave B and wave C ratios default to 61.8 and
 * 161.8 and are shown in percent format. The constructor sets the format and tool type, reserves
 * three anchor points and then runs InitBlock. InitBlock resets the ratios but not the data
 * format, so rerunning it restores the default ratios and keeps the chosen format. callBack reads
 * edited properties back by name and applies each one only when it is present, so a partial list
 * leaves the other settings unchanged.
 */
using System.Collections;
using System.Drawing;
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    /// <summary>
    /// ABCPatern
    /// </summary>
    public partial class AbcPatternTool : ChartDrawingTool
    {
        public AbcPatternTool()
        {
            // This is set before InitBlock, and InitBlock does not reset it, so re-initialising
            // keeps this format or one chosen later through callBack.
            dataFormat = DataFormat.Percent;
            ToolType = DataCacheToolToolType.ABCPatern;
            // Three slots match both MinPointsCount and MaxPointsCount, so the pattern always has
            // exactly three anchor points.
            AllocatePoints(3);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // The defaults are written as 61.8 rather than 0.618.
            waveBRatio = 61.8;
            waveCRatio = 161.8;
        }

        public override int MinPointsCount => 3;

        public override int MaxPointsCount => 3;

        /// <summary>
        /// Свойства
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty propertyByName = DynProperty.FindProperty(properties, "property.chart.WaveB");
            if (propertyByName != null)
            {
                waveBRatio = (double)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "property.chart.WaveC");
            if (propertyByName != null)
            {
                waveCRatio = (double)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "chart.drawing.font");
            if (propertyByName != null)
            {
                TextFont = (Font)propertyByName.Value;
            }
            // The colour pair is applied first. The separate background and font colour entries
            // further down overwrite it when present, so when both kinds are in the list the
            // single-colour entries win.
            propertyByName = DynProperty.FindProperty(properties, "LableColors");
            if (propertyByName != null && propertyByName.Value is PairColor)
            {
                Color color1 = ((PairColor)propertyByName.Value).Color1;
                Color color2 = ((PairColor)propertyByName.Value).Color2;
                BilletForeColor = color1;
                BilletBackColor = color2;
            }
            propertyByName = DynProperty.FindProperty(properties, "chart.tools.label.labelLocation");
            // The label location and the data format arrive as plain ints and are cast to their
            // enums, and a value of any other type is ignored.
            if (propertyByName != null && propertyByName.Value is int)
            {
                labelLocation = (LabelLocation)(int)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "chart.tools.ABCPatern.DataFormat");
            if (propertyByName != null && propertyByName.Value is int)
            {
                dataFormat = (DataFormat)(int)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "billet.backgr");
            if (propertyByName != null)
            {
                // Colours are stored as ARGB ints, so Color.FromArgb restores alpha as well as
                // RGB.
                BilletBackColor = Color.FromArgb((int)propertyByName.Value);
            }
            propertyByName = DynProperty.FindProperty(properties, "chart.drawing.fontColor");
            if (propertyByName != null)
            {
                BilletForeColor = Color.FromArgb((int)propertyByName.Value);
            }
        }
    }
}
