using AccountSelection;
using Core2;
using Resources;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Accounts
{
	/// <summary>
	/// The fields of PositionBalanceRow that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class PositionBalanceRow
	{
		private ConcurrentDictionary<string, IPosition> positions;
		private PositionBalanceData priceCalculator;
		private Account _account;
		private bool _isExpanded;
	}
}
