using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Switchers
{
    /// <summary>
    /// Two side-by-side toggle buttons, Day and Week (the IPO calendar's view selector): one is
    /// always checked; checking the other changes the mode and raises the mode handlers.
    /// </summary>
    public class DayWeekAdvancedSwitcher : UserControl
    {
        private readonly AdvancedRadioButton dayButton;
        private readonly AdvancedRadioButton weekButton;
        private DayWeekSwitcherMode mode = DayWeekSwitcherMode.Day;
        private EventHandler modeChanged;

        public DayWeekAdvancedSwitcher()
        {
            dayButton = new AdvancedRadioButton { Appearance = Appearance.Button, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Checked = true, Text = "Day" };
            weekButton = new AdvancedRadioButton { Appearance = Appearance.Button, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Text = "Week" };
            dayButton.CheckedChanged += OnButtonCheckedChanged;
            weekButton.CheckedChanged += OnButtonCheckedChanged;
            Controls.Add(weekButton);
            Controls.Add(dayButton);
            LayoutButtons();
        }

        public DayWeekSwitcherMode GetMode()
        {
            return mode;
        }

        public void AddModeChangedHandler(EventHandler handler)
        {
            modeChanged += handler;
        }

        public void SetDayText(string text)
        {
            dayButton.Text = text;
        }

        public void SetWeekText(string text)
        {
            weekButton.Text = text;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutButtons();
        }

        private void LayoutButtons()
        {
            int half = ClientSize.Width / 2;
            dayButton.SetBounds(0, 0, half, ClientSize.Height);
            weekButton.SetBounds(half, 0, ClientSize.Width - half, ClientSize.Height);
        }

        private void OnButtonCheckedChanged(object sender, EventArgs e)
        {
            // Both buttons report the change; only the one that became checked sets the mode.
            if (!((RadioButton)sender).Checked)
                return;
            DayWeekSwitcherMode newMode = sender == weekButton ? DayWeekSwitcherMode.Week : DayWeekSwitcherMode.Day;
            if (newMode == mode)
                return;
            mode = newMode;
            modeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
