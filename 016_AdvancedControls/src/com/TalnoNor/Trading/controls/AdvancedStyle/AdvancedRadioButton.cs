/*
 * Draws a radio button with a themed circle and text in place of the standard look. Pens and
 * brushes are static and shared by all instances. The static constructor builds them once and
 * registers ThemeChanged with the theme manager; each theme change disposes them and builds new
 * ones. OnPaint paints the background, then the circle through DrawBox, then the text to its
 * right, choosing brushes from Enabled, Checked and the hover flag that the mouse enter and leave
 * overrides keep.
 */
using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using App.Shared;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	[ComponentName("AdvancedRadioButton")]
	public class AdvancedRadioButton : RadioButton, ITooltipProvider, IIdentifiedItem
	{
		static Pen disabledBorder;
		static Pen defaultBorder;
		static Pen hoverBorder;

		static Brush checkedDefaultBackground;
		static Brush checkedDisabledBackground;

		static Brush defaultForegroundBrush;
		static Brush disabledForegroundBrush;

		static AdvancedRadioButton()
		{
			ThemeManager.Instance.AddBaseThemeHandler(ThemeChanged, true);
			ThemeChanged();
		}

		private static void ThemeChanged()
		{
			ThemeColors c = ThemeManager.Instance.ActiveTheme.Colors;

			// New pens and brushes are created on every theme change; the previous ones are
			// disposed first.
			disabledBorder?.Dispose();
			defaultBorder?.Dispose();
			hoverBorder?.Dispose();
			checkedDefaultBackground?.Dispose();
			checkedDisabledBackground?.Dispose();
			defaultForegroundBrush?.Dispose();
			disabledForegroundBrush?.Dispose();

			disabledBorder = new Pen(c.RadioButton_DisabledBorderColor);
			defaultBorder = new Pen(c.RadioButton_DefaultBorderColor);
			hoverBorder = new Pen(c.RadioButton_HoverBorderColor);

			checkedDefaultBackground = new SolidBrush(c.RadioButton_CheckedDefaultBackgroundColor);
			checkedDisabledBackground = new SolidBrush(c.RadioButton_CheckedDisabledBackgroundColor);

			defaultForegroundBrush = new SolidBrush(c.RadioButton_DefaultForegroundColor);
			disabledForegroundBrush = new SolidBrush(c.RadioButton_DisabledForegroundColor);
		}

		public string Guid { get; }
		/// <summary>
		/// Always reports the default arrow, and stores the default arrow whatever value is
		/// assigned.
		/// </summary>
		public override Cursor Cursor { get { return Cursors.Default; } set { base.Cursor = Cursors.Default; } }

		Rectangle checkRect;
		StringFormat sf;
		bool mouseInside = false;
		public TooltipPlacement TooltipDirection { get; set; } = TooltipPlacement.Right;

		public AdvancedRadioButton()
		{
			Guid = SessionIdProvider.CreateSessionGuid();
			// Any exception while building the string format or applying the theme font is
			// ignored.
			try
			{
				sf = new StringFormat();
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				this.Font = ThemeManager.Instance.ThemeState.DefaultFont;
			}
			catch
			{
			}
		}

		System.Drawing.Brush customForeColorBrush;
		System.Drawing.Color customForeColor;
		/// <summary>
		/// Each assignment disposes the old brush and creates a new one. Empty or Transparent makes
		/// OnPaint use the theme foreground brush instead.
		/// </summary>
		public System.Drawing.Color CustomForeColor
		{
			get { return customForeColor; }
			set
			{
				customForeColor = value;
				customForeColorBrush?.Dispose();
				customForeColorBrush = new System.Drawing.SolidBrush(customForeColor);
			}
		}

		/// <summary>
		/// Bounds is in the parent's coordinates, so the parent converts it to screen coordinates.
		/// Without a parent, the control's own conversion is used.
		/// </summary>
		public Rectangle TooltipArea
		{
			get { return ((this.Parent == null) ? RectangleToScreen(Bounds) : Parent.RectangleToScreen(Bounds)); }
		}

		protected override void OnMouseEnter(System.EventArgs eventargs)
		{
			base.OnMouseEnter(eventargs);
			// The hover flag changes only the border pen, and Refresh repaints at once.
			mouseInside = true;
			Refresh();
		}

		protected override void OnMouseLeave(System.EventArgs eventargs)
		{
			base.OnMouseLeave(eventargs);
			mouseInside = false;
			Refresh();
		}

		/// <summary>
		/// Public and static so that other code can draw the same circle. A disabled state wins
		/// over hover. The checked dot is inset 3 pixels on each side, so a 14 by 14 box gets an 8
		/// by 8 dot. Smoothing is on only while the ellipses are drawn.
		/// </summary>
		public static void DrawBox(Graphics gr, Rectangle checkRect, bool Enabled, bool Checked, bool mouseInside)
		{
			Pen borderPen = null;
			Brush fillBrush = null;

			if (!Enabled)
			{
				borderPen = disabledBorder;
				if (Checked) fillBrush = checkedDisabledBackground;
			}
			else if (mouseInside)
			{
				borderPen = hoverBorder;
				if (Checked) fillBrush = checkedDefaultBackground;
			}
			else
			{
				borderPen = defaultBorder;
				if (Checked) fillBrush = checkedDefaultBackground;
			}

			gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			gr.DrawEllipse(borderPen, checkRect);

			if (fillBrush != null)
			{
				gr.FillEllipse(fillBrush, new Rectangle(checkRect.X + 3, checkRect.Y + 3, checkRect.Width - 6, checkRect.Height - 6));
			}

			gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);

			// In design mode only the background is painted.
			if (AdvancedForm.myDesignMode)
				return;

			// The box is 14 pixels square, 3 pixels from the left and vertically centered. With
			// Height 24 it starts at y 5, and the text starts at checkRect.Right + 3, which is x
			// 20.
			checkRect = new Rectangle(3, Height / 2 - 7, 14, 14);
			DrawBox(pevent.Graphics, checkRect, Enabled, Checked, mouseInside);

			// A disabled button uses the disabled text brush even when a custom color is set.
			if (customForeColor != Color.Empty && customForeColor != Color.Transparent)
				pevent.Graphics.DrawString(Text, Font, Enabled ? customForeColorBrush : disabledForegroundBrush,
					new System.Drawing.Rectangle(checkRect.Right + 3, 0, Width - checkRect.Right, Height), sf);
			else
				pevent.Graphics.DrawString(Text, Font, Enabled ? defaultForegroundBrush : disabledForegroundBrush,
					new System.Drawing.Rectangle(checkRect.Right + 3, 0, Width - checkRect.Right, Height), sf);
		}
	}
}
