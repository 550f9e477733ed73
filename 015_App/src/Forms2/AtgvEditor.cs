using System;

namespace Forms2
{
	/// <summary>
	/// The settings form's choice of one of a few values (field types 188 and 225): the row of radio buttons
	/// the chart settings use (ChartControls.RadioButtonSelector: one button per option, each option a ComboItem
	/// with an int value), under the names the form uses.
	/// </summary>
	public class AtgvEditor : ChartControls.RadioButtonSelector
	{
		public AtgvEditor(object[] options, int value)
			: base(options, value)
		{
		}
	}
}
