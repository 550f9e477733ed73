/*
 * A one-point vertical line tool that switches its anchor mode to vertical on InitBlock and keeps
 * exactly one point.
 */
using System.Collections;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;

using App.Charts.Drawings;

namespace ChartTools
{
	public class VerticalLineTool:CursorGrabbableTool
	{
		public VerticalLineTool()
		{
			type=DataCacheToolToolType.VerticalLine;
			AllocatePoints(1);
		}

		public override void InitBlock()
		{
			base.InitBlock ();
			anchorMode=AnchorMode.Vertical;
		}

		public override int MinPointsCount
		{
			get{return 1;}
		}

		public override int MaxPointsCount{
			get{return 1;}
		}


		public override ArrayList Properties{
			get
			{
				DynProperty p=null;
				ArrayList al = base.Properties;

				// Enables the edit variant on each Y property found for the allocated points. With
				// one point only Y0 is looked up, and properties that are not found are skipped.
				if(points!=null)
				for(int i=0;i<points.Length;i++)
				{
					p = DynProperty.FindProperty(al,"Y"+i);
					if(p!=null)
						p.EnableEditVariant = true;
				}

				return al;
			}
		}
	}
}
