/*
 * A picture box that paints its image together with a text caption, laid out by a
 * TextImageRelation, and shows a tooltip while the pointer is over the image. The text, font,
 * colour and layout setters each repaint at once through Refresh. OnPaint does not call the base
 * painting, so the image appears only where this code draws it. Each paint recomputes the image
 * rectangle and stores it. OnMouseMove hit-tests that rectangle to show or remove the tooltip, and
 * OnMouseLeave removes the tooltip as well.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using App.Runtime;
using App.Shared;

namespace AdvancedControls {
	[ComponentName("PictureBoxWithText")]
	public class PictureBoxWithText : PictureBox, IIdentifiedItem {
		public string TooltipText {
			get => tooltipText;
			set => tooltipText = value;
		}

		/// <summary>
		/// The last painted image area in client coordinates; it stays empty before the first paint
		/// or when there is no image, so hit-testing finds nothing then.
		/// </summary>
		private Rectangle imageRect;

		/// <summary>
		/// Remembers which side of the image edge the pointer was on, so the tooltip changes only
		/// when that edge is crossed, not on every move.
		/// </summary>
		private bool mouseOverImage;

		private string tooltipText;

		private string text;

		private readonly StringFormat textFormat = new StringFormat {
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Near
		};

		/// <summary>
		/// The brush starts as Color.Empty; its color is taken from ForeColor before each paint.
		/// </summary>
		private readonly SolidBrush textBrush = new SolidBrush(Color.Empty);

		private readonly string guid;

		private TextImageRelation textImageRelation = TextImageRelation.ImageAboveText;

		public PictureBoxWithText() {
			guid = SessionIdProvider.CreateSessionGuid();
		}

		public override string Text {
			get => text;
			set {
				text = value;
				Refresh();
			}
		}

		public string Guid {
			get => guid;
		}

		public override Font Font {
			get => base.Font;
			set {
				base.Font = value;
				Refresh();
			}
		}

		public override Color ForeColor {
			get => base.ForeColor;
			set {
				base.ForeColor = value;
				textBrush.Color = value;
				Refresh();
			}
		}

		/// <summary>
		/// Выравнивание текста
		/// </summary>
		public StringAlignment LineAlignment {
			get => textFormat.LineAlignment;
			set {
				textFormat.LineAlignment = value;
				Refresh();
			}
		}

		/// <summary>
		/// Расположение текста относительно картинки
		/// </summary>
		public TextImageRelation ImageRelation {
			get => textImageRelation;
			set {
				textImageRelation = value;
				// Only the above and before relations reset the alignments; any other value keeps
				// the current ones.
				switch (value) {
					case TextImageRelation.ImageAboveText:
						textFormat.LineAlignment = StringAlignment.Near;
						textFormat.Alignment = StringAlignment.Center;
						break;
					case TextImageRelation.ImageBeforeText:
						textFormat.LineAlignment = StringAlignment.Center;
						textFormat.Alignment = StringAlignment.Near;
						break;
				}
				Refresh();
			}
		}

		// The trading tools window's names of ImageRelation and LineAlignment: the relation is set
		// first, as its setter resets the alignment.
		public void SetImageTextAlign(TextImageRelation relation) {
			ImageRelation = relation;
		}

		public void SetImageAlign(StringAlignment alignment) {
			LineAlignment = alignment;
		}

		protected override void OnPaint(PaintEventArgs pe) {
			var clientArea = new Rectangle(
				ClientRectangle.X + Padding.Left,
				ClientRectangle.Y + Padding.Top,
				ClientRectangle.Width - (Padding.Left + Padding.Right),
				ClientRectangle.Height - (Padding.Top + Padding.Bottom));
			// The image is first centred in the area inside the padding, and each layout then
			// shifts it.
			imageRect = Image != null
				? ThemeManager.CenterImageRect(clientArea, Image.Size)
				: Rectangle.Empty;

			var textArea = clientArea;

			var textWidth = pe.Graphics.MeasureString(text, Font).ToSize().Width +3;// + 3 чтобы текст не обрывался

			switch (textImageRelation) {
				case TextImageRelation.ImageAboveText:
					// Raises the image by half its height, clamped at 0, and gives the text the
					// rest below it. Example: a 32-pixel image centred at y 40 moves to y 24, and
					// the text starts at y 56.
					imageRect.Y = Math.Max(imageRect.Y - (imageRect.Height / 2), 0);
					textArea.Y = imageRect.Bottom;
					textArea.Height = clientArea.Height - textArea.Y;
					break;
				case TextImageRelation.ImageBeforeText:
					// Centres image and text as one group. Example: client width 200, text 60 and
					// image 20 give image X = 100 - 40 = 60, with the text starting at 80.
					imageRect.X = (clientArea.Width / 2) - ((textWidth + imageRect.Width) / 2);
					// The text box is one font height plus 3 tall, centred vertically on the
					// image, and its width runs to the client edge.
					textArea = new Rectangle(imageRect.Right, imageRect.Y + (imageRect.Height - FontHeight) / 2, clientArea.Width - imageRect.Right, FontHeight + 3);
					textArea.Width = clientArea.Width - textArea.X;
					break;
				case TextImageRelation.TextBeforeImage:
					// The text takes its measured width from the left edge over the full height,
					// and the image starts 5 pixels after it; the image keeps its centred Y.
					textArea = new Rectangle(0, 0, textWidth, Height);
					imageRect.X = textArea.Right + 5;
					break;
			}

			if (Image != null)
				pe.Graphics.DrawImageUnscaledAndClipped(Image, imageRect);

			if (textArea != Rectangle.Empty) {
				pe.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
				// ForeColor is ambient and can change through the parent without this setter
				// running, so the colour is read again on each paint.
				textBrush.Color = ForeColor;
				pe.Graphics.DrawString(Text, Font, textBrush, textArea, textFormat);
			}
		}


		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			var localInBounds = imageRect.Contains(e.Location);
			if (mouseOverImage != localInBounds) {
				mouseOverImage = localInBounds;
				// Crossing into the image with tooltip text shows the tip to the left of the
				// image's screen rectangle; crossing out, or an empty tooltip, removes it.
				if (mouseOverImage && !string.IsNullOrEmpty(TooltipText)) {
					ToolTipForm.Instance.ShowTipDirected(this, TooltipText, TooltipPlacement.Left, RectangleToScreen(imageRect), true, false);
				} else {
					ToolTipForm.Instance.RemoveTip(this);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			// Leaving the control from over the image brings no further OnMouseMove crossing, so
			// the tip is removed here.
			if (mouseOverImage) {
				mouseOverImage = false;
				ToolTipForm.Instance.RemoveTip(this);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The brush and the string format belong to this control and are released only on
				// explicit disposal.
				textBrush.Dispose();
				textFormat.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
