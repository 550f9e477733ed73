/*
 * A one-point text label variant that adds a corner number and X and Y distances to TextTool's
 * editor list. Properties publishes them, and callBack reads them back under the same names before
 * passing the list to TextTool's callBack for font, color and text.
 */
using System.Collections;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using App.Charts.Drawings;

namespace ChartTools
{
	public partial class CornerTool : TextTool
	{
		#region Свойства Line
		
		public int CornerCount
		{
			get { return cornerCount; }
			set { cornerCount = value; }
		}

		
		public int XDistance
		{
			get { return xDistance; }
			set { xDistance = value; }
		}

		
		public int YDistance
		{
			get { return yDistance; }
			set { yDistance = value; }
		}

		#endregion
		
		#region Конструктор
		
		public CornerTool()
		{
			// The TextTool constructor has already run, so this replaces its tool type and point
			// allocation.
			toolType = DataCacheToolToolType.Label;
			AllocatePoints(1);
			text = "Text";
		}
		#endregion
		

		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				DynProperty propertyByName = DynProperty.FindProperty(arrayList, "property.Stick to");
				
				if (propertyByName != null)
				{
					propertyByName.Group = "property.hidden";
				}
				// The 0 to 3 range with step 1 limits only the editor, since the CornerCount
				// setter accepts any int. The name must match the one read in callBack character
				// for character.
				DynProperty value = new DynProperty("Corener num", CornerCount, 0, "property.General")
				{
					Minimal = 0.0, 
					Maximal = 3.0, 
					Increment = 1.0
				};
				arrayList.Add(value);
				value = new DynProperty("XDistance", XDistance, 0, "property.General");
				arrayList.Add(value);
				value = new DynProperty("YDistance", YDistance, 0, "property.General");
				arrayList.Add(value);
				return arrayList;
			}
		}

		
		public override void callBack(ArrayList prop)
		{
			CornerCount = (int)DynProperty.GetValue(prop, "Corener num", CornerCount);
			XDistance = (int)DynProperty.GetValue(prop, "XDistance", XDistance);
			YDistance = (int)DynProperty.GetValue(prop, "YDistance", YDistance);
			base.callBack(prop);
		}
	}
}
