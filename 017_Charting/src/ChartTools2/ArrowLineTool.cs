/*
 * A line tool drawn with an arrow head: the constructor puts a 5 by 5 arrow cap on the end of the
 * border pen, and the property list is cut down to a fixed set of entries.
 */
using DrawingDrawing2D = System.Drawing.Drawing2D;
using System.Collections;
using ChartStyles;
using ChartTools;
using com.TalnoNor.Trading.cache.Tools;
#region

#endregion

namespace ChartTools2
{
	public class ArrowLineTool : LineTool
	{
		public ArrowLineTool()
		{
			ToolType = DataCacheToolToolType.LineArrow ;
			DrawingDrawing2D::AdjustableArrowCap lineCap = new DrawingDrawing2D::AdjustableArrowCap(5, 5);
			BorderPen.CustomEndCap = lineCap;
			lineType = LineDataFormat.None;
		}


		#region override ToolBasic
		public override ArrayList Properties 
		{
			get 
			{
				ArrayList props = base.Properties;
				ArrayList res = new ArrayList();
				// Keeps only the point, hidden and visibility groups plus the named line,
				// background, sync and lock entries; every other base entry is left out of the
				// list this tool returns.
				foreach (PropertyItem prop in props)
				{
					if (prop.Group == "property.Points" ||
						prop.Group == "property.hidden" ||
						prop.Name == "Line" ||
						prop.Name == "IsBackground"||
						prop.Name == "property.IsSyncActive"||
						prop.Group == "property.Visibility"||
						prop.Name == "IsLockLocation"
						)
					{
						res.Add(prop);
					}
				}
				return res;
			}
		}

		#endregion

        #region Fields

        protected internal LineTool.LineDataFormat lineType;

        #endregion
    }
}
