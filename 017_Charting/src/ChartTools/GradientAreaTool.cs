/*
 * Draws a two-point price zone filled in two colors: the inherited FillColor is labelled as the
 * top area, and FillTopColor, which keeps its own brush, is labelled as the bottom area. InitBlock
 * defaults the second color to red and turns filling on. Properties extends the base list for the
 * editor, and callBack applies the edited second color after the base class has applied its own
 * values.
 */
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;

using Localization;

namespace ChartTools
{
	public class GradientAreaTool:PriceZone,App.Charts.Drawings.IChartTool
	{
		public GradientAreaTool()
		{
			type = DataCacheToolToolType.TopBottomPattern;
			AllocatePoints(2);
		}

		public override void InitBlock(){ 
			base.InitBlock();
			FillTopColor= Color.Red;
			
			
			fillEnabled=true;
		}

		public override int MinPointsCount{
			get{return 2;}
		}

		public override int MaxPointsCount{
			get{return 2;}
		}

		public Color FillTopColor{
			get{return fillTopColor;}
			set{
				// Returning early on an unchanged color avoids disposing and reallocating the
				// brush. Otherwise the old brush is released before a new one is built from the
				// current fillAlpha.
				if(fillTopColor==value)
					return;
				fillTopColor=value;
				if(fillTopBrush!=null)
					fillTopBrush.Dispose();
				fillTopBrush=new SolidBrush(Color.FromArgb(fillAlpha,fillTopColor));
			}
		}

		public Brush FillBrush2{
			get{return fillTopBrush;}
		}

		public Color TopColor{
			get{return FillColor;}
			set{FillColor = value;}
		}

		public Color BottomColor{
			get{return FillTopColor;}
			set{FillTopColor = value;}
		}

		public override ArrayList Properties
		{
			get
			{
                DynProperty p = null;
				ArrayList al = base.Properties;
				
				p=DynProperty.FindProperty(al,"FillColor");
				if(p!=null)
					p.PropertyComment=Localizer.GetString("property.chart.ppz.TopArea");

				p=DynProperty.FindProperty(al,"PriceResponseTime");
				if(p!=null)
					p.Group="property.hidden";

				p=new DynProperty("FillTopColor",FillTopColor.ToArgb(), (int)DynPropType.colorPicker, "property.appearance");
				p.PropertyComment=Localizer.GetString("property.chart.ppz.BottomArea");
				
				al.Add(p);

				return al;
			}
		}

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty rp = DynProperty.FindProperty(properties, "FillTopColor");
            if (rp != null)
                FillTopColor = Color.FromArgb((int)rp.Value);
        }
	}
}
