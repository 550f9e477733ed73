using System;
using System.Windows.Forms;
using ChartStyles;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Timing;

namespace Forms2
{
	/// <summary>
	/// The settings form's time-of-day range (field type 212): a start and an end time, each in a time picker.
	/// A change reports the range (EditedItem) with its start as the delay and its length as the interval.
	/// </summary>
	public class ItemEditor : UserControl
	{
		private readonly DateTime baseDate = DateTime.Today;
		private readonly AdvancedDateTimePicker startPicker;
		private readonly AdvancedDateTimePicker endPicker;

		public ItemEditor()
			: this(new ValueRange<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1)))
		{
		}

		public ItemEditor(ValueRange<TimeSpan> range)
		{
			startPicker = CreatePicker(range.Min, DockStyle.Left);
			endPicker = CreatePicker(range.Max, DockStyle.Fill);
			Controls.Add(endPicker);
			Controls.Add(startPicker);
			Height = startPicker.Height;
			startPicker.ValueChanged += OnPickerChanged;
			endPicker.ValueChanged += OnPickerChanged;
		}

		public event EventHandler<TimingEventArgs> ValueChanged;

		public ValueRange<TimeSpan> EditedItem
		{
			get { return new ValueRange<TimeSpan>(startPicker.Value - baseDate, endPicker.Value - baseDate); }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (startPicker != null)
			{
				startPicker.Width = Width / 2;
			}
		}

		private AdvancedDateTimePicker CreatePicker(TimeSpan time, DockStyle dock)
		{
			AdvancedDateTimePicker picker = new AdvancedDateTimePicker(false) { Dock = dock, Format = DateTimePickerFormat.Time };
			picker.ButtonDropDown.Visible = false;
			picker.Value = baseDate + time;
			return picker;
		}

		private void OnPickerChanged(object sender, EventArgs e)
		{
			ValueRange<TimeSpan> range = EditedItem;
			ValueChanged?.Invoke(this, new TimingEventArgs { Delay = range.Min, Interval = range.Max - range.Min });
		}
	}
}
