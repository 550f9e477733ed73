using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Bindings2;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using Screens;
using __n89015b33b2e58a39e4955efd;
using Application = System.Windows.Application;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Size = System.Windows.Size;
using ControlLayout;
using WpfThemes;
// The copyright link opens the copyrights form; the window is told of language and theme changes as the others are.
using AdvancedForm2 = App.ConnectionSetup.CopyRightsForm;
using LanguageUpdateHandler = Charting.ILocalizable;
using StyleUpdateHandler = Drawing.IThemeListener;

namespace com.TalnoNor.Trading.controls.screen
{
    [ScreenName("AboutSceen")]
    [Obfuscation(
        ApplyToMembers = true,
        Exclude = true)]
    public partial class AboutSceenWPF : Window, LanguageUpdateHandler, StyleUpdateHandler
    {
        private AboutSceenWPF(string caption)
        {
            InitializeComponent();
            // The window is its own DataContext, so bindings read the label properties set in
            // Localize.
            DataContext = this;
            Caption = caption;
            ThemeChanged();
            Localize();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move events arriving while the pointer leaves the window
            // during a fast drag.
            _processDragAnchorPoint = PointToScreen(e.GetPosition(this));
            _processDrag = true;
            this.CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_processDrag)
            {
                System.Windows.Point anchor = PointToScreen(e.GetPosition(this));
                // The shift uses screen coordinates, which stay fixed as the window moves. For
                // example, an anchor at (500, 300) and a pointer at (510, 295) move the window 10
                // right and 5 up, and the anchor is then reset.
                Left = Left + anchor.X - _processDragAnchorPoint.X;
                Top = Top + anchor.Y - _processDragAnchorPoint.Y;
                _processDragAnchorPoint = anchor;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!_processDrag) return;
            ReleaseMouseCapture();
            _processDrag = false;
            e.Handled = true;
        }

        public void ThemeChanged()
        {
            Theme uiStyle;
            uiStyle = AppContext2.Instance.ThemeColors;
            // Each call appends one more merged dictionary. In WPF, the later dictionaries win on
            // lookup, so the newest theme's colours apply.
            Resources.MergedDictionaries.Add(ThemeResources.GetCollectionColorFromTheme(uiStyle));
        }

        public void Localize()
        {
            FontFamily = AppContext2.Instance.GetFonts().MediaFontFamily;
            // The font is set first. When the panel body is hidden, the method returns before the
            // logo and labels are filled.
            if (Localizer.IsHidden("AboutScr.PanelBody"))
                return;

            LogoImage = ThemeResources.GetBitmapSource(AppContext2.Instance.ThemeColors.GetBitmap(
                "g_login.login_branding.png", false));

            string GetLabelText(string key, string value)
            {
                // In right-to-left languages the value comes first and the key is wrapped in
                // U+200F right-to-left marks, so the label reads in the right order.
                if (global::Charting.Localization2.IsRightToLeft())
                    return $"{value} \u200F{key}\u200F";
                return $"{key} {value}";
            }

            ProductVersion = GetLabelText(Charting.Localization2.Translate("AboutScr.ProductVersion"), Utils.GetVersionLabel());
            InstallerVersion = GetLabelText(Charting.Localization2.Translate(("AboutScr.Version")), UiHelper.GetApplicationVersion());
            ReleaseLab = GetLabelText(Charting.Localization2.Translate(("screen.about.dateBuild")), Utils.GetRuntimeExecuteFileEditingTime().ToShortDateString());
            Build = GetLabelText(Charting.Localization2.Translate(("AboutScr.Architecture")), UiHelper.Is64Bit ? "x64" : "x86");
            {
                Trademarks = "© 2017-2026 VeldeLix Global LTD.";
                // Visibility.Hidden keeps the element's layout space, so hiding a line does not
                // shift the rest.
                TrademarksVisibility = Localizer.IsHidden("screen.about.copyright")
                    ? Visibility.Hidden
                    : Visibility.Visible;
                Copyrights = Charting.Localization2.Translate("screen.about.copyrightLinkLabel");
                CopyrightsVisibility = Localizer.IsHidden("screen.about.copyrightLinkLabel")
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }
        }

        public static void ShowDialog(String appName)
        {
            // The translated caption is used as a format string, with appName filling its {0}
            // placeholder.
            var dlg = new AboutSceenWPF(String.Format(Charting.Localization2.Translate("AboutScr.About"), appName));
            dlg.ShowDialog();
        }

        private void AdvancedLink_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The form is shown modally, centred on its parent and on top, and disposed when
                // it closes. Any exception is shown in a message box that carries this window's
                // caption.
                using (var trustedSites = new AdvancedForm2
                {
                    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent,
                    TopMost = true
                })
                {
                    trustedSites.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, Caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // returns true.
            DialogResult = true;
        }
    }
}
