using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's optional text (field type 181, a string the field may leave unset): a text box. An
	/// empty box sets nothing (OptionalValue is null, so the field keeps the text it had); every edit is reported
	/// through ValueChanged.
	/// </summary>
	public class OptionalEditor : UserControl
	{
		private readonly AdvancedTextBox textBox;

		public event EventHandler ValueChanged;

		public OptionalEditor()
		{
			textBox = new AdvancedTextBox { Dock = DockStyle.Fill };
			Controls.Add(textBox);
			Height = textBox.Height;
			textBox.TextChanged += (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
		}

		public string Value
		{
			get { return textBox.Text; }
			set { textBox.Text = value ?? string.Empty; }
		}

		/// <summary>The text the field takes, or null when the box is empty.</summary>
		public string OptionalValue
		{
			get { return string.IsNullOrEmpty(textBox.Text) ? null : textBox.Text; }
		}
	}
}
