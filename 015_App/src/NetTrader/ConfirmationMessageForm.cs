/*
 * Shows a warning dialog with a red line, a message and a list of label/value rows, plus an OK
 * button and a "show next time" checkbox. The constructor measures the message to size the form,
 * and OnPaint lays out its content. Both use the same 20-pixel row step and the messageHeight
 * value. The form registers for theme changes on creation and unregisters when OK is pressed and
 * when it closes. Pressing OK saves the checkbox back to Utils.ShowMessageNextTime.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using TradeLogic;
using TradeControlsBase;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;
using AppSettings;
namespace NetTrader
{
	[ControlName("AdvancedInfoPlusMessageForm")]
	public partial class ConfirmationMessageForm : AdvancedForm, IThemeChangeListener
	{
		public ConfirmationMessageForm(List<string[]> fields, string redText, string message, string caption)
			: base(false)
		{
			this.redText = "";
			messageText = "";
			fieldRows = new List<string[]>();
			InitializeComponent();
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.DrawThemeFooter = true;
			Text = caption;
			fieldRows = fields;
			this.redText = redText;
			messageText = message;
			messageWidth = 400;
			using (Graphics graphics = CreateGraphics())
			{
				// The message is wrapped at 400 pixels and padded by 15, so OnPaint's text
				// rectangles fit the measured text.
				messageHeight = (int)graphics.MeasureString(message, Font, messageWidth).Height + 15;
			}
			// For example, two field rows and a measured message of 30 pixels give messageHeight
			// 45 and a height of 45 + 40 + 45 + 82 = 212. fields must not be null.
			base.Height = 45 + fields.Count * 20 + messageHeight + 82;
			showNextTimeCheckBox.Checked = Utils.ShowMessageNextTime;
			// When the setting is false, the checkbox is hidden, so this form cannot turn the
			// message back on.
			showNextTimeCheckBox.Visible = Utils.ShowMessageNextTime;
			ThemeManager.Current2().AddThemeChangedHandler(ThemeChanged);
			ThemeChanged();
			LocalizeTexts();
		}

		private void LocalizeTexts()
		{
			showNextTimeCheckBox.Text = Localizer.GetString("general.messageBox.showNextTime");
		}

		protected override void OnClosed(EventArgs e)
		{
			ThemeManager.Current2().RemoveThemeChangedHandler(ThemeChanged);
			base.OnClosed(e);
		}

		public void ThemeChanged()
		{
			BackColor = ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			ThemeManager.Current2().RemoveThemeChangedHandler(ThemeChanged);
			Utils.ShowMessageNextTime = showNextTimeCheckBox.Checked;
			Close();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The 32-pixel icon is centred vertically on the message area, which starts at y 38.
			e.Graphics.DrawImageUnscaled((Image)ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false), 20, 38 + (messageHeight - 32) / 2);
			int num = 18;
			num += 20;
			Brush foreColor = ThemeManager.Current2().ThemePalette.LabelForeColorBrush;
			Brush shadowColor = ThemeManager.Current2().ThemePalette.LabelShadowColorBrush;
			// In the light palette, the message uses the content brushes instead of the label
			// brushes.
			if (ThemeManager.Current2().ThemePalette.Name == "light")
			{
				foreColor = ThemeManager.Current2().ThemePalette.ContentColorBrush;
				shadowColor = ThemeManager.Current2().ThemePalette.ContentShadowColorBrush;
			}
			ThemeManager.DrawString(redText, Font, e.Graphics, ThemeManager.Current2().ThemePalette.TableValueDownForeColorBrush, null, new Rectangle(70, num, messageWidth, messageHeight), null, TextAlignment.Left);
			// The message starts 15 pixels below the red line, at y 53.
			ThemeManager.DrawString(messageText, Font, e.Graphics, foreColor, shadowColor, new Rectangle(70, num + 15, messageWidth, messageHeight), null, TextAlignment.Left);
			num += messageHeight + 15;
			num += 2;
			// This draws a two-pixel separator: a top line and a bottom line one pixel apart, just
			// below the message area.
			e.Graphics.DrawLine(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColorPen, 2, num, base.Width - 3, num);
			e.Graphics.DrawLine(ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColorPen, 2, num + 1, base.Width - 3, num + 1);
			num += 2;
			// The background band is 27 pixels taller than the rows, leaving margins above and
			// below the field list.
			e.Graphics.FillRectangle(ThemeManager.Current2().ThemePalette.Window_BackgroundColorBrush, new Rectangle(2, num, base.Width - 3, fieldRows.Count * 20 + 27));
			num += 17;
			// Each entry needs at least two strings: the label is drawn at x 70 and the value at x
			// 267.
			foreach (string[] strings in fieldRows)
			{
				ThemeManager.DrawString(strings[0], Font, e.Graphics, ThemeManager.Current2().ThemePalette.LabelForeColorBrush, ThemeManager.Current2().ThemePalette.LabelShadowColorBrush, 70f, num, null, TextAlignment.Left);
				ThemeManager.DrawString(strings[1], Font, e.Graphics, ThemeManager.Current2().ThemePalette.ContentColorBrush, ThemeManager.Current2().ThemePalette.ContentShadowColorBrush, 267f, num, null, TextAlignment.Left);
				num += 20;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			okButton = new AdvancedButton();
			showNextTimeCheckBox = new AdvancedCheckBox();
			((ISupportInitialize)okButton).BeginInit();
			SuspendLayout();
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			okButton.Checked = false;
			okButton.Cursor = Cursors.Default;
			okButton.DialogResult = DialogResult.OK;
			okButton.Image = null;
			okButton.ImageAlign = ContentAlignment.MiddleLeft;
			okButton.LinkArea = new LinkArea(0, 0);
			okButton.Location = new Point(371, 230);
			okButton.MinimumDropDownSize = new Size(0, 0);
			okButton.Name = "okButton";
			okButton.Size = new Size(98, 25);
			okButton.TabIndex = 0;
			okButton.AdvancedButtonStyle = AdvancedButtonStyle.Primary;
			okButton.Text = "OK";
			okButton.Tooltip = null;
			okButton.Click += OkButton_Click;
			showNextTimeCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			showNextTimeCheckBox.Location = new Point(13, 233);
			showNextTimeCheckBox.Name = "showNextTimeCheckBox";
			showNextTimeCheckBox.Size = new Size(140, 17);
			showNextTimeCheckBox.TabIndex = 3;
			showNextTimeCheckBox.Text = "Show next time";
			AutoScaleMode = AutoScaleMode.None;
			base.ClientSize = new Size(480, 264);
			Controls.Add(showNextTimeCheckBox);
			Controls.Add(okButton);
			base.Name = "AdvancedInfoPlusMessageForm";
			Text = "AdvancedInfoPlusMessageForm";
			((ISupportInitialize)okButton).EndInit();
			ResumeLayout(false);
		}
	}
}
