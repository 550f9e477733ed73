using System;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountSelection
{
	/// <summary>
	/// The fields of FontSelector: the handler field behind its FontValueChanged event, its id, and the controls
	/// its InitializeComponent creates (font family combo, bold toggle, size box and its input wrapper).
	/// </summary>
	partial class FontSelector
	{
		private EventHandler ValueChanged;
		private string guid;
		private IContainer components;
		private AdvancedComboBox fontComboBox;
		private AdvancedButton boldButton;
		private AdvancedNumeric fontSizeNumeric;
		// The input box that wraps fontSizeNumeric (created last by InitializeComponent).
		private AdvancedControls.NumericControl fontSizeInput;
	}
}
