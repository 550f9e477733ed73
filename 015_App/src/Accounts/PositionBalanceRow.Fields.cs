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
using Instruments2;
using ITableItem2;

namespace Accounts
{
	/// <summary>
	/// The fields of PositionBalanceRow that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class PositionBalanceRow
	{
		private ConcurrentDictionary<string, OrderTypes.Position2> positions;
		private PositionBalanceData priceCalculator;
		private Account _account;
		private bool _isExpanded;
		// The number format of the balance figures (two decimals), set up once by the static constructor.
		private static TradeHistory.NumberFormatter NumberFormatInfo;

		/// <summary>The instrument the row sums positions of, its listeners, its key (the text of the balance key) and
		/// whether it aggregates the instrument's routes; the account its trading actions use (the panel's linked account).</summary>
		private IInstrument _instrument;
		private ArrayList _listeners;
		private string _keyItem;
		private bool _aggregated;
		private ProductType position_key_field;
		private Account _selectedAccount;
		private string[] columnNames;

		/// <summary>The default columns and their value types (filled by the static constructor, in column order).</summary>
		private static ColumnParams[] COLUMN_PARAMETERS_DEFAULT;
		private static QuickTableComparingType[] COLUMN_DATA_TYPE_MAP;
	}
}
