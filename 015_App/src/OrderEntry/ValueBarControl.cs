/*
 * Draws a horizontal bar for a value within a min/max range, with the value text right-aligned and
 * a percent sign left-aligned. Fraction divides the current value by max when it is positive and
 * by min otherwise, unless an override has been set. In LeftToRight mode the bar grows from the
 * left edge. Otherwise it grows outward from the center, to the right for positive values and to
 * the left for the rest. ThemeChanged, called by the constructor, rebuilds the theme brushes, pen
 * and font, and Dispose releases the brushes and pen.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Localization;

namespace OrderEntry
{
	public class ValueBarControl: Control, IThemable
	{
		private SolidBrush barBrush;
		private String percentText = "%";
		/// <summary>
		/// With min -50 and max 200, a current value of 50 gives 50/200 = 0.25, and -10 gives
		/// -10/-50 = 0.2. A value of 0 takes the min branch and gives 0, or NaN when min is also 0.
		/// </summary>
		public Double Fraction {
			set	{
				fractionOverride = value;
			}
			get {
				Double percentValue;
				if (this.fractionOverride.HasValue) {
					percentValue = this.fractionOverride.Value;
				} else {
					if (this.currentValue > 0) {
						percentValue = this.currentValue / maxValue;
					} else {
						percentValue = this.currentValue / minValue;
					}
				}
				if (this.fractionOverride > 1)
					percentValue = 1;
				
				return percentValue;
			}
		}
		private Double? fractionOverride;
		private Double minValue;
		private Double maxValue;
		private Double currentValue;
		/// <summary>
		/// Formatting with "n2" follows the current culture, so the decimal separator in this text
		/// changes with it.
		/// </summary>
		private String zeroText = 0.0.ToString("n2");
		private CartoonRectDirection direction = CartoonRectDirection.LeftToRight;
		private Font textFont;
		private SolidBrush textBrush;
		private SolidBrush backBrush;
		private Pen borderPen;
		private String labelText;
		public String LabelText {
			set {
				this.labelText = value;
			}
			get {
				// With no label set, the current value is shown with two decimals, for example
				// 1234.5 gives "1,234.50" under en-US.
				if (string.IsNullOrEmpty(this.labelText))
					return this.currentValue.ToString("n2");
				else
					return this.labelText;
			}
		}
		
		public ValueBarControl(Double MinValue, Double MaxValue, Double CurrentValue)
		{
		    this.zeroText = 0.0.ToString("n2");
			this.maxValue = MaxValue;
			this.minValue = MinValue;
			this.currentValue = CurrentValue;

			this.DoubleBuffered = true;
			
			this.ThemeChanged();
		}
	
		protected override void OnPaint(PaintEventArgs e)
		{
			try {
				base.OnPaint(e);
				e.Graphics.FillRectangle(this.backBrush, new Rectangle(0, 0, this.Width, this.Height));
				Rectangle rect;
				var value = this.LabelText;
				if (this.direction == CartoonRectDirection.LeftToRight)
				{
					Int32 barWidth;
				    // A NaN or zero fraction draws no bar, and any other fraction draws at least 4
				    // px so that tiny values stay visible. For example, a width of 200 and a
				    // fraction of 0.25 give 50 px.
				    if (Double.IsNaN(this.Fraction) || this.Fraction == 0)
						barWidth = 0;
					else if(this.Fraction == 0.1)
						barWidth = 4;
					else
						barWidth = Math.Max(4, (Int32)(this.Width * this.Fraction));
					
					rect = new Rectangle(0, 0,barWidth  , this.Height);
					if (Math.Round(this.currentValue, 2) == 0 && !value.StartsWith(this.zeroText))
						value = this.zeroText + this.LabelText;
				}
				else
				{
					Int32 barWidth;
				    if (Double.IsNaN(this.Fraction) || this.Fraction == 0)
						barWidth = 0;
					else
						barWidth = Math.Max(4, Math.Abs((Int32)(this.Width / 2 *this.Fraction)));
					
					// A positive value starts at the center and extends right. Otherwise the bar
					// ends at the center, for example X 50 to 100 for a width of 200 and a bar
					// width of 50.
					if (this.currentValue > 0)
						rect = new Rectangle(this.Width / 2, 0, barWidth, this.Height);
					else
						rect = new Rectangle(this.Width / 2 - barWidth, 0, barWidth, this.Height);
				}
				var sizeV = e.Graphics.MeasureString(value, this.textFont);
				var sizeP = e.Graphics.MeasureString(this.percentText, this.textFont);
				e.Graphics.FillRectangle(this.barBrush, rect);
				// The border is inset by one pixel because DrawRectangle also paints the right and
				// bottom edge pixels.
				e.Graphics.DrawRectangle(this.borderPen, 0, 0, this.Width - 1, this.Height - 1);
				// The value text is drawn only when it fits together with the "%", and the "%" is
				// checked on its own below.
				if (sizeV.Width + sizeP.Width < this.Width)
				{
					e.Graphics.DrawString(value, this.textFont, this.textBrush, new Rectangle(0, 0, this.Width - 5, this.Height), Utils.FarCenterFormat);
				}
				if (sizeP.Width < this.Width)
				{
					e.Graphics.DrawString(percentText, this.textFont, this.textBrush, new Rectangle(5, 0, this.Width - 5, this.Height), Utils.NearCenterFormat);
				}
			} catch {
			}
		}
		
		public void ThemeChanged()
		{
			// The previous theme objects are disposed before being replaced. The font is taken
			// from the palette and is not disposed here.
			if (this.backBrush != null)
				this.backBrush.Dispose();
			if (this.borderPen != null)
				this.borderPen.Dispose();
			if (this.textBrush != null)
				this.textBrush.Dispose();
			this.backBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DiagramBackColor);
			this.borderPen = new Pen(Color.Black);
			// The bar brush is created only once, so its color survives theme changes.
			if (barBrush == null)
				this.barBrush = new SolidBrush(Color.FromArgb(0x77,0x33,0xc0));
			this.textFont = ThemeManager.Current2().ThemePalette.Font_12px_bold;
			this.textBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DiagramFontColor);
		}
		
		protected override void Dispose(bool disposing)
		{
			// Only the brushes and pen created by this control are released, not the palette font.
			if (disposing) {
				if (this.backBrush != null)
					this.backBrush.Dispose();
				if (this.borderPen != null)
					this.borderPen.Dispose();
				if (this.textBrush != null)
					this.textBrush.Dispose();
				if (this.barBrush != null)
					this.barBrush.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
