/*
 * Draws its image clipped to the client area, then fills everything outside an ellipse with the
 * back color and outlines the ellipse in the same color. The brush and pen come only from
 * OnBackColorChanged, so nothing is painted before the first back color change.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Core2;

namespace TradingIdeas2
{
	[Controls2.ScreenName("OvalPictureBox")]
	internal partial class OvalPictureBox : PictureBox, CellBase
	{
		public string Guid => instanceGuid;

		public OvalPictureBox()
		{
			instanceGuid = GuidFactory.NewGuid();

			this.DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			if (Image == null || fillBrush == null || outlinePen == null) return;

			var center = App.Runtime.ThemeManager.CenterImageRect(this.ClientRectangle, this.Size);

			pe.Graphics.DrawImageUnscaledAndClipped(Image, this.ClientRectangle);
			using (var clip = new Region(this.ClientRectangle))
			using (var path = new GraphicsPath())
			{
				// The origin comes from CenterImageRect, offset one pixel up and left, while the
				// size is the control's Width and Height plus one.
				path.AddEllipse(center.X - 1, center.Y - 1, Width + 1, Height + 1);
				path.CloseFigure();
				clip.Exclude(path);

				pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				pe.Graphics.FillRegion(fillBrush, clip);
				pe.Graphics.DrawPath(outlinePen, path);
			}
		}

		protected override void OnBackColorChanged(System.EventArgs e)
		{
			base.OnBackColorChanged(e);
			fillBrush?.Dispose();
			outlinePen?.Dispose();
			fillBrush = new SolidBrush(BackColor);
			outlinePen = new Pen(BackColor);
		}
	}
}
