/*
 * Holds the configurable appearance and state of a scalper ladder control: layout sizes, colours,
 * the current instrument and the current account. Layout and bid/ask colour setters rebuild the
 * price steps, and the other colour setters replace their cached brushes. Changing the instrument
 * or the account pushes the new value to the ladder, columns and order entry panel, then sets the
 * layout and render invalidation flags for later passes to act on. A working order for the current
 * instrument, account and product type can be looked up and checked against the set of listed
 * order ids.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;

namespace App.Scalper
{
	public partial class ScalperControl : Control, ILocalizable, IQuoteListener, IThemeable, Localization.ILanguageAware
	{
		[Category("Appearance")]
		public int ColumnWidth
		{
			get
			{
				return _columnWidth;
			}
			set
			{
				// Like every layout property and the bid and ask colours here, the value is stored
				// before RebuildPriceSteps runs, so the rebuild sees the new setting.
				_columnWidth = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public int RowHeight
		{
			get
			{
				return _rowHeight;
			}
			set
			{
				_rowHeight = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public Color BidColor
		{
			get
			{
				return _bidColor;
			}
			set
			{
				_bidColor = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public Color AskColor
		{
			get
			{
				return _askColor;
			}
			set
			{
				_askColor = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public int TextPaddingLeft
		{
			get
			{
				return _textPaddingLeft;
			}
			set
			{
				_textPaddingLeft = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public int TextPaddingTop
		{
			get
			{
				return _textPaddingTop;
			}
			set
			{
				_textPaddingTop = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public int RowSpacing
		{
			get
			{
				return _rowSpacing;
			}
			set
			{
				_rowSpacing = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public int ColumnSpacing
		{
			get
			{
				return _columnSpacing;
			}
			set
			{
				_columnSpacing = value;
				RebuildPriceSteps();
			}
		}

		[Category("Appearance")]
		public Color LastPriceColor
		{
			get
			{
				return _lastPriceColor;
			}
			set
			{
				_lastPriceColor = value;
				// Each brush-backed colour disposes the previous brush before creating a new one;
				// on the first set the brush is null and is only created.
				if (_lastPriceBrush != null) _lastPriceBrush.Dispose();
				_lastPriceBrush = new SolidBrush(_lastPriceColor);
			}
		}

		[Category("Appearance")]
		public Color PositionColor
		{
			get
			{
				return _positionColor;
			}
			set
			{
				_positionColor = value;
				if (_positionBrush != null) _positionBrush.Dispose();
				_positionBrush = new SolidBrush(_positionColor);
			}
		}

		[Category("Appearance")]
		public Color ProfitColor
		{
			get
			{
				return _profitColor;
			}
			set
			{
				_profitColor = value;
				if (_profitBrush != null) _profitBrush.Dispose();
				_profitBrush = new SolidBrush(_profitColor);
			}
		}

		[Category("Appearance")]
		public Color LossColor
		{
			get
			{
				return _lossColor;
			}
			set
			{
				_lossColor = value;
				if (_lossBrush != null) _lossBrush.Dispose();
				_lossBrush = new SolidBrush(_lossColor);
			}
		}

		[Category("Appearance")]
		public Color OrderColor
		{
			get
			{
				return _orderColor;
			}
			set
			{
				_orderColor = value;
				if (_orderBrush != null) _orderBrush.Dispose();
				_orderBrush = new SolidBrush(_orderColor);
			}
		}

		[Category("Appearance")]
		public Color StopColor
		{
			get
			{
				return _stopColor;
			}
			set
			{
				_stopColor = value;
				if (_stopBrush != null) _stopBrush.Dispose();
				_stopBrush = new SolidBrush(_stopColor);
			}
		}

		[Category("Appearance")]
		public Color TargetColor
		{
			get
			{
				return _targetColor;
			}
			set
			{
				_targetColor = value;
				if (_targetBrush != null) _targetBrush.Dispose();
				_targetBrush = new SolidBrush(_targetColor);
			}
		}

		[Category("Appearance")]
		public Color SpreadColor
		{
			get
			{
				return _spreadColor;
			}
			set
			{
				_spreadColor = value;
				if (_spreadBrush != null) _spreadBrush.Dispose();
				_spreadBrush = new SolidBrush(_spreadColor);
			}
		}

		[Browsable(false)]
		internal Color GridColor
		{
			get
			{
				return _gridColor;
			}
			set
			{
				// Only the value is stored: no brush is rebuilt and nothing is invalidated.
				_gridColor = value;
			}
		}

		[Browsable(false)]
		public Calendar.Instrument2 CurrentInstrument
		{
			get
			{
				return _instrument;
			}
			set
			{
				// Assigning the same instrument returns early, skipping the resubscription and the
				// clearing of cached cells.
				if (_instrument == value)
				{
					return;
				}
				// The permission is re-read on every instrument change, checked with a null
				// account.
				_copyLevel2Items = AppContext2.AppContext.CurrentUser().Permissions.IsFunctionEnabled("FUNCTION_NEED_COPY_LEVEL2ITEMS_IN_SCALPER", (Account)null);
				SetCooldown();
				// Unsubscribing before the field changes targets the old instrument, and
				// subscribing after it targets the new one.
				UnsubscribeFromQuotes();
				_instrument = value;
				_ladder.Instrument = _instrument;
				SubscribeToQuotes();
				RefreshPrices(_instrument);
				// Long trading is allowed only for long-only or long-short instruments; a null
				// instrument gives false.
				_isLongAllowed = _instrument != null && (_instrument.TradingPositionType == TradingPositionType.TRADING_INSTRUMENT_POSITION_LONG_ONLY || _instrument.TradingPositionType == TradingPositionType.TRADING_INSTRUMENT_POSITION_LONG_SHORT);
				// Cached bid, ask and trade cells belong to the previous instrument and are
				// dropped so they are not drawn against the new prices.
				_bidCells.Clear();
				_askCells.Clear();
				_tradeCells.Clear();
				if (_orderEntryPanel != null)
				{
					_orderEntryPanel.IsOEAvailable = true;
					_orderEntryPanel.SetSymbol(_instrument);
				}
				_layout.NeedsRecalculation = true;
				_renderState.Invalidated = true;
			}
		}

		/// <summary>
		/// Every early exit zeroes the axis value and both best prices, so a missing instrument,
		/// quote or a NaN side leaves no prices from the previous instrument.
		/// </summary>
		private void RefreshPrices(Calendar.Instrument2 ins)
		{
			if (ins == null)
			{
				_priceAxis.SetValue(0.0);
				// Only a null instrument clears the step; with an instrument the step is the point
				// size even when there is no quote.
				_priceAxis.Step = 0.0;
				_bestBid = (_bestAsk = 0.0);
				return;
			}
			_priceAxis.SetInstrument(ins);
			_priceAxis.Step = ins.PointSize;
			if (ins.LastQuote == null)
			{
				_priceAxis.SetValue(0.0);
				_bestBid = (_bestAsk = 0.0);
				return;
			}
			double bid = _instrument.Level1.getBid(CurrentAccount);
			double ask = _instrument.Level1.getAsk(CurrentAccount);
			if (double.IsNaN(bid) || double.IsNaN(ask))
			{
				_priceAxis.SetValue(0.0);
				_bestBid = (_bestAsk = 0.0);
				return;
			}
			bid = _instrument.RoundPriceToNearestPointSize(bid);
			ask = _instrument.RoundPriceToNearestPointSize(ask);
			_priceAxis.SetValue(bid);
			_bestBid = bid;
			_bestAsk = ask;
			// The midpoint is taken in decimal, so a bid of 100.25 and an ask of 100.75 centre the
			// viewport on exactly 100.5.
			_priceAxis.CenterOn(_viewport, (decimal)(_bestBid + _bestAsk) / 2m);
		}

		[Browsable(false)]
		public Account CurrentAccount
		{
			get
			{
				return _account;
			}
			set
			{
				// The new account is passed to the ladder, every price and volume column and the
				// order entry panel, which receives the login or null.
				SetCooldown();
				_account = value;
				_ladder.Account = _account;
				for (int i = 0; i < _priceColumns.Length; i++)
				{
					_priceColumns[i].Account = _account;
				}
				for (int i = 0; i < _volumeColumns.Length; i++)
				{
					_volumeColumns[i].Account = _account;
				}
				if (_orderEntryPanel != null)
				{
					_orderEntryPanel.SetAccount(_account != null ? _account.AccountLogin : null);
				}
				_renderState.Invalidated = true;
			}
		}

		/// <summary>
		/// Returns the first cached order of the current account matching the instrument, the
		/// account and the selected product type, or null when the account or instrument is unset
		/// or nothing matches; each cached item is cast to Calendar.Order.
		/// </summary>
		[Browsable(false)]
		private Calendar.IPosition FindWorkingOrder
		{
			get
			{
				Calendar.IPosition result = null;
				if (_account != null && _instrument != null)
				{
					foreach (Calendar.IPosition item in _account.FDataCache.GetOrdersCache().GetAll())
					{
						if (Calendar.NumberFormat.SameInstrument(((Calendar.Order)item).Instrument, _instrument) && ((Calendar.Order)item).GetAccount() == _account && ((Calendar.Order)item).ProductType == SelectedProductType)
						{
							result = item;
							break;
						}
					}
				}
				return result;
			}
		}

		private bool IsWorkingOrderListed()
		{
			// True only when a matching working order exists and its id is in _listedOrderIds.
			Calendar.IPosition workingOrder = FindWorkingOrder;
			if (workingOrder != null)
			{
				return _listedOrderIds.Contains(((Calendar.Order)workingOrder).GetOrderId());
			}
			return false;
		}
	}
}
