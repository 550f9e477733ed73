/*
 * Fills a combo box with eleven entries, "0" to "10", and draws each one as a themed symbol
 * bitmap. InitializeSymbolCombo sets the list style, hooks DrawSymbolItem and selects either the
 * given value or the first entry.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using App.Runtime;


namespace Controls
{
	public static class SymbolComboHelper
	{
		public const int ItemCount = 11;
		public static void InitializeSymbolCombo(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox cb, object selectedValue)
		{			
			cb.DropDownStyle = ComboBoxStyle.DropDownList;
			cb.DrawItem += DrawSymbolItem;
			cb.Items.Clear();
			for (var i = 0; i < ItemCount; i++)
			{
				cb.Items.Add(i.ToString()??"");
			}
			// An int or a string selects the entry with the same text; a value outside 0 to 10
			// matches no entry.
			if (selectedValue is int || selectedValue is string)
			{
				cb.SelectedItem = selectedValue.ToString();
			}
			else
			{
				cb.SelectedIndex = 0;
			}
		}

		public static void DrawSymbolItem(object sender, DrawItemEventArgs e)
		{			
			if (e.Index == -1 || !(sender is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox))
				return;

			var comboBox = sender as com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox;
			((com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)sender).DrawSelectItemBackground(e);				
				e.DrawFocusRectangle();
				
				if (e.Index >= 0)
				{
					var img = LoadSymbolBitmap(GetSymbolImageName(e.Index));
					if (img != null)
					{
						// The horizontal offset is half the difference between the whole combo's
						// width and the bitmap's own width; the image is drawn at 16x16 at the
						// item's top.
						var dx = (comboBox.Bounds.Width - img.Width) / 2;						
						e.Graphics.DrawImage(img, dx, e.Bounds.Top, 16, 16);
					}
				}
			
		}

		/// <summary>
		/// Turns a zero-based index into a 1-based, zero-padded name: 0 gives "001.png" and 9 gives
		/// "010.png".
		/// </summary>
		public static string GetSymbolImageName(int i)
		{
			var ret = (i+1).ToString();
			if (ret.Length == 1)
			{
				ret = "00" + ret;
			}else if (ret.Length == 2)
			{
				ret = "0" + ret;
			}
			return ret + ".png";
		}

		public static Bitmap LoadSymbolBitmap(string s)
		{
			// The name is looked up in the active theme under the "h_chart.symbols." prefix.
			return ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.symbols." + s, false);
		}
	}
}
