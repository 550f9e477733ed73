using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's date range (field type 213, a Charting.DateRange as 018's DynProperty stores it): a start
	/// and an end date picker side by side. The end never goes before the start (moving one past the other moves the
	/// other along); every change is reported through ValueChanged with the new range, which DateRange also gives
	/// (the end date as its selected date). Kind is kept as the form sets it.
	/// </summary>
	public class DateRangeEditor : UserControl
	{
		private readonly AdvancedDateTimePicker startPicker;
		private readonly AdvancedDateTimePicker endPicker;
		private bool updating;

		public class ValueChangedArgs : EventArgs
		{
			public ValueChangedArgs(Charting.DateRange range)
			{
				Range = range;
			}

			public Charting.DateRange Range { get; private set; }
		}

		public event EventHandler<ValueChangedArgs> ValueChanged;

		public DateRangeEditor()
		{
			startPicker = new AdvancedDateTimePicker { Dock = DockStyle.Left };
			endPicker = new AdvancedDateTimePicker { Dock = DockStyle.Fill };
			Controls.Add(endPicker);
			Controls.Add(startPicker);
			Height = startPicker.Height;
			startPicker.ValueChanged += OnDateChanged;
			endPicker.ValueChanged += OnDateChanged;
		}

		public DateTime Start
		{
			get { return startPicker.Value; }
			set { SetDates(value, endPicker.Value < value ? value : endPicker.Value); }
		}

		public DateTime End
		{
			get { return endPicker.Value; }
			set { SetDates(startPicker.Value > value ? value : startPicker.Value, value); }
		}

		public int Kind { get; set; }

		public Charting.DateRange DateRange
		{
			get { return new Charting.DateRange { StartDate = Start, EndDate = End, SelectedDate = End }; }
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			startPicker.Width = Width / 2;
			base.OnLayout(e);
		}

		private void SetDates(DateTime start, DateTime end)
		{
			updating = true;
			try
			{
				startPicker.Value = start;
				endPicker.Value = end;
			}
			finally
			{
				updating = false;
			}
		}

		private void OnDateChanged(object sender, EventArgs e)
		{
			if (updating)
			{
				return;
			}
			if (startPicker.Value > endPicker.Value)
			{
				if (sender == startPicker)
				{
					SetDates(startPicker.Value, startPicker.Value);
				}
				else
				{
					SetDates(endPicker.Value, endPicker.Value);
				}
			}
			ValueChanged?.Invoke(this, new ValueChangedArgs(DateRange));
		}
	}
}
