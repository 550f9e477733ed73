/*
 * A three-point price channel with optional left and right rays and a ray dash style. The editor
 * shows each ray as a checkbox. callBack rebuilds the ray direction from the returned list after
 * the base has read its entries.
 */
#region

using System.Drawing;
using System.Collections;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;

#endregion

namespace ChartTools2
{
    public class PriceChannelTool : DrawingTool
    {
        public PriceChannelTool()
        {
            ToolType = DataCacheToolToolType.PriceChannel;
            AllocatePoints(3);
        }

        public override int MinPointsCount => 3;

        public override int MaxPointsCount => 3;

        public override ArrayList Properties
        {
            get
            {
                ArrayList res = base.Properties;
                // Each checkbox is derived from RayType: TwoRays ticks both, LeftRay only the left
                // one, RightRay only the right, and any other value leaves both clear.
                res.Add(new PropertyItem("property.Left ray",
                    this.RayType == RayDirection.LeftRay || this.RayType == RayDirection.TwoRays ? true : false,
                        4, "property.appearance") { SortIndex = 10 });
                res.Add(new PropertyItem("property.Right ray",
                    this.RayType == RayDirection.RightRay || this.RayType == RayDirection.TwoRays ? true : false,
                        4, "property.appearance") { SortIndex = 11 });

                res.Add(new PropertyItem("property.Ray style", new LineStyle(Color.Empty, styleRay, 1)
                {
                    HideColor = true,
                    HideWidth = true
                },
                    187,
                        "property.appearance") { SortIndex = 11 });

                return res;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            var prop = PropertyItem.Find(properties, "property.Ray style");
            if (prop != null)
            {
                // A LineStyle gives its dash style, and a plain int is used as the dash value
                // directly.
                if (prop.Value is LineStyle)
                {
                    StyleRay = ((LineStyle) prop.Value).dashStyle;
                }

                if (prop.Value is int)
                {
                    StyleRay = (int) prop.Value;
                }
            }

            // Runs last, after the ray style, so RayType is set from the whole returned list on
            // each callback.
            this.RayType = DrawingTool.ParseRayMode(properties);
        }
    }
}
