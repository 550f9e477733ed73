using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Binding
{
    /// <summary>
    /// The settings form's editor of a schedule (field type 189, a DateSchedule): a date / time box shown in the
    /// field's format, and one check box a week day. A change raises ValueChanged; Value is the schedule.
    /// </summary>
    public class DateHost : UserControl
    {
        private readonly DateTimePicker picker;
        private readonly CheckBox[] dayBoxes = new CheckBox[7];
        private DateSchedule schedule = new DateSchedule();
        private bool filling;

        public event EventHandler ValueChanged;

        public DateHost(DateTimePickerFormat format)
        {
            Height = 50;
            picker = new DateTimePicker();
            picker.Format = format;
            picker.ShowUpDown = format == DateTimePickerFormat.Time;
            picker.Location = new Point(0, 0);
            picker.Width = 150;
            picker.ValueChanged += OnChanged;
            Controls.Add(picker);
            for (int i = 0; i < 7; i++)
            {
                DayOfWeek day = (DayOfWeek)((i + 1) % 7);
                CheckBox box = new CheckBox();
                box.Text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(day);
                box.Tag = day;
                box.AutoSize = true;
                box.Location = new Point(i * 48, 26);
                box.CheckedChanged += OnChanged;
                dayBoxes[i] = box;
                Controls.Add(box);
            }
        }

        /// <summary>The schedule shown (null shows an empty one).</summary>
        public DateSchedule Schedule
        {
            get { return Value; }
            set
            {
                schedule = value ?? new DateSchedule();
                filling = true;
                try
                {
                    if (schedule.Time >= picker.MinDate && schedule.Time <= picker.MaxDate)
                    {
                        picker.Value = schedule.Time;
                    }
                    foreach (CheckBox box in dayBoxes)
                    {
                        box.Checked = schedule.Days.Contains((DayOfWeek)box.Tag);
                    }
                }
                finally
                {
                    filling = false;
                }
            }
        }

        /// <summary>The schedule as edited.</summary>
        public DateSchedule Value
        {
            get
            {
                schedule.Time = picker.Value;
                schedule.Days.Clear();
                foreach (CheckBox box in dayBoxes)
                {
                    if (box.Checked)
                    {
                        schedule.Days.Add((DayOfWeek)box.Tag);
                    }
                }
                return schedule;
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (!filling && ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }
    }
}
