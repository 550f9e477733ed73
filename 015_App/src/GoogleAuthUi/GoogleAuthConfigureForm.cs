/*
 * A modal three-step wizard for setting up an authenticator app, with steps to download the app,
 * copy the secret or QR code, and enter a verification code. Show moves the call onto the UI
 * thread and runs the dialog, then returns the entered code on OK or null otherwise. Next and Back
 * change stepsControl.CurrentStep and toggle the buttons. ShowCurrentStep swaps the visible step
 * control and generates a secret the first time step 1 appears, and the authenticator's
 * secret-changed callback fills the copy step. Login checks the code and closes with OK only when
 * it verifies.
 */
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.NRefactory;
using System;
using System.Text;
using System.Collections.Generic;
using com.TalnoNor.Trading.controls.element.StepsControl;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading;

namespace GoogleAuthUi
{
    public partial class GoogleAuthConfigureForm : AdvancedForm, ILocalizable
    {
        
        /// <summary>
        /// Read after the dialog closes; gives an empty string when the enter-step control is null.
        /// </summary>
        public string VerificationCode => stepEnterControl?.PasswordText ?? string.Empty;

        
        public GoogleAuthConfigureForm(GoogleAuthContracts.ConfigureInput inputParams)
        {
            
            // Step indices 0 to 2 must match the cases in ShowCurrentStep, or that method throws.
            steps = new List<StepModels.ProgressStep>
            {
                new StepModels.ProgressStep(0, "GoogleAuth.ConfigureVerificationScreen.Step.Download"),
                new StepModels.ProgressStep(1, "GoogleAuth.ConfigureVerificationScreen.Step.Copy"),
                new StepModels.ProgressStep(2, "GoogleAuth.ConfigureVerificationScreen.Step.Enter"),
            };
            InitializeComponent();

            
            isDrawCaptionSeparator = true;

            
            authenticator = new GoogleAuthService.AuthenticatorSetup(Core2.AppContext.AppSession().AccountData.DCache, inputParams.GetUserName(), inputParams.GetToken());
            // The handler is registered before the first step is shown, so a secret generated at
            // step 1 reaches the copy control; Dispose unhooks it.
            authenticator.AddSecretChangedHandler(OnSecretChanged);
            
            Localize();
            ThemeChanged();

            stepsControl.SetSteps(steps);
            ShowCurrentStep();
        }

        
        private void OnSecretChanged()
        {
            stepCopyControl.SecretKey = authenticator.GetSecretKey();
        
            stepCopyControl.SetQrCodeImage(authenticator.GetQrCodeImage(), authenticator.GetQrCodeCaption());
        }
        
        
        /// <summary>
        /// Called from a worker thread, it blocks on Invoke until the modal dialog closes on the UI
        /// control.
        /// </summary>
        public static GoogleAuthContracts.ConfigureOutput Show(GoogleAuthContracts.ConfigureInput inputParams)
        {
            Control invoker = Bindings2.ComboBoxHelper.UiThreadControl != null ? Bindings2.ComboBoxHelper.UiThreadControl : Bindings2.ComboBoxHelper.MainControl;
            if (invoker.InvokeRequired)
                return (GoogleAuthContracts.ConfigureOutput)invoker.Invoke(new Func<GoogleAuthContracts.ConfigureInput, GoogleAuthContracts.ConfigureOutput>(ShowConfigureDialog), inputParams);
            return ShowConfigureDialog(inputParams);
        }
        
