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
	}
}
