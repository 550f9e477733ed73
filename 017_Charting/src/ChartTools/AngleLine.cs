/*
 * Adds an editable angle to a two-point line tool. The angle is held as a nullable value, so an
 * unset angle reads as 0 but can still be told apart from a real 0 through HasAngle. It goes to
 * and from the property editor under the name "Angle".
 */
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
	public partial class AngleLine : LineTool
	{
		#region Конструктор
		public AngleLine()
		{
			toolType = DataCacheToolToolType.LineByAngle;
			AllocatePoints(2);
		}
		#endregion
		
		#region Свойства
		
		public double Angle
		{
			get
			{
				if (!angle.HasValue)
				{
					return 0.0;
				}
				return angle.Value;
			}
			set
			{
				// The C# remainder keeps the sign: 370 becomes 10, -370 becomes -10, and 360
				// becomes 0.
				angle = value % 360.0;
			}
		}
		public bool HasAngle => angle.HasValue;

		#endregion

		
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				DynProperty value = new DynProperty("Angle", Angle, 1, "property.General");
				value.DecimalPlaces = 2;
				arrayList.Add(value);
				return arrayList;
			}
		}

		
		public override void callBack(ArrayList prop)
		{
			Angle = (double)DynProperty.GetValue(prop, "Angle", angle);
			base.callBack(prop);
		}

        #region Fields

        protected internal double? angle;

        #endregion
    }
}
