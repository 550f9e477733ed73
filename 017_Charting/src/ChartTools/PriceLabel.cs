/*
 * A price label tool with a colored background whose editor list is rebuilt from scratch. A border
 * color, a font and a fore/background color pair come first, followed by a whitelist of the base
 * entries. In callBack the base applies the list first, and then those three values are written
 * back onto the tool.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using App.Charts.Drawings;

namespace ChartTools
{
	
	public class PriceLabel : ColoredBackgroundTool
	{
		#region Конструктор
		
		public PriceLabel()
		{
			toolType = DataCacheToolToolType.PriceLabel;
			AllocatePoints(2);
		}
		#endregion
		#region Свойства
		
		public override int MaxPointsCount => 1;
		#endregion
		#region SelectedObject Implementation


		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				ArrayList arrayList2 = new ArrayList();
				// The border color is carried as an ARGB int, read from the tool's Color property
				// and written back to it in callBack.
				arrayList2.Add(new DynProperty("property.borderColor", Color.ToArgb(), 2, "property.appearance")
				{
					SortIndex = 30
				});


				DynProperty value = new DynProperty("Font", font, 26, "property.appearance");
				value.SortIndex = 40;
				arrayList2.Add(value);

				// Color1 of the pair maps to BilletForeColor and Color2 to BackgroundColor, which
				// matches the unpacking in callBack.
				arrayList2.Add(new DynProperty("property.LabelColors", new PairColor(BilletForeColor, BackgroundColor), 183, "property.appearance")
				{
					SortIndex = 50
				});

				foreach (DynProperty label in arrayList)
				{
					if (label.Group == "property.Points" || label.Group == "property.hidden" || label.Name == "Stick to period" || label.Name == "Color" || label.Name == "property.IsSyncActive" || label.Name == "IsBackground" || label.Group == "property.Visibility" || label.Name == "IsLockLocation")
					{
						arrayList2.Add(label);
					}
				}
				return arrayList2;
			}
		}

		
		public override void callBack(ArrayList properties)
		{
			// The base runs first, so any value the base callBack sets for these same fields is
			// replaced by the assignments below.
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "property.borderColor");
			if (propertyByName != null && propertyByName.Value != null)
			{
				Color = Color.FromArgb((int)propertyByName.Value);
			}
			propertyByName = DynProperty.FindProperty(properties, "Font");
			if (propertyByName != null)
			{
				font = (Font)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "property.LabelColors");
			if (propertyByName != null && propertyByName.Value != null)
			{
				PairColor pairColor = (PairColor)propertyByName.Value;
				BilletForeColor = pairColor.Color1;
				BackgroundColor = pairColor.Color2;
			}
		}
		#endregion
	}
}
