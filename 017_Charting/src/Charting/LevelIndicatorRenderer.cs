/*
 * Marks a single value, Level, on a chart with a price-scale label and, depending on the chosen
 * style, a horizontal line across the plot. The constructor takes the localization key of the
 * settings group and the keys under which the style and colour are stored, so separate instances
 * keep separate settings. Draw does not paint the label itself; it adds it to the label list in
 * the draw parameters. The label text comes from LabelFormatter or, by default, from the percent
 * format of AssetReturnsRenderer.
 */
using System;
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;
using ChartStyles;
using AppHost;

namespace Charting
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

	public class LevelIndicatorRenderer : ChartIndicatorBase
	{
		private Pen indicatorPen;

		private Brush indicatorBrush;

		private Color indicatorColor;

		private PriceIndicatorDrawingType drawingType;

		/// <summary>
		/// Null hides the indicator: Draw returns before setting any clip.
		/// </summary>
		public double? Level;

		private string groupKey;

		private string styleKey;

		private string colorKey;

		private Func<double, string> labelFormatter;

		/// <summary>
		/// Setting the colour disposes the old line pen and label brush and builds new ones, so
		/// both always match the colour.
		/// </summary>
		private Color IndicatorColor
		{
			get
			{
				return indicatorColor;
			}
			set
			{
				indicatorColor = value;
				indicatorPen?.Dispose();
				indicatorBrush?.Dispose();
				indicatorPen = new Pen(value);
				indicatorBrush = new SolidBrush(value);
			}
		}

		public Func<double, string> LabelFormatter
		{
			get
			{
				return labelFormatter;
			}
			set
			{
				labelFormatter = value;
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				string categoryName = "#4#" + Localization2.Translate(groupKey);
				object[] value2 = new object[3]
				{
					new Utils.ComboItem(Localization2.Translate("property.PriceIndicatorDrawingType.ScaleMarker"), 0),
					new Utils.ComboItem(Localization2.Translate("property.PriceIndicatorDrawingType.ScaleMarkerWithLine"), 1),
					new Utils.ComboItem(Localization2.Translate("property.PriceIndicatorDrawingType.None"), 2)
				};
				PropertyItem propertyItem = new PropertyItem(styleKey, (int)drawingType, 185, "property.Price Scale")
				{
					SortIndex = 10,
					Items = value2,
					ParentGroup = categoryName
				};
				properties.Add(propertyItem);
				propertyItem = new PropertyItem(colorKey, IndicatorColor.ToArgb(), 2, "property.Price Scale")
				{
					ParentGroup = categoryName,
					SortIndex = 30
				};
				properties.Add(propertyItem);
				return properties;
			}
		}

		/// <summary>
		/// The style defaults to marker with line. ThemeChanged sets the colour here so the pen and
		/// brush exist before the first Draw.
		/// </summary>
		public LevelIndicatorRenderer(string groupKey, string styleKey, string colorKey)
		{
			drawingType = PriceIndicatorDrawingType.ScaleMarkerWithLine;
			this.groupKey = groupKey;
			this.styleKey = styleKey;
			this.colorKey = colorKey;
			ThemeChanged();
			Localize();
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!Visible)
			{
				return;
			}
			DrawParams drawParams = advParams as DrawParams;
			if (drawParams == null || !Level.HasValue || drawingType == PriceIndicatorDrawingType.None)
			{
				return;
			}
			Rectangle rectangle = windowsContainer.MainWindow.PriceScale.Rectangle;
			Rectangle clientRectangle = window.ClientRectangle;
			// The clip runs from the client area's top-left corner to the bottom-right corner of
			// the main window's price scale.
			gr.SetClip(new Rectangle(clientRectangle.Left, clientRectangle.Top, rectangle.Right - clientRectangle.Left, rectangle.Bottom - clientRectangle.Top));
			double y = window.Scaler.PriceToValue(Level.Value);
			string text = LabelFormatter?.Invoke(Level.Value) ?? AssetReturnsRenderer.FormatPercent(Level.Value);
			// ScaleMarker adds only the label. ScaleMarkerWithLine also draws the line, from two
			// pixels inside the left edge to one pixel before the right edge.
			if (drawingType == PriceIndicatorDrawingType.ScaleMarkerWithLine)
			{
				gr.DrawLine(indicatorPen, clientRectangle.Left + 2, (int)y, clientRectangle.Right - 1, (int)y);
			}
			// The label is queued in drawParams.Labels, to be drawn on the price scale with the
			// indicator brush.
			drawParams.Labels.Add(new ChartDrawItem(MarkerKind.Price, Level.Value, indicatorBrush, text, null, null, null, -1));
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			IndicatorColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_lastPrice_LastIndicatorColor;
		}

		/// <summary>
		/// Style and colour are read back under the keys given to the constructor; a missing or
		/// mistyped item leaves the current value.
		/// </summary>
		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			PropertyItem propertyItem = PropertyItem.Find(v, styleKey);
			if (propertyItem != null && propertyItem.Value is int style)
			{
				drawingType = (PriceIndicatorDrawingType)style;
			}
			propertyItem = PropertyItem.Find(v, colorKey);
			if (propertyItem != null && propertyItem.Value is int argb)
			{
				IndicatorColor = Color.FromArgb(argb);
			}
		}

        #region Fields

        public double? LastValue { get; set; }
        /// <summary>The level's value under the growth chart's name (Level).</summary>
        protected internal double? m_LineValue { get { return Level; } set { Level = value; } }

        #endregion
    }
}
