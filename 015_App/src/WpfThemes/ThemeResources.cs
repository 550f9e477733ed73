using System.Reflection;
using System.Windows;
using System.Windows.Media;
using com.TalnoNor.Trading;

namespace WpfThemes
{
	/// <summary>
	/// The theme's colours for the WPF windows: a resource dictionary holding, for each colour of the theme
	/// (ThemeColors), a frozen brush under the colour's name, which the window merges into its resources when
	/// the theme changes.
	/// </summary>
	public static class ThemeResources
	{
		public static ResourceDictionary GetCollectionColorFromTheme(Theme theme)
		{
			ResourceDictionary dictionary = new ResourceDictionary();
			if (theme == null || theme.Colors == null)
			{
				return dictionary;
			}
			foreach (PropertyInfo property in typeof(ThemeColors).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.PropertyType != typeof(System.Drawing.Color) || property.GetIndexParameters().Length != 0)
				{
					continue;
				}
				System.Drawing.Color color = (System.Drawing.Color)property.GetValue(theme.Colors, null);
				SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
				brush.Freeze();
				dictionary[property.Name] = brush;
			}
			return dictionary;
		}

		/// <summary>A theme colour as a WPF colour (the same ARGB).</summary>
		public static Color ToWpfColor(System.Drawing.Color color)
		{
			return Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// A theme picture (a GDI+ bitmap) for a WPF image: its 32-bit ARGB pixels copied into a frozen
		/// BitmapSource at 96 dpi, transparency kept; null for no picture.
		/// </summary>
		public static System.Windows.Media.Imaging.BitmapSource GetBitmapSource(System.Drawing.Bitmap image)
		{
			if (image == null)
			{
				return null;
			}
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
			System.Drawing.Imaging.BitmapData data = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			try
			{
				System.Windows.Media.Imaging.BitmapSource source = System.Windows.Media.Imaging.BitmapSource.Create(image.Width, image.Height, 96, 96,
					PixelFormats.Bgra32, null, data.Scan0, data.Stride * image.Height, data.Stride);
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
