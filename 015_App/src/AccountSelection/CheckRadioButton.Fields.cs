using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AccountSelection
{
	/// <summary>
	/// The fields of CheckRadioButton: the handler field behind its ValueModified event, its id, and the controls
	/// its InitializeComponent creates (the true and false choices in a table layout).
	/// </summary>
	public partial class CheckRadioButton
	{
		private EventHandler ValueChanged;
		private string guid;
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private AdvancedCheckBox trueRadioButton;
		private AdvancedCheckBox falseRadioButton;
	}
}
