/*
 * A menu item that paints its own image slot: the item's Image if it has one, otherwise a filled
 * square with up to two capital letters taken from Text. The Text setter recomputes the letters on
 * every change, and DrawImage sizes the slot from the parent strip's ImageScalingSize.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using App.Runtime;

namespace AdvancedControls {

	public class InitialsMenuItem : System.Windows.Forms.ToolStripMenuItem, IImageDrawer {
		public override string Text {
			get => base.Text;
			set {
				base.Text = value;
				if (string.IsNullOrWhiteSpace(value)) {
					initials = string.Empty;
					return;
				}

				// Splits on runs of whitespace after trimming: "alpha  beta" gives "AB", the
				// single word "max" gives "MA", "x" gives "X", and any third word is ignored.
				var names = Regex.Split(Text.Trim(), @"\s{1,}");

				switch (names.Length) {
					case 0:
						initials = string.Empty;
						return;
					case 1:
						initials = (names[0].Length > 1
							? $"{names[0][0]}{names[0][1]}"
							: names[0][0].ToString()).ToUpper();
						return;
					default:
						initials = $"{names[0][0]}{names[1][0]}".ToUpper();
						return;
				}
			}
		}

		private string initials = string.Empty;

		public InitialsMenuItem(string text)
			: base(text) {
		}

		public void DrawImage(Graphics graphics) {
			// Nothing is drawn while the item has no current parent strip.
			var parent = GetCurrentParent();
			if (parent != null) {
				var imageSize = parent.ImageScalingSize;
				// Left-to-right puts the slot 11 pixels from the left edge; right-to-left puts it
				// 5 pixels in from the right edge.
				var left = RightToLeft == RightToLeft.No ? 11 : Width - imageSize.Width - 5;
				var point = new Point(left, (Height - imageSize.Height) / 2);
				var rect = new Rectangle(point, imageSize);

				if (Image != null) {
					graphics.DrawImage(Image, rect);
					return;
				}

				// Centres the letters horizontally: a slot 16 wide and text 10 wide give an offset
				// of 3, with the letters starting at the top of the slot.
				var deltaWidth = (int)Math.Floor((rect.Width - graphics.MeasureString(initials, ThemeManager.Instance.ThemeState.TagFormat).Width) / 2f);
				var textPoint = rect.Location;
				textPoint.X += deltaWidth;

				// A selected item fills the slot white and draws the letters with the theme's
				// selected-text brush.
				var foreBrush = Selected ? Brushes.White : ThemeManager.Instance.ActiveTheme.Brushes.InitialsBackground;
				var backBrush = Selected ? ThemeManager.Instance.ActiveTheme.Brushes.SelectedText : ThemeManager.Instance.ActiveTheme.Brushes.InitialsText;

				graphics.FillRectangle(foreBrush, rect);
				graphics.DrawString(initials, ThemeManager.Instance.ThemeState.TagFormat, backBrush, textPoint);
			}
		}
	}
}
