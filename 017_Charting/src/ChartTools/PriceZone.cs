/*
 * A two-point zone tool whose settings are published to the property editor and read back in
 * callBack: zone height, response time, action value, control point count, fractal dimension,
 * price source, fill color and label colors. InitBlock sets the defaults and marks the zone not
 * ready. callBack marks it ready after applying the edits, and setting IsReady to true also clears
 * the pending flag. The tool owns the fill brush and rebuilds it whenever FillColor changes.
 */
using System;
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using App.Charts.Drawings;

namespace ChartTools
{
	public partial class PriceZone : CursorGrabbableTool
	{
		#region Конструктор
		
		public PriceZone()
		{
			toolType = DataCacheToolToolType.PPZ;
			AllocatePoints(2);
			InitBlock();
		}
		
		public override void InitBlock()
		{
			base.InitBlock();
			// fillAlpha must be set before FillColor, because the setter bakes the current alpha
			// into the new brush. With alpha 50, a color becomes a brush of the same RGB at 50 of
			// 255 opacity.
			fillAlpha = 50;
			FillColor = base.Color;
			isFilled = true;
			isFixedCount = false;
			IsReady = false;
			fractalDimension = 3;
			zoneHeight = 50;
			priceResponseTime = 10;
			priceActionValue = 50;
			controlPointsCount = 3;
			showControlPoints = false;
			priceType = ZonePriceType.Close;
			anchorMode = AnchorMode.Price;
		}

		public override int MinPointsCount => 2;
		public override int MaxPointsCount => 2;
		public bool IsReady
		{
			get
			{
				return isReady;
			}
			set
			{
				isReady = value;
				// Only true clears isPending; setting false leaves it as it was.
				if (isReady)
				{
					isPending = false;
				}
			}
		}
		public bool IsFixedCount => isFixedCount;

		public Color FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				// Equal colors skip the rebuild, so a change to fillAlpha alone does not refresh
				// the brush until the color itself changes.
				if (!(fillColor == value))
				{
					fillColor = value;
					// The previous brush is disposed before it is replaced, so a reference
					// obtained from FillBrush must not be used after a color change.
					fillBrush?.Dispose();
					fillBrush = new SolidBrush(Color.FromArgb(fillAlpha, fillColor));
				}
			}
		}
		public Brush FillBrush => fillBrush;
		#endregion


		public override ArrayList Properties
		{
			get
			{
				DynProperty value = null;
				ArrayList arrayList = base.Properties;

				// The Minimal values here bound only the editor; callBack stores whatever int
				// comes back.
				value = new DynProperty("PPZHeight", zoneHeight, 0, "property.appearance");
				value.SortIndex = 3;
				value.Minimal = 1.0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.PPZHeight");
				arrayList.Add(value);


				value = new DynProperty("PriceResponseTime", priceResponseTime, 0, "property.appearance");
				value.SortIndex = 6;
				value.Minimal = 1.0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.PriceResponseTime");
				arrayList.Add(value);

				value = new DynProperty("PriceActionValue", priceActionValue, 0, "property.appearance");
				value.SortIndex = 7;
				value.Minimal = 1.0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.PriceActionValue");
				arrayList.Add(value);

				value = new DynProperty("ControlPoints", controlPointsCount, 0, "property.appearance");
				value.SortIndex = 4;
				value.Minimal = 2.0;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.ControlPoints");
				arrayList.Add(value);

				value = new DynProperty("FractalDimension", fractalDimension, 0, "property.appearance");
				value.SortIndex = 5;
				value.Minimal = 3.0;
				// The fractal dimension editor gets a minimum of 3 and the Odd mode of
				// AdvancedStyle.EvenOddMode as its only variant.
				value.ObjectVariants = new object[1] { AdvancedStyle.EvenOddMode.Odd };
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.FractalDimension");
				arrayList.Add(value);
				


				// The combo values 0 and 1 are converted and cast to ZonePriceType in callBack, so
				// they must equal that enum's numbers for Close and HighLow.
				value = new DynProperty("PriceType", (int)priceType, 185, "property.appearance");
				value.ObjectVariants = new object[2]
				{
					new ComboItem(Localization.Localizer.GetString("property.PPZPriceType.Close"), (object)0), 
					new ComboItem(Localization.Localizer.GetString("property.PPZPriceType.HighLow"), (object)1)
				};
				value.SortIndex = 8;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.PriceType");
				arrayList.Add(value);

				value = new DynProperty("FillColor", (object)FillColor.ToArgb(), 2, "property.appearance");
				value.SortIndex = 10;
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.PPZArea");
				arrayList.Add(value);

				value = new DynProperty("ShowControlPoints", showControlPoints, 4, "property.appearance");
				value.PropertyComment = Localization.Localizer.GetString("property.chart.ppz.ControlPounts");
				value.SortIndex = 2;
				arrayList.Add(value);


				value = DynProperty.FindProperty(arrayList, "Line");
				if (value != null)
				{
					value.Group = "property.hidden";
				}
				if (points != null)
				{
					// For each allocated point i, the base entry named "Y" plus i (for example
					// "Y0" and "Y1") gets EnableEditVariant switched on.
					for (int i = 0; i < points.Length; i++)
					{
						value = DynProperty.FindProperty(arrayList, "Y" + i);
						if (value != null)
						{
							value.EnableEditVariant = true;
						}
					}
				}
				
				PairColor pairColor = new PairColor(BilletForeColor, BilletBackColor);
				value = new DynProperty("LableColors", pairColor, 183, "property.appearance");
				value.PropertyComment = Localization.Localizer.GetString("chart.tools.labelcolors");
				value.SortIndex = 9;
				arrayList.Add(value);
				return arrayList;
			}
		}


		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "PPZHeight");
			if (propertyByName != null)
			{
				// This is an unboxing cast, so the value must be a boxed int; any other type
				// throws InvalidCastException.
				zoneHeight = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "PriceResponseTime");
			if (propertyByName != null)
			{
				priceResponseTime = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "PriceActionValue");
			if (propertyByName != null)
			{
				priceActionValue = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "ControlPoints");
			if (propertyByName != null)
			{
				controlPointsCount = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "FractalDimension");
			if (propertyByName != null)
			{
				fractalDimension = (int)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "PriceType");
			if (propertyByName != null)
			{
				// Convert.ToInt32 accepts any convertible numeric value, unlike the (int) unboxing
				// casts above.
				priceType = (ZonePriceType)Convert.ToInt32(propertyByName.Value);
			}
			propertyByName = DynProperty.FindProperty(properties, "FillColor");
			if (propertyByName != null)
			{
				FillColor = Color.FromArgb((int)propertyByName.Value);
			}
			propertyByName = DynProperty.FindProperty(properties, "ShowControlPoints");
			if (propertyByName != null)
			{
				showControlPoints = (bool)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "LableColors");
			if (propertyByName != null && propertyByName.Value is PairColor)
			{
				// Color2 goes to the back color and Color1 to the fore color, which matches the
				// pair built in Properties as (fore, back).
				Color color = ((PairColor)propertyByName.Value).Color2;
				Color color2 = ((PairColor)propertyByName.Value).Color1;
				BilletForeColor = color2;
				BilletBackColor = color;
			}
			// This entry is read after the pair, so a "billet.backgr" entry overrides the back
			// color taken from "LableColors".
			propertyByName = DynProperty.FindProperty(properties, "billet.backgr");
			if (propertyByName != null)
			{
				BilletBackColor = Color.FromArgb((int)propertyByName.Value);
			}
			// Set last, so the zone is marked ready only after every edit above has been applied.
			IsReady = true;
		}
	}
}
