/*
 * Draws one fixed-width status-bar icon centred in its 24-pixel slot, with a tooltip taken from
 * localized text. LoadImages loads the theme bitmaps and RefreshLocalization loads the tooltip
 * strings. DrawContent reads _loginIcon and _licenseCorrectText, so both methods must have run
 * before the first draw; with a null image, img.Width throws.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using StatusBar = OrderEntry2.StatusBarControl;

namespace com.TalnoNor.Trading.controls.element
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class LicensePanelForStatusBar : NewStatusBarPanelBase
    {
        #region --Fields--
        Image _mammoth;
        Image _loginIcon;
        Image _loginIconRed;
        string _licenseNotSignedText;
        string _licenseCorrectText;
        string _licenseHasProblemsText;
        #endregion //Fields

        #region --Constructors--
        public LicensePanelForStatusBar(StatusBar parent) : base(parent)
        {
            // The width is fixed at 24 pixels, and DrawContent centres the icon within that span.
            ItemWidth = 24;
        }
        #endregion //Constructors

        #region --Methods--

        public override bool DrawContent(Graphics gr, int leftBorder, bool shouldUpdateLocation)
        {
            var img = _loginIcon;
            ToolTipText = _licenseCorrectText;

            // Centres the image in the slot that ends at leftBorder. For example, leftBorder 500,
            // ItemWidth 24 and a 16-pixel icon give x = 500 - 24 + 4 + 1 = 481, where the extra
            // pixel moves it one to the right.
            var x = leftBorder - ItemWidth + (ItemWidth - img.Width) / 2 + 1;
            // The vertical position is half the content height plus a fixed 4 pixels and does not
            // depend on the icon height.
            var y = StatusBar.ContentHeight / 2 + (3 + 1);
            gr.DrawImageUnscaled(img, x, y);

            // Returns true on every call; the deal-ticket panel returns true only when it actually
            // drew a message.
            return true;
        }

        public override void OnMouseClick(MouseEventArgs e = null)
        {
        }

        public override Cursor GetCursor()
        {
            return Cursors.Hand;
        }

        /// <summary>
        /// Loads icons for stateful info panel in status bar.
        /// </summary>
        public void LoadImages()
        {
            _mammoth = ThemeManager.GetInstance().ActiveTheme.GetBitmap("u_license_login.login_01.png", false);
            _loginIcon = ThemeManager.GetInstance().ActiveTheme.GetBitmap("u_license_login.login_02.png", false);
            _loginIconRed = ThemeManager.GetInstance().ActiveTheme.GetBitmap("u_license_login.login_03.png", false);
        }

        public override void RefreshLocalization()
        {
            // Each call reads all three tooltip strings again for the current language.
            _licenseNotSignedText = Charting.Localization2.Translate("screen.licensing.statusBarTooltips.unlogged");
            _licenseCorrectText = Charting.Localization2.Translate("screen.licensing.statusBarTooltips.logged");
            _licenseHasProblemsText = Charting.Localization2.Translate("screen.licensing.statusBarTooltips.hasProblems");
        }

        public override void Default()
        {
            // Runs the base reset first and then forces the panel visible, so a reset never leaves
            // it hidden.
            base.Default();
            IsVisible = true;
        }
        #endregion //Methods
    }
}
