/*
 * Shows broker information in one modal WPF window, along with a theme logo and a localized
 * caption. Each semicolon-separated part of the branding rule text becomes a bold, centered label.
 * ShowScreen keeps the open window in a static field that OnClosed clears, so a call while the
 * window is open only focuses it. The button closes the dialog by setting DialogResult. The mouse
 * handlers move the window by the pointer's screen-space delta, keeping the last position as the
 * anchor.
 */
using Controls2;
using Core2;
using Resources;
using WPFControls;
using WpfThemes;
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
// The window is told of theme changes through ThemeChanged, as every theme listener.
using ITerminalThemeAware = Drawing.IThemeListener;

namespace com.TalnoNor.Trading.controls.screen
{
    /// <summary>
    /// Interaction logic for BrokerInfoScreenWPF.xaml
    /// </summary>
    [ScreenName("BrokerInfoScreen")]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class BrokerInfoScreenWPF : Window, ITerminalThemeAware, ILocalizable
    {
        /// <summary>
        /// The open window, or null; set by ShowScreen and cleared in OnClosed.
        /// </summary>
        private static BrokerInfoScreenWPF screen;
        private bool _processDrag;
        private Point _processDragAnchorPoint;

        public BrokerInfoScreenWPF()
        {
            InitializeComponent();
            // The labels are built before ThemeChanged and take their color from the theme current
            // at construction; later ThemeChanged calls do not recolor them.
            InitializeLabels();

            ThemeChanged();
            Localize();
        }

        public static void ShowScreen()
        {
            if (screen == null)
            {
                screen = new BrokerInfoScreenWPF();
                // ShowDialog blocks until the window closes, so the else branch is reached only by
                // a call made while the dialog is still open.
                screen.ShowDialog();
            }
            else
            {
                screen.Focus();
            }
        }

        public void ThemeChanged()
        {
            Theme themeManager = AppContext2.Instance.ThemeColors;
            this.Resources.MergedDictionaries.Add(ThemeResources.GetCollectionColorFromTheme(themeManager));
            LogoImage.Source = ThemeResources.GetBitmapSource(themeManager.GetBitmap("g_login.login_branding.png", false));
        }

        public void Localize()
        {
            Caption.Text = Charting.Localization2.Translate("screen.brokerinformation");
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _processDragAnchorPoint = this.PointToScreen(e.GetPosition(this));
            _processDrag = true;
            this.CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_processDrag == true)
            {
                var nextDragPoint = this.PointToScreen(e.GetPosition(this));
                this.Left = this.Left + nextDragPoint.X - _processDragAnchorPoint.X;
                this.Top = this.Top + nextDragPoint.Y - _processDragAnchorPoint.Y;
                _processDragAnchorPoint = nextDragPoint;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_processDrag == true)
            {
                this.ReleaseMouseCapture();
                _processDrag = false;
                e.Handled = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Cleared after the base handler runs, so the next ShowScreen call creates a new
            // window.
            screen = null;
        }

        private void InitializeLabels()
        {
            var brokerInfo = TradeHistory.BrandingManager.FindRuleText("BRANDING_BROKER_INFORMATION");
            // No labels are added when the rule text is null or empty.
            if (!string.IsNullOrEmpty(brokerInfo))
            {
                // Example: "Name;Street 1;Phone" gives three labels in that order; an empty part
                // between two adjacent semicolons is kept and becomes an empty label.
                var brokerInfoParts = brokerInfo.Split(';');

                var fontColor = ThemeResources.ToWpfColor(AppContext2.Instance.ThemeColors.Colors.BrokerInfoLabelForegroundColor);

                foreach (var brokerInfoPart in brokerInfoParts)
                {
                    var lavelcontrol = new AdvancedLabel
                    {
                        Text = brokerInfoPart,
                        Foreground = new SolidColorBrush(fontColor),
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontFamily = AppContext2.Instance.GetFonts().MediaFontFamily,
                        FontSize = 12,
                        FontWeight = System.Windows.FontWeights.Bold
                    };

                    this.LabelsPanel.Children.Add(lavelcontrol);
                }
            }
        }

        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown by ShowDialog closes it, which runs OnClosed
            // and clears screen.
            this.DialogResult = true;
        }
    }
}
