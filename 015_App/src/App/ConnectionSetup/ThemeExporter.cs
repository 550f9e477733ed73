/*
 * Exports the active theme as an XML file under "xml" and copies its image resources under
 * "resources", so the export can be imported again later. ExportTheme picks the theme, writes the
 * XML, then calls ExportResources. ExportResources starts from the "dark" theme's resources and
 * lets the exported theme's own resources replace matching entries. Every file is renamed into the
 * exported theme's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppPaths;
using com.TalnoNor.Trading;

namespace App.ConnectionSetup
{
	internal class ThemeExporter
	{
		public void ExportTheme(string path, string name)
		{
			// When the active theme is named "dark", a different theme object from ThemeManager is
			// exported in its place.
			Theme value = (ThemeManager.Current().ActiveTheme.Name == "dark") ? ThemeManager.GetTheme(1, true) : ThemeManager.Current().ActiveTheme;

			var xmlDocument = value.ToXml();
			string text = Path.Combine(path, "xml", name + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(text));
			// Any earlier export with the same name is removed before saving.
			if (File.Exists(text))
			{
				File.Delete(text);
			}
			xmlDocument.Save(text);
			ThemeExporter.ExportResources(value, path, name);
		}
		private static void ExportResources(Theme theme, string path, string name)
		{
			string key = "theme.dark.";
			string str = "theme." + theme.Name + ".";
			string text = "theme." + name + ".";
			// The theme's resource folder is what the import lists the theme by (ThemeLoader.ListThemes); it is
			// made even when there is no image to copy into it.
			Directory.CreateDirectory(Path.Combine(path, "resources", "theme", name));
			string[] resourceNames = ResourceLoading.ResourceLoader.ListResourceNames(null, null);
			// Base set: every embedded resource of the "dark" theme, so each resource the exported
			// theme lacks is still written out.
			List<string> list = (from n in resourceNames
								 where n.Contains(key)
								 select n).ToList<string>();
			List<string> list2 = (from n in resourceNames
								  where n.Contains(str)
								  select n).ToList<string>();
			// Overrides a base entry with the theme's own resource when the names differ only in
			// the theme segment. A theme resource with no dark counterpart is not exported.
			foreach (string find in list2)
			{
				int num = list.IndexOf(find.Replace(str, key));
				if (num >= 0)
				{
					list[num] = find;
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				string name2 = list[i];
				Stream stream = global::Charting.Localization2.GetResourceStreamByName(name2);
				// Each name must contain "resources."; the renaming maps, for example,
				// "X.resources.theme.dark.icon.png" to "resources\theme\<name>\icon.png". Dots
				// become folders except the last, which stays the extension dot.
				name2 = name2.Remove(0, name2.IndexOf("resources."));
				name2 = name2.Replace(key, text);
				name2 = name2.Replace(str, text);
				name2 = name2.Replace(".", "\\");
				int num2 = name2.LastIndexOf("\\");
				name2 = name2.Remove(num2, 1).Insert(num2, ".");
				string path2 = Path.Combine(path, name2);
				Directory.CreateDirectory(Path.GetDirectoryName(path2));
				global::Charting.Localization2.ExportResource(path2, stream);
			}
		}
	}
}
