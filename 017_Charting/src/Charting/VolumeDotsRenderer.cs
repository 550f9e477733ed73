/*
 * Draws volume dots: circles placed at each volume bar's start time and VWAP, sized by total
 * volume and split into buy and sell wedges, taken from a VolumeDotsIndicator calculator. The
 * calculator is given the chart data only while the element is visible and the data is supported,
 * meaning absent or with zero periods. Draw also finds the dot under the mouse position last
 * stored by ProcessMouseMove and builds the tooltip that GetTooltip returns, so tooltips reflect
 * the most recent paint. Properties and callBack expose and apply the minimum volume, colors and
 * scale, and pass the calculator's own settings through.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Charting
{
    public partial class VolumeDotsRenderer : ChartIndicatorBase
	{
		/// <summary>
		/// Data counts as supported when it is null or both its time-frame period and its period
		/// are 0. The calculator is handed the data only while visible and supported.
		/// </summary>
		public Charting3.ChartHost BarData
		{
			get
			{
				return this.barData;
			}
			set
			{
				this.barData = value;
				this.isDataSupported = (value == null || (value.TimeFrame.Period == 0 && value.Period == 0));
				if (this.Visible && this.isDataSupported)
				{
					this.calculator.Chart = value;
				}
			}
		}

		/// <summary>
		/// Visibility is stored in the chart's VolumeDotsVisible flag and mirrored to the base;
		/// setting it attaches or detaches the calculator's data.
		/// </summary>
		public override bool Visible
		{
			get
			{
				return this.chart.VolumeDotsVisible;
			}
			set
			{
				base.Visible = (this.chart.VolumeDotsVisible = value);
				if (this.Visible && this.isDataSupported)
				{
					this.calculator.Chart = this.barData;
					return;
				}
				this.calculator.Chart = null;
			}
		}

		/// <summary>
		/// Brushes start with empty colors and get theme colors from ThemeChanged. Setting Visible
		/// to false leaves the calculator without data until the element is shown. Dots under
		/// volume 40 are hidden by default.
		/// </summary>
		public VolumeDotsRenderer(AdvancedChartControl advancedChart)
		{
			this.scaleFactor = 1f;
			this.minDisplayedVolume = 40;
			this.mouseLocation = Point.Empty;
			this.tooltipRectangle = Rectangle.Empty;
			this.buyHoverBrush = new SolidBrush(Color.Empty);
			this.sellHoverBrush = new SolidBrush(Color.Empty);
			this.buyBrush = new SolidBrush(Color.Empty);
			this.sellBrush = new SolidBrush(Color.Empty);
			this.chart = advancedChart;
			this.calculator = new Trading.Orders.VolumeDotsIndicator();
			this.Visible = false;
			this.ThemeChanged();
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			// Nothing is drawn while the calculator is processing or the data is unsupported.
			if (!this.Visible || this.calculator.IsProcessing || !this.isDataSupported)
			{
				return;
			}
			// The visible time span comes from converting the client rectangle's left and right
			// pixels to ticks.
			DateTime from = new DateTime((long)window.DrawingInfo.PixelToTime(window.ClientRectangle.Left));
			DateTime to = new DateTime((long)window.DrawingInfo.PixelToTime(window.ClientRectangle.Right));
			Trading.Orders.VolumeBar hoveredDot = null;
			Rectangle hoveredRectangle = Rectangle.Empty;
			List<Trading.Orders.VolumeBar> dots = this.calculator.Bars;
			// The bar still in progress is drawn along with the completed ones.
			if (this.calculator.CurrentBar != null)
			{
				dots.Add(this.calculator.CurrentBar);
			}
			foreach (Trading.Orders.VolumeBar current in dots)
			{
				if (current.TotalVolume >= (double)this.minDisplayedVolume)
				{
					if (current.StartTime >= from && current.StartTime <= to)
					{
						int size = this.GetDotSize((double)current.TotalVolume);
						if (size != 0)
						{
							int halfSize = size / 2;
							bool isSingleTick = current.StartTime == current.LastTradeTime;
							// A bar whose start time equals its last trade time is placed one tick
							// earlier. The dot is centered on the bar's time horizontally and on
							// its VWAP vertically.
							int x = (int)window.DrawingInfo.TimeToPixel((decimal)(current.StartTime.Ticks - (long)(isSingleTick ? 1 : 0)), null) - halfSize;
							int y = (int)window.DrawingInfo.PriceToValue(current.Vwap) - halfSize;
							Rectangle rectangle = new Rectangle(x, y, size, size);
							// Later dots overwrite the hovered choice, so the last one painted
							// under the cursor, the one on top, supplies the tooltip.
							bool isHovered = rectangle.Contains(this.mouseLocation);
							this.DrawDot(gr, window, rectangle, current.BuyVolume, current.SellVolume, isHovered);
							if (isHovered)
							{
								hoveredDot = current;
								hoveredRectangle = rectangle;
							}
						}
					}
				}
			}
			// Tooltip rectangle and text are replaced only when a dot is hovered during this
			// paint.
			if (hoveredDot != null)
			{
				this.tooltipRectangle = hoveredRectangle;
				DateTime dateTime = Utils.minLocal(hoveredDot.LastTradeTime.Ticks, UserSession.Current.DCache, Charting.AppContext.Instance.GetSettings().GetTimeZone(), Charting.AppContext.Instance.GetSettings().GetDaylightSaving());
				this.tooltipText = string.Format("{0}{1}{2} {3}@{4}", new object[]
				{
					dateTime,
					Environment.NewLine,
					this.volumeText,
					hoveredDot.TotalVolume,
					this.calculator.Instrument.formatPrice(hoveredDot.Vwap, true)
				});
			}
		}

		/// <summary>
		/// The location is only stored here; hover highlighting and tooltip text change on the next
		/// Draw.
		/// </summary>
		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			this.mouseLocation = e.Location;
			return base.ProcessMouseMove(e);
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			// Clearing these removes the highlight and stops GetTooltip from returning a tooltip.
			this.mouseLocation = Point.Empty;
			this.tooltipRectangle = Rectangle.Empty;
			this.tooltipText = null;
			base.ProcessMouseLeave(e);
		}

		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
		{
			if (!string.IsNullOrEmpty(this.tooltipText) && this.tooltipRectangle.Contains(e.Location))
			{
				return new ChartTooltip(this.tooltipText, TooltipTypes.TooltipAlignment.FollowCursor, this.tooltipRectangle);
			}
			return null;
		}

		public override void Dispose()
		{
			this.calculator.Chart = null;
			this.buyHoverBrush.Dispose();
			this.sellHoverBrush.Dispose();
			this.buyBrush.Dispose();
			this.sellBrush.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Maps volume linearly from the calculator's minimum bar volume to 10 px and its maximum
		/// to 100 px, then applies the scale factor. Example: min 0, max 200, volume 100 gives
		/// ratio 0.5 and (10 + 45) × 1 = 55 px.
		/// </summary>
		private int GetDotSize(double currentValue)
		{
			double ratio = (currentValue - this.calculator.MinBarVolume) / (this.calculator.MaxBarVolume - this.calculator.MinBarVolume);
			return (int)((10.0 + 90.0 * ratio) * this.scaleFactor);
		}

		/// <summary>
		/// Painting is clipped to the window's client area. The buy wedge is centered on the top of
		/// the circle and the sell wedge fills the rest in the opposite direction. Example: buy 75
		/// and sell 25 give 270°, start −225°; buy sweeps +270° and sell sweeps −90° from the same
		/// start.
		/// </summary>
		private void DrawDot(Graphics gr, ChartWindow window, Rectangle rectangle, double buyVolume, double sellVolume, bool isHovered)
		{
			SmoothingMode smoothingMode = gr.SmoothingMode;
			gr.SmoothingMode = SmoothingMode.AntiAlias;
			gr.SetClip(window.ClientRectangle);
			double buyAngle = buyVolume / (buyVolume + sellVolume) * 360.0;
			int startAngle = (int)(-90.0 - buyAngle / 2.0);
			gr.FillPie(isHovered ? this.buyHoverBrush : this.buyBrush, rectangle, (float)startAngle, (float)((int)buyAngle));
			gr.FillPie(isHovered ? this.sellHoverBrush : this.sellBrush, rectangle, (float)startAngle, (float)(-360 + (int)buyAngle));
			gr.SmoothingMode = smoothingMode;
			gr.ResetClip();
		}

		public override void Localize()
		{
			this.volumeText = Localization2.Translate("Volume");
		}

		public override void ThemeChanged()
		{
			this.buyBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.BuyColor;
			this.sellBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.SellColor;
			this.buyHoverBrush.Color = VolumeDotsRenderer.Desaturate(this.buyBrush.Color, 50);
			this.sellHoverBrush.Color = VolumeDotsRenderer.Desaturate(this.sellBrush.Color, 50);
		}

		/// <summary>
		/// The scale factor is edited in tenths, so the allowed 1 to 40 stands for 0.1 to 4.0. The
		/// calculator's own properties are appended after these.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList result = base.Properties;
				ChartStyles.PropertyItem editorItem = new ChartStyles.PropertyItem("property.VolumeDots.MinDisplayedVolume", this.minDisplayedVolume, 0, "property.VolumeDots");
				editorItem.MinValue = 0.0;
				editorItem.SortIndex = 50;
				editorItem.Tooltip = Localization2.Translate("property.VolumeDots.MinDisplayedVolume.Tooltip");
				result.Add(editorItem);
				global::Charting.ColorPair sellColor = new global::Charting.ColorPair(this.sellBrush.Color, Color.Empty);
				sellColor.IsEnabled = true;
				sellColor.Title = string.Empty;
				editorItem = new ChartStyles.PropertyItem("property.VolumeDots.SellColor", sellColor, 183, "property.VolumeDots");
				editorItem.SortIndex = 60;
				editorItem.Tooltip = Localization2.Translate("property.VolumeDots.SellColor.Tooltip");
				result.Add(editorItem);
				global::Charting.ColorPair buyColor = new global::Charting.ColorPair(this.buyBrush.Color, Color.Empty);
				buyColor.IsEnabled = true;
				buyColor.Title = string.Empty;
				editorItem = new ChartStyles.PropertyItem("property.VolumeDots.BuyColor", buyColor, 183, "property.VolumeDots");
				editorItem.SortIndex = 70;
				editorItem.Tooltip = Localization2.Translate("property.VolumeDots.BuyColor.Tooltip");
				result.Add(editorItem);
				editorItem = new ChartStyles.PropertyItem("property.VolumeDots.ScaleFactor", (int)(this.scaleFactor * 10f), 218, "property.VolumeDots");
				editorItem.SortIndex = 80;
				editorItem.MinValue = 1.0;
				editorItem.MaxValue = 40.0;
				result.Add(editorItem);
				if (this.calculator != null)
				{
					result.AddRange(this.calculator.Properties);
				}
				return result;
			}
		}

		/// <summary>
		/// Each setting is applied only if its item is present. New buy or sell colors also
		/// recompute their hover colors. The scale is parsed from the value's text, so a value that
		/// is not an integer leaves the scale unchanged. The list is then passed to the calculator.
		/// </summary>
		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			ChartStyles.PropertyItem editorItem = ChartStyles.PropertyItem.Find(v, "property.VolumeDots.MinDisplayedVolume");
			if (editorItem != null)
			{
				this.minDisplayedVolume = (int)editorItem.Value;
			}
			editorItem = ChartStyles.PropertyItem.Find(v, "property.VolumeDots.SellColor");
			global::Charting.ColorPair colorPair;
			if (editorItem != null)
			{
				colorPair = (editorItem.Value as global::Charting.ColorPair);
				if (colorPair != null)
				{
					this.sellBrush.Color = colorPair.FirstColor;
					this.sellHoverBrush.Color = VolumeDotsRenderer.Desaturate(this.sellBrush.Color, 50);
				}
			}
			editorItem = ChartStyles.PropertyItem.Find(v, "property.VolumeDots.BuyColor");
			if (editorItem != null)
			{
				colorPair = (editorItem.Value as global::Charting.ColorPair);
				if (colorPair != null)
				{
					this.buyBrush.Color = colorPair.FirstColor;
					this.buyHoverBrush.Color = VolumeDotsRenderer.Desaturate(this.buyBrush.Color, 50);
				}
			}
			editorItem = ChartStyles.PropertyItem.Find(v, "property.VolumeDots.ScaleFactor");
			int scale;
			if (editorItem != null && editorItem.Value != null && int.TryParse(editorItem.Value.ToString(), out scale))
			{
				this.scaleFactor = (float)scale / 10f;
			}
			if (this.calculator != null)
			{
				this.calculator.callBack(v);
			}
		}

		/// <summary>
		/// Moves each channel toward a weighted gray by the given percentage. Example: pure red at
		/// 50 has gray 76.5, giving R 255 + 0.5 × (76.5 − 255) → 165 and G and B 38.25 → 38. Alpha
		/// is not carried over, so the result is opaque.
		/// </summary>
		private static Color Desaturate(Color originalColor, int percentage)
		{
			double factor = (double)percentage / 100.0;
			double gray = 0.3 * (double)originalColor.R + 0.6 * (double)originalColor.G + 0.1 * (double)originalColor.B;
			return Color.FromArgb((int)((double)originalColor.R + factor * (gray - (double)originalColor.R)), (int)((double)originalColor.G + factor * (gray - (double)originalColor.G)), (int)((double)originalColor.B + factor * (gray - (double)originalColor.B)));
		}

        #region Fields

        protected internal Charting3.ChartHost barData;
        protected internal Trading.Orders.VolumeDotsIndicator calculator;
        protected internal SolidBrush buyBrush;
        protected internal SolidBrush buyHoverBrush;
        protected internal AdvancedChartControl chart;
        protected internal bool isDataSupported;
        protected internal int minDisplayedVolume;
        protected internal Point mouseLocation;
        protected internal float scaleFactor;
        protected internal SolidBrush sellBrush;
        protected internal SolidBrush sellHoverBrush;
        protected internal Rectangle tooltipRectangle;
        protected internal string tooltipText;
        protected internal string volumeText;

        #endregion
    }
}
