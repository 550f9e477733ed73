namespace OrderEntry2
{
	/// <summary>
	/// The WPF drag window as the widget's drag preview: the value's picture, drawn by the widget into a GDI+ bitmap, is
	/// shown as a WPF image.
	/// </summary>
	public partial class AccountDetailsDragWindow : IAccountDetailsDragPreview
	{
		void IAccountDetailsDragPreview.SetDescription(string descriptionText, System.Drawing.Bitmap image)
		{
			SetDescription(descriptionText, ToImageSource(image));
		}

		/// <summary>
		/// The bitmap's 32-bit ARGB pixels (in memory B, G, R, A) copied into a frozen WPF BitmapSource at 96 dpi,
		/// transparency kept, so the copy outlives the disposed bitmap.
		/// </summary>
		private static System.Windows.Media.Imaging.BitmapSource ToImageSource(System.Drawing.Bitmap image)
		{
			var rect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
			var data = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			try
			{
				var source = System.Windows.Media.Imaging.BitmapSource.Create(image.Width, image.Height, 96, 96,
					System.Windows.Media.PixelFormats.Bgra32, null, data.Scan0, data.Stride * image.Height, data.Stride);
				source.Freeze();
				return source;
			}
			finally
			{
				image.UnlockBits(data);
			}
		}
	}
}
