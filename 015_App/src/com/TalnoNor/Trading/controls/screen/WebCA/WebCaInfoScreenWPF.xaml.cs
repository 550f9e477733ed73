/*
 * Shows a modal window listing the ID, name and validity dates of the certificate that the session
 * connection reports for a given connect list, and lets the user close it or delete that
 * certificate after a confirmation. The static screen field is set by ShowScreen and cleared in
 * OnClosed, so a call made while the dialog is open only focuses the existing window. The
 * constructor builds the labels before applying theme and localized texts. The three mouse
 * overrides share the drag flag and anchor point so that pressing and moving the left button
 * anywhere the event reaches the window moves it.
 */
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.element;
using Controls2;
using Resources;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using WPFControls;

namespace com.TalnoNor.Trading.controls.screen.WebCA
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ScreenName("WebCaInfoScreenWPF")]
    public partial class WebCaInfoScreenWPF : Window, IThemeChanged, ILocalization
    {
        /// <summary>
        /// Holds the open dialog; non-null only between ShowScreen creating it and OnClosed
        /// running.
        /// </summary>
        private static WebCaInfoScreenWPF screen;
        private bool _processDrag;
        /// <summary>
        /// Last pointer position in screen coordinates, updated after every move so each move is
        /// measured from the previous one.
        /// </summary>
        private Point _processDragAnchorPoint;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebCaInfoScreenWPF(Connection.ConnectList connectList)
        {
            // Must run first, because the named elements used below (OkButton, LabelsPanel,
            // Caption) are created here.
            InitializeComponent();

            InitializeLabels(connectList);
            OkButton.Focus();

            ThemeChanged();
            Localize();
        }

        public static void ShowScreen(Connection.ConnectList connectList)
        {
            if (screen == null)
            {
                screen = new WebCaInfoScreenWPF(connectList);
                // ShowDialog blocks until the window closes, and by then OnClosed has already
                // reset screen to null.
                screen.ShowDialog();
            }
            else
            {
                // Reached only when ShowScreen is called again while the dialog is still open, for
                // example from code running inside its modal loop.
                screen.Focus();
            }
        }

        /// <summary>
        /// <see cref="IThemeChanged"/>
        /// </summary>
        public void ThemeChanged()
        {
            Theme theme = Core2.AppContext2.Current2().ThemeColors;
            // Each call adds another merged dictionary, and for duplicate keys WPF uses the
            // dictionary added last.
            Resources.MergedDictionaries.Add(ThemeResources.Load(theme));
        }

        public void Localize()
        {
            // Set screen names 
            Caption.Text = Localizer.GetString("screen.WebCAInfo");
            ControlStyler.SetFont(OkButton, Core2.AppContext2.Current2().GetFont().getDefaultName(), 12.0, FontWeights.Bold);
            ControlStyler.SetFont(DeleteButton, Core2.AppContext2.Current2().GetFont().getDefaultName(), 12.0, FontWeights.Bold);
            OkButton.Content = Localizer.GetString("screen.WebCAInfo.OkButton.Text");
            DeleteButton.Content = Localizer.GetString("screen.WebCAInfo.DeleteButton.Text");
            
        }

        /// <summary>
        /// Move screen when MouseDown
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Screen coordinates are used so that moving the window does not shift the reference
            // point.
            _processDragAnchorPoint = PointToScreen(e.GetPosition(this));
            _processDrag = true;
            // Capturing keeps move events arriving even if a fast drag leaves the window's bounds.
            CaptureMouse();

            e.Handled = true;
        }

        /// <summary>
        /// Move screen when Mouse Moved
        /// </summary>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (_processDrag)
            {
                Point currentPoint = PointToScreen(e.GetPosition(this));
                // Example: anchor (100, 200) and pointer now at (110, 195) moves the window 10
                // right and 5 up, then the anchor becomes (110, 195).
                Left = Left + (currentPoint.X - _processDragAnchorPoint.X);
                Top = Top + (currentPoint.Y - _processDragAnchorPoint.Y);

                _processDragAnchorPoint = currentPoint;
            }
        }

        /// <summary>
        /// Stop screen to move when MouseUp
        /// </summary>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a button-up that ends a drag begun here is handled; any other is passed on.
            if (_processDrag)
            {
                ReleaseMouseCapture();
                _processDrag = false;
                e.Handled = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Cleared after the base call so the next ShowScreen creates a fresh dialog.
            screen = null;
        }

        /// <summary>
        /// Handles button click
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles button click
        /// </summary>
        private async void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var result = OrderEntry2.AdvancedMessageBox.ShowWithFocus(Localizer.GetString("screen.WebCAInfo.DeleteConfirmation.Text"),
                AppTitles.GetTitle(), System.Windows.Forms.MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.NONE, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
            // Only OK deletes; Cancel or dismissing the box just closes the window.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Awaited so a failure is caught below and its message shown to the user
                    // instead of being lost.
                    await Core2.AppContext.AppSession().GetConnection().DeleteCertAsync();
                }
                catch (Exception ex)
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(ex.Message,
                        AppTitles.GetTitle(), System.Windows.Forms.MessageBoxButtons.OK, AdvancedMessageBoxIcon.NONE, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
            }
            // Runs after cancel, success or failure alike.
            Close();
        }

        private void InitializeLabels(Connection.ConnectList connectList)
        {
            // Certificate dates are read as strings in the compact yyyyMMddHHmmss form and
            // reformatted below.
            CertificateInfo webCaItem = Core2.AppContext.AppSession().GetConnection().GetWebCaInfo(connectList);
            var labelTexts = new List<string>();
            labelTexts.Add(GetLabelText("screen.WebCAInfo.CertId.Text", webCaItem.GetCertID()));
            labelTexts.Add(GetLabelText("screen.WebCAInfo.CN.Text", webCaItem.GetCN()));
            labelTexts.Add(GetLabelText("screen.WebCAInfo.CertStartDay.Text", GetDateTimeFromString(webCaItem.GetCertStartDay())));
            labelTexts.Add(GetLabelText("screen.WebCAInfo.CertEndDay.Text", GetDateTimeFromString(webCaItem.GetCertEndday())));
            // The colour is resolved once; each label still gets its own brush.
            var foregroundColor = ThemeResources.GetColorFromString(Core2.AppContext2.Current2().ThemeColors.Colors.BrokerInfoLabelForegroundColor);
            foreach (var labelText in labelTexts)
            {
                AdvancedLabel advancedLabel = new AdvancedLabel()
                {
                    Text = labelText,
                    Foreground = new SolidColorBrush(foregroundColor),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    FontFamily = Core2.AppContext2.Current2().GetFont().getDefaultName(),
                    FontSize = 12.0,
                    FontWeight = FontWeights.Bold,
                };
                LabelsPanel.Children.Add(advancedLabel);
            }
        }

        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // With a window shown by ShowDialog, setting DialogResult also closes it.
            DialogResult = true;
        }

        public static string GetLabelText(string key, string value)
        {
            // Example: a key that localizes to "CN" with value "abc" gives "CN : abc".
            return Localizer.GetString(key) + " : " + value;
        }

        public static string GetDateTimeFromString(string value)
        {
            // Null or empty gives DateTime.MinValue, shown as "0001-01-01 00:00:00"; otherwise the
            // 14 digits must match the pattern exactly or ParseExact throws FormatException, and
            // the null provider means the current culture is used.
            return (!string.IsNullOrEmpty(value) ? DateTime.ParseExact(value, "yyyyMMddHHmmss", null) : DateTime.MinValue).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
