/*
 * A two-point regression channel tool with an upper and a lower deviation, a price source,
 * separate pens for the upper and lower lines, and separate top and bottom fills. Properties
 * exposes these settings to the editor. callBack reads them back, updates the pens in place,
 * rebuilds the fill brushes through the color setters, and finally flags the channel for
 * recalculation. TopColor and BottomColor are aliases that go through the same brush-rebuilding
 * setters.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using App.Charts.Drawings;

namespace ChartTools
{
	public partial class RegressionChannel : ChartDrawingTool, IChartTool
	{
		#region Свойства

		public int PriceTypeValue
		{
			get
			{
				// Maps the price type to a fixed code: Open 1, Close 2, High 3, Low 4, Medium 8,
				// Typical 9, Weighted 10, and -1 for any other value. These codes differ from the
				// combo values used in Properties.
				switch (priceType)
				{
				case PriceType.Open:
					return 1;
				case PriceType.Close:
					return 2;
				case PriceType.High:
					return 3;
				case PriceType.Low:
					return 4;
				case PriceType.Medium:
					return 8;
				case PriceType.Typical:
					return 9;
				case PriceType.Weighted:
					return 10;
				default:
					return -1;
				}
			}
		}

		
		public Color TopFillColor
		{
			get
			{
				return topFillColor;
			}
			set
			{
				// Equal colors skip the rebuild. Otherwise the old brush is disposed and a new one
				// is made with the current fillAlpha, so Blue with alpha 50 gives a translucent
				// blue brush.
				if (!(topFillColor == value))
				{
					topFillColor = value;
					topFillBrush?.Dispose();
					topFillBrush = new SolidBrush(Color.FromArgb(fillAlpha, topFillColor));
				}
			}
		}

		
		public Color BottomFillColor
		{
			get
			{
				return bottomFillColor;
			}
			set
			{
				if (!(bottomFillColor == value))
				{
					bottomFillColor = value;
					bottomFillBrush?.Dispose();
					bottomFillBrush = new SolidBrush(Color.FromArgb(fillAlpha, bottomFillColor));
				}
			}
		}
		#endregion
		#region Конструктор
		
		public RegressionChannel()
		{
			toolType = DataCacheToolToolType.RegressionChanel;
			AllocatePoints(2);
			InitBlock();
		}
		
		public override void InitBlock()
		{
			base.InitBlock();
			// fillAlpha is set before the fill colors so that both brushes are built with alpha
			// 50.
			fillAlpha = 50;
			isFilled = true;
			downPen = new Pen(Color.Red);
			upPen = new Pen(Color.Red);
			TopFillColor = Color.Blue;
			BottomFillColor = Color.Red;
			// The lower deviation starts at -1, the editor's maximum for it, and the upper starts
			// at 1, the editor's minimum.
			upperDeviation = 1;
			lowerDeviation = -1;
			needsRecalculation = true;
			downPen.Width = 2f;
			upPen.Width = 2f;
		}
		#endregion
		#region Элементы ChartPointO
		
		public Color TopColor
		{
			get
			{
				return TopFillColor;
			}
			set
			{
				TopFillColor = value;
			}
		}
		
		public Color BottomColor
		{
			get
			{
				return BottomFillColor;
			}
			set
			{
				BottomFillColor = value;
			}
		}
		#endregion
		#region SelectedObject Implementation
		
		public override int MinPointsCount => 2;
		#endregion

		
		#region SelectedObject Implementation


		public override ArrayList Properties
		{
			get
			{
				DynProperty value = null;
				ArrayList arrayList = base.Properties;
				// The base "Line" entry is kept but gets a regression-line comment and sort index
				// 5, the same index that UpLine uses below.
				value = DynProperty.FindProperty(arrayList, "Line");
				if (value != null)
				{
					value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.RegressionLine");
					value.SortIndex = 5;
				}
				value = new DynProperty("UpperDeviation", upperDeviation, 0, "property.appearance");
				value.SortIndex = 2;
				value.Minimal = 1.0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.UpperDeviation");
				arrayList.Add(value);


				value = new DynProperty("LowerDeviation", lowerDeviation, 0, "property.appearance");
				value.SortIndex = 3;
				value.Maximal = -1.0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.LowerDeviation");
				arrayList.Add(value);

				// The combo values run from 0 to 6, but Typical (5) is listed before Medium (4).
				// callBack casts the chosen int straight to PriceType, so each value must equal
				// that enum's number for its label.
				value = new DynProperty("PriceType", (int)priceType, 185, "property.appearance", new ComboItem(Localization.Localizer.GetString("property.Open"), (object)0), new ComboItem(Localization.Localizer.GetString("property.Close"), (object)1), new ComboItem(Localization.Localizer.GetString("property.High"), (object)2), new ComboItem(Localization.Localizer.GetString("property.Low"), (object)3), new ComboItem(Localization.Localizer.GetString("property.Typical"), (object)5), new ComboItem(Localization.Localizer.GetString("property.Medium"), (object)4), new ComboItem(Localization.Localizer.GetString("property.Weighted"), (object)6))
				{
					SortIndex = 4,

				};
				value.COMBOBOX_TYPE = 0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.PriceType");
				arrayList.Add(value);

				// Pen widths are truncated to int here, so a width of 2.5 is shown as 2 and
				// written back as 2 when the entry is applied.
				value = new DynProperty("UpLine", new Localization.LineStyle(upPen.Color, (int)upPen.DashStyle, (int)upPen.Width), 187, "property.appearance");
				value.SortIndex = 5;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.UpLine");
				arrayList.Add(value);

				value = new DynProperty("DownLine", new Localization.LineStyle(downPen.Color, (int)downPen.DashStyle, (int)downPen.Width), 187, "property.appearance");
				value.SortIndex = 7;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.DownLine");
				arrayList.Add(value);
				value = new DynProperty("AreaTop", (object)topFillColor.ToArgb(), 2, "property.appearance");
				value.SortIndex = 8;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.Area.Top");
				arrayList.Add(value);


				value = new DynProperty("AreaBottom", (object)bottomFillColor.ToArgb(), 2, "property.appearance");
				value.SortIndex = 9;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.regression.Area.Bottom");
				arrayList.Add(value);
				return arrayList;
			}
		}

		
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "UpperDeviation");
			if (propertyByName != null)
			{
				upperDeviation = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "LowerDeviation");
			if (propertyByName != null)
			{
				lowerDeviation = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "PriceType");
			// Only a boxed int is accepted; any other value type leaves priceType unchanged.
			if (propertyByName != null && propertyByName.Value is int)
			{
				priceType = (PriceType)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "UpLine");
			if (propertyByName != null)
			{
				Localization.LineStyle obj = propertyByName.Value as Localization.LineStyle;
				// A null or non-LineStyle value leaves the pen as it was. Otherwise the existing
				// pen is changed in place, not replaced.
				if (obj != null)
				{
					upPen.Color = obj.Color;
					upPen.Width = obj.Width;
					Utils.SetDashStyle(upPen, obj.Style);
				}
			}
			propertyByName = DynProperty.FindProperty(properties, "DownLine");
			if (propertyByName != null)
			{
				Localization.LineStyle obj = propertyByName.Value as Localization.LineStyle;
				if (obj != null)
				{
					downPen.Color = obj.Color;
					downPen.Width = obj.Width;
					Utils.SetDashStyle(downPen, obj.Style);
				}
			}
			propertyByName = DynProperty.FindProperty(properties, "AreaTop");
			if (propertyByName != null)
			{
				// The assignment goes through the TopFillColor setter, so the top brush is rebuilt
				// with the new color.
				TopFillColor = Color.FromArgb((int)propertyByName.Value);
			}
			propertyByName = DynProperty.FindProperty(properties, "AreaBottom");
			if (propertyByName != null)
			{
				BottomFillColor = Color.FromArgb((int)propertyByName.Value);
			}
			// Set unconditionally, even when none of the entries above was found, so every
			// callBack marks the channel for recalculation.
			needsRecalculation = true;
		}
		#endregion
	}
}
