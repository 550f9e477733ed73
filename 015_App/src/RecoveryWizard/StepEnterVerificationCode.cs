/*
 * Verification-code step of the recovery wizard: one text box with a label, plus a hint label that
 * starts hidden. Edits reach subscribers straight from the box's TextChanged. ShowHint reveals the
 * hint, and nothing here hides it again. ThemeChanged styles the hint even while it is hidden.
 */
using System;
using System.Windows.Forms;

using com.TalnoNor.Trading;
using Core2;
using Resources;
using ThemeFonts = Drawing.AppFonts;

namespace RecoveryWizard
{
    public partial class StepEnterVerificationCode : UserControl, ILocalized, IThemeable
    {
		#region Public. Properties

		public string VerificationCodeText
		{
			get
			{
				return this.verificationCodeTextBox.Text;
			}
		}

		/// <summary>
		/// Handlers are attached to the text box itself, so the sender they receive is the box, not
		/// this control.
		/// </summary>
		public event EventHandler VerificationCodeChanged
		{
			add
			{
				this.verificationCodeTextBox.TextChanged += value;
			}
			remove
			{
				this.verificationCodeTextBox.TextChanged -= value;
			}
		}

		#endregion





		#region Public. Methods

		/// <summary>
		/// Clears the entered code in the box as well as this control's own Text.
		/// </summary>
		public override void ResetText()
		{
			base.ResetText();
			this.verificationCodeTextBox.ResetText();
		}
		
		public StepEnterVerificationCode()
		{
			InitializeComponent();
			this.ThemeChanged();
			this.Localize();
		}

		public void ThemeChanged()
		{
			ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
			this.BackColor = colors.Window_BackgroundColor;
			this.verificationCodeLabel.CustomForeColor = colors.LabelForeColor;
			this.verificationCodeLabel.CustomShadowColor = colors.LabelShadowColor;
			this.hintLabel.CustomForeColor = colors.Step_RecoveryPass_EnterVerificationCode_Hint_ForeColor;
			ThemeFonts fonts = AppContext2.Instance.GetFonts();
			this.hintLabel.Font = fonts.SmallRegularText();
			this.verificationCodeLabel.Font = fonts.RegularBoldText();
		}

		public void Localize()
		{
			this.verificationCodeLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Key");
			this.hintLabel.Text = Charting.Localization2.Translate("screen.RecoveryPassForm.Step.EnterVerificationCode.Hint");
		}

		/// <summary>
		/// Only shows the label. Its text and styling come from Localize and ThemeChanged, which
		/// the constructor has already run.
		/// </summary>
		internal void ShowHint()
		{
			this.hintLabel.Visible = true;
		}
		#endregion
	}
}
