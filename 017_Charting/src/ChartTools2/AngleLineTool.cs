/*
 * A two-point line tool drawn by angle. The angle is kept as an optional value. It is shown in the
 * property editor with two decimals and written back from it before the base tool reads its own
 * settings.
 */
#region

using System.Collections;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;

#endregion

namespace ChartTools2
{
    public partial class AngleLineTool : LineTool
    {
        public AngleLineTool()
        {
            ToolType = DataCacheToolToolType.LineByAngle;
            AllocatePoints(2);
        }

        /// <summary>
        /// Reads 0 while no angle is set. The setter keeps the remainder of 360, and in C# the
        /// remainder keeps the sign, so 370 becomes 10 and -30 stays -30.
        /// </summary>
        public double Angle
        {
            get
            {
                if (angle == null)
                {
                    return 0;
                }

                return ((double) angle);
            }
            set => angle = value % 360;
        }

        public bool HasAngle => angle != null;

        public override ArrayList Properties
        {
            get
            {
                ArrayList res = base.Properties;
                PropertyItem prop = new PropertyItem("Angle", this.Angle,1, "property.General");
                prop.DecimalPlaces = 2;
                res.Add(prop);

                return res;
            }
        }

        public override void callBack(ArrayList prop)
        {
            this.Angle = (double) PropertyItem.GetValue(prop, "Angle", this.angle);
            base.callBack(prop);
        }

        #region Fields

        protected internal double? angle;

        #endregion
    }
}
