/*
 * Adds a toggle button for position sizing mode to the right side of a numeric combo control. The
 * constructor creates the button hidden and zero-sized, then applies theme images and the tooltip.
 * Whenever the button's visibility changes, UpdateControls sizes it and moves aisp so that aisp
 * starts just after the button. Checking the button can show an info message, then raises
 * PositionSizeModeCheckedChanged and disables aisp and aisq until it is unchecked. SetNumericValue
 * writes a value and, while the mode is on, colours the text when the value changed.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;

namespace OrderEntry2
{
	public class PositionSizeCalculator : NumericComboCtrl, IPasswordEntry
	{
		/// <summary>
		/// This field is static, so every instance shares it. It is passed by ref to
		/// AdvancedMessageBox.ShowLink, which can change it for all later checks.
		/// </summary>
		internal static bool positionSizeInfoShown = true;

		private AdvancedButton positionSizeCalculatorButton;

		/// <summary>
		/// Each read asks the trade manager again, so the result is never cached.
		/// </summary>
		public static bool PositionSizingAllowed
		{
			get
			{
				return global::TradeHistory.TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITION_SIZING", null);
			}
		}
		
		public bool PositionSizeButtonVisible
		{
			get
			{
				return positionSizeCalculatorButton.Visible;
			}

			set
			{
				positionSizeCalculatorButton.Visible = value;
			}
		}

		public bool PositionSizeButtonEnabled
		{
			get
			{
				return positionSizeCalculatorButton.Enabled;
			}

			set
			{
				// SetEnabilityByIsAllowed runs only on a real change, with the translated
				// stop-loss-not-allowed text passed along.
				if (positionSizeCalculatorButton.Enabled != value)
				{
					positionSizeCalculatorButton.SetEnabilityByIsAllowed(value, Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.SLNotAllowed"));
				}
			}
		}

		public bool PositionSizeButtonChecked
		{
			get
			{
				return positionSizeCalculatorButton.Checked;
			}

			set
			{
				positionSizeCalculatorButton.Checked = value;
				positionSizeCalculatorButton.PerformClick();
			}
		}

		public event EventHandler PositionSizeModeCheckedChanged;

		public PositionSizeCalculator()
			: base()
		{
			InitializeButton();

			// Both calls follow InitializeButton because each one does nothing while the button is
			// still null.
			ThemeChanged();
			Localize();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// The null check lets this method run safely before InitializeButton has created the
			// button.
			if (positionSizeCalculatorButton != null)
			{
				Theme currentTheme = AppContext2.Instance.ThemeColors;
				Bitmap bmp = currentTheme.GetBitmap("components.numeric.position_size_calculator.png", false);
				Bitmap bitmap = currentTheme.GetBitmap("components.numeric.position_size_calculator_hovered.png", false);
				Bitmap bitmap2 = currentTheme.GetBitmap("components.numeric.position_size_calculator_disabled.png", false);
				AdvancedControls.ButtonStyleMap advancedButtonStyle = AdvancedControls.ButtonStyleMap.Get(AdvancedButtonStyle.NumericButton);
				// Checked images use the hovered bitmap in the second and third slots, while
				// unchecked images repeat the plain bitmap. The disabled bitmap comes last in
				// both.
				advancedButtonStyle.SetCheckedImages(bmp, bitmap, bitmap, bitmap2);
				advancedButtonStyle.SetUncheckedImages(bmp, bmp, bmp, bitmap2);
				ThemeColors colors = currentTheme.Colors;
				advancedButtonStyle.SetCheckedBackgroundColors(colors.PositionSizeCalculator_BackgroundCheckedColor, colors.PositionSizeCalculator_BackgroundCheckedHoverColor, colors.Button_NumericButton_BackgroundCheckedPressedColor, colors.Button_NumericButton_BackgroundCheckedDisabledColor);
				positionSizeCalculatorButton.ApplyStyles(advancedButtonStyle);
			}
		}

		public void Localize()
		{
			if (positionSizeCalculatorButton != null)
			{
				positionSizeCalculatorButton.Tooltip = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.Button.Tooltip");
			}
		}

		private void InitializeButton()
		{
			positionSizeCalculatorButton = new AdvancedButton();
			this.SuspendLayout();
			positionSizeCalculatorButton.ImageAlign = ContentAlignment.MiddleCenter;
			positionSizeCalculatorButton.Location = new Point(0, 0);
			positionSizeCalculatorButton.Name = "positionSizeCalculatorButton";
			positionSizeCalculatorButton.Size = new Size(0, 0);
			positionSizeCalculatorButton.TabIndex = 0;
			positionSizeCalculatorButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			// The button starts hidden at size 0×0, and UpdateControls gives it a real size once
			// it is shown.
			positionSizeCalculatorButton.Visible = false;
			positionSizeCalculatorButton.AutoCheckOnClick = true;
			positionSizeCalculatorButton.VisibleChanged += PositionSizeCalculatorButton_VisibleChanged;
			positionSizeCalculatorButton.CheckedChanged += PositionSizeCalculatorButton_CheckedChanged;
			base.Controls.Add(positionSizeCalculatorButton);
			this.ResumeLayout(false);
		}

		protected override void Numeric_StateChanged(object sender, EventArgs e)
		{
			base.Numeric_StateChanged(sender, e);
			UpdateButtonBorder(positionSizeCalculatorButton);
		}

		protected override void UpdateControls()
		{
			base.UpdateControls();
			if (positionSizeCalculatorButton == null)
			{
				return;
			}
			int x;
			// For example, with the button at Left 0 and visible, it becomes 25 wide, so Right is
			// 25 and x is 23. aisp then starts 2 pixels inside the button, and its width runs to 2
			// pixels past aisq.Left. When hidden, x equals Right, which is 0 here.
			if (positionSizeCalculatorButton.Visible)
			{
				positionSizeCalculatorButton.Size = new Size(25, 25);
				x = positionSizeCalculatorButton.Right - 2;
			}
			else
			{
				positionSizeCalculatorButton.Size = new Size(0, 0);
				x = positionSizeCalculatorButton.Right;
			}
			aisp.Location = new Point(x, aisp.Location.Y);
			aisp.Width = aisq.Left + 2 - aisp.Location.X;
		}

		private void PositionSizeCalculatorButton_VisibleChanged(object sender, EventArgs e)
		{
			// Layout is suspended so the resize and move apply together. ResumeLayout(true) then
			// runs the pending layout.
			base.SuspendLayout();
			UpdateControls();
			base.ResumeLayout(true);
		}

		private void PositionSizeCalculatorButton_CheckedChanged(object sender, EventArgs e)
		{
			// The info message appears only when the button is being checked and the shared flag
			// is still set. ResetState runs before the message is shown.
			if (positionSizeCalculatorButton.Checked && positionSizeInfoShown)
			{
				positionSizeCalculatorButton.ResetState();
				string link = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.Info.Link");
				string text = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.Info.LinkText");
				string message = Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator.Info");
				AdvancedMessageBox.ShowLink(new MessageLink(link, text, string.Format(message, text)), Charting.Localization2.Translate("panel.OrderEntry.PositionSizeCalculator"), MessageBoxButtons.OK, ref positionSizeInfoShown, AdvancedMessageBoxIcon.Information, FindForm(), false);
			}
			this.PositionSizeModeCheckedChanged?.Invoke(sender, e);
			// aisp and aisq are disabled while the mode is on and enabled again when it is turned
			// off.
			aisp.Enabled = (aisq.Enabled = !positionSizeCalculatorButton.Checked);
		}

		public void SetNumericValue(decimal value)
		{
			// The old value is read before the new one is written so the two can be compared.
			decimal d = aiso.ForceGetValue();
			aiso.ForceSetValue(value);
			// The colour changes only in position sizing mode. Otherwise CustomDisabledForeColor
			// keeps whatever it had.
			if (PositionSizeButtonChecked)
			{
				if (d != value)
				{
					aiso.CustomDisabledForeColor = AppContext2.Instance.ThemeColors.Colors.QuickTree_Node_SearchMatchForegroundColor;
				}
				else
				{
					// Color.Empty clears the highlight when the value did not change.
					aiso.CustomDisabledForeColor = Color.Empty;
				}
			}
		}
	}
}
