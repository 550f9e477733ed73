using Controls2;
using Core2;
using Resources;
using System.Drawing;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of NumericRangeEditForm that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class NumericRangeEditForm
	{
		private NumericInput fromNumeric;
		private NumericInput toNumeric;
		private AdvancedLabel toLabel;
		private System.ComponentModel.IContainer components;
		private Panel dockPanel;
	}
}
