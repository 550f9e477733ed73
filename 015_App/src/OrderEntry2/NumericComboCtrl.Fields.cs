using Controls2;
using Core2;
using Resources;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of NumericComboCtrl that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class NumericComboCtrl
	{
		private bool airz;
		protected AdvancedNumeric aiso;
		private Color aisa;
		private int aisg;
		private bool aish;
		private static Pen aisi;
		private static Pen aisj;
		private static Pen aisk;
		private static Pen aisl;
		private static Pen aism;
		protected AdvancedButton aisq;
		protected AdvancedControls.NumericControl aisp;
	}
}
