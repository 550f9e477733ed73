/*
 * Turns the base line into an arrow by giving its pen a 5-by-5 adjustable end cap. The editor sees
 * only a whitelist of the base properties, and edits are applied by the inherited callBack.
 */
using System.Collections;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
	public class ArrowLine : LineTool
	{
		#region Конструктор
		
		public ArrowLine()
		{
			toolType = DataCacheToolToolType.LineArrow;
			AdjustableArrowCap arrowCap = new AdjustableArrowCap(5f, 5f);
			StylePen.CustomEndCap = arrowCap;
			dataFormat = LineDataFormat.Default;
		}
		#endregion


		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				ArrayList arrayList2 = new ArrayList();
				foreach (DynProperty label in arrayList)
				{
					// Entries that fail this test are dropped from the returned list, not hidden,
					// so the editor never receives them; kept entries stay in base order.
					if (label.Group == "property.Points" || label.Group == "property.hidden" || label.Name == "Line" || label.Name == "IsBackground" || label.Name == "property.IsSyncActive" || label.Group == "property.Visibility" || label.Name == "IsLockLocation")
					{
						arrayList2.Add(label);
					}
				}
				return arrayList2;
			}
		}
	}
}