        private static GoogleAuthContracts.ConfigureOutput ShowConfigureDialog(GoogleAuthContracts.ConfigureInput inputParams)
        {
            
            // Disposing the form also unhooks the secret handler and disposes the step controls.
            using (GoogleAuthConfigureForm settingsForm = new GoogleAuthConfigureForm(inputParams))
            {
                if (settingsForm.ShowDialog() != DialogResult.OK)
                    return null;

                GoogleAuthContracts.ConfigureOutput resultOutputs = new GoogleAuthContracts.ConfigureOutput();
                resultOutputs.VerificationCode = settingsForm.VerificationCode;

                return resultOutputs;
            }
         
        }
        
        
        public void Localize()
        {
            Text = Resources.Localizer.GetString("GoogleAuth.ConfigureVerificationScreen.Title");
            buttonNext.Text = Resources.Localizer.GetString("StepButton.Next");
            buttonPrev.Text = Resources.Localizer.GetString("StepButton.Prev");
            loginButton.Text = Resources.Localizer.GetString("StepButton.Login");

            stepsControl?.Localize();
        }
        
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            
            Theme theme = Core2.AppContext2.Current2().ThemeColors;
            
            BackColor = theme.Colors.Window_BackgroundColor;
            
            stepsControl?.ThemeChanged();
            
            // Images.
            buttonNext.Image = (Image)theme.GetBitmap("google_auth.step_button.next.png", false);
            buttonPrev.Image = (Image)theme.GetBitmap("google_auth.step_button.prev.png", false);
            loginButton.Image = (Image)theme.GetBitmap("google_auth.step_button.checkmark.png", false);
        }
        
        /// <summary>
        /// Reaching the last index swaps Next for Login; with three steps that happens when moving
        /// from 1 to 2. Login stays disabled until the code text is non-blank.
        /// </summary>
        private void OnNextClick(object sender, EventArgs e)
        {
            stepsControl.CurrentStep++;
            if (stepsControl.CurrentStep == steps.Count - 1)
            {
                buttonNext.Visible = false;
                loginButton.Visible = true;
                ShowCurrentStep();
            }
            else
            {
                buttonPrev.Visible = true;
                ShowCurrentStep();
            }
        }
        
        /// <summary>
        /// Leaving the last step restores Next and hides Login, and reaching step 0 hides Back.
        /// </summary>
        private void OnPrevClick(object sender, EventArgs e)
        {
            stepsControl.CurrentStep--;
            if (stepsControl.CurrentStep == 0)
                buttonPrev.Visible = false;
            else
            {
                buttonNext.Visible = true;
                loginButton.Visible = false;
            }
            ShowCurrentStep();
        }
        
