/*
 * Defines a long/short position tool that draws with theme-derived stop-loss, take-profit and
 * separator brushes and hands its figures to a PositionCalculator. The constructor builds the
 * calculator and sets a default risk value of 25. It then passes the same calculator to a new
 * PositionRenderer and calls ThemeChanged to fill the brushes. Properties turns the calculator
 * settings, colors, font and two display flags into editor entries. callBack writes the edited
 * values back into the calculator, brushes and flags. A later theme change replaces the stop-loss
 * and take-profit colors with the theme's.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using ChartStyles;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache.Tools;
using static com.TalnoNor.Trading.util.Utils;
using GraphicsCache = ChartStyles.BrushCache;

namespace ChartTools2 {
	partial class LongShortPositionTool : ChartTools.DrawingTool {
		public PositionRenderer PositionRenderer {
			get {
				return positionRenderer;
			}
			set {
				positionRenderer = value;
			}
		}
		public SolidBrush StopLossBrush {
			get {
				return stopLossBrush;
			}
			private set {
				stopLossBrush = value;
			}
		}
		public SolidBrush StopLossOpaqueBrush {
			get {
				return stopLossOpaqueBrush;
			}
			private set {
				stopLossOpaqueBrush = value;
			}
		}
		public SolidBrush TakeProfitBrush {
			get {
				return takeProfitBrush;
			}
			private set {
				takeProfitBrush = value;
			}
		}
		public SolidBrush TakeProfitOpaqueBrush {
			get {
				return takeProfitOpaqueBrush;
			}
			private set {
				takeProfitOpaqueBrush = value;
			}
		}
		public SolidBrush OpenPricePlateBrush {
			get {
				return openPricePlateBrush;
			}
			private set {
				openPricePlateBrush = value;
			}
		}
		public Pen SltpSeparatorPen {
			get {
				return sltpSeparatorPen;
			}
			private set {
				sltpSeparatorPen = value;
			}
		}
		public bool ShowPlaceOrderButton {
			get {
				return showPlaceOrderButton;
			}
			private set {
				showPlaceOrderButton = value;
			}
		}
		public bool ShowPricesOnPriceScale {
			get {
				return showPricesOnPriceScale;
			}
			private set {
				showPricesOnPriceScale = value;
			}
		}

		public override int MaxPointsCount {
			get { return 1; }
		}

		/// <summary>
		/// The tool type comes from the caller rather than being fixed by the class.
		/// </summary>
		public LongShortPositionTool(DataCacheToolToolType toolType) {
			showPlaceOrderButton = true;
			showPricesOnPriceScale = true;
			isEditable = false;
			IsSyncActive = false;
			this.toolType = toolType;
			AllocatePoints(4);
			
			// The calculator must exist before the renderer is built, because the renderer
			// receives it. ThemeChanged runs last so that the brushes Properties reads, such as
			// TakeProfitBrush.Color, are set before any editor is opened.
			positionCalculator = new PositionCalculator();
			positionCalculator.SetRiskValue(25d);
			PositionRenderer = new PositionRenderer(positionCalculator);
			ThemeChanged();
		}

		public override void ThemeChanged() {
			base.ThemeChanged();
			// Each opaque brush keeps the theme color's RGB and forces alpha to 255; for example,
			// a sell color of ARGB 0x40FF0000 gives a translucent brush plus an opaque 0xFFFF0000
			// one.
			ThemeColors c = ThemeManager.Instance.ActiveTheme.Colors;

			StopLossBrush = GraphicsCache.GetBrush(c.SellColor);
			StopLossOpaqueBrush = GraphicsCache.GetBrush(Color.FromArgb(255, c.SellColor));
			TakeProfitBrush = GraphicsCache.GetBrush(c.BuyColor);
			TakeProfitOpaqueBrush = GraphicsCache.GetBrush(Color.FromArgb(255, c.BuyColor));
			SltpSeparatorPen = GraphicsCache.GetPen(c.Chart_ToolsDefaultColor);
			// Because this runs on every theme change, take-profit and stop-loss colors chosen
			// through callBack are overwritten by the theme's.
			Color = c.Chart_ToolsDefaultColor;
			OpenPricePlateBrush = GraphicsCache.GetBrush(Color.FromArgb(255, c.Chart_ToolsDefaultColor));
		}

		public override void InitBlock() {
			base.InitBlock();
			// Gives the border pen an arrow cap 10 wide and 10 high at the end of its lines.
			BorderPen.CustomEndCap = new AdjustableArrowCap(10, 10);
		}

		public override ArrayList Properties {
			get {
				ArrayList propertyList = base.Properties;
				// index numbers the entries: CalculateBy 20, Qty 21, RiskValue 22 and TPBackground
				// 23, which does not increment it. It then jumps to 35 for SLBackground, with font
				// 36, label color 37 and the two flags 38 and 39.
				int index = 20;
				// The calculation mode lists Qty and RiskValue as dependents; Qty is enabled only
				// in SetQty mode and RiskValue only in AvailableFunds mode.
				propertyList.Add(new PropertyItem("chart.tools.LongSortPositionTool.CalculateBy", (int)positionCalculator.GetCalculateBy(), 185, "property.appearance") {
					DependentNames = new List<string>() { "chart.tools.LongSortPositionTool.Qty", "chart.tools.LongSortPositionTool.RiskValue" },
					SortIndex = index++,
					ArgAsObject = new List<ComboItem> { new ComboItem(Charting.Localization2.Translate("chart.tools.LongSortPositionTool.CalculateBy.AvailableFunds"), 0), new ComboItem(Charting.Localization2.Translate("chart.tools.LongSortPositionTool.CalculateBy.SetQty"), 1) }.ToArray()
				});
				// Quantity is a whole number from 1 up to int.MaxValue, in steps of 1.
				PropertyItem qtyProperty = new PropertyItem("chart.tools.LongSortPositionTool.Qty", positionCalculator.GetQty(), 1, "property.appearance");
				qtyProperty.DecimalPlaces = 0;
				qtyProperty.MinValue = 1.0;
				qtyProperty.Increment = 1.0;
				qtyProperty.MaxValue = 2147483647.0;
				qtyProperty.SortIndex = index++;
				qtyProperty.Enabled = positionCalculator.GetCalculateBy() == PositionCalculator.CalculateBy.SetQty;
				qtyProperty.CompareValue = (int)PositionCalculator.CalculateBy.SetQty;
				propertyList.Add(qtyProperty);

				PropertyItem riskValueProperty = new PropertyItem("chart.tools.LongSortPositionTool.RiskValue", positionCalculator.GetRiskValue(), 1, "property.appearance");
				// Risk value runs from 1E-09 to 100 with nine decimals, so its 1E-09 step matches
				// the smallest digit shown.
				riskValueProperty.DecimalPlaces = 9;
				riskValueProperty.MinValue = 1E-09;
				riskValueProperty.Increment = 1E-09;
				riskValueProperty.MaxValue = 100;
				riskValueProperty.Tooltip = Charting.Localization2.Translate("chart.tools.LongSortPositionTool.RiskValue.Tooltip");
				riskValueProperty.SortIndex = index++;
				riskValueProperty.Enabled = positionCalculator.GetCalculateBy() == PositionCalculator.CalculateBy.AvailableFunds;
				riskValueProperty.CompareValue = (int)PositionCalculator.CalculateBy.AvailableFunds;
				propertyList.Add(riskValueProperty);

				// Colors are offered as ARGB ints, and callBack turns them back into brushes with
				// Color.FromArgb.
				propertyList.Add(new PropertyItem("chart.tools.LongSortPositionTool.TPBackground", TakeProfitBrush.Color.ToArgb(), 2, "property.appearance") { SortIndex = index });
				index = 35;
				propertyList.Add(new PropertyItem("chart.tools.LongSortPositionTool.SLBackground", StopLossBrush.Color.ToArgb(), 2, "property.appearance"){SortIndex = index++});
				propertyList.Add(new PropertyItem("chart.drawing.font", font, 26, "property.appearance") {SortIndex = index++});
				propertyList.Add(new PropertyItem("chart.tools.labelcolors", ForeColor.ToArgb(), 2, "property.appearance") {SortIndex = index++});
				propertyList.Add(new PropertyItem("chart.tools.LongSortPositionTool.ShowPlaceOrderButton", this.ShowPlaceOrderButton, 4, "property.appearance") {SortIndex = index++});
				propertyList.Add(new PropertyItem("chart.tools.LongSortPositionTool.ShowPricesOnPriceScale", this.ShowPricesOnPriceScale, 4, "property.appearance") {SortIndex = index});
				// Of the base per-point coordinate entries, X stays editable only for points 0 and
				// 2 and Y only for points 0, 1 and 3; for example, X1, X3 and Y2 are disabled.
				if (points != null) {
					for (int i = 0; i < points.Length; i++) {
						var propertyX = PropertyItem.Find(propertyList, "X" + i.ToString());
						var propertyY = PropertyItem.Find(propertyList, "Y" + i.ToString());
						if (propertyX != null) {
							propertyX.Enabled = (i == 0 || i == 2);
						}
						if (propertyY != null) {
							propertyY.Enabled = (i == 3 || i == 1 || i == 0);
						}
					}
				}

				// The sync entry is dropped, consistent with the constructor setting IsSyncActive
				// to false.
				var isSyncActiveProperty = PropertyItem.Find(propertyList, "property.IsSyncActive");
				if (isSyncActiveProperty != null) {
					propertyList.Remove(isSyncActiveProperty);
				}

				return propertyList;
			}
		}

		public override void callBack(ArrayList properties) {
			base.callBack(properties);

			// The mode is accepted as an int or a numeric string; if the entry is missing or of
			// another type, the mode resets to AvailableFunds instead of keeping its current
			// value.
			var calcByProp = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.CalculateBy");
			if (calcByProp != null && (calcByProp.Value is int || calcByProp.Value is string)) {
				positionCalculator.SetCalculateBy((PositionCalculator.CalculateBy)Convert.ToInt32(calcByProp.Value));
			}
			else {
				positionCalculator.SetCalculateBy(PositionCalculator.CalculateBy.AvailableFunds);
			}

			// Quantity and risk are applied only when boxed as double; any other type leaves the
			// calculator unchanged.
			var numOfLotsCtx = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.Qty");
			if (numOfLotsCtx != null) {
				var numOfLots = numOfLotsCtx.Value;
				if (numOfLots is double) {
					var numOfLotsD = (double)numOfLots;
					positionCalculator.SetQty(numOfLotsD);
				}
			}

			var planLossCtx = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.RiskValue");
			if (planLossCtx != null) {
				var planLoss = planLossCtx.Value;
				if (planLoss is double) {
					var planLossD = (double)planLoss;
					positionCalculator.SetRiskValue(planLossD);
				}
			}

			var tpBackgroundCtx = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.TPBackground");
			if (tpBackgroundCtx != null) {
				var value = tpBackgroundCtx.Value;
				if (value is int) {
					int col = (int)value;
					// The plain brush keeps the chosen alpha, while the opaque one forces alpha
					// 255 on the same RGB.
					TakeProfitBrush = GraphicsCache.GetBrush(Color.FromArgb(col));
					TakeProfitOpaqueBrush = GraphicsCache.GetBrush(Color.FromArgb(255, Color.FromArgb(col)));
				}
			}

			var SLBackgroundCtx = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.SLBackground");
			if (SLBackgroundCtx != null) {
				var value = SLBackgroundCtx.Value;
				if (value is int) {
					int col = (int)value;
					StopLossBrush = GraphicsCache.GetBrush(Color.FromArgb(col));
					StopLossOpaqueBrush = GraphicsCache.GetBrush(Color.FromArgb(255, Color.FromArgb(col)));
				}
			}


			var prop = PropertyItem.Find(properties, "chart.drawing.font");
			if (prop != null) {
				// A value that is not a Font is ignored, so the current font stays.
				var f = prop.Value as Font;
				if (f != null) {
					this.font = f;
				}
			}

			prop = PropertyItem.Find(properties, "chart.tools.labelcolors");
			if (prop != null) {
				var lable = prop.Value;
				if (lable is int) {
					int col = (int)lable;
					ForeColor = Color.FromArgb(col);
				}
			}

			var showPlaceOrderButtonProp = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.ShowPlaceOrderButton");
			if (showPlaceOrderButtonProp != null) {
				var value = showPlaceOrderButtonProp.Value;
				if (value is bool) {
					var show = (bool)value;
					ShowPlaceOrderButton = show;
				}
			}

			var showPricesOnPriceScaleProp = PropertyItem.Find(properties, "chart.tools.LongSortPositionTool.ShowPricesOnPriceScale");
			if (showPricesOnPriceScaleProp != null) {
				var value = showPricesOnPriceScaleProp.Value;
				if (value is bool) {
					var show = (bool)value;
					ShowPricesOnPriceScale = show;
				}
			}
		}

		/// <summary>
		/// Both bounds start at 1, and the period counts as valid unless minPeriod is 0 after
		/// ResolvePeriod runs.
		/// </summary>
		public static bool IsValidPeriod(int period) {
			int minPeriod = 1;
			int maxPeriod = 1;
			Charting3.PeriodHelper.ResolvePeriod(period, ref minPeriod, ref maxPeriod, null);
			return minPeriod != 0;
		}

        #region Fields

        protected internal bool isEditable;
        protected internal SolidBrush openPricePlateBrush;
        protected internal bool showPlaceOrderButton;
        protected internal bool showPricesOnPriceScale;
        protected internal Pen sltpSeparatorPen;
        protected internal SolidBrush stopLossBrush;
        protected internal SolidBrush stopLossOpaqueBrush;
        protected internal SolidBrush takeProfitBrush;
        protected internal SolidBrush takeProfitOpaqueBrush;
        /// <summary>
        /// The constructor passes this same instance to the PositionRenderer it creates.
        /// </summary>
        protected internal PositionCalculator positionCalculator;

        /// <summary>The position's figures (quantity, amounts at the stop and the target, P&amp;L) the renderer shows.</summary>
        public PositionCalculator Calculator => positionCalculator;

        #endregion
    }
}
