using System.Drawing;
using System.Windows.Forms;

namespace au
{
	/// <summary>
	/// Puts a picture of the active theme behind a form, shifted by an offset (the login screens
	/// show one large picture and each branded screen shows another part of it).
	/// </summary>
	public static class BackgroundHelper
	{
		/// <summary>
		/// The theme's picture imageName, drawn at offset on a canvas of the form's client size,
		/// becomes the form's background. Without the picture the background is left as it is.
		/// forceLayout lays the form out and repaints it at once.
		/// </summary>
		public static void ApplyBackground(Form form, string imageName, Point offset, bool forceLayout)
		{
			if (form == null || string.IsNullOrEmpty(imageName))
			{
				return;
			}
			Bitmap picture = global::App.Runtime.ThemeManager.Instance.ActiveTheme.GetBitmap(imageName, false);
			if (picture == null)
			{
				return;
			}
			Size size = form.ClientSize;
			Bitmap background = new Bitmap(System.Math.Max(1, size.Width), System.Math.Max(1, size.Height));
			using (Graphics g = Graphics.FromImage(background))
			{
				g.Clear(form.BackColor);
				g.DrawImage(picture, offset.X, offset.Y, picture.Width, picture.Height);
			}
			form.BackgroundImageLayout = ImageLayout.None;
			form.BackgroundImage = background;
			if (forceLayout)
			{
				form.PerformLayout();
				form.Invalidate(true);
			}
		}
	}
}
