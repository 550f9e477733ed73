/*
 * Line drawing tool that turns its ray, font, label and angle-format settings into a PropertyItem
 * list and reads an edited list back. Properties builds on the base list. callBack applies the
 * edited list in a fixed order, starting with the base class. The label location and data format
 * are private fields: the constructor sets their defaults, callBack can change both, and ghp can
 * also change the location.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using ChartStyles;

namespace ChartTools
{
	public class LineTool : DrawingTool
	{
		public enum LineDataFormat
		{
			None = 0,
			Degree = 1,
			// The angle label's name of the same format.
			Angle = Degree
		}

		private LabelLocation labelLocation;

		private LineDataFormat dataFormat;

		/// <summary>
		/// Two points are allocated to match MinPointsCount, and InitBlock runs only after the
		/// fields above have their defaults.
		/// </summary>
		public LineTool()
		{
			labelLocation = LabelLocation.FloatingLeft;
			dataFormat = LineDataFormat.Degree;
			gdp = DataCacheToolToolType.Line;
			this.AllocatePoints(2);
			this.InitBlock();
		}

		public override void InitBlock()
		{
			base.InitBlock();
		}

		public override int MinPointsCount
		{
			get
			{
				return 2;
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				// Both ray checkboxes come from the single gcm value: for RayDirection.both both
				// are ticked, for left or right only one is.
				arrayList.Add(new PropertyItem("property.Left ray", gcm == RayDirection.left || gcm == RayDirection.both, 4, "property.appearance")
				{
					SortIndex = 4
				});
				arrayList.Add(new PropertyItem("property.Right ray", gcm == RayDirection.right || gcm == RayDirection.both, 4, "property.appearance")
				{
					SortIndex = 5
				});
				// Only the dash style, taken from gdg, is edited here, so the color and width are
				// hidden and passed as Empty and 1.
				arrayList.Add(new PropertyItem("property.Ray style", new LineStyle(Color.Empty, gdg, 1)
				{
					HideColor = true,
					HideWidth = true
				}, 187, "property.appearance")
				{
					SortIndex = 6
				});
				arrayList.Add(new PropertyItem("chart.drawing.font", gcs, 26, "property.appearance")
				{
					SortIndex = 32
				});
				// The key is spelled LableColors, and callBack looks it up under the same
				// spelling, so the two must change together.
				PropertyItem labelColors = new PropertyItem("LableColors", new ColorPair(ForeColor, BackColor), 183, "property.appearance");
				labelColors.Caption = Charting.Localization2.Translate("chart.tools.labelcolors");
				labelColors.SortIndex = 32;
				arrayList.Add(labelColors);
				PropertyItem property = new PropertyItem("chart.tools.label.labelLocation", (int)labelLocation, 185, "property.appearance");
				property.ArgAsObject = new Utils.ComboItem[]
				{
					new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedLeft"), 0),
					new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.fixedRight"), 1),
					new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingLeft"), 2),
					new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.label.labelLocation.floatingRight"), 3)
				};
				property.CompareValue = new int[] { 1 };
				property.__nc886bc6262302a859163d5fb = 0;
				property.SortIndex = 31;
				// Hidden while dataFormat is None; the data format item below names this key in
				// its DependentNames.
				property.IsVisible = (dataFormat != LineDataFormat.None);
				arrayList.Add(property);
				property = new PropertyItem("chart.tools.Line.dataFormat", (int)dataFormat, 185, "property.appearance");
				property.ArgAsObject = new Utils.ComboItem[]
				{
					new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.Line.dataFormat.none"), 0),
					new Utils.ComboItem(Charting.Localization2.Translate("chart.tools.Line.dataFormat.degree"), 1)
				};
				property.__nc886bc6262302a859163d5fb = 0;
				property.DependentNames.Add("chart.tools.label.labelLocation");
				property.SortIndex = 7;
				arrayList.Add(property);
				return arrayList;
			}
		}

		public override void callBack(ArrayList properties)
		{
			// The base handling runs first, so the assignments below win over any the base makes
			// to the same fields.
			base.callBack(properties);
			PropertyItem property = PropertyItem.Find(properties, "property.Ray style");
			if (property != null)
			{
				// The ray style may arrive as the LineStyle built in Properties or as a plain int;
				// in both cases only a dash style reaches StyleRay.
				if (property.Value is LineStyle)
				{
					this.StyleRay = ((LineStyle)property.Value).dashStyle;
				}
				if (property.Value is int)
				{
					this.StyleRay = (int)property.Value;
				}
			}
			property = PropertyItem.Find(properties, "chart.drawing.font");
			if (property != null)
			{
				this.gcs = (Font)property.Value;
			}
			// gcm is recomputed from the whole list on every call, even when no ray item is
			// present.
			this.gcm = DrawingTool.ParseRayMode(properties);
			property = PropertyItem.Find(properties, "LableColors");
			if (property != null && property.Value is ColorPair)
			{
				Color fontColor = ((ColorPair)property.Value).FirstColor;
				Color backColor = ((ColorPair)property.Value).SecondColor;
				this.ForeColor = fontColor;
				this.BackColor = backColor;
			}
			property = PropertyItem.Find(properties, "chart.tools.label.labelLocation");
			if (property != null && property.Value is int)
			{
				this.labelLocation = (LabelLocation)(int)property.Value;
			}
			property = PropertyItem.Find(properties, "chart.tools.Line.dataFormat");
			if (property != null && property.Value is int)
			{
				this.dataFormat = (LineTool.LineDataFormat)(int)property.Value;
			}
			// These ARGB int entries are applied after LableColors, so when both forms are present
			// the int values set the final BackColor and ForeColor.
			property = PropertyItem.Find(properties, "chart.drawing.billet.backgr");
			if (property != null)
			{
				this.BackColor = Color.FromArgb((int)property.Value);
			}
			property = PropertyItem.Find(properties, "chart.drawing.fontColor");
			if (property != null)
			{
				this.ForeColor = Color.FromArgb((int)property.Value);
			}
		}

        #region Fields the code above uses

        /// <summary>
        /// ghp reads and writes labelLocation, while ghq only reads dataFormat, so dataFormat
        /// changes only in the constructor or callBack.
        /// </summary>
        protected internal LabelLocation ghp { get { return labelLocation; } set { labelLocation = value; } }
        protected internal LineDataFormat ghq => dataFormat;

        #endregion
    }
}
