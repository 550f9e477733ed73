/*
 * Collects the verification code: a password box sits between a caption and an error label at the
 * top, and an instruction text is docked at the bottom. Callers read the typed text through
 * PasswordText and subscribe to PasswordChanged, which hands handlers straight to the inner box,
 * so they fire on its own change events. ShowError fills the error label and switches the box into
 * its error state.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace GoogleAuth.Setup
{
    public class StepEnterControl : System.Windows.Forms.UserControl, IPasswordEntry, ILocalizable
    {
        #region Public

        public string PasswordText { get { return passwordBox.Text; } }

        public event EventHandler PasswordChanged
        {
            add
            {
                // Handlers are attached to passwordBox itself; remove must receive the same
                // delegate to detach it.
                this.passwordBox.PasswordChanged += value;
            }
            remove
            {
                this.passwordBox.PasswordChanged -= value;
            }
        }

        /// <summary>
        /// Отображает ошибку.
        /// </summary>
        /// <param name="error">Ошибка.</param>
        public void ShowError(string error)
        {
            // The message stays until another ShowError call replaces it; nothing here clears it
            // when the text changes.
            passwordBoxErrorLabel.Text = error;
            passwordBox.SetTextBoxState(AdvancedTextBoxState.Error, null, true);
        }

        public StepEnterControl()
        {
            InitializeComponent();

            Localize();
            ThemeChanged();
        }
        #endregion Public
        #region Internal

        public void Localize()
        {
            AppContext2 context = AppContext2.Instance;
            passwordBoxLabel.Font = context.GetFonts().GetHeaderFont();
            passwordBoxErrorLabel.Font = context.GetFonts().GetErrorFont();
            stepInstructionLabel.Font = context.GetFonts().GetHeaderFont();

            passwordBoxLabel.Text = Charting.Localization2.Translate("GoogleAuth.ConfigureVerificationScreen.Step.Enter.PB.Label");
            stepInstructionLabel.Text = Charting.Localization2.Translate("GoogleAuth.ConfigureVerificationScreen.Step.Enter.Text");
        }

        public void ThemeChanged()
        {
            // Only the error label color depends on the theme; fonts and texts are set in
            // Localize.
            passwordBoxErrorLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.Step_GoogleAuth_Enter_ErrorLabel_ForeColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top-docked controls added later are docked first, so the caption, added last, ends up
        /// highest, followed by the password box and then the error label. The box masks input with
        /// ● and allows showing it.
        /// </summary>
        void InitializeComponent()
        {
            topPanel = new AdvancedPanel();
            spacerPanel = new AdvancedPanel();
            textWithCodePanel = new AdvancedPanel();
            passwordBoxLabel = new AdvancedLabel();
            passwordBoxErrorLabel = new AdvancedLabel();
            passwordBox = new AdvancedPasswordBox();
            stepInstructionLabel = new AdvancedLabel();
            // 
            // topPanel
            // 
            topPanel.Dock = DockStyle.Top;
            topPanel.Name = "topPanel";
            topPanel.Padding = new Padding(14, 12, 14, 0);
            topPanel.Controls.Add(passwordBoxErrorLabel);
            topPanel.Controls.Add(passwordBox);
            topPanel.Controls.Add(passwordBoxLabel);
            // 
            // textWithCodePanel
            // 
            textWithCodePanel.Dock = DockStyle.Bottom;
            textWithCodePanel.Name = "textWithCodePanel";
            textWithCodePanel.Padding = new Padding(14, 0, 14, 20);
            textWithCodePanel.Height = 96;
            textWithCodePanel.Controls.Add(stepInstructionLabel);
            // 
            // passwordBoxLabel
            // 
            passwordBoxLabel.Dock = DockStyle.Top;
            passwordBoxLabel.Name = "passwordBoxLabel";
            passwordBoxLabel.Height = 30;
            passwordBoxLabel.TextAlign = ContentAlignment.MiddleLeft;
            passwordBoxLabel.Text = "Enter code";
            // 
            // passwordBoxErrorLabel
            //
            passwordBoxErrorLabel.Dock = DockStyle.Top;
            passwordBoxErrorLabel.Name = "passwordBoxErrorLabel";
            passwordBoxErrorLabel.TextAlign = ContentAlignment.TopLeft;
            // 
            // passwordBox
            //
            passwordBox.Dock = DockStyle.Top;
            passwordBox.Name = "passwordBox";
            passwordBox.MaxLength = 32767;
            passwordBox.Multiline = false;
            passwordBox.PasswordChar = '●';
            passwordBox.Height = 23;
            passwordBox.TabIndex = 0;
            passwordBox.WordWrap = true;
            passwordBox.ShowPasswordAllowed = true;
            // 
            // stepEnterInstructionLabel
            //
            stepInstructionLabel.Name = "stepEnterInstructionLabel";
            stepInstructionLabel.Dock = DockStyle.Fill;
            stepInstructionLabel.Text = "Copy the generated code from the Google Authenticator app and paste it into the field above";
            stepInstructionLabel.TextAlign = ContentAlignment.BottomLeft;
            // 
            // StepEnterControl
            // 
            this.components = new Container();
            this.Dock = DockStyle.Fill;
            this.Name = "StepEnterControl";
            this.Controls.Add(topPanel);
            this.Controls.Add(textWithCodePanel);
        }
        #endregion Internal

        /// <summary>
        /// Контейнер для всех компонентов.
        /// </summary>
        private Container components;

        private AdvancedPanel topPanel;
        private AdvancedPanel spacerPanel;
        private AdvancedPanel textWithCodePanel;
        private AdvancedLabel passwordBoxLabel;
        private AdvancedLabel passwordBoxErrorLabel;
        private AdvancedLabel stepInstructionLabel;
        private AdvancedPasswordBox passwordBox;
    }
}
