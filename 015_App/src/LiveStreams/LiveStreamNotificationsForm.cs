/*
 * Shows a modal notification for a live stream, with Join and Dismiss buttons. ShowForLink is the
 * entry point. It moves the call to the main form's thread when needed, builds the form, places it
 * relative to other open notifications, shows it modally and disposes it once it closes. The form
 * embeds a LiveStreamCompactCard whose Tag carries the external link. Join dispatches that link as
 * an EXTERNAL_LINK action and closes the form; Dismiss only closes it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonLib.ExternalLinks;
using Localization;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace LiveStreams
{
    public class LiveStreamNotificationsForm : AdvancedForm, IHoveredStateElement, ITalnoNorScreen
    {
        private LiveStreamCompactCard liveStreamCard;
        private Panel contentPanel;
        private Panel buttonsPanel;
        private AdvancedButton joinButton;
        private AdvancedButton dismissButton;

        /// <summary>
        /// Private, so instances come only from ShowForLink. The 42 px top padding leaves room for
        /// the caption drawn with its separator.
        /// </summary>
        private LiveStreamNotificationsForm(ExternalLinkBase externalLink, LiveStreamInfo value)
        {
            InitComponents();

            SetPadding(new Padding(16, 42, 16, 16));
            isDrawCaptionSeparator = true;

            liveStreamCard = new LiveStreamCompactCard(value);
            // The link travels in the card's Tag, so JoinButton_Click can dispatch it without a
            // separate field.
            liveStreamCard.Tag = externalLink;
            liveStreamCard.Dock = DockStyle.Fill;
            
            this.contentPanel.Controls.Add(liveStreamCard);
            // Runs after the card exists; the null check in ThemeChanged covers any call made
            // before that.
            ThemeChanged();
            Localize();
        }
        
        /// <summary>
        /// Unsubscribes the click handlers attached in InitComponents, then lets the base dispose
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.joinButton.Click -= JoinButton_Click;
            this.dismissButton.Click -= DismissButton_Click;
            base.Dispose(disposing);
        }
        
        private void DismissButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void JoinButton_Click(object sender, EventArgs e)
        {
            // Dispatches the link object held in the card's Tag, then closes the dialog.
            AccountLookup.ActionDispatcher.Instance.run("EXTERNAL_LINK", liveStreamCard.Tag);
            Close();
        }
        
        public void ThemeChanged()
        {   
            liveStreamCard?.ThemeChanged();
        }
        
        public void Localize()
        {
            this.Text = Localizer.GetString("screen.LiveStreamNotifications.Title");
            this.joinButton.Text = Localizer.GetString("screen.LiveStreamNotificationsScreen.Join");
            this.dismissButton.Text = Localizer.GetString("screen.LiveStreamNotificationsScreen.Dismiss");
        }

        public static void ShowForLink(ExternalLinkBase externalLinkBase, LiveStreamInfo value)
        {
            // May be called from any thread. Off the UI thread, it reposts the same call with
            // BeginInvoke and returns at once, so the caller does not wait for the dialog. On the
            // UI thread, the call blocks until the dialog closes.
            if (Ui2.ComboHelper.MainForm.InvokeRequired)
            {
                Ui2.ComboHelper.MainForm.BeginInvoke(new Action(() => ShowForLink(externalLinkBase, value)));
                return;
            }

            var instance = new LiveStreamNotificationsForm(externalLinkBase, value);
            // Collected before the new instance is shown, so the list holds only notification
            // forms already open; GetWindowPosition uses them to place this one.
            var allScreens = Application.OpenForms.OfType<LiveStreamNotificationsForm>().Cast<Form>().ToList();
            instance.Location = Ui2.ComboHelper.GetWindowPosition(allScreens);
            // ShowDialog blocks until the dialog ends. A form shown as a dialog is not disposed on
            // close, hence the explicit Dispose.
            instance.ShowDialog();
            instance.Dispose();
        }
        
        private void InitComponents()
        {
            this.contentPanel = new Panel();
            this.buttonsPanel = new Panel();
            this.joinButton = new AdvancedButton();
            this.dismissButton = new AdvancedButton();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _contentPanel
            // 
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Padding = new Padding(1, 0, 0, 0);
            // 
            // _buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.dismissButton);
            this.buttonsPanel.Controls.Add(this.joinButton);
            this.buttonsPanel.Dock = DockStyle.Bottom;
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Height = 42;
            this.buttonsPanel.TabIndex = 0;
            // 
            // joinButton
            // 
            this.joinButton.Name = "joinButton";
            this.joinButton.AutoSize = false;
            // Two 236 px buttons at x 0 and x 240 fit within the 477 px between the 16 px side
            // paddings. y 16 plus height 26 fills the 42 px panel exactly.
            this.joinButton.Location = new Point(0, 16);
            this.joinButton.Size = new Size(236, 26);
            this.joinButton.AdvancedButtonStyle = AdvancedButtonStyle.Success;
            this.joinButton.TabIndex = 0;
            this.joinButton.Click += new EventHandler(this.JoinButton_Click);
            // 
            // dismissButton
            // 
            this.dismissButton.Name = "dismissButton";
            this.dismissButton.AutoSize = false;
            this.dismissButton.Location = new Point(240, 16);
            this.dismissButton.Size = new Size(236, 26);
            this.dismissButton.AdvancedButtonStyle = AdvancedButtonStyle.Secondary;
            this.dismissButton.TabIndex = 1;
            this.dismissButton.Click += new EventHandler(this.DismissButton_Click);
            // 
            // LiveStreamNotificationsScreen
            // 
            this.ClientSize = new Size(509, 204);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Name = "LiveStreamNotificationsScreen";
            // Manual start position so that the Location set in ShowForLink is used.
            this.StartPosition = FormStartPosition.Manual;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.buttonsPanel.ResumeLayout(false);
            this.buttonsPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
