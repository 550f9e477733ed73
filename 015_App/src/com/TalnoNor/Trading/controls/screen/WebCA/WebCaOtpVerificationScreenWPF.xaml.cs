/*
 * A modal dialog asks for a one-time code sent by SMS or e-mail, checks each entry through a
 * supplied check function, and records the outcome in Result. ShowScreen moves itself onto the UI
 * thread, shows the dialog, and returns Result however the window was closed. A wrong code uses up
 * one attempt, and the window closes when attempts reach zero. A correct code marks success.
 * Cancel, the advanced button, or the expiry timer marks the result canceled. Localize must run
 * before InitializeLabels, because the label formats come from fields that Localize fills.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controls2;
using Core2;
using Resources;
using Theming;
using UiThreading;
using UiDispatch = Dispatching.UiDispatch;
using WebCaVerification;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System.Windows.Controls;
using System.Reflection;

namespace com.TalnoNor.Trading.controls.screen.WebCA
{
    [ScreenName("WebCaOtpVerificationScreenWPF")]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class WebCaOtpVerificationScreenWPF : Window, IThemeAware, ILocalizable, IDisposable
    {
        public static WebCaOtpVerificationResult ShowScreen(WebCaOtpVerificationInputParams webCaOtpVerificationInputParams)
        {
            if (UiDispatch.Instance() != null && UiDispatch.Instance().InvokeRequired())
            {
                // Off the UI thread, the call is re-run through the dispatcher and its Result is
                // passed back.
                return (WebCaOtpVerificationResult)UiDispatch.Instance().Invoke(new Func<WebCaOtpVerificationInputParams, WebCaOtpVerificationResult>(ShowScreen), new object[] { webCaOtpVerificationInputParams });
            }

            using (var webCaOtpVerificationScreen = new WebCaOtpVerificationScreenWPF(webCaOtpVerificationInputParams))
            {
                webCaOtpVerificationScreen.ShowDialog();
                // When attempts run out, this code leaves Result untouched, so it keeps its
                // earlier state.
                return webCaOtpVerificationScreen.Result;
            }
        }

        public void ThemeChanged()
        {
            Theme currentTheme = AppContext2.Current2().ThemeColors;
            Resources.MergedDictionaries.Add(ThemeResources.GetThemeDictionary(currentTheme));
        }

        public void Localize()
        {
            // Modes other than SMS and e-mail leave the caption empty.
            Caption.Text = _verificationMode switch
            {
                VerificationMode.Sms => Localizer.GetString("screen.WebCA.AdditionalVerificationScreen.Title.Sms"),
                VerificationMode.Email => Localizer.GetString("screen.WebCA.AdditionalVerificationScreen.Title.Email"),
                _ => string.Empty,
            };

            ControlStyler.ApplyFont(OkButton, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(OtpInputTextBox, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(CancelButton, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            OkButton.Content = Localizer.GetString("screen.WebCA.OkButton.Text");
            CancelButton.Content = Localizer.GetString("screen.WebCA.ExtendCaRequestScreen.CancelButton.Text");
            // These three format strings are used later by string.Format in the label and timer
            // methods.
            _remainingAttemptsLabexText = Localizer.GetString("screen.WebCA.AdditionalVerificationScreen.RemainingAttempts.Text");
            _expireInLabelText = Localizer.GetString("screen.WebCA.AdditionalVerificationScreen.ExpireIn.Text");
            _infoLabelText = Localizer.GetString("screen.WebCA.AdditionalVerificationScreen.Text");
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _processDragAnchorPoint = PointToScreen(e.GetPosition(this));
            _processDrag = true;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_processDrag)
            {
                Point point = PointToScreen(e.GetPosition(this));
                Left += point.X - _processDragAnchorPoint.X;
                Top += point.Y - _processDragAnchorPoint.Y;
                _processDragAnchorPoint = point;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_processDrag)
            {
                ReleaseMouseCapture();
                _processDrag = false;
                e.Handled = true;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The text box content goes to the check function as typed, without trimming.
            if (!_checkOtpFunc(OtpInputTextBox.Text))
            {
                // Example: with 3 attempts, three wrong codes count down 2, 1, 0, and the third
                // closes the window.
                _remainingAttempts--;
                if (_remainingAttempts == 0)
                {
                    Close();
                }
                // The label is refreshed even on the path that has just called Close.
                UpdateRemainingAttemptsLabelText();
            }
            else
            {
                Result.SetSuccessfull(success: true);
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel sets both flags, so callers can tell a user cancel apart from failed
            // attempts.
            Result.SetSuccessfull(success: false);
            Result.SetCanceled(true);
            Close();
        }

        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // The advanced button behaves exactly like Cancel.
            CancelButton_Click(null, null);
        }

        private void OtpInputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter submits through the same path as OK, so a wrong code also uses up an
                // attempt.
                OkButton_Click(null, null);
            }
        }

        private void InitializeLabels()
        {
            // The expiry label is filled right away after the timer starts, so it does not wait
            // for the first 10-second tick.
            UpdateRemainingAttemptsLabelText();
            // The contact fills the format's placeholder.
            InfoLabel.Text = string.Format(_infoLabelText, _verificationContact);
            StartTimer();
            UpdateExpireInLabelText();
        }

        private void UpdateRemainingAttemptsLabelText()
        {
            RemainingAttemptsLabel.Text = string.Format(_remainingAttemptsLabexText, _remainingAttempts);
        }

        private void StartTimer()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(10.0);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The whole remaining interval is compared, so the window closes only once the code
            // has expired. Expiry is only checked on ticks, so it can
            // be noticed up to ten seconds late.
            if ((_otpExpirationTime - DateTime.Now).TotalSeconds <= 0)
            {
                // Expiry is reported as canceled, the same flag that Cancel sets.
                Result.SetCanceled(true);
                Close();
            }
            UpdateExpireInLabelText();
        }

        private void UpdateExpireInLabelText()
        {
            // This shows the TimeSpan's Minutes part, truncated. For example, 4 minutes 50 seconds
            // shows 4, and 45 seconds shows 0.
            ExpireInLabel.Text = string.Format(_expireInLabelText, (_otpExpirationTime - DateTime.Now).Minutes);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag and releases nothing.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
