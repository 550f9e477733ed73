using Controls2;
using Core2;
using Resources;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of NewTradeSelector that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class NewTradeSelector
	{
		private bool savePeriodIndex;
		private AdvancedDateTimePicker rangePicker;
		private Panel rangePanel;
		private AdvancedComboBox periodComboBox;
		private bool dropDownVisible;
		private AdvancedButton actionButton;
		private Panel mainPanel;
		private bool futureMode;
		private System.ComponentModel.IContainer components;
	}
}
