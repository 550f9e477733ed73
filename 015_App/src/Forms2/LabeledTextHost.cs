using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's read-only text field (field type 224): the field's title at the left and its value
	/// beside it in a box that can be selected and copied but not edited.
	/// </summary>
	public class LabeledTextHost : UserControl
	{
		private const int TitleWidth = 120;

		private readonly AdvancedLabel titleLabel;
		private readonly AdvancedTextBox valueBox;

		public LabeledTextHost()
		{
			valueBox = new AdvancedTextBox { ReadOnly = true, Dock = DockStyle.Fill };
			titleLabel = new AdvancedLabel { Dock = DockStyle.Left, Width = TitleWidth, TextAlign = ContentAlignment.MiddleLeft };
			Controls.Add(valueBox);
			Controls.Add(titleLabel);
			Height = valueBox.Height;
		}

		/// <summary>The title shown at the left.</summary>
		public override string Text
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value; }
		}

		public void SetValue(string value)
		{
			valueBox.Text = value ?? string.Empty;
		}
	}
}
