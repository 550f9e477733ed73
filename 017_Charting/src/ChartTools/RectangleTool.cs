/*
 * Rectangle drawing tool that raises UpdateAdditionalPoints when an edit moves one of its leading
 * point coordinates. callBack compares the incoming values with the current Properties before the
 * base class applies them.
 */
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;
using ChartStyles;

namespace ChartTools
{
    public class RectangleTool : ChartTools2.ColoredDrawingTool, IAdditionalPointsTool
    {
        /// <summary>
        /// Only ever set to true inside this class, and callBack never clears it.
        /// </summary>
        private bool updateAdditionalPoints;

        public bool UpdateAdditionalPoints
        {
            get
            {
                return updateAdditionalPoints;
            }
            set
            {
                updateAdditionalPoints = value;
            }
        }

        public RectangleTool()
        {
            gdp = DataCacheToolToolType.Rectangle;
            this.AllocatePoints(4);
        }

        public override int MinPointsCount
        {
            get
            {
                return 2;
            }
        }

        public override int MaxPointsCount
        {
            get
            {
                return 2;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Computed before base.callBack so that Properties is read before the new list is
            // applied.
            bool arePointsChanged = HasPointChanges(properties, Properties, gcq, MaxPointsCount);
            if (arePointsChanged)
            {
                UpdateAdditionalPoints = arePointsChanged;
            }
            base.callBack(properties);
        }

        /// <summary>
        /// Returns false when the new list has no Points.Length entry. Only indices below
        /// points.Length - maxPointsCount are compared: with 4 points and a maximum of 2, X0, Y0,
        /// X1 and Y1 are checked and the loop returns false at i = 2.
        /// </summary>
        public static bool HasPointChanges(ArrayList newProperties, ArrayList oldProperties, double[][] points, int maxPointsCount)
        {
            var pointsLength = PropertyItem.Find(newProperties, "Points.Length")?.Value;
            if (pointsLength == null)
            {
                return false;
            }
            for (int i = 0; i < points.Length; i++)
            {
                if (i >= points.Length - maxPointsCount)
                {
                    return false;
                }
                if (ArePointsChanged(newProperties, oldProperties, "X" + i))
                {
                    return true;
                }
                if (ArePointsChanged(newProperties, oldProperties, "Y" + i))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// A point counts as changed only when both lists hold it as a double and the two values
        /// differ; a missing or non-double entry gives false.
        /// </summary>
        static bool ArePointsChanged(ArrayList newProperties, ArrayList oldProperties, string pointName)
        {
            PropertyItem oldPoint = PropertyItem.Find(oldProperties, pointName);
            PropertyItem newPoint = PropertyItem.Find(newProperties, pointName);
            if (newPoint != null && newPoint.Value is double &&
                oldPoint != null && oldPoint.Value is double &&
                (double)newPoint.Value != (double)oldPoint.Value)
            {
                return true;
            }
            return false;
        }
    }
}
