/*
 * A confirmation screen with a "show next time" check box docked in a bottom strip. The check
 * box's state is one static flag shared by every instance. Clicking any box toggles the flag under
 * a lock. The setter raises a static delegate only when the value actually changes. Each open
 * panel subscribes SyncCheckBox to that delegate, so all visible boxes follow the flag. A panel
 * unsubscribes when it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AppPaths;
using Language = Localization.Localizer;
using Forms2;
using Theming;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.ConnectionSetup
{
    public partial class ShowNextTimePanel : ConfirmationScreen
    {
        /// <summary>
        /// Holds the SyncCheckBox handlers of every open panel; it is changed only through the
        /// lock-free ShowNextTimeChanged accessors.
        /// </summary>
        private static Action ShowOnScreenCheckedChanged;

        public static bool ShowNextTime
        {
            get { return showNextTime;}
            set
            {
                // Assigning the same value raises nothing, so the panels are not re-synced
                // needlessly.
                if(showNextTime!=value)
                {
                    showNextTime = value;
                    ShowOnScreenCheckedChanged?.Invoke();
                }  
            }
        }
        private static bool showNextTime;
        /// <summary>
        /// Makes the read-then-invert in OnCheckBoxClick atomic, so two concurrent clicks cannot
        /// both read the same old value.
        /// </summary>
        private readonly static object showNextTimeLock = new object();

        private Panel checkBoxPanel;

        public ShowNextTimePanel()
        {
            InitializeCheckBoxPanel();
            ShowNextTimeChanged += SyncCheckBox;
            ThemeChanged();
        }
        private void InitializeCheckBoxPanel()
        {
            checkBoxPanel = new Panel { Visible=true};
            // AutoCheck is false, so the box does not flip itself; its Checked state changes only
            // through SyncCheckBox after the shared flag changes.
            showNextTimeCheckBox = new AdvancedCheckBox
            {
                AutoSize = true,
                Location = new Point(11, 2),
                Checked = ShowNextTime,
                AutoCheck = false,
                Visible=true,
                Text = global::Charting.Localization2.Translate("general.messageBox.showNextTime"),

            };
            showNextTimeCheckBox.Click += OnCheckBoxClick;

            checkBoxPanel.Controls.Add(showNextTimeCheckBox);
            Controls.Add(checkBoxPanel);
            checkBoxPanel.Dock = DockStyle.Bottom;
            checkBoxPanel.Height = 35;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if(showNextTimeCheckBox != null)
            {
                showNextTimeCheckBox.CustomColor = ThemeManager.GetInstance().ActiveTheme.Colors.ConfirmationScreen_CheckBoxForegroundColor;
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Grows a changed height by the strip's 35 pixels, so callers size only the content.
            // For example, a request for 200 when the current height is 150 becomes 235. The check
            // is skipped while the panel is not yet built.
            if(checkBoxPanel != null && height != Height)
            {
                height += checkBoxPanel.Height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Without this, the static delegate would keep referencing this closed panel and keep
            // calling it.
            ShowNextTimeChanged -= SyncCheckBox;
            showNextTimeCheckBox.Click -= OnCheckBoxClick;
            base.OnClosed(e);
        }

        private void OnCheckBoxClick(object sender, EventArgs e)
        {
            lock (showNextTimeLock)
            {
                ShowNextTime = !ShowNextTime;
            }
        }
        private void SyncCheckBox()
        {
            // The flag may change on another thread; Invoke blocks until the update runs on this
            // control's UI thread.
            if (InvokeRequired)
            {
                Invoke(new Action(SyncCheckBox));
                return;
            }
            showNextTimeCheckBox.Checked = showNextTime;
        }

        private static event Action ShowNextTimeChanged
        {
            add
            {
                Action snd, prev;
                // The loop reads the current delegate, builds the combined one, and swaps it in
                // only if no other thread changed it meanwhile; otherwise it retries.
                do
                {
                    snd = ShowOnScreenCheckedChanged;
                    Action nval = (Action)Delegate.Combine(snd, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref ShowOnScreenCheckedChanged, nval, snd);
                }
                while (prev != snd);
            }
            remove
            {
                Action snd, prev;
                do
                {
                    snd = ShowOnScreenCheckedChanged;
                    Action nval = (Action)Delegate.Remove(snd, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref ShowOnScreenCheckedChanged, nval, snd);
                }
                while (prev != snd);
            }
        }

    }
}
