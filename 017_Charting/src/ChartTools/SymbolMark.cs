/*
 * A single-point mark that draws an icon chosen by index. Setting MarkIcon to a new index loads
 * the matching bitmap from IconResources. The editor shows the index first, followed by a
 * whitelist of base entries.
 */
using System;
using System.Collections;
using System.Drawing;
using ChartIcons;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using App.Charts.Drawings;

namespace ChartTools
{
	
	public partial class SymbolMark : ChartDrawingTool
	{
		
		public int MarkIcon
		{
			get
			{
				return iconIndex;
			}
			set
			{
				// The bitmap is reloaded only when the index changes, so assigning the current
				// index does nothing.
				if (iconIndex != value)
				{
					iconIndex = value;
					iconBitmap = IconResources.GetBitmap(IconResources.GetIconName(iconIndex));
				}
			}
		}
		public Bitmap IconBitmap => iconBitmap;
		#region Конструктор
		
		public SymbolMark()
		{
			// Starting at -1 makes the MarkIcon = 0 in InitBlock a real change, so the setter
			// loads the first bitmap. Starting at 0 would leave iconBitmap unset.
			iconIndex = -1;
			toolType = DataCacheToolToolType.Symbol;
			AllocatePoints(1);
			InitBlock();
		}
		
		public override void InitBlock()
		{
			base.InitBlock();
			LineWidth = 4;
			MarkIcon = 0;
		}
		#endregion
		#region SelectedObject Implementation
		
		public override int MaxPointsCount => 1;
		
		public override int MinPointsCount => 1;
		#endregion

		
		#region Перекрытые функции


		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				ArrayList arrayList2 = new ArrayList();
				arrayList2.Add(new DynProperty("property.MarkIcon", iconIndex, 6, "property.appearance"));
				foreach (DynProperty label in arrayList)
				{
					if (label.Group == "property.Points" || label.Group == "property.hidden" || label.Name == "Stick to period" || label.Name == "IsBackground" || label.Name == "property.IsSyncActive" || label.Group == "property.Visibility")
					{
						arrayList2.Add(label);
					}
				}
				return arrayList2;
			}
		}


		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "property.MarkIcon");
			if (propertyByName != null)
			{
				MarkIcon = Convert.ToInt32(propertyByName.Value);
			}
			// Read after "property.MarkIcon", so when both entries are present the "Symbol" value
			// wins.
			propertyByName = DynProperty.FindProperty(properties, "Symbol");
			if (propertyByName != null)
			{
				MarkIcon = Convert.ToInt32(propertyByName.Value);
			}
		}
		#endregion
	}
}
