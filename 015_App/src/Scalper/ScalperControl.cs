/*
 * Holds the appearance and trading-context properties of a ladder-style WinForms control, and
 * derives the quote prices that position its scale. Layout setters store the value and call
 * RecalculateRanges, while the order and price color setters swap in a new SolidBrush. Setting
 * Instrument or TradingAccount starts a cooldown, passes the new value to the child panels and
 * buttons, and calls UpdatePrices, which rounds the bid and ask and recenters the scale on their
 * midpoint. FindOrder and CanModifyProtection find a matching open position and check whether its
 * stop-loss or take-profit may be changed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.cache;

namespace Scalper
{
	public partial class ScalperControl : Control, Resources.IInstrumentHost, IQuoteListener, Resources.IPropertyProvider, Resources.IAccountHost
	{
		/// <summary>
		/// Each layout setter recalculates ranges on every assignment, even when the value is
		/// unchanged.
		/// </summary>
		public int RowHeight
		{
			get
			{
				return rowHeight;
			}
			set
			{
				rowHeight = value;
				RecalculateRanges();
			}
		}
		public int ColumnWidth
		{
			get
			{
				return columnWidth;
			}
			set
			{
				columnWidth = value;
				RecalculateRanges();
			}
		}
		public Color GridColor
		{
			get
			{
				return gridColor;
			}
			set
			{
				gridColor = value;
				// Unlike the bid, ask and order colors, grid and text colors have no cached brush,
				// so they go through a range recalculation instead.
				RecalculateRanges();
			}
		}
		public Color TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
				RecalculateRanges();
			}
		}
		public int LevelSpacing
		{
			get
			{
				return levelSpacing;
			}
			set
			{
				levelSpacing = value;
				RecalculateRanges();
			}
		}
		public int TopPadding
		{
			get
			{
				return topPadding;
			}
			set
			{
				topPadding = value;
				RecalculateRanges();
			}
		}
		public int BottomPadding
		{
			get
			{
				return bottomPadding;
			}
			set
			{
				bottomPadding = value;
				RecalculateRanges();
			}
		}
		public int LeftPadding
		{
			get
			{
				return leftPadding;
			}
			set
			{
				leftPadding = value;
				RecalculateRanges();
			}
		}
		public bool CenterOnPrice
		{
			get
			{
				return centerOnPrice;
			}
			set
			{
				// Acts only on a real change: it flags an auto-center and recomputes prices so the
				// ladder can move to the current quote.
				if (centerOnPrice != value)
				{
					centerOnPrice = value;
					needsAutocenter = true;
					UpdatePrices(instrument);
				}
			}
		}
		public Color BidColor
		{
			get
			{
				return bidColor;
			}
			set
			{
				bidColor = value;
				// A new brush is made on every set; the previous one is disposed here.
				if (bidBrush != null) bidBrush.Dispose();
				bidBrush = new SolidBrush(bidColor);
			}
		}
		public Color AskColor
		{
			get
			{
				return askColor;
			}
			set
			{
				askColor = value;
				if (askBrush != null) askBrush.Dispose();
				askBrush = new SolidBrush(askColor);
			}
		}
		public Color LastTradeColor
		{
			get
			{
				return lastTradeColor;
			}
			set
			{
				lastTradeColor = value;
				if (lastTradeBrush != null) lastTradeBrush.Dispose();
				lastTradeBrush = new SolidBrush(lastTradeColor);
			}
		}
		public Color PositionColor
		{
			get
			{
				return positionColor;
			}
			set
			{
				positionColor = value;
				if (positionBrush != null) positionBrush.Dispose();
				positionBrush = new SolidBrush(positionColor);
			}
		}
		public Color BuyOrderColor
		{
			get
			{
				return buyOrderColor;
			}
			set
			{
				buyOrderColor = value;
				if (buyOrderBrush != null) buyOrderBrush.Dispose();
				buyOrderBrush = new SolidBrush(buyOrderColor);
			}
		}
		public Color SellOrderColor
		{
			get
			{
				return sellOrderColor;
			}
			set
			{
				sellOrderColor = value;
				if (sellOrderBrush != null) sellOrderBrush.Dispose();
				sellOrderBrush = new SolidBrush(sellOrderColor);
			}
		}
		public Color StopColor
		{
			get
			{
				return stopColor;
			}
			set
			{
				stopColor = value;
				if (stopBrush != null) stopBrush.Dispose();
				stopBrush = new SolidBrush(stopColor);
			}
		}
		public Color TargetColor
		{
			get
			{
				return targetColor;
			}
			set
			{
				targetColor = value;
				if (targetBrush != null) targetBrush.Dispose();
				targetBrush = new SolidBrush(targetColor);
			}
		}

		/// <summary>
		/// Only stored; no brush is cached for this color.
		/// </summary>
		internal Color HighlightColor
		{
			get
			{
				return highlightColor;
			}
			set
			{
				highlightColor = value;
			}
		}

		public Trading.Orders.IInstrument Instrument
		{
			get
			{
				return instrument;
			}
			set
			{
				// Assigning the same instance returns early, which skips the cooldown,
				// resubscription and the clearing of markers and selections.
				if (instrument == value)
				{
					return;
				}
				// This permission is read again on each instrument change, so a change to the
				// session's rights takes effect at the next switch.
				copyLevel2Items = global::Charting.UserSession.Current.
					IsFunctionAllowed("FUNCTION_NEED_COPY_LEVEL2ITEMS_IN_SCALPER", null);
				StartCooldown();
				// Unsubscribing must happen before the field is replaced so the old instrument's
				// feed is released; subscribing follows the assignment so it targets the new one.
				UnsubscribeQuotes();
				instrument = value;
				orderPanel.Instrument = instrument;
				SubscribeQuotes();
				UpdatePrices(instrument);
				// True only for futures or options, and false when no instrument is set.
				isDerivative = instrument != null && (instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES || instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS);
				// Markers, cooldown orders and selected levels belong to the previous instrument
				// and are dropped.
				orderMarkers.Clear();
				cooldownOrders.Clear();
				selectedLevels.Clear();
				if (tradeDetailsUc != null)
				{
					tradeDetailsUc.SetSymbol(instrument);
				}
				Cumulative.Instrument = instrument;
				priceLadder.NeedsRebuild = true;
				panelHost.NeedsRedraw = true;
			}
		}
		private void UpdatePrices(Trading.Orders.IInstrument ins)
		{
			// There are three early exits: no instrument, no last quote, or a NaN bid or ask. Each
			// one zeroes bid, ask and the base price, but keeps the scale's instrument and tick
			// size where they were already set.
			if (ins == null)
			{
				scaleSettings.BasePrice = 0;
				scaleSettings.TickSize = 0;
				ask = (bid = 0);
				return;
			}
			scaleSettings.Instrument = ins;
			scaleSettings.TickSize = ins.PointSize;
			if (ins.LastQuote == null)
			{
				scaleSettings.BasePrice = 0;
				ask = (bid = 0);
				return;
			}
			double val = instrument.Level1.getBid(TradingAccount);
			double val2 = instrument.Level1.getAsk(TradingAccount);
			if (double.IsNaN(val) || double.IsNaN(val2))
			{
				scaleSettings.BasePrice = 0;
				ask = (bid = 0);
				return;
			}
			// Prices are snapped to the point size before use. For example, a rounded bid of
			// 100.25 and ask of 100.50 recenter the scale at 100.375.
			val = (double)instrument.RoundPriceToNearestPointSize(val);
			val2 = (double)instrument.RoundPriceToNearestPointSize(val2);
			bid = val;
			ask = val2;
			scaleSettings.Recenter(ladderRect, (decimal)(bid + ask) / 2m);
		}
		public com.TalnoNor.Trading.cache.Account TradingAccount
		{
			get
			{
				return account;
			}
			set
			{
				// There is no equality check here, so every assignment restarts the cooldown and
				// pushes the account to the order panel and to every order and quick button.
				StartCooldown();
				account = value;
				orderPanel.Account = account;
				for (int i = 0; i < orderButtons.Length; i++)
				{
					orderButtons[i].Account = account;
				}
				for (int j = 0; j < quickButtons.Length; j++)
				{
					quickButtons[j].Account = account;
				}
				if (tradeDetailsUc != null)
				{
					tradeDetailsUc.SetAccount(account);
				}
				// Bid and ask are read per account, so prices are recomputed after the switch.
				UpdatePrices(instrument);
				panelHost.NeedsRedraw = true;
			}
		}
		private OrderTypes.Position2 FindOrder
		{
			get
			{
				OrderTypes.Position2 fallbackTask = null;

				if (account != null && instrument != null)
				{
					// A null data cache is replaced by an empty list, so the result is null rather
					// than an exception.
					foreach (OrderTypes.Position2 task in account.FDataCache?.OpenOrdersCache.Positions
						?? new List<OrderTypes.Position2>()
					)
					{
						// The first position matching instrument, account and selected product
						// category wins, and later matches are ignored.
						if (CachedInstrument.AreSameInstrument(task.InstrumentKey, instrument) &&
						task.GetAccount() == account &&
						task.ProductCategory == SelectedProductType) {
							fallbackTask = task;
							break;
						}
					}
				}

				return fallbackTask;
			}
		}

		/// <summary>
		/// Returns false when there is no matching position or its order type is not allowed.
		/// Otherwise the stop-loss or take-profit allowance check decides.
		/// </summary>
		private bool CanModifyProtection(bool isSL)
		{
			OrderTypes.Position2 task = FindOrder;
			if (task == null)
			{
				return false;
			}
			if (!allowedOrderTypes.Contains(task.GetOrderType()))
			{
				return false;
			}
			if (isSL)
			{
				return
				TradeHistory.TradeAllowance.CheckOrderSl(task)
				.IsAllowed;
			}
			return
			TradeHistory.TradeAllowance.CheckOrderTp(task)
			.IsAllowed;
		}
	}
}
