using System;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
	/// <summary>
	/// The settings form's on/off switch (field type 60, a bool): a button that a click turns on or off,
	/// showing its on text while on and its off text while off.
	/// </summary>
	public class ColorTextBox : AdvancedButton
	{
		private string onText = string.Empty;
		private string offText = string.Empty;

		public ColorTextBox()
		{
			AutoCheckOnClick = true;
			CheckedChanged += OnCheckedChanged;
			UpdateText();
		}

		public string OnText
		{
			get { return onText; }
			set
			{
				onText = value ?? string.Empty;
				UpdateText();
			}
		}

		public string OffText
		{
			get { return offText; }
			set
			{
				offText = value ?? string.Empty;
				UpdateText();
			}
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			UpdateText();
		}

		private void UpdateText()
		{
			Text = Checked ? onText : offText;
		}
	}
}
