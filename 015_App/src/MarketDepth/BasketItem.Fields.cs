using AccountSelection;
using Accounts;
using Resources;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace MarketDepth
{
	/// <summary>
	/// The fields of BasketItem that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class BasketItem
	{
		private List<IItemListener> listeners;
		private string[] stringHeaders;
		private global::Charting.UserSession orderConfig;
		private PricingLibrary.OptionTrader optionTrader;
		private Dictionary<int, object> dynamicShortValues = new Dictionary<int, object>();
		private Dictionary<int, string> dynamicLabels = new Dictionary<int, string>();
		public global::Trading.Orders.PaperOrder Paper { get; private set; }
		private bool isSortable;
	}
}
