/*
 * A combo box that takes its look from the active theme's Input_Alternative palette. ThemeChanged
 * first recolours the inner text area through UpdateColor. It then reloads the four state brushes
 * and four border pens from ThemeManager.Current() and repaints. UpdateColor picks one background
 * and foreground pair by control state and applies it to comboTextBox.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace LoginForms
{
	internal class ThemedComboBox : AdvancedComboBox
	{
		public override void ThemeChanged()
		{
			UpdateColor();
			normalStateBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundBrush;
			hoverStateBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundHoverBrush;
			editingStateBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundActiveBrush;
			disabledStateBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundDisabledBrush;
			BorderPen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderPen;
			BorderHoverPen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderHoverPen;
			BorderActivePen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderActivePen;
			BorderDisabledPen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderDisabledPen;
			// Repainting comes after every brush and pen is assigned, so the redraw uses only the
			// new theme.
			Refresh();
		}

		public override void UpdateColor()
		{
			Color bColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Color;
			Color foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Color;
			// Precedence is disabled, then focused, then hovered, then normal. A disabled box
			// under the mouse still gets the disabled pair, and a focused, hovered box gets the
			// active pair.
			if (!Enabled)
			{
				bColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Disabled_Color;
				foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Disabled_Color;
			}
			else if (IsFocused)
			{
				bColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Active_Color;
				foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Active_Color;
			}
			else if (IsHovered)
			{
				bColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Hover_Color;
				foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Hover_Color;
			}
			comboTextBox.BackColor = bColor;
			comboTextBox.ForeColor = foreColor;
		}
	}
}
