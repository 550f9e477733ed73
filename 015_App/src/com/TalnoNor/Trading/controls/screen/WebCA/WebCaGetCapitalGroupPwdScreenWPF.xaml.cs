/*
 * A modal dialog that shows a login and asks for a password, then returns the typed text.
 * ShowScreen moves itself onto the UI thread when needed, builds the window inside a using block,
 * and returns the password only when the dialog result is true. In every other case it returns an
 * empty string. The constructor applies the password-reveal policy, the theme and the localized
 * texts before filling in the login. Pressing the left mouse button anywhere and dragging moves
 * the window through mouse capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controls2;
using Core2;
using Resources;
using Theming;
using UiThreading;
using UiDispatch = Dispatching.UiDispatch;
using com.TalnoNor.Trading;
using System.Reflection;
using PasswordPolicy = Screens.PasswordSettings;

namespace com.TalnoNor.Trading.controls.screen.WebCA
{
    [ScreenName("WebCaGetCapitalGroupPwdScreenWPF")]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class WebCaGetCapitalGroupPwdScreenWPF : Window, IThemeAware, ILocalizable, IDisposable
    {
        public WebCaGetCapitalGroupPwdScreenWPF(string login)
        {
            // This must run first, because the lines after it use the named XAML elements it
            // creates.
            InitializeComponent();
            // Whether the password box offers a reveal toggle comes from the password policy.
            PasswordValuePasswordBox.ShowPasswordAllowed = PasswordPolicy.IsShowPasswordAllowed();
            ThemeChanged();
            Localize();
            LoginValueLabel.Text = login;
            ButtonOk.Focus();
        }

        public static string ShowScreen(string login)
        {
            // When called off the UI thread, the method calls itself again through the dispatcher
            // and returns that call's result to the caller.
            if (UiDispatch.Instance() != null && UiDispatch.Instance().InvokeRequired())
            {
                return (string)UiDispatch.Instance().Invoke(new Func<string, string>(ShowScreen), new object[] { login });
            }

            using (var webCaGetCapitalGroupPwdScreenWPF = new WebCaGetCapitalGroupPwdScreenWPF(login))
            {
                // Only OK sets DialogResult to true. Cancel, the advanced button or closing the
                // window give false or null and lead to an empty string, so the caller cannot tell
                // a cancel from an empty password.
                if (webCaGetCapitalGroupPwdScreenWPF.ShowDialog() == true)
                {
                    // The text is read after the dialog has closed but before the using block
                    // disposes the window.
                    return webCaGetCapitalGroupPwdScreenWPF.PasswordValuePasswordBox.Text;
                }
            }

            return string.Empty;
        }

        public void ThemeChanged()
        {
            Theme currentTheme = AppContext2.Current2().ThemeColors;
            // Each call appends another dictionary. WPF takes duplicate keys from the dictionary
            // added last, so the newest theme wins.
            Resources.MergedDictionaries.Add(ThemeResources.GetThemeDictionary(currentTheme));
        }

        public void Localize()
        {
            Caption.Text = Localizer.GetString("screen.WebCA.CapitalGroupPwdScreen.Caption");
            LoginLabel.Text = Localizer.GetString("screen.WebCA.CapitalGroupPwdScreen.LoginLabel");
            PasswordLabel.Text = Localizer.GetString("screen.WebCA.CapitalGroupPwdScreen.PasswordLabel");
            // All six controls get the session's font family at 12 points, bold.
            ControlStyler.ApplyFont(ButtonOk, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(ButtonCancel, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(PasswordLabel, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(PasswordValuePasswordBox, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(LoginLabel, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ControlStyler.ApplyFont(LoginValueLabel, AppContext2.Current2().GetFontSettings().GetFontFamily(), 12.0, FontWeights.Bold);
            ButtonOk.Content = Localizer.GetString("screen.WebCA.CapitalGroupPwdScreen.OkButton.Text");
            ButtonCancel.Content = Localizer.GetString("screen.WebCA.CapitalGroupPwdScreen.CancelButton.Text");
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The anchor is kept in screen coordinates so that moving the window does not shift
            // the reference point. Capturing the mouse keeps move events coming even when the
            // pointer leaves the window.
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
                // Example: with the anchor at (100,100) and the pointer at (110,95), Left grows by
                // 10 and Top shrinks by 5. The anchor then becomes (110,95), so each move applies
                // only the newest step.
                Left += point.X - _processDragAnchorPoint.X;
                Top += point.Y - _processDragAnchorPoint.Y;
                _processDragAnchorPoint = point;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_processDrag)
            {
                // Capture is released only for a drag that this window started.
                ReleaseMouseCapture();
                _processDrag = false;
                e.Handled = true;
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends ShowDialog with true, which makes ShowScreen return the
            // password.
            base.DialogResult = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
            Close();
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

        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it, so ShowScreen returns an empty
            // string.
            base.DialogResult = false;
        }
    }
}