        private void OnLoginClick(object sender, EventArgs e)
        {
            
            // Setting DialogResult to OK closes the modal dialog; a failed check shows an error
            // and keeps the wizard open.
            if (authenticator.VerifyCode(stepEnterControl.PasswordText))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                string errorMessage = Resources.Localizer.GetString("GoogleAuth.ConfigureVerificationScreen.Step.Copy.Error");
                stepEnterControl.ShowError(errorMessage);
            }
        }
        private void OnPasswordChanged(object sender, EventArgs e)
        {
            loginButton.Enabled = !stepEnterControl.PasswordText.IsNullOrWhiteSpace();
        }
        
        private void ShowCurrentStep()
        {
            // Clearing only detaches the step controls and does not dispose them; Dispose releases
            // them explicitly.
            contentPanel.Controls.Clear();
            switch (stepsControl.CurrentStep)
            {
                case 0:
                    contentPanel.Controls.Add(stepDownloadControl);
                    break;
                case 1:
                    contentPanel.Controls.Add(stepCopyControl);
                    // Setup with new secret when moving to next page and with no secret.
                    if (stepCopyControl.SecretKey.IsNullOrWhiteSpace())
                        authenticator.GenerateSecret();
                    break;
                case 2:
                    contentPanel.Controls.Add(stepEnterControl);
                    break;
                default:
                    throw new InvalidOperationException("Invalid step index.");
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            // The handler is removed whether or not managed disposal is requested.
            if (authenticator != null)
                authenticator.RemoveSecretChangedHandler(OnSecretChanged);
            if (disposing && (components != null))
                components.Dispose();
            if (disposing)
            {
                stepDownloadControl.Dispose();
                stepCopyControl.Dispose();
                stepEnterControl.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Next and Login share one location and only one is visible at a time. All three step
        /// controls are added here, and the first ShowCurrentStep call replaces them with step 0
        /// alone.
        /// </summary>
        private void InitializeComponent()
        {
            mainPanel = new Controls2.ThemedPanel();
            contentPanel = new Controls2.ThemedPanel();
            stepProgressPanel = new Controls2.ThemedPanel();
            buttonsPanel = new Controls2.ThemedPanel();
            buttonNext = new ImageBesideTextButton();
            buttonPrev = new ImageBesideTextButton();
            loginButton = new ImageBesideTextButton();
            stepsControl = new StepControls.ProgressStepsControl();
            stepDownloadControl = new GoogleAuth.Setup.StepDownloadControl();
            stepCopyControl = new GoogleAuth.Setup.StepCopyControl();
            stepEnterControl = new GoogleAuth.Setup.StepEnterControl();

            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Name = "mainPanel";
            mainPanel.Controls.Add(stepProgressPanel);
            mainPanel.Controls.Add(contentPanel);
            mainPanel.Controls.Add(buttonsPanel);

            stepDownloadControl.Dock = DockStyle.Fill;
            stepDownloadControl.Name = "stepDownloadControl";

            stepCopyControl.Dock = DockStyle.Fill;
            stepCopyControl.Name = "stepCopyControl";

            stepEnterControl.Dock = DockStyle.Fill;
            stepEnterControl.Name = "stepEnterControl";
            stepEnterControl.PasswordChanged += OnPasswordChanged;

            contentPanel.Dock = DockStyle.Top;
            contentPanel.Name = "contentPanel";
            contentPanel.Height = 148;
            contentPanel.Controls.Add(stepDownloadControl);
            contentPanel.Controls.Add(stepCopyControl);
            contentPanel.Controls.Add(stepEnterControl);

            
            stepProgressPanel.Dock = DockStyle.Bottom;
            stepProgressPanel.Name = "stepProgressPanel";
            stepProgressPanel.Padding = new Padding(14, 0, 14, 0);
            stepProgressPanel.Height = 37;
            stepProgressPanel.Controls.Add(stepsControl);

            stepsControl.Dock = DockStyle.Fill;
            stepsControl.Name = "stepsControl";

            
            buttonsPanel.Dock = DockStyle.Bottom;
            buttonsPanel.Name = "buttonsPanel";
            buttonsPanel.Height = 46;
            buttonsPanel.Controls.Add(buttonNext);
            buttonsPanel.Controls.Add(buttonPrev);
            buttonsPanel.Controls.Add(loginButton);

            buttonNext.Name = "buttonNext";
            buttonNext.Size = new Size(100, 25);
            buttonNext.Location = new Point(218, 7);
            buttonNext.Text = "Next";
            buttonNext.Style = AdvancedButtonStyle.Standard;
            buttonNext.ImageAlign = ContentAlignment.MiddleRight;
            buttonNext.Click += OnNextClick;

            buttonPrev.Name = "buttonPrev";
            buttonPrev.Size = new Size(100, 25);
            buttonPrev.Location = new Point(114, 7);
            buttonPrev.Text = "Back";
            buttonPrev.Style = AdvancedButtonStyle.Standard;
            buttonPrev.ImageAlign = ContentAlignment.MiddleLeft;
            buttonPrev.Click += OnPrevClick;
            buttonPrev.Visible = false;

            loginButton.Name = "loginButton";
            loginButton.Size = new Size(100, 25);
            loginButton.Location = new Point(218, 7);
            loginButton.Text = "Log In";
            loginButton.Visible = false;
            loginButton.Enabled = false;
            loginButton.SpacingBetweenImageAndText = 5;
            loginButton.Style = AdvancedButtonStyle.Blue;
            loginButton.ImageAlign = ContentAlignment.MiddleRight;
            loginButton.Click += OnLoginClick;

            
            components = new System.ComponentModel.Container();
            ClientSize = new System.Drawing.Size(336, 258);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = "GoogleAuthConfigureVerificationScreen";
            Controls.Add(mainPanel);
        }
    }
}
