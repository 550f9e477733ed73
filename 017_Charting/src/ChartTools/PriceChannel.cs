/*
 * A three-point channel tool whose editor list gains left-ray and right-ray checkboxes and a ray
 * dash style. In callBack the base applies its entries first, then the ray style is stored and the
 * ray mode is rebuilt from the edited list.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using App.Charts.Drawings;

namespace ChartTools
{
	public class PriceChannel : ChartDrawingTool
	{
		#region Конструктор
		
		public PriceChannel()
		{
			toolType = DataCacheToolToolType.PriceChannel;
			AllocatePoints(3);
		}
		#endregion
		
		#region Свойства
		
		public override int MinPointsCount => 3;
		public override int MaxPointsCount => 3;
		#endregion
		#region supporting functions


		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				// Each checkbox is derived from rayMode: BothRays ticks both, LeftRay ticks only
				// this one, and RightRay ticks only the next one.
				arrayList.Add(new DynProperty("property.Left ray", rayMode == LineStyle.LeftRay || rayMode == LineStyle.BothRays, 4, "property.appearance")
				{
					SortIndex = 10
				});
				arrayList.Add(new DynProperty("property.Right ray", rayMode == LineStyle.RightRay || rayMode == LineStyle.BothRays, 4, "property.appearance")
				{
					SortIndex = 11
				});
				ArrayList arrayList2 = arrayList;
				// Color and width are hidden in the editor, so only the dash style taken from
				// rayStyle is offered for editing.
				DynProperty value = new DynProperty("property.Ray style", new Localization.LineStyle(Color.Empty, rayStyle, 1)
				{
					IsColorHidden = true, 
					IsWidthHidden = true
				}, 187, "property.appearance");
				value.SortIndex = 11;
				arrayList2.Add(value);
				return arrayList;
			}
		}

		
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "property.Ray style");
			if (propertyByName != null)
			{
				// The value may come back either as the LineStyle built in Properties or as a bare
				// int style, so both forms are accepted.
				if (propertyByName.Value is Localization.LineStyle)
				{
					StyleRay = ((Localization.LineStyle)propertyByName.Value).Style;
				}
				if (propertyByName.Value is int)
				{
					StyleRay = (int)propertyByName.Value;
				}
			}
			rayMode = ChartDrawingTool.ReadRayMode(properties);
		}
		#endregion
	}
}
