using System;
using com.TalnoNor.Trading.cache;
using Instruments2;
using OrderTypes;

namespace com.TalnoNor.Trading.util
{
	/// <summary>
	/// The asset-balance figures of the account rows, the order entry's info block and the MAM
	/// table (AssetField), computed as GetAccountValue computes the account's figures.
	/// </summary>
	public partial class Utils
	{
		/// <summary>
		/// The value of one figure of the account's asset balance, in the asset's currency; 0 when
		/// the account or the balance is missing, as with GetAccountValue. Figures the account
		/// model does not carry (buying power, daily P/L, given leverage, the fixed-income and
		/// free-commission figures, unsettled and available cash, negative interest) give 0.
		/// </summary>
		public static double GetAssetValue(AssetField field, Account account, AssetBalance assetBalance, Asset estimatedCurrency = null)
		{
			if (account == null || assetBalance == null)
			{
				return 0.0;
			}

			HotKeyAction key;
			if (Utils.TryGetAccountValueKey(field, out key))
			{
				return Utils.GetAccountValue(key, account, assetBalance, estimatedCurrency);
			}

			switch (field)
			{
			case AssetField.ProfitNet:
				return account.ProfitNet.HasValue ? account.ProfitNet.Value : 0.0;
			case AssetField.ProfitNetCrossPrice:
				return account.ProfitNetBase.HasValue ? account.ProfitNetBase.Value : 0.0;
			case AssetField.Profit:
				return account.Profit;
			case AssetField.ProfitCrossPrice:
				return account.ProfitBase;
			case AssetField.CurrentBalance:
				// The balance with the open positions' profit.
				return assetBalance.Balance + account.Profit;
			case AssetField.StocksValue:
				return account.StockValue;
			case AssetField.GrossPnl:
				return assetBalance.TodayGrossPNL;
			case AssetField.TodayFees:
				return assetBalance.TodayFees;
			case AssetField.TodayRebates:
				return assetBalance.TodayRebates;
			case AssetField.BeginBalance:
				// The column shows the day's realized P/L (falls back to balance minus the day's
				// opening balance).
				return assetBalance.TodayRealizedPNL;
			case AssetField.OpenBalance:
				return assetBalance.BeginBalance;
			case AssetField.OptionPremiumReq:
				return assetBalance.OptionPremiumReq;
			case AssetField.TotalPositionsValue:
				return account.PositionsValue;
			case AssetField.EodTrailingDrawdownLevel:
				return assetBalance.TrailingDrawdownLevel;
			case AssetField.MaxRelativeDailyLossLimit:
				return assetBalance.MaxRelativeDailyLossLimit;
			case AssetField.MaxWeekLostLimit:
				return account.MaxWeeklyLossLimit;
			case AssetField.UnrealizedLoss:
				// The open loss as a positive amount: a profit base of -250 gives 250, a profit 0.
				return account.ProfitBase > 0.0 ? 0.0 : -account.ProfitBase;
			case AssetField.WaivedMargin:
				// The initial margin without the waiver less the initial margin charged; -1 marks
				// an unset figure.
				return assetBalance.InitialMarginWithoutWaived == -1.0 ? 0.0 : assetBalance.InitialMarginWithoutWaived - assetBalance.MinMargin;
			case AssetField.AbBook:
				// The account's A/B book is not in the account model: -1, as for an account that has
				// none (the accounts table hides the column then).
				return -1.0;
			case AssetField.MarginStopOut:
			case AssetField.StopOutValue:
			{
				// The funds level at which positions are closed: the funds WarningLevelMargin is
				// measured from, times the stop-out level in percent.
				double funds = ((account.AccountType == AccountType.MultiAsset) ? (assetBalance.BalancePlusAllRisks - assetBalance.StockOrdersReq) : (account.BalancePlusAllRisks - account.StockOrdersReq + assetBalance.StocksLiquidity)) - assetBalance.OptionPremiumReq;
				return funds * account.MarginLevel / 100.0;
			}
			}
			return 0.0;
		}

