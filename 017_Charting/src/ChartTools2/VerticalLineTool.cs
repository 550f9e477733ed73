/*
 * Defines a one-point vertical line tool whose anchor is locked by default. It reuses the base
 * property sheet as it is, except that each point's "Y" row is disabled and hidden.
 */
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;

namespace ChartTools2
{
    public class VerticalLineTool : GrabbableTool
    {
        public VerticalLineTool()
        {
            chartToolType = DataCacheToolToolType.VerticalLine;
            AllocatePoints(1);
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // New lines start in locked anchor mode once the base defaults have been applied.
            Anchor = AnchorMode.Locked;
        }

        public override int MinPointsCount
        {
            get
            {
                return 1;
            }
        }
        public override int MaxPointsCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The base list is edited in place and returned, and only the rows named after point
        /// indexes are changed.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                PropertyItem property = null;
                ArrayList properties = base.Properties;
                // For each point, the matching "Y" row (Y0, Y1, ...) is disabled and
                // hidden, since a vertical line has no price level to edit. With no points
                // nothing changes.
                if (points != null)
                    for (int i = 0; i < points.Length; i++)
                    {
                        property = PropertyItem.Find(properties, "Y" + i.ToString());
                        if (property != null)
                        {
                            property.Enabled = false;
                            property.IsVisible = false;
                        }
                    }
                return properties;
            }
        }


        #region Fields

        public AnchorMode Anchor { get; set; }

        #endregion
    }
}
