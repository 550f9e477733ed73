using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's checked amount (field type 186, a Charting.CheckedValue: on/off and an amount): a
	/// check box with the field's caption and a number input within the field's range, editable while the box
	/// is checked. The edited value is a new CheckedValue of the two.
	/// </summary>
	public class AiczEditor : UserControl
	{
		private const int NumericWidth = 80;

		private readonly AdvancedCheckBox checkBox;
		private readonly AdvancedNumeric numeric;

		public AiczEditor(ChartStyles.PropertyItem prop)
		{
			numeric = new AdvancedNumeric
			{
				Dock = DockStyle.Right,
				Width = NumericWidth,
				Minimum = (decimal)prop.MinValue,
				Maximum = (decimal)prop.MaxValue,
				DecimalPlaces = prop.DecimalPlaces,
				Increment = (decimal)prop.Increment
			};
			checkBox = new AdvancedCheckBox { Dock = DockStyle.Fill, Text = Charting.Localization2.Translate(prop.Name) };
			Charting.CheckedValue value = prop.Value as Charting.CheckedValue;
			if (value != null)
			{
				checkBox.Checked = value.IsChecked;
				decimal amount = (decimal)value.Amount;
				numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, amount));
			}
			numeric.Enabled = checkBox.Checked;
			checkBox.CheckedChanged += OnCheckedChanged;
			numeric.ValueChanged += OnValueChanged;
			Controls.Add(checkBox);
			Controls.Add(numeric);
			Height = numeric.Height;
		}

		public event EventHandler ValueChanged;

		public Charting.CheckedValue GetEditedValue()
		{
			return new Charting.CheckedValue(checkBox.Checked, (double)numeric.Value);
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			numeric.Enabled = checkBox.Checked;
			OnValueChanged(sender, e);
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