		/// <summary>
		/// The text of one figure of the account's asset balance: money in the asset's format,
		/// percentages with a percent sign; an empty text without a balance.
		/// </summary>
		public static string FormatAssetValue(AssetField field, Account account, AssetBalance assetBalance, Asset estimatedCurrency = null)
		{
			if (account == null || assetBalance == null)
			{
				return string.Empty;
			}

			HotKeyAction key;
			if (Utils.TryGetAccountValueKey(field, out key))
			{
				return Utils.GetAccountValueText(key, account, assetBalance, estimatedCurrency);
			}

			double value = Utils.GetAssetValue(field, account, assetBalance, estimatedCurrency);
			switch (field)
			{
			case AssetField.ProfitNet:
				// Net profit not computed yet.
				if (!account.ProfitNet.HasValue)
				{
					return global::Charting.Localization2.Translate("general.Calculating");
				}
				break;
			case AssetField.MaxWeekLostLimit:
				// -1 marks an unset limit.
				if (value == -1.0)
				{
					return string.Empty;
				}
				break;
			case AssetField.MaxRelativeDailyLossLimit:
			case AssetField.MarginStopOut:
			case AssetField.StopOutValue:
				if (double.IsNaN(value))
				{
					return string.Empty;
				}
				break;
			case AssetField.AbBook:
				return string.Empty;
			}
			return assetBalance.formatTruncatePrice(value);
		}

		/// <summary>
		/// A user whose account figures are never hidden: one with the broker's permission level.
		/// </summary>
		public static bool IsPrivilegedUser(User user)
		{
			return user != null && user.IsRoleBroker();
		}

		private static TradeHistory.NumberFormatter numberFormatter;

		/// <summary>The formatter of the tables' whole numbers (group separators).</summary>
		public static TradeHistory.NumberFormatter GetNumberFormatter()
		{
			return numberFormatter ?? (numberFormatter = new TradeHistory.NumberFormatter());
		}

		/// <summary>
		/// The figures GetAccountValue already computes under its own name.
		/// </summary>
		private static bool TryGetAccountValueKey(AssetField field, out HotKeyAction key)
		{
			switch (field)
			{
			case AssetField.Balance: key = HotKeyAction.Balance; return true;
			case AssetField.LockedBalance: key = HotKeyAction.BlockedSum; return true;
			case AssetField.AvailableMargin: key = HotKeyAction.AvailableMargin; return true;
			case AssetField.CreditValue: key = HotKeyAction.CreditValue; return true;
			case AssetField.CashBalance: key = HotKeyAction.Cash; return true;
			case AssetField.WithdrawalAvailable: key = HotKeyAction.Withdrawal; return true;
			case AssetField.InterestRate: key = HotKeyAction.DailyInterest; return true;
			case AssetField.EstimateValue: key = HotKeyAction.EstimatedEquity; return true;
			case AssetField.MarginUsed: key = HotKeyAction.BlockedMargin; return true;
			case AssetField.CurrentMargin: key = HotKeyAction.MarginLevel; return true;
			case AssetField.MaintMargin: key = HotKeyAction.MaintanceMargin; return true;
			case AssetField.MarginWarnPercent: key = HotKeyAction.WarningLevel; return true;
			case AssetField.MarginWarning: key = HotKeyAction.WarningLevelMargin; return true;
			case AssetField.WarnMarginReq: key = HotKeyAction.LossesAlert; return true;
			case AssetField.WarnMarginReqPercent: key = HotKeyAction.LossesAlertLevel; return true;
			case AssetField.MarginBeforeWarning: key = HotKeyAction.PreAlertSafetyFunds; return true;
			case AssetField.MarginAvailableReal: key = HotKeyAction.BalanceAllRisksSurplus; return true;
			case AssetField.BalancePlusAllRisks: key = HotKeyAction.BalancePlusAllRisks; return true;
			case AssetField.BlockedForStocksNew: key = HotKeyAction.BlockedForStocks; return true;
			case AssetField.StocksOrdersReq: key = HotKeyAction.StockOrdersReq; return true;
			case AssetField.OptionValue: key = HotKeyAction.OptionValue; return true;
			case AssetField.StocksLiquidity: key = HotKeyAction.StocksLiquidity; return true;
			case AssetField.PowerOfAttorney: key = HotKeyAction.PowerOfAttorney; return true;
			case AssetField.MaxDrawdownLevel: key = HotKeyAction.MTDDrawDown; return true;
			case AssetField.MaxRelativeDrawDownLevel: key = HotKeyAction.MTDDrawDownCurrent; return true;
			case AssetField.InitialMarginWithoutWaived: key = HotKeyAction.InitialMargin; return true;
			case AssetField.LiveLeverage: key = HotKeyAction.PositionMarginUsage; return true;
			case AssetField.LossLimitPerTrade: key = HotKeyAction.LossLimitPerTrade; return true;
			case AssetField.MaxDailyLossLimit: key = HotKeyAction.MaxDailyLossLimit; return true;
			case AssetField.IncomingFunds: key = HotKeyAction.AcctAvailableDeposit; return true;
			}
			key = HotKeyAction.Balance;
			return false;
		}
	}
}
