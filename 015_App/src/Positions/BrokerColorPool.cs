using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading;

namespace Positions
{
	/// <summary>
	/// The colours the aggressor balance panel gives the brokers it charts: a fixed palette for the
	/// current theme (brighter on the dark theme), handed out in order (kjm) and given back when a
	/// broker is deselected (kjn), so no two charted brokers share a colour. On a theme change (kjs)
	/// the palette is swapped and a colour of the old theme maps to the colour at its place in the
	/// new one (kjq).
	/// </summary>
	internal class BrokerColorPool
	{
		private static readonly Color[] LightPalette =
		{
			Color.FromArgb(31, 119, 180), Color.FromArgb(255, 127, 14), Color.FromArgb(44, 160, 44), Color.FromArgb(214, 39, 40),
			Color.FromArgb(148, 103, 189), Color.FromArgb(140, 86, 75), Color.FromArgb(227, 119, 194), Color.FromArgb(127, 127, 127),
			Color.FromArgb(188, 189, 34), Color.FromArgb(23, 190, 207),
		};

		private static readonly Color[] DarkPalette =
		{
			Color.FromArgb(94, 170, 230), Color.FromArgb(255, 165, 80), Color.FromArgb(110, 210, 110), Color.FromArgb(255, 105, 100),
			Color.FromArgb(190, 150, 230), Color.FromArgb(200, 150, 130), Color.FromArgb(255, 160, 220), Color.FromArgb(190, 190, 190),
			Color.FromArgb(225, 225, 90), Color.FromArgb(90, 225, 240),
		};

		private Color[] palette;
		private readonly List<int> used = new List<int>();

		public BrokerColorPool(ThemeCode theme)
		{
			palette = PaletteOf(theme);
		}

		/// <summary>The first colour of the palette not in use (the least used one when all are taken).</summary>
		public Color kjm()
		{
			for (int i = 0; i < palette.Length; i++)
			{
				if (!used.Contains(i))
				{
					used.Add(i);
					return palette[i];
				}
			}
			int index = used.Count % palette.Length;
			used.Add(index);
			return palette[index];
		}

		/// <summary>A colour is free again.</summary>
		public void kjn(Color color)
		{
			int index = IndexOf(color);
			if (index >= 0)
				used.Remove(index);
		}

		/// <summary>The colour of the current palette at the place the given colour has in either palette (itself when it has none).</summary>
		public Color kjq(Color color)
		{
			int index = IndexOf(color);
			return index >= 0 ? palette[index] : color;
		}

		/// <summary>The theme changed: the palette follows it.</summary>
		public void kjs(ThemeCode theme)
		{
			palette = PaletteOf(theme);
		}

		private static Color[] PaletteOf(ThemeCode theme)
		{
			return theme == ThemeCode.Dark ? DarkPalette : LightPalette;
		}

		private static int IndexOf(Color color)
		{
			for (int i = 0; i < LightPalette.Length; i++)
			{
				if (LightPalette[i].ToArgb() == color.ToArgb() || DarkPalette[i].ToArgb() == color.ToArgb())
					return i;
			}
			return -1;
		}
	}
}
