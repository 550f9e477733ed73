/*
 * Draws its image, then fills everything outside an ellipse set just inside the image's rectangle
 * with the back color, so only an oval part of the image shows. OnPaint draws nothing until
 * OnBackColorChanged has run at least once, because that is where the brush and pen it needs are
 * created.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Core2;

namespace TradingIdeas2
{
	/// <summary>
	/// A picture box that clips its image into an oval. Intended for stream objects.
	/// </summary>
	[Controls2.ScreenName("LiveStreamOvalPictureBox")]
	internal partial class LiveStreamOvalPictureBox : PictureBox, CellBase
	{
		public string Guid => instanceGuid;

		public LiveStreamOvalPictureBox()
		{
			instanceGuid = GuidFactory.NewGuid();

			this.DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Base painting is skipped, so with no image the control shows nothing at all.
			if (Image == null || fillBrush == null || outlinePen == null) return;

			var center = AppContext2.ResizeImageForBox(this.ClientRectangle, Image.Size);

			pe.Graphics.DrawImageUnscaled(Image, center);
			using (var clip = new Region(this.ClientRectangle))
			using (var path = new GraphicsPath())
			{
				// For a 40x40 rect the ellipse spans X+1 to X+38 and Y to Y+38.
				path.AddEllipse(center.X + 1, center.Y + 0, center.Width - 3, center.Height - 2);
				path.CloseFigure();
				clip.Exclude(path);

				pe.Graphics.SmoothingMode = SmoothingMode.HighQuality;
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
