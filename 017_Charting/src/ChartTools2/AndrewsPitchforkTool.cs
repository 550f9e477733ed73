/*
 * Defines a three-point pitchfork tool that adds one ray-style entry to the base property list and
 * reads it back in callBack. InitBlock sets the tool type and ray direction and makes a dotted
 * copy of the border pen, which DottedPen exposes.
 */
using System.Drawing;
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;
using ChartStyles;
using System.Drawing.Drawing2D;

namespace ChartTools2 {
	public partial class AndrewsPitchforkTool : ChartTools.DrawingTool {
		public System.Drawing.Pen DottedPen {
			get {
				return dottedPen;
			}
		}

		public AndrewsPitchforkTool() {
			AllocatePoints(3);
			InitBlock();
		}

		public override void InitBlock() {
			base.InitBlock();
			this.toolType = DataCacheToolToolType.AndrewsPitchFork;
			rayDirection = ChartTools.RayDirection.ObjectStyle3;
			// Cloning keeps the dot dash style off BorderPen itself, so the main lines keep their
			// own style.
			dottedPen = (BorderPen.Clone() as Pen);
			dottedPen.DashStyle = DashStyle.Dot;
		}
		public override int MinPointsCount {
			get { return 3; }
		}

		public override int MaxPointsCount {
			get { return 3; }
		}
		public override ArrayList Properties {
			get {
				ArrayList result = base.Properties;

				// Color and width are hidden, so only the dash style of this LineStyle can be
				// edited.
				PropertyItem rayStyleProperty = new PropertyItem("property.Ray style", new LineStyle(Color.Empty, lineStyle, 1) {
					HideColor = true,
					HideWidth = true
				}, 187, "property.appearance") {
					SortIndex = 11
				};
				rayStyleProperty.Caption = Charting.Localization2.Translate("property.chart.rayStyle");
				result.Add(rayStyleProperty);
			
				return result;
			}
		}
		public override void callBack(ArrayList properties) {
			base.callBack(properties);

			var prop = PropertyItem.Find(properties, "property.Ray style");
			if (prop != null) {
				// Either a LineStyle or a bare int is accepted, and both end up as the integer
				// dash style stored in StyleRay.
				if (prop.Value is LineStyle) {
					StyleRay = (int)(((LineStyle)prop.Value).dashStyle);
				}
				if (prop.Value is int) {
					StyleRay = (int)prop.Value;
				}
			}
		}
	}
}
