/*
 * Shows a modal dialog for picking a good-till date, or a date and time, against the server clock,
 * and returns the choice to the caller. ShowDateDialog builds the form, and the constructor
 * configures the picker through ConfigureDatePicker and adds a Cancel button only when selection
 * is optional. An optional preset date is applied, and the dialog is shown modally. The
 * FormClosing handler copies the picker value into m_SelectedDate, which is returned if the user
 * pressed OK or if selection is forced.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Windows.Forms;

namespace Trading.Orders2
{
    public class GtdDateSelectorForm : AdvancedForm
    {
        /// <summary>
        /// With useMinDate, dates before the current server time are blocked and the picker starts
        /// one day ahead; otherwise later dates are blocked and the picker starts at the server
        /// time. For example, with server time 10 May 14:30 and useTime false, MinDate is 10 May
        /// 00:00 and Value is 11 May 00:00. A non-null maxDate replaces whatever MaxDate was set
        /// above.
        /// </summary>
        public static void ConfigureDatePicker(AdvancedDateTimePicker TimePicker, bool useMinDate, bool useTime, DateTime? maxDate = null)
        {
            TimePicker.ButtonDropDown.Visible = true;
            // Showing the time changes both the text format and whether the bound keeps the time
            // of day or is cut to midnight.
            TimePicker.CustomFormat = (useTime ? Utils.getDateTimeFormat() : Utils.getDateFormat());
            TimePicker.Format = DateTimePickerFormat.Custom;
            DateTime systemTime = Utils.ServerTime;
            bool flag = useMinDate;
            if (flag)
            {
                TimePicker.MinDate = (useTime ? systemTime : systemTime.Date);
                TimePicker.Value = TimePicker.MinDate.AddDays(1.0);
            }
            else
            {
                TimePicker.MaxDate = (useTime ? systemTime : systemTime.Date);
                TimePicker.Value = systemTime;
            }
            // This runs after Value is set, so a maxDate earlier than the start value is applied
            // last.
            TimePicker.MaxDate = (maxDate ?? TimePicker.MaxDate);
            TimePicker.CorrectMinMax = false;
        }

        /// <summary>ConfigureDatePicker under the name the date pop-up (DateSelector.GtdDateSelectorPopup) calls.</summary>
        public static void SetUpDateTimePicker(AdvancedDateTimePicker TimePicker, bool useMinDate, bool useTime, DateTime? maxDate = null)
        {
            ConfigureDatePicker(TimePicker, useMinDate, useTime, maxDate);
        }

        /// <summary>
        /// DateTime.MinValue means no preset, so the default start value from ConfigureDatePicker
        /// is kept.
        /// </summary>
        private void setSelectedDate(DateTime value)
        {
            bool flag = value != DateTime.MinValue;
            if (flag)
            {
                this.m_GTDDatePicker.Value = value;
            }
        }

        private GtdDateSelectorForm(bool useMinDate, string title, string label, bool useTime, bool forceSelection, DateTime? maxDate = null)
        {
            this.m_SelectedDate = DateTime.MinValue;
            // The picker is created before InitializeComponent but placed by hand afterwards, so
            // it is not part of the designer layout.
            this.m_GTDDatePicker = new AdvancedDateTimePicker(false);
            this.InitializeComponent();
            this.Text = title;
            this.m_GTDLabel.Text = label;
            base.KeyPreview = true;
            this.BackColor = ThemeManager.getInstance().ActiveTheme.Colors.Window_BackgroundColor;
            GtdDateSelectorForm.ConfigureDatePicker(this.m_GTDDatePicker, useMinDate, useTime, maxDate);
            base.Controls.Add(this.m_GTDDatePicker);
            this.m_GTDDatePicker.Bounds = new Rectangle(11, 40, 200, 25);
            this.m_GTDDatePicker.BringToFront();
            // The OK button starts at the right-hand slot. When a Cancel button takes that slot,
            // OK moves to the left. When selection is forced, OK stays alone and the close button
            // is disabled.
            bool flag = !forceSelection;
            if (flag)
            {
                AdvancedButton advancedButton = new AdvancedButton();
                advancedButton.DialogResult = DialogResult.Cancel;
                advancedButton.Location = new Point(113, 89);
                advancedButton.Name = "CancelButton";
                advancedButton.Size = new Size(98, 25);
                advancedButton.Text = "Cancel";
                advancedButton.Style = AdvancedButtonStyle.Standard;
                base.Controls.Add(advancedButton);
                this.m_OKButton.Location = new Point(11, 89);
            }
            else
            {
                this.AllowCloseButton = false;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // When closing is not allowed, Escape is swallowed so it cannot dismiss the dialog;
            // other keys go through the shared Esc/Enter handling.
            bool flag = e.KeyData == Keys.Escape && !this.AllowCloseButton;
            if (flag)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = AdvancedForm.ProcessEscEnter(this, e.KeyData);
                base.OnKeyUp(e);
            }
        }

        /// <summary>
        /// Returns null only when selection is optional and the dialog did not end with OK. With
        /// forceSelection, whatever value the picker held at close is returned.
        /// </summary>
        public static DateTime? ShowDateDialog(DateTime selectedDate, bool setMinDate, string title, string label, bool useTime, IWin32Window parentForm, bool forceSelection, DateTime? maxDate = null)
        {
            using (GtdDateSelectorForm form = new GtdDateSelectorForm(setMinDate, title, label, useTime, forceSelection, maxDate))
            {
                form.setSelectedDate(selectedDate);
                form.ShowDialog(parentForm);
                bool flag = forceSelection || form.DialogResult == DialogResult.OK;
                if (flag)
                {
                    return new DateTime?(form.m_SelectedDate);
                }
            }
            return null;
        }

        /// <summary>
        /// Same behaviour as the other overload, with useTime moved to an optional last parameter
        /// that defaults to date-only.
        /// </summary>
        public static DateTime? ShowDateDialog(DateTime selectedDate, bool setMinDate, string title, string label, IWin32Window parentForm, bool forceSelection, DateTime? maxDate = null, bool useTime = false)
        {
            using (GtdDateSelectorForm form = new GtdDateSelectorForm(setMinDate, title, label, useTime, forceSelection, maxDate))
            {
                form.setSelectedDate(selectedDate);
                form.ShowDialog(parentForm);
                bool flag = forceSelection || form.DialogResult == DialogResult.OK;
                if (flag)
                {
                    return new DateTime?(form.m_SelectedDate);
                }
            }
            return null;
        }

        /// <summary>
        /// Although named for the OK button, this handles FormClosing, so it runs on every close,
        /// including Cancel. ShowDateDialog decides whether the captured value is used.
        /// </summary>
        private void OKButton_Click(object sender, FormClosingEventArgs e)
        {
            this.m_SelectedDate = this.m_GTDDatePicker.Value;
        }

        protected override void Dispose(bool disposing)
        {
            bool flag = disposing && this.components != null;
            if (flag)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hooking FormClosing here ensures m_SelectedDate is filled before ShowDialog returns.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_OKButton = new AdvancedButton();
            this.m_GTDLabel = new AdvancedLabel();
            base.SuspendLayout();
            this.m_OKButton.AccessibleRole = AccessibleRole.PushButton;
            this.m_OKButton.BackColor = Color.FromArgb(0, byte.MaxValue, byte.MaxValue, byte.MaxValue);
            this.m_OKButton.Cursor = Cursors.Hand;
            this.m_OKButton.DialogResult = DialogResult.OK;
            this.m_OKButton.Location = new Point(113, 89);
            this.m_OKButton.Name = "OKButton";
            this.m_OKButton.Size = new Size(98, 25);
            this.m_OKButton.TabIndex = 2;
            this.m_OKButton.Text = "OK";
            this.m_GTDLabel.Location = new Point(11, 15);
            this.m_GTDLabel.Name = "GTDLabel";
            this.m_GTDLabel.Size = new Size(96, 21);
            this.m_GTDLabel.TabIndex = 3;
            this.m_GTDLabel.Text = "GTD Date:";
            this.m_GTDLabel.TextAlign = ContentAlignment.MiddleLeft;
            base.AutoScaleMode = AutoScaleMode.None;
            base.ClientSize = new Size(225, 145);
            base.Controls.Add(this.m_GTDLabel);
            base.Controls.Add(this.m_OKButton);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "GTDDateSelectorScreen";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "GTD Date";
            base.FormClosing += OKButton_Click;
            base.ResumeLayout(false);
        }

        private const int cDefaultTxtHeight = 25;

        /// <summary>
        /// Stays DateTime.MinValue until the form closes.
        /// </summary>
        private DateTime m_SelectedDate;

        private AdvancedDateTimePicker m_GTDDatePicker;

        private IContainer components;

        private AdvancedButton m_OKButton;

        private AdvancedLabel m_GTDLabel;
    }
}
