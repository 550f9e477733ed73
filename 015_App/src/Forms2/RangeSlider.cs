using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's range of two numbers (field type 182, a whole row: the field's title, then the lower
	/// and the upper bound). The field's value is the pair (Values: two numbers); both bounds stay within the
	/// field's minimum and maximum, step by its increment and show its decimals, and the lower bound never passes
	/// the upper one. SliderRange gives the pair back with the number types it came with; every change is
	/// reported through ValueChanged. A field whose value is no such pair is shown with both bounds off, so it is
	/// never overwritten.
	/// </summary>
	public class RangeSlider : UserControl
	{
		private const int TitleWidth = 140;
		private const int BoxWidth = 70;

		private readonly AdvancedLabel titleLabel;
		private readonly AdvancedNumeric fromBox;
		private readonly AdvancedNumeric toBox;
		private Type fromType = typeof(double);
		private Type toType = typeof(double);
		private bool updating;

		public event EventHandler ValueChanged;

		public RangeSlider(string title)
		{
			titleLabel = new AdvancedLabel { Dock = DockStyle.Left, Width = TitleWidth, Text = title };
			fromBox = new AdvancedNumeric { Dock = DockStyle.Left, Width = BoxWidth };
			toBox = new AdvancedNumeric { Dock = DockStyle.Left, Width = BoxWidth };
			// Until the field gives its pair (Values) there is nothing to edit: the bounds stay off.
			fromBox.Enabled = toBox.Enabled = false;
			Controls.Add(toBox);
			Controls.Add(fromBox);
			Controls.Add(titleLabel);
			Height = fromBox.Height;
			fromBox.ValueChanged += OnBoundChanged;
			toBox.ValueChanged += OnBoundChanged;
		}

		public double Minimum
		{
			get { return (double)fromBox.Minimum; }
			set { fromBox.Minimum = toBox.Minimum = ToDecimal(value); }
		}

		public double Maximum
		{
			get { return (double)toBox.Maximum; }
			set { fromBox.Maximum = toBox.Maximum = ToDecimal(value); }
		}

		public int DecimalPlaces
		{
			get { return fromBox.DecimalPlaces; }
			set { fromBox.DecimalPlaces = toBox.DecimalPlaces = Math.Max(0, Math.Min(99, value)); }
		}

		public double Increment
		{
			get { return (double)fromBox.Increment; }
			set
			{
				if (value > 0)
				{
					fromBox.Increment = toBox.Increment = ToDecimal(value);
				}
			}
		}

		/// <summary>The pair as the field holds it: the lower and the upper bound (null or short: the boxes keep theirs).</summary>
		public object[] Values
		{
			get { return SliderRange; }
			set
			{
				if (value == null || value.Length < 2 || value[0] == null || value[1] == null)
				{
					return;
				}
				updating = true;
				try
				{
					fromType = value[0].GetType();
					toType = value[1].GetType();
					toBox.Value = Clamp(toBox, Convert.ToDecimal(value[1]));
					fromBox.Value = Clamp(fromBox, Math.Min(Convert.ToDecimal(value[0]), toBox.Value));
					fromBox.Enabled = toBox.Enabled = true;
				}
				finally
				{
					updating = false;
				}
			}
		}

		/// <summary>The edited pair, each bound in the number type the field gave it.</summary>
		public object[] SliderRange
		{
			get
			{
				return new object[] { Convert.ChangeType(fromBox.Value, fromType), Convert.ChangeType(toBox.Value, toType) };
			}
		}

		private void OnBoundChanged(object sender, EventArgs e)
		{
			if (updating)
			{
				return;
			}
			updating = true;
			try
			{
				// The bound the user moved wins: the other one follows it.
				if (fromBox.Value > toBox.Value)
				{
					if (sender == fromBox)
					{
						toBox.Value = fromBox.Value;
					}
					else
					{
						fromBox.Value = toBox.Value;
					}
				}
			}
			finally
			{
				updating = false;
			}
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}

		private static decimal Clamp(NumericUpDown box, decimal value)
		{
			return Math.Max(box.Minimum, Math.Min(box.Maximum, value));
		}

		private static decimal ToDecimal(double value)
		{
			const double limit = 7.9e27;
			return (decimal)Math.Max(-limit, Math.Min(limit, value));
		}
	}
}
