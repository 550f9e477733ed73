/*
 * Shows one basket order, either a paper order or one backed by a position, as a row in a quick
 * table. getValue maps a column index to a raw value taken from the order. getColumnLabel turns
 * that value into display text. The static arrays give each index its sort type and column
 * parameters. The constructor that takes an order subscribes to the order's Updated event and,
 * when there is one, to its position's change handler; both lead to fireUpdate, which calls
 * updateItem on each registered listener. Detach removes those subscriptions and clears the order.
 * Column indexes must stay aligned across the switch cases, the label branches and both static
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TradeSelectors;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using BasketPanel;
using BasketInterfaces;
using Orders2;
using Globals;
using __n59ec905d41edaaf54da3836d;
namespace OptionBasketUi
{
	internal partial class OptionBasketItem : QuickTableRowBase, IBasketRowItem
	{
		/// <summary>
		/// Builds a row with no order and subscribes to nothing, so Detach does nothing afterwards.
		/// Members that read order without a null check, such as CheckedState, ItemId and most
		/// getValue columns, need an order first.
		/// </summary>
		public OptionBasketItem()
			: base(null)
		{
			listeners = new List<IItemListener>();
			// The user is read once from the application context here and is not refreshed
			// afterwards.
			user = Session.AppContext.GetInstance().User;
			// GetHeaderValue indexes this array directly, so it has no entries until headers is
			// reassigned.
			headers = new string[0];
		}

		public OptionBasketItem(Order pos, ITradeOptionTrader optionTrader)
			: base(null)
		{
			listeners = new List<IItemListener>();
			user = Session.AppContext.GetInstance().User;
			headers = new string[0];
			order = pos;
			this.optionTrader = optionTrader;
			// A null order skips every subscription and leaves the check state unset.
			if (order != null)
			{
				order.Updated.Add(new OrderChangedHandler(OnOrderChanged));
				// Position-backed orders also refresh when their position changes; the cast
				// requires the position to be a Position3.
				if (order.Position != null)
				{
					((Position3)order.Position).AddChangedHandler(OnPositionChanged);
				}
				// Goes through the CheckedState setter, which writes Analyze back and calls
				// fireUpdate. No listener can be registered yet, so no notification goes out here.
				CheckedState = order.Analyze ? CheckState.Checked : CheckState.Unchecked;
			}
		}

		/// <summary>
		/// Refreshes on any change of the subscribed position without looking at the sender.
		/// </summary>
		private void OnPositionChanged(object sender, EventArgs e)
		{
			fireUpdate();
		}

		/// <summary>
		/// byQuote is ignored. The identity check limits refreshes to this row's own order.
		/// </summary>
		private void OnOrderChanged(Order paper, bool byQuote)
		{
			if (paper == order)
			{
				fireUpdate();
			}
		}

		/// <summary>
		/// Returns null after Detach or when the row was built without an order.
		/// </summary>
		public override Instrument2 GetCurrentInstrument()
		{
			return order?.RealInstrument;
		}

		/// <summary>
		/// Reverses the constructor's subscriptions, then drops the order. A second call is a
		/// no-op, but later calls that read order directly will find it null.
		/// </summary>
		public void Detach()
		{
			if (order != null)
			{
				order.Updated.Remove(new OrderChangedHandler(OnOrderChanged));
				if (order.Position != null)
				{
					((Position3)order.Position).RemoveChangedHandler(OnPositionChanged);
				}
				order = null;
			}
		}

		/// <summary>
		/// Indexes past the end of columnTypes sort as Double. columnTypes has 35 entries and
		/// columns has 36, so column 35 (Leverage) also falls back to Double.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < columnTypes.Length)
			{
				return columnTypes[columnIndex];
			}
			return QuickTableComparingType.Double;
		}

		/// <summary>
		/// The check state lives in order.Analyze rather than in the row, so a new row for the same
		/// order shows the same state.
		/// </summary>
		public override CheckState CheckedState
		{
			get
			{
				if (!order.Analyze)
				{
					return CheckState.Unchecked;
				}
				return CheckState.Checked;
			}
			set
			{
				// Notifies listeners so the table redraws the checkbox.
				order.Analyze = value == CheckState.Checked;
				fireUpdate();
			}
		}

		public string ItemId => order.Id;

		/// <summary>
		/// Counts only the static columns; extra columns keyed in extraValues are not included.
		/// </summary>
		public int ColumnCount()
		{
			return columns.Length;
		}

		/// <summary>
		/// Duplicates are ignored, so each listener gets one updateItem call per fireUpdate.
		/// </summary>
		public virtual void addItemListener(IItemListener listener)
		{
			if (!listeners.Contains(listener))
			{
				listeners.Add(listener);
			}
		}

		public virtual void removeItemListener(IItemListener listener)
		{
			if (listeners.Contains(listener))
			{
				listeners.Remove(listener);
			}
		}

		/// <summary>
		/// Called from the order and position handlers and from the CheckedState setter; listeners
		/// are notified in the order they were added.
		/// </summary>
		public virtual void fireUpdate()
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				listeners[i].updateItem(this);
			}
		}

		/// <summary>
		/// Returns a boxed raw value whose type differs from column to column. getColumnLabel casts
		/// these values by column index (for example to double or DateTime), so a case's return
		/// type can't change without changing the matching label branch. Extra values apply only at
		/// indexes past the static columns; any index without a case returns an empty string.
		/// </summary>
		public object getValue(int column)
		{
			double num;
			if (column >= columns.Length && extraValues.ContainsKey(column))
			{
				return extraValues[column];
			}
			switch (column)
			{
			case 0:
			{
				// Position-backed rows use the position's side formatting with the row's
				// displayMode; paper orders localize the side name of BuySell.
				if (order.Position != null)
				{
					return ((Position3)order.Position).FormatSide(false, true, displayMode);
				}
				string text = EnumLocalizer.SideToString(order.BuySell);
				return Localizer.Localize("general.trading." + text);
			}
			case 1:
				return order.GetStrike();
			case 2:
				return order.GetExpiryDate();
			case 3:
				// Sign multiplier: BuySell equal to 10000 gives +1, any other value gives -1.
				num = (order.BuySell == 10000) ? 1 : (-1);
				if (order.RealInstrument != null)
				{
					// Outside lot mode the amount is scaled by LotSize through decimal, then cast
					// back to double. For example, Amount 2 with LotSize 100 and a sign of -1
					// gives -200.
					return ((Session.AppContext.GetInstance().GetSettings().IsLotMode() ? order.Amount : ((double)((decimal)order.Amount * (decimal)order.RealInstrument.LotSize))) * num);
				}
				// Without a real instrument no lot size is available, so the stored amount is only
				// signed.
				return num * order.Amount;
			case 4:
				// OrderType -1 or 0 gives an empty cell. Otherwise a display order type, if
				// present, overrides the real type for the name.
				if (order.OrderType != -1 && order.OrderType != 0)
				{
					int? displayType = order.GetDisplayOrderType();
					return OrderTypeFormatter.GetName(displayType ?? order.OrderType, (string)null);
				}
				return string.Empty;
			case 5:
				// These two order types report a limit price of 0, which getColumnLabel shows as
				// an empty cell because it blanks values of 0 or less.
				if (order.OrderType == 10031 || order.OrderType == 10073)
				{
					return 0.0;
				}
				return order.GetLimitPrice();
			case 6:
				if (order.OrderType == 10031)
				{
					return 0.0;
				}
				if (order.OrderType == 10073)
				{
					return order.Price;
				}
				// For this type the Price field holds the stop value. In PointsPerSize mode it is
				// scaled by PointSize: Price 5 with PointSize 0.01 gives 0.05.
				if (order.OrderType == 10034)
				{
					double num3 = order.Price;
					if (Utils.OffsetMode == OffsetModeView.PointsPerSize && order.GetInstrument() != null)
					{
						num3 *= order.GetInstrument().PointSize;
					}
					return num3;
				}
				// Other types defer to the current user's order rule. A rule whose UsesStopPrice
				// result is null counts as using the stop price; with no rule the value is 0.
				IInstrumentRule rule = Session.AppContext.GetInstance().User.OrderRules.GetRule(order.OrderType);
				if (rule != null)
				{
					bool? usesStopPrice = rule.UsesStopPrice();
					if (!usesStopPrice.HasValue || usesStopPrice.Value)
					{
						return order.StopPrice;
					}
				}
				return 0.0;
			case 7:
				if (order.TIF == 0)
				{
					return string.Empty;
				}
				return Localizer.Localize("property." + EnumLocalizer.TimeInForceToString(order.TIF));
			case 8:
				// Offsets are multiplied by PointSize only in PointsPerSize mode with an
				// instrument present; otherwise the factor is 1. An offset of 20 with PointSize
				// 0.25 gives 5.
				return order.GetStopLossOffset() * ((Utils.OffsetMode == OffsetModeView.PointsPerSize && order.GetInstrument() != null) ? order.GetInstrument().PointSize : 1.0);
			case 33:
				return order.GetStopLossLimitOffset() * ((Utils.OffsetMode == OffsetModeView.PointsPerSize && order.GetInstrument() != null) ? order.GetInstrument().PointSize : 1.0);
			case 9:
				return order.GetTakeProfitOffset() * ((Utils.OffsetMode == OffsetModeView.PointsPerSize && order.GetInstrument() != null) ? order.GetInstrument().PointSize : 1.0);
			case 10:
				return order.Delta;
			case 11:
				return order.Gamma;
			case 12:
				return order.Vega;
			case 13:
				return order.Theta;
			case 14:
				return order.GetInterestRate();
			case 15:
				return order.ImpliedVolatility;
			case 16:
			{
				// Paper orders report 0. Position rows report the negated position fee; because
				// getColumnLabel blanks values of 0 or less, only a negative GetFee result ends up
				// displayed.
				double? num4 = ((order.Position == null) ? new double?(0.0) : (-order.Position.GetFee(true)));
				return num4;
			}
			case 17:
				// Only future underliers have a date. DateTime.MinValue has year 1, which
				// getColumnLabel turns into an empty cell.
				if (order.GetUnderlier() != null && order.GetUnderlier().isFutureSymbol())
				{
					return order.GetUnderlier().ExpDate;
				}
				return DateTime.MinValue;
			case 18:
				// Negative day counts are clamped to 0.
				return (order.CalcDaysToExpire() < 0) ? 0 : order.CalcDaysToExpire();
			case 19:
				if (order.Position != null)
				{
					return Localizer.Localize("OptionBasketitem.Position");
				}
				return Localizer.Localize("OptionBasketitem.Paper");
			// Columns 20 and 21 return booleans; getColumnLabel gives both an empty label.
			case 20:
				return order.Analyze;
			case 21:
				return order.CanSend();
			case 23:
				if (order != null && order.GetInstrument() != null && order.RealInstrument != null)
				{
					return order.RealInstrument.ShortName;
				}
				return "";
			case 24:
				// Only order type 10070 carries a manual date; other types get MinValue and an
				// empty label.
				if (order.OrderType == 10070)
				{
					return order.ManualDate;
				}
				return DateTime.MinValue;
			case 25:
				return order.IsTrailingStop();
			case 26:
				// The mode decides which field is checked for NaN: the price without offsets, the
				// offset with them. If that field is NaN the result is NaN; otherwise the
				// stop-loss price is returned in either mode.
				if ((!UsesPriceOffset && double.IsNaN(order.GetStopLossPrice())) || (UsesPriceOffset && double.IsNaN(order.GetStopLossOffset())))
				{
					return double.NaN;
				}
				return order.GetStopLossPrice();
			case 34:
				if ((!UsesPriceOffset && double.IsNaN(order.GetStopLossLimitPrice())) || (UsesPriceOffset && double.IsNaN(order.GetStopLossLimitOffset())))
				{
					return double.NaN;
				}
				return order.GetStopLossLimitPrice();
			case 27:
				// Take profit checks the global Utils.UsePriceOffsets() rather than
				// UsesPriceOffset, so trailing stops and types 10034 and 10076 do not switch it.
				if ((!Utils.UsePriceOffsets() && double.IsNaN(order.GetTakeProfitPrice())) || (Utils.UsePriceOffsets() && double.IsNaN(order.GetTakeProfitOffset())))
				{
					return double.NaN;
				}
				return order.GetTakeProfitPrice();
			case 28:
				if (order != null)
				{
					// Orders that don't support linking show an empty cell; any linking value
					// other than the four named ones is also empty.
					if (!order.SupportsLinking())
					{
						return "";
					}
					if (order.GetPriceLinking() == Order.PriceLinking.None)
					{
						return Localizer.Localize("enum.LinkingTypes.None");
					}
					if (order.GetPriceLinking() == Order.PriceLinking.Last)
					{
						return Localizer.Localize("enum.LinkingTypes.Last");
					}
					if (order.GetPriceLinking() == Order.PriceLinking.Bid)
					{
						return Localizer.Localize("enum.LinkingTypes.Bid");
					}
					if (order.GetPriceLinking() == Order.PriceLinking.Ask)
					{
						return Localizer.Localize("enum.LinkingTypes.Ask");
					}
					return "";
				}
				return "";
			case 29:
				// Five order types and unlinked orders report a link offset of 0. Otherwise the
				// offset is scaled by PointSize in PointsPerSize mode, as for the other offsets.
				if (order.OrderType == 10031 || order.OrderType == 10033 || order.OrderType == 10060 || order.OrderType == 10076 || order.OrderType == 10034 || order.GetPriceLinking() == Order.PriceLinking.None)
				{
					return 0.0;
				}
				return order.GetLinkOffset() * ((Utils.OffsetMode == OffsetModeView.PointsPerSize && order.GetInstrument() != null) ? order.GetInstrument().PointSize : 1.0);
			case 30:
				return ((order != null) ? order.GetCurrentPrice() : 0.0);
			case 31:
				return order.Rho;
			case 32:
				// With no order this returns the default ProductType, which getColumnLabel turns
				// into an empty string.
				return order?.ProductType ?? default(ProductType);
			case 35:
				// Leverage is shown only when the risk plan's margin type for this account,
				// instrument and product type is Leverage. Otherwise the value is null, which
				// getColumnLabel localizes as not available.
				if (order != null && RiskPlan.GetCalculateMarginType(order.Account, order.GetInstrument(), order.ProductType) == MarginTypes.Leverage)
				{
					return order.Leverage;
				}
				return null;
			default:
				return "";
			}
		}

		protected virtual string GetHeaderValue(int column)
		{
			return headers[column];
		}

		/// <summary>
		/// True when price offsets are enabled globally or the order type is 10034 or 10076;
		/// otherwise it follows the order's trailing-stop state.
		/// </summary>
		public bool UsesPriceOffset
		{
			get
			{
				if (!Utils.UsePriceOffsets() && order.OrderType != 10034 && order.OrderType != 10076)
				{
					return order.IsTrailingStop();
				}
				return true;
			}
		}

		/// <summary>
		/// Same as UsesPriceOffset except that trailing stops do not count, so a trailing stop with
		/// a type other than 10034 or 10076 under global offsets off gives false.
		/// </summary>
		public bool UsesStrictPriceOffset
		{
			get
			{
				if (!Utils.UsePriceOffsets() && order.OrderType != 10034)
				{
					return order.OrderType == 10076;
				}
				return true;
			}
		}

		/// <summary>
		/// Returns the display text and passes the raw getValue result out through o. Checks run in
		/// sequence and the first one that returns wins, so one column can pass through several
		/// blocks. Column 8, for example, meets the NaN blanking, then the position stop-loss
		/// suffix, then the points formatting.
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			if (column >= columns.Length && extraLabels.ContainsKey(column))
			{
				// For extra columns the out value comes from extraValues and the text from
				// extraLabels.
				o = extraValues[column];
				return extraLabels[column];
			}
			o = getValue(column);
			if (column == 1)
			{
				if (order != null && order.GetInstrument() != null)
				{
					// The strike is formatted to the instrument's price precision when an
					// instrument is present.
					return order.GetInstrument().formatPrice((double)o, true);
				}
				return o.ToString();
			}
			if (column == 2 || column == 17)
			{
				// Year 1 (DateTime.MinValue) and year 1900 both stand for no date and give an
				// empty cell.
				if (((DateTime)o).Year == 1 || ((DateTime)o).Year == 1900)
				{
					return "";
				}
				return Utils.FormatDate((DateTime)o);
			}
			if (column == 3)
			{
				// The sign is a prefix and the formatted amount stays positive, unlike the signed
				// number from getValue. A sell of 2 lots with LotSize 100 outside lot mode gives
				// "-" followed by 200 formatted.
				string text = ((order.BuySell == 10000) ? "+" : "-");
				if (order.RealInstrument != null)
				{
					double amount = Session.AppContext.GetInstance().GetSettings().IsLotMode() ? order.Amount : ((double)((decimal)order.Amount * (decimal)order.RealInstrument.LotSize));
					return text + PriceFormatter.FormatAmount(order.RealInstrument, amount, Session.AppContext.GetInstance().GetSettings().IsLotMode(), order.ProductType);
				}
				return text + order.Amount;
			}
			if (column == 7)
			{
				if (order.TIF != -1 && order.TIF != 0)
				{
					// TIF 11003 appends the good-till date in short date form.
					if (order.TIF == 11003)
					{
						return o.ToString() + " (" + order.GetGoodTillDate().ToShortDateString() + ")";
					}
					return o.ToString();
				}
				return "";
			}
			// Blanks the stop-loss cells when the field that matters in the current mode is NaN;
			// otherwise control goes on to the checks below.
			if (column == 8 || column == 26)
			{
				if ((!UsesPriceOffset && double.IsNaN(order.GetStopLossPrice())) || (UsesPriceOffset && double.IsNaN(order.GetStopLossOffset())))
				{
					return string.Empty;
				}
			}
			if (column == 33 || column == 34)
			{
				if ((!UsesPriceOffset && double.IsNaN(order.GetStopLossLimitPrice())) || (UsesPriceOffset && double.IsNaN(order.GetStopLossLimitOffset())))
				{
					return string.Empty;
				}
			}
			// Here the strict flag decides which take-profit field's NaN blanks the cell.
			if (column == 9 || column == 27)
			{
				if ((!UsesStrictPriceOffset && double.IsNaN(order.GetTakeProfitPrice())) || (UsesStrictPriceOffset && double.IsNaN(order.GetTakeProfitOffset())))
				{
					return string.Empty;
				}
			}
			if (column == 8 || column == 33)
			{
				// For position rows with a stop-loss order, type 10034 appends a trailing-stop
				// marker. This return comes before the points formatting below, so these cells use
				// plain ToString.
				if (order.Position != null && order.Position.GetStopLossOrder() != null)
				{
					int tIF = order.Position.GetStopLossOrder().GetOrderType();
					return o.ToString() + ((tIF == 10034) ? @" (Tr. Stop)" : string.Empty);
				}
			}
			// In PointsPerSize mode the offsets that getValue already multiplied by PointSize are
			// formatted as prices.
			if ((column == 8 || column == 33) && UsesPriceOffset && Utils.OffsetMode == OffsetModeView.PointsPerSize)
			{
				return order.RealInstrument.formatPrice((double)o, true);
			}
			if (column == 9 && UsesStrictPriceOffset && Utils.OffsetMode == OffsetModeView.PointsPerSize)
			{
				return order.RealInstrument.formatPrice((double)o, true);
			}
			if (column == 5 || (column == 6 && order.OrderType != 10034) || column == 16)
			{
				// Price-like columns blank null and non-positive values, which covers the 0
				// fallbacks from getValue.
				if (o == null || (double)o <= 0.0)
				{
					return "";
				}
				if (column == 5 && order.OrderType == 10070 && order.GetInstrument() != null)
				{
					return order.GetInstrument().formatPricePrecision((double)o);
				}
				// The formatting instrument is chosen in order: the position's instrument, then
				// the order's instrument, then the underlier.
				Instrument2 instrument = ((Position3)order.Position)?.Instrument ?? (((object)order.GetInstrument() != null) ? ((Instrument2)order.GetInstrument()) : ((Instrument2)order.GetUnderlier()));
				if (instrument == null)
				{
					return string.Empty;
				}
				return instrument.formatPrice((double)o, true);
			}
			if (column == 6 && order.OrderType == 10034)
			{
				// For type 10034 the stop value is shown raw unless PointsPerSize mode is on.
				if (Utils.OffsetMode != OffsetModeView.PointsPerSize)
				{
					return o.ToString();
				}
				return order.RealInstrument.formatPrice((double)o, true);
			}
			if (column == 10)
			{
				// Delta shows "---" when it is zero, when there is no instrument, or for an option
				// whose implied volatility is zero. Otherwise it is formatted with between 2 and 4
				// decimals, as Utils.GetPrecision chooses.
				if ((double)o == 0.0 || order.GetInstrument() == null || (order.GetInstrument().isOptionSymbol() && order.ImpliedVolatility == 0.0))
				{
					return "---";
				}
				return NumberFormatter.Format((double)o, Utils.GetPrecision((double)o, 2, 4));
			}
			if (column == 11 || column == 12 || column == 13 || column == 31)
			{
				// Gamma, vega, theta and rho are shown only for option instruments with nonzero
				// implied volatility.
				if (order.GetInstrument() == null || !order.GetInstrument().isOptionSymbol() || order.ImpliedVolatility == 0.0)
				{
					return "---";
				}
				return NumberFormatter.Format((double)o, Utils.GetPrecision((double)o, 2, 4));
			}
			// Blanked using the DaysToExpire property, not the clamped CalcDaysToExpire value from
			// getValue, and for instruments that are neither futures nor options.
			if (column == 18 && (order.DaysToExpire < 0 || order.GetInstrument() == null || !order.GetInstrument().isFutureOrOption()))
			{
				return "";
			}
			if (column == 20 || column == 21)
			{
				return "";
			}
			if (column == 24 && order.OrderType == 10070)
			{
				return o.ToString();
			}
			if (column == 24)
			{
				return "";
			}
			// The trailing-stop flag is hidden on position rows.
			if (column == 25 && order.Position != null)
			{
				return "";
			}
			if (column == 26 || column == 34 || column == 27)
			{
				// Absolute stop-loss, stop-loss-limit and take-profit prices print with up to nine
				// decimals and no trailing zeros, so 1.2500 becomes "1.25". Type 10076 shows "-".
				if (order.OrderType != 10076)
				{
					return ((double)o).ToString("0.#########");
				}
				return "-";
			}
			if (column == 14)
			{
				if ((double)o == 0.0)
				{
					return "";
				}
				// The rate is scaled to percent before formatting: 0.035 becomes 3.5, formatted
				// with precision 2 and followed by " %".
				return NumberFormatter.Format((double)o * 100.0, 2) + " %";
			}
			if (column == 15)
			{
				if ((double)o == 0.0)
				{
					return "";
				}
				// Implied volatility uses the culture's percent format with three decimals, so
				// 0.2534 shows as 25.340 percent.
				return ((double)o).ToString("P3");
			}
			if (column == 30)
			{
				double num = (double)o;
				if (num != 0.0)
				{
					return order.RealInstrument.formatPrice(num, true);
				}
				return string.Empty;
			}
			if (column == 32)
			{
				// The product type is formatted only when both an instrument and a ProductType
				// value are present.
				if (order?.GetInstrument() != null && o is ProductType)
				{
					return NumberFormatter.FormatProductType(order.GetInstrument(), (ProductType)o);
				}
				return "";
			}
			if (column == 35 && o == null)
			{
				return Localizer.Localize("general.N_A");
			}
			// Remaining columns, including extra-free cases such as Side and Symbol, fall back to
			// ToString of the raw value.
			return o.ToString();
		}

		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Localizer.Localize(GetHeaderValue(column));
		}

		public bool IsExpanded
		{
			get
			{
				return expanded;
			}
			set
			{
				expanded = value;
			}
		}

		/// <summary>
		/// Sets Hidden on the shared static ColumnParams every time it is called, from the current
		/// user's permissions and the product-type setting. The change affects every row, and it is
		/// applied only when a caller asks for that index.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			if (i == 24)
			{
				columns[i].Hidden = !Session.AppContext.GetInstance().User.IsAllowed("FUNCTION_POSITIONSADMIN", (Account)null);
			}
			if (i == 25)
			{
				columns[i].Hidden = !Session.AppContext.GetInstance().User.IsAllowed("FUNCTION_TRAILING_STOP", (Account)null);
			}
			if (i == 32)
			{
				columns[i].Hidden = !Utils.ShowProductType;
			}
			return columns[i];
		}

		/// <summary>
		/// Builds both per-column tables once for the type. Index i in each array must describe the
		/// same column as case i in getValue and getColumnLabel.
		/// </summary>
		static OptionBasketItem()
		{
			columnTypes = new QuickTableComparingType[]
			{
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.Date,
				QuickTableComparingType.Quantity,
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.String,
				QuickTableComparingType.Integer,
				QuickTableComparingType.Integer,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Date,
				QuickTableComparingType.Integer,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.Date,
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double,
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.Double
			};
			// Entries are in column index order, each starting with its localization key and
			// width. Inserting one shifts every later index in the switch, the label branches,
			// GetColumnParams and columnTypes.
			columns = new ColumnParams[]
			{
				new ColumnParams("OptionBasketitem.Side", 40, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Side, true),
				new ColumnParams("OptionBasketitem.Strike", 40, ColumnAlignment.Right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Date", 40, ColumnAlignment.Center, false, true, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Amount", 40, ColumnAlignment.Right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Amount, true),
				new ColumnParams("OptionBasketitem.OrderType", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Price", 40, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.StopPrice", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.TIF", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.SL_offset", 40, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.TP_offset", 40, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Delta", 40, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Gamma", 40, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Vega", 40, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Theta", 40, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Int rate", 40, ColumnAlignment.Right, false, false, false, true, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.IV", 40, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Fee", 40, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Fee, true),
				new ColumnParams("OptionBasketitem.UnderlierDate", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.DayToExpire", 40, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Type", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Analyze", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Send", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Remove", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Symbol", 40, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Symbol, true),
				new ColumnParams("OptionBasketitem.ManualDate", 90, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.TrailingStop", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.SL_absolute", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.TP_absolute", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.Link", 40, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.Offset", 40, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.CurrentPrice", 40, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Price, true),
				new ColumnParams("OptionBasketitem.Rho", 40, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("OptionBasketitem.ProductType", 40, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.SLL_Offset", 40, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.SLL_Price", 70, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("panel.BasketOrder.Leverage", 40, ColumnAlignment.Center, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true)
			};
		}
	}
}
