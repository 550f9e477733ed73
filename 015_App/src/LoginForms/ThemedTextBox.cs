/*
 * Themes a text box with the Input_Alternative palette. ThemeChanged recolours through UpdateColor
 * and sets the watermark colour, border pens and background brushes from ThemeManager.Current().
 * It refreshes the vertical scroll bar when one exists, then repaints. UpdateColor picks colours
 * by state and also hides the inner textBox in the disabled or error state.
 */
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace LoginForms
{
	internal class ThemedTextBox : AdvancedTextBox
	{
		public override void ThemeChanged()
		{
			UpdateColor();
			textBox.PlaceholderColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_WaterMark_Font_Color;
			BorderPen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderPen;
			BorderHoverPen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderHoverPen;
			BorderActivePen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderActivePen;
			BorderDisabledPen = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBorderDisabledPen;
			defaultBackgroundBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundBrush;
			hoverBackgroundBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundHoverBrush;
			activeBackgroundBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundActiveBrush;
			disabledBackgroundBrush = ThemeManager.Current().ActiveTheme.Brushes.InputAlternativeBackgroundDisabledBrush;
			if (verticalScrollBar != null)
			{
				verticalScrollBar.Refresh();
			}
			Refresh();
		}

		protected override void UpdateColor()
		{
			// While disbaleHover is set, nothing is changed, so colours and textBox visibility
			// keep their last values, even during ThemeChanged.
			if (disbaleHover)
			{
				return;
			}
			bool visible = true;
			Color backColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Color;
			Color foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Color;
			// A non-empty ErrorStateLabel is treated like disabled: the disabled colours apply and
			// the inner textBox is hidden, even when the box is enabled and focused.
			if (!Enabled || !string.IsNullOrEmpty(ErrorStateLabel))
			{
				backColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Disabled_Color;
				foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Disabled_Color;
				visible = false;
			}
			else if (focusIn && !HideFocuseBorder)
			{
				// This branch is reached only when the box is focused and HideFocuseBorder is
				// false. With that flag set, a focused box falls through to the hover or normal
				// colours.
				backColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Active_Color;
				foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Active_Color;
			}
			else if (mouseIn)
			{
				backColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_BackGround_Hover_Color;
				foreColor = ThemeManager.Current().ActiveTheme.Colors.Input_Alternative_ForeGround_Hover_Color;
			}
			textBox.BackColor = backColor;
			textBox.ForeColor = foreColor;
			textBox.Visible = visible;
			Panel result;
			// The scroll bar's panel, when present, gets the same back colour so it matches the
			// text area.
			if ((result = panelForFerticalScrollBar) != null)
			{
				result.BackColor = backColor;
			}
		}
	}
}
