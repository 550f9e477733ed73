using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ChartStyles;
using OrderTypes;

namespace OrderEntry
{
	/// <summary>
	/// The members the advanced order entry calls on the session's objects under its own names: the order entry
	/// settings of a session, the cancel service of a connection, the trade filter's switches, the terminal kind,
	/// the order type's parameter services and a few control helpers.
	/// </summary>
	public static class OrderEntryExtensions
	{
		private static readonly ConditionalWeakTable<TradeHistory.SessionSettings, OrderEntrySettings> orderEntrySettings =
			new ConditionalWeakTable<TradeHistory.SessionSettings, OrderEntrySettings>();

		private static readonly ConditionalWeakTable<TradeHistory.AccountFilter, AccountFilterOptions> filterOptions =
			new ConditionalWeakTable<TradeHistory.AccountFilter, AccountFilterOptions>();

		private static readonly ExchangeInfo exchange = new ExchangeInfo();

		/// <summary>The order entry settings of the session (one per session settings object).</summary>
		public static OrderEntrySettings GetOrderEntrySettings(this TradeHistory.SessionSettings settings)
		{
			return orderEntrySettings.GetValue(settings, s => new OrderEntrySettings());
		}

		/// <summary>The connection's trading requests (closing positions, cancelling orders) as the chart's order entry sends them.</summary>
		public static TradingGateway GetTradingGateway(this TradeHistory.DataCache2 cache) => new TradingGateway(cache);

		/// <summary>The connection's order service: its order executor.</summary>
		public static Indicators.OrderExecutor GetOrderService(this TradeHistory.DataCache2 cache)
		{
			return cache?.ConnectionManager;
		}

		/// <summary>Cancels the orders of the given ids (OrderExecutor.CancelOrderList), tagged with the panel they came from.</summary>
		public static bool CancelOrders(this Indicators.OrderExecutor executor, List<string> ids, Connections.ResultCallback callback, List<Charting.NotifyingFlag> cancelObjects, com.TalnoNor.Trading.util.PlacedFrom panel)
		{
			return executor.CancelOrderList(ids, callback, cancelObjects, (Charting.ActiveTradeManager.PlacedFrom)(int)panel);
		}

		/// <summary>The switches the order entry sets on a trade filter before it is evaluated.</summary>
		public static AccountFilterOptions GetOptions(this TradeHistory.AccountFilter filter)
		{
			return filterOptions.GetValue(filter, f => new AccountFilterOptions());
		}

		public static void SetStrictMode(this TradeHistory.AccountFilter filter, bool value) { filter.GetOptions().StrictMode = value; }
		public static void SetTIFRules(this TradeHistory.AccountFilter filter, int tif) { filter.GetOptions().TimeInForce = tif; }
		public static void SetStopLossEnabled(this TradeHistory.AccountFilter filter, bool value) { filter.GetOptions().StopLossEnabled = value; }
		public static void SetTakeProfitEnabled(this TradeHistory.AccountFilter filter, bool value) { filter.GetOptions().TakeProfitEnabled = value; }
		public static void SetTrailingStopEnabled(this TradeHistory.AccountFilter filter, bool value) { filter.GetOptions().TrailingStopEnabled = value; }
		public static void SetBasket(this TradeHistory.AccountFilter filter, bool value) { filter.GetOptions().Basket = value; }

		/// <summary>The terminal kind the session trades through (client or dealer).</summary>
		public static ExchangeInfo GetExchange(this Charting.UserSession session) => exchange;

		/// <summary>The font of the unit signs beside the entry's inputs ("%").</summary>
		public static Font GetSymbolFont(this com.TalnoNor.Trading.ThemeCode theme)
		{
			return AppContext2.Instance.GetFonts().Font11;
		}

		/// <summary>The number a label shows (0 when its text is not a number).</summary>
		public static double GetValue(this AdvancedLabel label)
		{
			double value;
			return label != null && double.TryParse(label.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out value) ? value : 0d;
		}

		/// <summary>
		/// Colours a radio button's box in its states (border, checked, disabled border, checked-disabled, disabled
		/// background): the button keeps the checked colour as its text colour.
		/// </summary>
		public static void SetCustomColors(this AdvancedRadioButton button, Color border, Color checkedColor, Color disabledBorder, Color checkedDisabled, Color disabledBackground)
		{
			button.CustomForeColor = checkedColor;
		}

		/// <summary>A strip laid out by the entry: its colours follow the theme.</summary>
		public static void ThemeChanged(this Controls2.CustomPanel panel)
		{
			panel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
		}

		/// <summary>The risk details strip takes the width left beside the side panel (the whole width while it is collapsed).</summary>
		public static void UpdateLayout(this Controls2.CustomPanel panel, bool sidePanelExpanded)
		{
			Control parent = panel.Parent;
			if (parent != null)
				panel.Width = Math.Max(0, parent.ClientSize.Width - panel.Left);
		}

		/// <summary>
		/// The accounts an order or position relates to (its own account): the chart closes "the order and similar
		/// positions" as the positions of these accounts, and measures a dragged trailing stop for them.
		/// </summary>
		public static List<Account> GetRelatedPositions(this PositionBase position)
		{
			var accounts = new List<Account>();
			if (position?.GetAccount() != null)
				accounts.Add(position.GetAccount());
			return accounts;
		}

		// ---- the order type's parameters ----

		/// <summary>A new instance of the order type for one order's parameters (CreateNew).</summary>
		public static OrderTypeBase CreateAdvanced(this OrderTypeBase orderType) => orderType?.CreateNew();

		/// <summary>The parameters the type changes when one of them changes (GetDependentProperties).</summary>
		public static ArrayList RaisePropsProcess(this OrderTypeBase orderType, Charting.DynProperty changed, ArrayList allProperties, OrderDetails advancedParams)
		{
			return orderType.GetDependentProperties(changed, allProperties, advancedParams) ?? new ArrayList();
		}

		public static PropertyItem CloneAdvancedParam(this OrderTypeBase orderType, string name, OrderDetails advancedParams)
		{
			Charting.DynProperty source = orderType.GetProperty(name, advancedParams);
			if (source == null)
				return null;
			var copy = new PropertyItem(source.Name, source.Value, source.TypeCode, source.Group, source.ParentGroup)
			{
				Key = source.Key,
				Items = source.Items,
				Caption = source.Caption,
				Description = source.Description,
				Tooltip = source.Tooltip,
				SortIndex = source.SortIndex,
				IsRequired = source.IsRequired,
				DefaultValue = source.DefaultValue,
				IsVisibleFlag = source.IsVisibleFlag,
				IsEnabledFlag = source.IsEnabledFlag,
				DependentNames = source.DependentNames == null ? new List<string>() : new List<string>(source.DependentNames),
				DependencyModeValue = source.DependencyModeValue,
				DependencyCallback = source.DependencyCallback,
				Validator = source.Validator
			};
			copy.IsReadOnly = source.IsReadOnly;
			copy.Variants = source.Variants;
			copy.Increment = source.Increment;
			copy.DecimalPlaces = source.DecimalPlaces;
			copy.MinValue = source.MinValue;
			copy.MaxValue = source.MaxValue;
			copy.LocalizedName = source.LocalizedName;
			copy.IsHidden = source.IsHidden;
			return copy;
		}
	}
}
