using System;
using System.Windows.Forms;
using ChartStyles;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's optional time-of-day range (field type 216, kept with its on/off state): a check box
	/// with the field's title that switches the range on, and the start and end times beside it (editable while
	/// on). Every change is reported through ValueChanged.
	/// </summary>
	public class RangeEditor : UserControl
	{
		private const int CheckWidth = 140;

		private readonly AdvancedCheckBox enabledBox;
		private readonly ItemEditor rangeBox;

		/// <summary>Called after the state or the range changed.</summary>
		public EventHandler ValueChanged;

		public RangeEditor(bool enabled, ValueRange<TimeSpan> range)
		{
			enabledBox = new AdvancedCheckBox { Dock = DockStyle.Left, Width = CheckWidth, Checked = enabled };
			rangeBox = new ItemEditor(range) { Dock = DockStyle.Fill, Enabled = enabled };
			Controls.Add(rangeBox);
			Controls.Add(enabledBox);
			Height = rangeBox.Height;
			enabledBox.CheckedChanged += OnEnabledChanged;
			rangeBox.ValueChanged += (sender, e) => RaiseValueChanged();
		}

		/// <summary>The title beside the check box.</summary>
		public override string Text
		{
			get { return enabledBox.Text; }
			set { enabledBox.Text = value; }
		}

		public bool IsEnabled
		{
			get { return enabledBox.Checked; }
		}

		public ValueRange<TimeSpan> Range
		{
			get { return rangeBox.EditedItem; }
		}

		private void OnEnabledChanged(object sender, EventArgs e)
		{
			rangeBox.Enabled = enabledBox.Checked;
			RaiseValueChanged();
		}

		private void RaiseValueChanged()
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
