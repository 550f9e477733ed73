/*
 * Rectangle drawing with a filled background, defined by two points but allocating four. Before
 * handing the property list to the base callBack, it compares each incoming X and Y with the
 * tool's current Properties. It sets redesignVertexes when a coordinate outside the last two
 * allocated indexes has changed.
 */
using System.Collections;
using Runtime.Script.Charts.Drawings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;

namespace App.Charts.Drawings
{
    public class RectangleTool : ColoredBackgroundTool
    {
        /// <summary>
        /// Only ever set to true in this class, by callBack.
        /// </summary>
        internal bool redesignVertexes;

        public RectangleTool()
            : base()
        {
            m_ToolType = DataCacheToolToolType.Rectangle;
            AllocatePoints(4);
        }

        override public int MinPointsCount
        {
            get { return 2; }
        }

        override public int MaxPointsCount
        {
            get { return 2; }
        }

        public override void callBack(ArrayList properties)
        {
            // The comparison is skipped entirely unless the list carries a non-null
            // "Points.Length".
            DynProperty pointsPackProp = DynProperty.FindProperty(properties, "Points.Length");
            if (pointsPackProp != null && pointsPackProp.Value != null)
            {
                for (int index = 0; index < m_dataPoints.Length; index++)
                {
                    // Properties holds the tool's current values and properties the incoming ones.
                    // Only pairs where both sides are doubles are compared.
                    DynProperty propX = DynProperty.FindProperty(Properties, "X" + index);
                    DynProperty propXNew = DynProperty.FindProperty(properties, "X" + index);
                    if (propXNew != null && propXNew.Value is double && propX != null && propX.Value is double)
                    {
                        if ((double)propXNew.Value != (double)propX.Value)
                        {
                            // With four allocated points and a maximum of 2, only a change at
                            // index 0 or 1 sets the flag, and the loop stops at the first such
                            // change. Changes at indexes 2 and 3 are ignored.
                            if (index < m_dataPoints.Length - MaxPointsCount)
                            {
                                redesignVertexes = true;
                                break;
                            }
                        }
                    }
                    DynProperty propY = DynProperty.FindProperty(Properties, "Y" + index);
                    DynProperty propYNew = DynProperty.FindProperty(properties, "Y" + index);
                    if (propYNew != null && propYNew.Value is double && propY != null && propY.Value is double)
                    {
                        if ((double)propYNew.Value != (double)propY.Value)
                        {
                            if (index < m_dataPoints.Length - MaxPointsCount)
                            {
                                redesignVertexes = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Runs last, after the comparison above.
            base.callBack(properties);
        }
    }
}
