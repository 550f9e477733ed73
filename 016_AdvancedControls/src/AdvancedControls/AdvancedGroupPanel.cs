/*
 * Draws a themed group header: a horizontal line across the middle of the panel and, when Text
 * holds non-blank text, a caption label boxed over that line. Setting Text creates or removes the
 * label and switches Height between 25 and 8, so the line at Height / 2 moves with it. The
 * constructor subscribes ApplyTheme to the theme manager and runs it once. That call rebuilds the
 * border pen and sends the foreground colour through ForeColor to the label. Dispose unsubscribes
 * the handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using App.Runtime;
using Drawing;

namespace AdvancedControls {
	[ComponentName("AdvancedGroupPanel")]
	public class AdvancedGroupPanel : AdvancedPanel {
		/// <summary>
		/// Rebuilt by each ApplyTheme after the old pen is disposed; while it is null, OnPaint
		/// draws only the base panel.
		/// </summary>
		private Pen borderPen;

		private AdvancedLabel captionLabel;

		public override string Text {
			get => base.Text;
			set {
				base.Text = value;
				// Whitespace-only text counts as empty, so "   " removes the caption just as null
				// does.
				if (!string.IsNullOrEmpty(value) && value.Trim() != string.Empty) {
					if (captionLabel == null) {
						// Created on the first non-blank text and reused after that, so later Text
						// changes only retitle it; it starts with the current ForeColor.
						captionLabel = new AdvancedLabel {
							CustomForeColor = ForeColor,
							AutoSize = true,
							Location = new Point(10, 3),
						};
						Controls.Add(captionLabel);
					}
					// The leading space pads the caption inside the box that OnPaint draws around
					// the label.
					captionLabel.Text = " " + value;
					Height = 25;
				} else {
					if (captionLabel != null && Controls.Contains(captionLabel))
						Controls.Remove(captionLabel);
					captionLabel?.Dispose();
					captionLabel = null;

					Height = 8;
				}
			}
		}

		/// <summary>
		/// A name set while no label exists is dropped and is not applied to a label created later.
		/// </summary>
		public string LabelName {
			get => captionLabel?.Name;
			set {
				if (captionLabel != null)
					captionLabel.Name = value;
			}
		}

		public override Color ForeColor {
			get => base.ForeColor;
			set {
				base.ForeColor = value;
				if (captionLabel != null)
					captionLabel.CustomForeColor = value;
			}
		}

		public AdvancedGroupPanel()
			: base() {
			TextShadow = false;

			ThemeManager.Instance.AddThemeHandler(ApplyTheme);
			ApplyTheme();
		}

		protected override void Dispose(bool disposing) {
			ThemeManager.Instance.RemoveThemeHandler(ApplyTheme);

			if (disposing) {
				borderPen?.Dispose();
				borderPen = null;
			}

			base.Dispose(disposing);
		}

		public void ApplyTheme() {
			var theme = ThemeManager.Instance.ActiveTheme.Colors;
			borderPen?.Dispose();
			borderPen = ColorExtensions.ToPen(theme.GroupPanelBorderColor);
			ForeColor = theme.GroupPanelForegroundColor;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);

			if (borderPen == null)
				return;

			if (captionLabel != null) {
				// Example: a label at X 10 and 40 wide, at Height 25, gives a box from x 9 to x 50
				// and from y 0 to y 24.
				var captionAdd = new Rectangle(captionLabel.Bounds.X - 1, 0, captionLabel.Bounds.Width + 1, Height - 1);
				e.Graphics.DrawRectangle(borderPen, captionAdd);
			}

			// Drawn after the box, so the line crosses it: y 12 at Height 25, y 4 at Height 8.
			e.Graphics.DrawLine(borderPen, 0, Height / 2, Width, Height / 2);
		}
	}
}
