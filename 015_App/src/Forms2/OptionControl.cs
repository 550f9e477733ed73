using System;
using System.Windows.Forms;

namespace Forms2
{
	/// <summary>
	/// The settings form's choice of a whole number on a scale (field type 218): a slider from the field's
	/// minimum to its maximum, moved by the small step with the arrow keys and by the large step with page
	/// up / down; the chosen number is SelectedOption.
	/// </summary>
	public class OptionControl : UserControl
	{
		private readonly TrackBar trackBar;

		public OptionControl(int minimum, int maximum, int value)
		{
			trackBar = new TrackBar
			{
				Dock = DockStyle.Fill,
				Minimum = minimum,
				Maximum = Math.Max(minimum, maximum),
				TickStyle = TickStyle.None
			};
			trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, value));
			trackBar.ValueChanged += OnTrackBarValueChanged;
			Controls.Add(trackBar);
			Height = trackBar.Height;
		}

		public event EventHandler ValueChanged;

		public uint SmallStep
		{
			get { return (uint)trackBar.SmallChange; }
			set { trackBar.SmallChange = (int)value; }
		}

		public uint LargeStep
		{
			get { return (uint)trackBar.LargeChange; }
			set { trackBar.LargeChange = (int)value; }
		}

		public int SelectedOption
		{
			get { return trackBar.Value; }
		}

		private void OnTrackBarValueChanged(object sender, EventArgs e)
		{
			ValueChanged?.Invoke(this, e);
		}
	}
}
