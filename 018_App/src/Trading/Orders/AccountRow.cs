/*
 * Holds one account's figures for display and turns a chosen column kind into text. Money columns
 * are formatted through an asset resolved lazily from TradableId. When no asset resolves, they
 * show the localized not-available text. RefreshAsync aborts any refresh still running and starts
 * RefreshWorker, which clears refreshThread when it runs.
 */
using bq;
using com.TalnoNor.Trading.cache;
using System;
using System.Threading;

namespace Trading.Orders
{
	public class AccountRow : IDisposable
	{
		public string AccountId;

		public double CashBalance;

		public double AvailableFunds;

		public double MarginUsed;

		public double MarginAvailable;

		public double PortfolioValue;

		public double NetWorth;

		public double UnrealizedPnl;

		public double RealizedPnl;

		public double DayPnl;

		public int OrderCount;

		public int PositionCount;

		private string tradableId;

		private Asset tradableAsset;

		private Thread refreshThread;

		private TradeHistory.TradingDataManager multiDataCache;

		public string TradableId
		{
			get
			{
				return this.tradableId;
			}
			set
			{
				// Changing the id drops the cached asset, so the next TradableAsset read looks it
				// up again.
				this.tradableId = value;
				this.tradableAsset = null;
			}
		}

		public Asset TradableAsset
		{
			get
			{
				// A failed lookup stays null and is retried on every read. A missing cache, DCache
				// or id yields null without throwing.
				if (this.tradableAsset == null && !string.IsNullOrEmpty(this.tradableId))
				{
					this.tradableAsset = this.multiDataCache?.DCache?.FindAssetByName(this.tradableId);
				}
				return this.tradableAsset;
			}
		}

		private string NotAvailableText => Charting.Localization2.Translate("general.N_A");

		public AccountRow(TradeHistory.TradingDataManager multiDataCache)
		{
			this.multiDataCache = multiDataCache;
		}

		public string FormatFeature(SessionKind accountFeature)
		{
			// SessionKindValue0 gives AccountId, Value1 to Value9 the money fields, Value10 and
			// Value11 the counts as integers, and Value12 the raw TradableId, which may be null.
			// Any other kind gives an empty string.
			switch (accountFeature)
			{
			case SessionKind.SessionKindValue0:
				return this.AccountId;
			case SessionKind.SessionKindValue1:
				// With no asset, for example when TradableId is null or not found, the ?? fallback
				// returns the translated general.N_A text instead of a number.
				return this.TradableAsset?.formatTruncatePrice(this.CashBalance) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue2:
				return this.TradableAsset?.formatTruncatePrice(this.AvailableFunds) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue3:
				return this.TradableAsset?.formatTruncatePrice(this.MarginUsed) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue4:
				return this.TradableAsset?.formatTruncatePrice(this.MarginAvailable) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue5:
				return this.TradableAsset?.formatTruncatePrice(this.PortfolioValue) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue6:
				return this.TradableAsset?.formatTruncatePrice(this.NetWorth) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue7:
				return this.TradableAsset?.formatTruncatePrice(this.UnrealizedPnl) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue8:
				return this.TradableAsset?.formatTruncatePrice(this.RealizedPnl) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue9:
				return this.TradableAsset?.formatTruncatePrice(this.DayPnl) ?? this.NotAvailableText;
			case SessionKind.SessionKindValue10:
				return this.OrderCount.ToString();
			case SessionKind.SessionKindValue11:
				return this.PositionCount.ToString();
			case SessionKind.SessionKindValue12:
				return this.TradableId;
			default:
				return "";
			}
		}

		public void Dispose()
		{
		}

		public void RefreshAsync()
		{
			if (this.refreshThread != null)
			{
				// Any exception from aborting the previous refresh is ignored.
				try
				{
					this.refreshThread.Abort();
					this.refreshThread = null;
				}
				catch
				{
				}
			}
			this.refreshThread = TradeHistory.ThreadRunner.StartBackground(this.RefreshWorker);
		}

		private void RefreshWorker(object param)
		{
			this.refreshThread = null;
		}
	}
}
