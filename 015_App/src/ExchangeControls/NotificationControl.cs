/*
 * Shows one broker message at a time: ShowMessage stores it, builds a centred column of buttons
 * from its FwQB list, sets the title from EwQB and loads its body into a WebView2, while
 * ClearMessage goes back to a prompt panel. The ShowSelectPrompt setter switches which of the
 * prompt, title and browser are visible. The body loads asynchronously, so LoadHtmlAsync checks
 * whether the stored message has changed before it alters visibility. A button click opens the
 * button's URL, then builds a response from the current message and the button and passes it to
 * DCache on a worker thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Connection;
using Controls2;
using Core2;
using dh;
using Instruments2;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Resources;
using Screens;

namespace ExchangeControls
{
    using WebView2 = Microsoft.Web.WebView2.WinForms.WebView2;
    public class NotificationControl : UserControl, IThemeable, ILocalizable
    {
        /// <summary>
        /// Null after ClearMessage. LoadHtmlAsync compares this reference before and after its
        /// awaits to find out whether another message has replaced the one it was loading.
        /// </summary>
        private BrokerMessageInfo currentMessage;
        private bool showSelectPrompt;
        private IContainer components = null;
        private __n6837ac807bbada3d996f00c6 webBrowserPanel;
        private __n6837ac807bbada3d996f00c6 buttonsPanel;
        private __n6837ac807bbada3d996f00c6 titlePanel;
        private AdvancedPictureBoxWithText selectMessagePanel;
        private WebView2 webBrowser;
        private AdvancedLabel titleLabel;

        /// <summary>
        /// Setting this changes the visibility of three controls together: the prompt is visible
        /// exactly when the title panel and browser are hidden.
        /// </summary>
        public bool ShowSelectPrompt
        {
            get => showSelectPrompt;
            set
            {
                showSelectPrompt = value;
                titlePanel.Visible = !showSelectPrompt;
                selectMessagePanel.Visible = showSelectPrompt;
                webBrowser.Visible = !showSelectPrompt;
            }
        }

        public NotificationControl()
        {
            InitializeComponent();

            // CoreWebView2 does not exist until initialization completes, so the
            // NewWindowRequested handler is attached from this event rather than here.
            webBrowser.CoreWebView2InitializationCompleted += OnWebViewInitializationCompleted;
            ShowSelectPrompt = true;
        }


        private void OnWebViewInitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webBrowser.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
        }

        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // The link goes to BrowserPanel.OpenUrl, and setting Handled keeps WebView2 from
            // opening its own popup window.
            BrowserPanel.OpenUrl(e.Uri, true);
            e.Handled = true;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            foreach (AdvancedButton button in buttonsPanel.Controls.OfType<AdvancedButton>())
            {
                // Buttons use absolute positions, so each resize centres them again horizontally;
                // with Width 500 and a 340-wide button, X = 250 - 170 = 80. Y stays the same.
                button.Location = new Point(Width / 2 - (button.Width / 2), button.Location.Y);
            }
            // The title wraps to the control's width, so its height must be measured again.
            UpdateTitleHeight();
        }

        public void ShowMessage(BrokerMessageInfo messageInfo)
        {
            currentMessage = messageInfo;
            // The old buttons go first, because CreateButtons only appends.
            ClearButtons();
            CreateButtons();
            UpdateContent();
            ShowSelectPrompt = false;
        }

        public void ClearMessage()
        {
            // With the message set to null, UpdateContent reads an empty title and body and hides
            // both the title panel and the browser.
            ShowSelectPrompt = true;
            currentMessage = null;
            ClearButtons();
            UpdateContent();
        }

        private void ClearButtons()
        {
            // ToList takes a snapshot, because disposing a button removes it from Controls while
            // the loop is still running; unsubscribing first stops stale clicks.
            foreach (AdvancedButton button in buttonsPanel.Controls.OfType<AdvancedButton>().ToList())
            {
                button.Click -= OnButtonClick;
                button.Dispose();
            }
            buttonsPanel.Controls.Clear();
        }

        private void CreateButtons()
        {
            // Needs a non-null currentMessage. An empty list hides the panel and leaves its height
            // as it was.
            if (currentMessage.FwQB.Count == 0)
            {
                buttonsPanel.Visible = false;
                return;
            }
            // 9 is the gap between buttons and 17 the top offset; two 25-high buttons sit at Y 17
            // and 51, and the panel height becomes 17 + 2 × 34 + 7 = 92.
            int num = 9;
            int num2 = 17;
            foreach (BrokerButtonInfo item in currentMessage.FwQB)
            {
                AdvancedButton advancedButton = new AdvancedButton();
                advancedButton.Size = new Size(340, 25);
                advancedButton.Location = new Point(Width / 2 - (advancedButton.Width / 2), num2);
                advancedButton.Text = item.jQAB().tbz();
                advancedButton.Tooltip = item.__n1f8e5755b3822a1d8475f6b0().tbz();
                // OnButtonClick gets the BrokerButtonInfo back through the sender's Tag.
                advancedButton.Tag = item;
                advancedButton.Margin = new Padding(0);
                advancedButton.Click += OnButtonClick;
                buttonsPanel.Controls.Add(advancedButton);
                num2 += advancedButton.Height + num;
            }

            num2 += 7;
            buttonsPanel.Visible = true;
            buttonsPanel.Height = num2;
        }

        private void UpdateContent()
        {
            // The null-conditional reads let ClearMessage call this with no message.
            string eWQB = currentMessage?.EwQB;
            titlePanel.Visible = !string.IsNullOrEmpty(eWQB);
            if (!string.IsNullOrEmpty(eWQB))
            {
                titleLabel.Text = eWQB;
            }

            string text = currentMessage?.__n7b5240a600ea3986044107b7;
            if (!string.IsNullOrEmpty(text))
            {
                string text2 = Utils.__n47b3e5efc9482a395eb4b829(text);
                // When DwQB is set, the encoded angle brackets that result from the Utils call are
                // turned back into literal < and >.
                if (currentMessage.DwQB != null)
                {
                    text2 = text2.Replace("&lt;", "<").Replace("&gt;", ">");
                }

                // Html-typed bodies load unchanged and then go through the ansl step; any other
                // type is first passed to tby with the current font name and 12px.
                bool flag = currentMessage.EgQB == __n91b1ae632f1d7cfa6b0f5729.__n71ec5ae4cd6c322ef3dd88d6.Html;
                string html = (flag ? text2 : text2.tby(AppContext2.Current2().__nfaa755ef422f60b294179d41().__nf3f2352c7628ad287de0eb61()
                    .Name, "12px"));
                // This is not awaited, so ShowMessage can go on and set ShowSelectPrompt before
                // loading finishes.
                LoadHtmlAsync(html, flag);
            }
            else
            {
                webBrowser.Visible = false;
            }
        }

        private async Task LoadHtmlAsync(string html, bool isResetDefaultStyle)
        {
            // If currentMessage differs after the awaits, a later ShowMessage or ClearMessage owns
            // the browser's visibility, so this call leaves it alone.
            BrokerMessageInfo message = currentMessage;
            try
            {
                await webBrowser.ansh(html);
                if (isResetDefaultStyle)
                {
                    await webBrowser.ansl();
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and not rethrown, because nobody observes the returned
                // task.
                Utils.LogException(ex);
                if (currentMessage == message)
                {
                    webBrowser.Visible = false;
                }
                return;
            }
            if (currentMessage != message)
            {
                return;
            }
            webBrowser.Visible = !string.IsNullOrEmpty(html);
        }

        private void UpdateTitleHeight()
        {
            if (string.IsNullOrEmpty(titleLabel.Text))
            {
                titlePanel.Height = 0;
                return;
            }
            using Graphics graphics = titleLabel.CreateGraphics();
            // The text is measured wrapped to the label's width, plus 8 pixels, with the
            // designer's 31 as a minimum; a single 16-pixel line gives 24, so 31 is used.
            int val = graphics.MeasureString(titleLabel.Text, titleLabel.Font, titleLabel.Width).ToSize().Height + 8;
            titlePanel.Height = Math.Max(val, 31);
        }

        /// <summary>
        /// This is an async void event handler, so an exception here is not caught by the caller.
        /// The DCache call runs on a thread-pool thread so the UI thread stays free.
        /// </summary>
        private async void OnButtonClick(object sender, EventArgs e)
        {
            BrokerButtonInfo buttonInfo = (sender as AdvancedButton).Tag as BrokerButtonInfo;
            BrowserPanel.OpenUrl(buttonInfo.__nc3c55c6ffc1498f39cd3700e());
            __n9b155874ecca03728f5e262d brokerResponceCaseMessage = new __n9b155874ecca03728f5e262d();
            brokerResponceCaseMessage.__nfcd3e3825f754d79fde2c2be(currentMessage.__n063c85cf3c34f30261066812);
            brokerResponceCaseMessage.__n8edc3fa2289d22a28128f025(ResponseType.__nf8b95799da5c099bc0b180fd);
            brokerResponceCaseMessage.__n156fb6723cff99536ee90c4f(buttonInfo.__n61e3decca4f732cda5aba536());
            ((IBrokerResponseCase)brokerResponceCaseMessage).__nd07c49e7a234571ec19bfb32().Add(currentMessage.EAQB);
            await Task.Run(delegate
            {
                // When DCache is null the call is skipped, but the report below still runs.
                Core2.AppContext.AppSession().__n0f6c5a40f4c74c9c260175d2.DCache?.__n8cbe0d8a635fd93d84e78380(brokerResponceCaseMessage);
            });
            // A result is reported only while this Utils flag is true; the response's boolean
            // chooses between "OK" and its other text.
            if (Utils.__nb73e5ba02c13473a929aafec)
            {
                Utils.__n944d55e0c60248ead0057754("BrokerMessageScreen", ((IBrokerResponseCase)brokerResponceCaseMessage).__n7a594db07c72151fd93b0730() ? "OK" : ((IBrokerResponseCase)brokerResponceCaseMessage).__n9ee64e21eb28a151398d9e56(), EventKind.Info);
            }
        }

        /// <summary>
        /// Any change to the title text, including one from UpdateContent, resizes the title panel.
        /// </summary>
        private void OnTitleTextChanged(object sender, EventArgs e)
        {
            UpdateTitleHeight();
        }

        public void ThemeChanged()
        {
            Theme theme = AppContext2.Current2().__nad44f279040a831499b25bdf;
            selectMessagePanel.Image = theme.GetBitmap("common_icons.notification.png");
            com.TalnoNor.Trading.ThemeColors colors = theme.Colors;
            BackColor = colors.ContentBackGroundColor;
            selectMessagePanel.ForeColor = colors.NotificationPanel_NoData_ForegroundColor;
            titlePanel.BackColor = colors.ContentBackGroundColor;
            // The browser's default background is given the control's background colour.
            webBrowser.DefaultBackgroundColor = colors.ContentBackGroundColor;
            titleLabel.CustomForeColor = colors.NotificationCard_Title_ForegroundColor;
        }

        public void Localize()
        {
            selectMessagePanel.Font = AppContext2.Current2().__nfaa755ef422f60b294179d41().__n96d125b3837960c7ec6897b7();
            titleLabel.Font = AppContext2.Current2().__nfaa755ef422f60b294179d41().__nc9dc77b92ac9273dc29dcf0d();
            // Fonts come from the current context, so Localize needs to run again after they
            // change.
            selectMessagePanel.Text = Localizer.GetString("panel.Notifications.SelectMessage");
        }

        protected override void Dispose(bool disposing)
        {
            // Only components is disposed here; the base Dispose handles the child controls in
            // Controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the Controls.Add calls decides docking: the last one added, titlePanel,
        /// docks first, then buttonsPanel at the bottom, and webBrowserPanel fills what is left.
        /// Inside it, webBrowser and selectMessagePanel both fill, and ShowSelectPrompt keeps only
        /// one of them visible.
        /// </summary>
        private void InitializeComponent()
        {
            webBrowserPanel = new __n6837ac807bbada3d996f00c6();
            buttonsPanel = new __n6837ac807bbada3d996f00c6();
            titlePanel = new __n6837ac807bbada3d996f00c6();
            selectMessagePanel = new AdvancedPictureBoxWithText();
            webBrowser = new WebView2();
            titleLabel = new AdvancedLabel();
            SuspendLayout();
            webBrowserPanel.Controls.Add(webBrowser);
            webBrowserPanel.Controls.Add(selectMessagePanel);
            webBrowserPanel.Dock = DockStyle.Fill;
            webBrowserPanel.Name = "webBrowserPanel";
            webBrowserPanel.Padding = new Padding(17, 11, 17, 11);
            buttonsPanel.Dock = DockStyle.Bottom;
            buttonsPanel.Name = "buttonsPanel";
            buttonsPanel.Visible = false;
            titlePanel.Controls.Add(titleLabel);
            titlePanel.Dock = DockStyle.Top;
            titlePanel.Name = "titlePanel";
            titlePanel.Padding = new Padding(17, 5, 17, 0);
            titlePanel.Height = 31;
            selectMessagePanel.Dock = DockStyle.Fill;
            selectMessagePanel.Name = "selectMessagePanel";
            selectMessagePanel.SetTextImageRelation(TextImageRelation.ImageAboveText);
            webBrowser.Dock = DockStyle.Fill;
            webBrowser.Name = "webBrowser";
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.Name = "titleLabel";
            titleLabel.AutoSize = false;
            titleLabel.TextLineAlignment = StringAlignment.Near;
            titleLabel.TextChanged += OnTitleTextChanged;
            Controls.Add(webBrowserPanel);
            Controls.Add(buttonsPanel);
            Controls.Add(titlePanel);
            Name = "NotificationControl";
            ResumeLayout(false);
        }
    }
}
