/*
 * A one-point text label placed by corner, starting with the text "Text". Its editor list hides
 * the base "Stick to" setting and adds a corner number and two offsets. The callback reads those
 * three back before the base label reads its own entries.
 */
#region

using System.Collections;
using ChartStyles;
using com.TalnoNor.Trading.cache.Tools;

#endregion

namespace ChartTools2
{
    public partial class CornerLabelTool : TextTool
    {
        public CornerLabelTool()
        {
            ToolType = DataCacheToolToolType.Label;
            AllocatePoints(1);
            base.Text = "Text";
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList res = base.Properties;
                // The entry is only moved to the hidden group, not removed, so it stays in the
                // list the callback later receives.
                var stick = PropertyItem.Find(res, "property.Stick to");
                if (stick != null)
                {
                    stick.Group = "property.hidden";
                }

                // The editor limits the corner to 0 through 3 in steps of 1, while the
                // CornerNumber setter itself stores any int.
                var corner = new PropertyItem("Corener num", this.CornerNumber, 0, "property.General");
                corner.MaxValue = 3d;
                corner.MinValue = 0d;
                corner.Increment = 1d;
                res.Add(corner);

                var x = new PropertyItem("XDistance", this.XDistance, 0, "property.General");
                res.Add(x);



                var y = new PropertyItem("YDistance", this.YDistance, 0, "property.General");
                res.Add(y);

                return res;
            }
        }

        public int CornerNumber
        {
            get => this.cornerNum;
            set => this.cornerNum = value;
        }
        public int XDistance
        {
            get => this.xDistance;
            set => this.xDistance = value;
        }
        public int YDistance
        {
            get => this.yDistance;
            set => this.yDistance = value;
        }

        public override void callBack(ArrayList prop)
        {
            // Each value passes the field's current value to GetValue as its default, and all
            // three fields are set before base.callBack runs.
            this.CornerNumber = (int) PropertyItem.GetValue(prop, "Corener num", this.cornerNum);
            this.XDistance = (int) PropertyItem.GetValue(prop, "XDistance", this.xDistance);
            this.YDistance = (int) PropertyItem.GetValue(prop, "YDistance", this.yDistance);
            base.callBack(prop);
        }

        #region Fields

        protected internal int cornerNum;
        protected internal int xDistance;
        protected internal int yDistance;

        #endregion
    }
}
