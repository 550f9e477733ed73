using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's whole-number input kept within a range (field type 180, an int): the value set is
	/// brought into Minimum..Maximum, and the value shown is what the setting stores.
	/// </summary>
	public class BoolEditor : UserControl
	{
		private readonly AdvancedNumeric numeric;
		private int minimum;
		private int maximum = 100;

		public BoolEditor()
		{
			numeric = new AdvancedNumeric { Dock = DockStyle.Fill, DecimalPlaces = 0, Increment = 1, Minimum = minimum, Maximum = maximum };
			numeric.ValueChanged += OnNumericValueChanged;
			Controls.Add(numeric);
			Height = numeric.Height;
		}

		public event EventHandler ValueChanged;

		public int Minimum
		{
			get { return minimum; }
			set
			{
				minimum = value;
				if (maximum < minimum)
				{
					maximum = minimum;
				}
				ApplyRange();
			}
		}

		public int Maximum
		{
			get { return maximum; }
			set
			{
				maximum = value;
				if (minimum > maximum)
				{
					minimum = maximum;
				}
				ApplyRange();
			}
		}

		/// <summary>The number; a value outside Minimum..Maximum is brought to the nearer end.</summary>
		public int Value
		{
			get { return (int)numeric.Value; }
			set { AdvancedNumeric.SetNumericValue(numeric, Math.Max(minimum, Math.Min(maximum, value))); }
		}

		private void ApplyRange()
		{
			int value = Value;
			numeric.Minimum = minimum;
			numeric.Maximum = maximum;
			Value = value;
		}

		private void OnNumericValueChanged(object sender, EventArgs e)
		{
			ValueChanged?.Invoke(this, e);
		}
	}
}
