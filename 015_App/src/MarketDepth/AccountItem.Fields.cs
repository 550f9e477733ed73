using AccountSelection;
using Accounts;
using Resources;
using System.Collections.Generic;
using System;
using com.TalnoNor.Trading.util;
using OmnibusAccountData = OrderTypes.AccountSummary;

namespace MarketDepth
{
	/// <summary>
	/// The fields of AccountItem that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class AccountItem
	{
		private OmnibusAccountData anwm;
		private List<IItemListener> anwn;
		private string[] anwo;
		private static ColumnParams[] anwr;
		private bool anwp;
		private static QuickTableComparingType[] anwq;
	}
}
