using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading;
using AccountColumns;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of AccountDetailsRenderer that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class AccountDetailsRenderer
	{
		private static Dictionary<AccountValueId, AccountValueId> secondValueFields;
		private static List<string> coloredValueKeys;
		private SolidBrush widgetUpBrush;
		private SolidBrush widgetDownBrush;
	}
}
