/*
 * Shows one shared borderless notice form with a message and an optional icon centered over a
 * parent control, fading it in and hiding it after a countdown. ShowNotification ignores calls
 * while a countdown is running, raises opacity in a blocking loop, then arms remainingTicks.
 * OnTimerTick, which runs on the theme manager's shared refresh timer, lowers the count and hides
 * the form once it drops below zero. A mouse press hides the form at once and sets the count back
 * to -1, the idle value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using App.Shared;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Runtime;

namespace AdvancedControls
{
    [ComponentName("AdvancedNotificationWindow")]
    public class NotificationWindow : Form, IIdentifiedItem
    {
        private Image backgroundImage;
        private string message;
        private Image icon;
        private StringFormat textFormat;
        /// <summary>
        /// Per-instance id from the session id provider, exposed through IIdentifiedItem.
        /// </summary>
        private readonly string guid;
        /// <summary>
        /// -1 means no notice is showing; any other value is the number of timer ticks left before
        /// the form hides.
        /// </summary>
        private int remainingTicks = -1;
        private static NotificationWindow instance;
        private IContainer components;

        public string Guid => guid;

        private NotificationWindow()
        {
            guid = SessionIdProvider.CreateSessionGuid();
            InitializeComponent();
            textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Center;
            textFormat.LineAlignment = StringAlignment.Center;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            ShowInTaskbar = false;
            ControlBox = false;
            StartPosition = FormStartPosition.Manual;
            Font = ThemeManager.Instance.ThemeState.DefaultFont;
            BackColor = Color.FromArgb(70, 70, 70);
            // Clips the form to a rounded shape built from the client area at its
            // InitializeComponent size of 200 by 115.
            Region = new Region(AdvancedForm.GetPathRadius4(ClientRectangle, true, true));
            // Stays subscribed for the form's whole life; the handler does nothing while
            // remainingTicks is -1.
            ThemeManager.Instance.RefreshTimer.Tick += OnTimerTick;
            ThemeManager.Instance.AddThemeHandler(LoadBackground);
            LoadBackground();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Hide();
            // Setting the count back to -1 lets the next ShowNotification call through.
            remainingTicks = -1;
        }

        /// <summary>
        /// Draws the icon centered horizontally, 20 pixels from the top. The message goes in a band
        /// inset 5 pixels from each side, 35 pixels tall and ending 5 pixels above the bottom,
        /// centered and cut with an ellipsis if too long.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (icon != null)
            {
                e.Graphics.DrawImageUnscaled(icon, Width - Width / 2 - icon.Width / 2, (20));
            }
            Rectangle rectangle = new Rectangle((5), (Height - (40)), (Width - (10)), (35));
            e.Graphics.DrawString(message, Font, Brushes.White, rectangle, textFormat);
        }

        public void LoadBackground()
        {
            backgroundImage = ThemeManager.Instance.ActiveTheme.GetBitmap("o_notification.notification_backround.png", false);
        }

        /// <summary>
        /// Starting from 20, the 21st tick takes the count to -1, which hides the form and also
        /// marks it idle again.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (remainingTicks != -1)
            {
                remainingTicks--;
                if (remainingTicks < (0))
                {
                    Current.Hide();
                }
            }
        }

        private static NotificationWindow Current
        {
            get
            {
                if (instance == null)
                {
                    instance = new NotificationWindow();
                }
                return instance;
            }
        }

        public static void ShowNotification(string text, Image im, Control parent)
        {
            try
            {
                // A notice that is still counting down, or still fading in, causes this call to be
                // dropped.
                if (Current.remainingTicks != -1)
                {
                    return;
                }
                if (parent != null)
                {
                    Current.Location = new Point((parent.Location.X + parent.Width / 2 - instance.Width / 2), (parent.Location.Y + parent.Height / 2 - instance.Height / 2));
                }
                Current.message = text;
                Current.icon = im;
                Current.Opacity = 0;
                Current.Show();
                // Set to 2000 during the fade so that timer ticks handled through DoEvents cannot
                // count down to a hide before the fade ends.
                Current.remainingTicks = 2000;
                // Blocks the caller for 80 steps of about 5 ms each, raising opacity from 0 to
                // about 0.8; DoEvents keeps the window painting in the meantime.
                int num = (0);
                while (num < 80)
                {
                    Current.Opacity += 0.01;
                    Application.DoEvents();
                    Thread.Sleep(5);
                    checked
                    {
                        ++num;
                    }
                }
                // After the fade, the notice stays visible for about 20 more ticks of the shared
                // timer.
                Current.remainingTicks = 20;
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(200, 115);
            FormBorderStyle = FormBorderStyle.None;
            MinimumSize = new Size(200, 115);
            Name = "AdvancedNotificationWindow";
            Text = "AdvancedNotificationWindow";
            ResumeLayout(false);
        }
    }
}
