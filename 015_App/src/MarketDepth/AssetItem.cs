/*
 * Presents one asset held by an account as a quick-table row, combining the asset, its per-account
 * data and an optional instrument that supplies the last price. The instrument is subscribed for
 * bid, ask and trade events, and newQuote turns selected quote types into fireUpdate calls; asset
 * info changes arrive through OnAssetInfoUpdated, which reloads the per-account data first.
 * getValue produces raw cell values by column number and getColumnLabel formats them, rounding
 * quantities, formatting prices and showing N/A for missing values. Dispose sets a flag that
 * silences fireUpdate, unsubscribes from the instrument and from the asset-info event, and drops
 * every reference exactly once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Instruments2;
using Core2;
using ITableItem2;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;

namespace MarketDepth
{
	public partial class AssetItem : TableItemBase, ITableItem, IQuoteListener, App.Grid.IMenuSortable, IDisposable
	{
		public Trading.Orders.IInstrument Instrument
		{
			get
			{
				return anvq;
			}
			private set
			{
				anvq = value;
			}
		}

		/// <summary>
		/// With no asset the exchange is always empty. Otherwise an empty or null stored value is
		/// replaced by the asset's first sell exchange; if the asset has none, FirstOrDefault gives
		/// null and the lookup is tried again on the next read.
		/// </summary>
		public string ExchangeName
		{
			get
			{
				if (anvv != null)
				{
					if (string.IsNullOrEmpty(anvr))
					{
						anvr = Enumerable.FirstOrDefault(anvv.SellExchanges);
					}
					return anvr;
				}
				return string.Empty;
			}
			set
			{
				anvr = value;
			}
		}

		public string ItemId => anvs;

		/// <summary>
		/// The event fires for any asset, so updates for other assets are ignored. The data is
		/// reloaded before listeners are told, so they read the new values.
		/// </summary>
		private void OnAssetInfoUpdated(Asset asset)
		{
			if (anvv != asset)
			{
				return;
			}
			RefreshAssetData();
			fireUpdate();
		}

		/// <summary>
		/// Does nothing when the account source is null, which leaves the previously loaded
		/// per-account data in place.
		/// </summary>
		public void RefreshAssetData()
		{
			if (anvu != null)
			{
				anvw = anvu.GetAssetDataInfoByName(anvv.Name);
			}
		}

		/// <summary>
		/// NaN marks a missing instrument; getColumnLabel turns it into N/A.
		/// </summary>
		private double LastPrice
		{
			get
			{
				if (Instrument == null)
				{
					return double.NaN;
				}
				return Instrument.Level1.getLastPrice(anvu, true);
			}
		}

		public bool NeedSortMenu => true;

		/// <summary>
		/// Only quote messages whose Type is 1, 4 or 32 trigger a refresh; null messages and every
		/// other type are ignored.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			if (message != null && (message.Type == 1 || message.Type == 4 || message.Type == 32))
			{
				fireUpdate();
			}
		}

		/// <summary>
		/// Once disposal has begun, no listener is notified, so a late quote cannot reach a row
		/// that is being torn down.
		/// </summary>
		public override void fireUpdate()
		{
			if (aohx)
			{
				return;
			}
			for (int i = 0; i < anvy.Count; i++)
			{
				anvy[i].updateItem(this);
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The first pass sets the silence flag before unsubscribing, which blocks notifications
		/// that arrive during teardown. It sets the disposed flag last, and that flag makes every
		/// later call return at once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (anvx)
			{
				return;
			}
			aohx = true;
			UnsubscribeInstrument(Instrument);
			if (anvu != null)
			{
				anvu.OnUpdateInfoData -= OnAssetInfoUpdated;
			}
			anvu = null;
			anvv = null;
			Instrument = null;
			anvx = true;
		}

		/// <summary>
		/// The finalizer runs the same teardown, so an item never disposed still unsubscribes when
		/// it is collected; Dispose suppresses this call.
		/// </summary>
		~AssetItem()
		{
			Dispose(disposing: false);
		}

		private void SubscribeInstrument(Trading.Orders.IInstrument instr)
		{
			if (instr != null)
			{
				instr.SubscribeListener(this, TradeHistory.SubscriptionFlags.Bid | TradeHistory.SubscriptionFlags.Ask | TradeHistory.SubscriptionFlags.Trade, TradeHistory.SubscriptionSource.Default, true);
			}
		}

		private void UnsubscribeInstrument(Trading.Orders.IInstrument instr)
		{
			if (instr != null)
			{
				instr.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Bid | TradeHistory.SubscriptionFlags.Ask | TradeHistory.SubscriptionFlags.Trade, TradeHistory.SubscriptionSource.Default);
			}
		}

		/// <summary>
		/// Columns 0 to 3 are text and null-tolerant. The per-account data columns 4, 5, 7, 8, 10,
		/// 12 and 13 read that data without a null check, and column 11 and anything above 14
		/// return null.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return anvu?.AccountLogin ?? "";
			case 1:
				return anvv?.Name ?? "";
			case 2:
				if (Instrument == null)
				{
					return null;
				}
				return CachedInstrument.RemoveSlash(Instrument.DisplayName);
			case 3:
				if (Instrument == null)
				{
					return null;
				}
				return Instrument.TradingExchange;
			case 4:
				return anvw.Amount;
			case 5:
				return anvw.Threshold;
			case 6:
			{
				// A missing asset gives a null rate, which GetValueOrDefault turns into 0.
				double? liquidityRate = anvv?.LiquidityRate;
				return liquidityRate.GetValueOrDefault();
			}
			case 7:
				return anvw.Adjustment;
			case 8:
				return anvw.GetAvailableAmount();
			case 9:
				return LastPrice;
			case 10:
				return anvw.CalculateValue(anvw.GetAvailableAmount(), Instrument, anvu);
			case 12:
				return anvw.GetTotalAmount();
			case 13:
				return anvw.CalculateValue(anvw.GetTotalAmount(), Instrument, anvu);
			case 14:
				return ExchangeName;
			default:
				return null;
			}
		}

		/// <summary>
		/// Numeric formatting uses num, which stays 0.0 when the raw value is not a double, so a
		/// null value in a numeric column formats as zero.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			double num = 0.0;
			if (value is double)
			{
				num = (double)value;
			}
			switch (column)
			{
			case 7:
			case 8:
			case 12:
				// Quantity columns are rounded with Utils.RoundToNearestStep using the asset's
				// MinChange as the step, or 1.0 when there is no asset.
				return Utils.RoundToNearestStep(num, anvv?.MinChange ?? 1.0).ToString();
			case 9:
				// NaN is the only value that is not equal to itself, so this check fails only for
				// the NaN that LastPrice returns when there is no instrument, and that case shows
				// N/A.
				if (num == num)
				{
					return Instrument?.formatPrice(num, true) ?? num.ToString();
				}
				return Charting.Localization2.Translate("general.N_A");
			case 10:
			case 13:
				// A value column holding exactly -1.0 shows N/A. Other values are formatted by the
				// asset of the account's default balance, or with plain ToString when that chain
				// is null.
				if (num == -1.0)
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				return anvu?.assetBalanceDefault?.Asset.formatPrice(num) ?? num.ToString();
			default:
				return value?.ToString() ?? string.Empty;
			}
		}

		public virtual void addItemListener(IItemListener listener)
		{
			if (!anvy.Contains(listener))
			{
				anvy.Add(listener);
			}
		}

		public virtual void removeItemListener(IItemListener listener)
		{
			if (anvy.Contains(listener))
			{
				anvy.Remove(listener);
			}
		}

		public int ColumnCount()
		{
			return anvz.Length;
		}

		/// <summary>
		/// Stamps MenuIndex onto the static column entry, looked up by its header key, before
		/// returning it.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			ColumnParams rw = anvz[i];
			rw.MenuIndex = GetMenuIndex(rw.HeaderKey);
			return rw;
		}

		/// <summary>
		/// Text columns are 0 to 3 and 11; 4 to 10, 12 and 13 sort as numbers, and anything else
		/// defers to the base class.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return columnIndex switch
			{
				0 => QuickTableComparingType.TExchangeString,
				1 => QuickTableComparingType.TExchangeString,
				2 => QuickTableComparingType.TExchangeString,
				3 => QuickTableComparingType.TExchangeString,
				4 => QuickTableComparingType.TExchangeNumber,
				5 => QuickTableComparingType.TExchangeNumber,
				6 => QuickTableComparingType.TExchangeNumber,
				7 => QuickTableComparingType.TExchangeNumber,
				8 => QuickTableComparingType.TExchangeNumber,
				9 => QuickTableComparingType.TExchangeNumber,
				10 => QuickTableComparingType.TExchangeNumber,
				11 => QuickTableComparingType.TExchangeString,
				12 => QuickTableComparingType.TExchangeNumber,
				13 => QuickTableComparingType.TExchangeNumber,
				_ => base.GetDataType(columnIndex),
			};
		}

		/// <summary>
		/// A known header key gets its position in the static key list. An unknown key gets the
		/// current value of a counter, which is then incremented, so each unknown key gets a
		/// different index.
		/// </summary>
		public int GetMenuIndex(string headerKey)
		{
			if (anwb.Contains(headerKey))
			{
				return anwb.IndexOf(headerKey);
			}
			return anwa++;
		}

		/// <summary>
		/// When quantities are already shown in lots, the input is returned unchanged.
		/// </summary>
		private double ApplyLotSize(double input)
		{
			if (SessionSettings.IsQuantityInLots)
			{
				return input;
			}
			return input * (double?)Instrument?.LotSize ?? 1.0;
		}

		/// <summary>
		/// An asset row has no current account or instrument to offer through these overrides.
		/// </summary>
		public override Account GetCurrentAccount()
		{
			return null;
		}

		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			return null;
		}

		/// <summary>
		/// The fifteen column parameter entries follow the getValue numbering, where column 11 is
		/// the sell-asset entry.
		/// </summary>
		static AssetItem()
		{
			anvt = 0;
			anvz = new ColumnParams[15]
			{
				new ColumnParams("panel.Assets.QuickTable.Column.Account", 100, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.AssetName", 100, ColumnAlignment.text, false, true, false, false, true, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.DefaultSymbol", 100, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.ExchangeTrading", 100, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.StartDayQty", 100, ColumnAlignment.number, false, true, false, false, true, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.StartDayQtyMargin", 100, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.LiquidityRate", 100, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
				new ColumnParams("panel.Assets.QuickTable.Column.TodayTradedQty", 100, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.AvailableQtySell", 100, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.CurrentPrice", 100, ColumnAlignment.number, false, true, false, false, false, -1.0, 30, ColumnAlignment2.none, false),
				new ColumnParams("panel.Assets.QuickTable.Column.CurrentValueSell", 100, ColumnAlignment.number, false, true, false, false, false, -1.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.SellAsset", 100, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.CurrentQty", 100, ColumnAlignment.number, false, true, false, false, false, -1.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.CurrentValue", 100, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.Assets.QuickTable.Column.SellExchange", 100, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true)
			};
			// The menu order comes from this list, not from the column table; here SellExchange
			// comes before SellAsset, while the table has the reverse order.
			anwb = new List<string>
			{
				"panel.Assets.QuickTable.Column.Account",
				"panel.Assets.QuickTable.Column.AssetName",
				"panel.Assets.QuickTable.Column.DefaultSymbol",
				"panel.Assets.QuickTable.Column.ExchangeTrading",
				"panel.Assets.QuickTable.Column.StartDayQty",
				"panel.Assets.QuickTable.Column.StartDayQtyMargin",
				"panel.Assets.QuickTable.Column.LiquidityRate",
				"panel.Assets.QuickTable.Column.TodayTradedQty",
				"panel.Assets.QuickTable.Column.AvailableQtySell",
				"panel.Assets.QuickTable.Column.CurrentPrice",
				"panel.Assets.QuickTable.Column.CurrentValueSell",
				"panel.Assets.QuickTable.Column.SellExchange",
				"panel.Assets.QuickTable.Column.SellAsset",
				"panel.Assets.QuickTable.Column.CurrentQty",
				"panel.Assets.QuickTable.Column.CurrentValue"
			};
		}
	}
}
