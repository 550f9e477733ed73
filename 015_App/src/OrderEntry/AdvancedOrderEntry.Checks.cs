using com.TalnoNor.Trading.cache;

namespace OrderEntry
{
	/// <summary>
	/// The entry's two checks under the names IsRiskCheckPassed and IsAccountTradable read:
	/// the pre-trade risk check of the order as it stands (run only where one applies: a limit
	/// order, type 10030, on an instrument that has price-limit info - the same case in which a
	/// refused order is re-checked on submit; otherwise none has been run and the check is null),
	/// and the selected account's trading state (null without an account, when the terminal's
	/// own state decides).
	/// </summary>
	public partial class AdvancedOrderEntry
	{
		/// <summary>
		/// A symbol is selected and it is a standard one (leverages are offered for it and the
		/// validation treats it as such). The special position kind the other version told apart
		/// here (PROTECTION) has no counterpart among this version's trading position types, so
		/// every selected symbol is standard; false without a symbol.
		/// </summary>
		private bool IsSelectedSymbolStandard => SelectedSymbol != null;

		private RiskCheckResult riskCheck
		{
			get
			{
				var builder = OrderEntryState;
				var instrument = builder?.Instrument;
				if (instrument == null || instrument.PretradeRiskInfos == null || instrument.PretradeRiskInfos.Count == 0 || builder.OrderType != 10030)
				{
					return null;
				}
				string error = PretradeRiskInfo.GetErrorByPretradeRisk(instrument, SelectedAccount, Operation, builder.Price);
				return new RiskCheckResult(string.IsNullOrEmpty(error), error);
			}
		}

		private AccountTradingState tradingAccountState
		{
			get
			{
				var account = SelectedAccount;
				return account == null ? null : new AccountTradingState(account.AccountTradeStatus);
			}
		}

		/// <summary>The outcome of a pre-trade risk check: passed, or the limit breach's text.</summary>
		private sealed class RiskCheckResult
		{
			public RiskCheckResult(bool passed, string error)
			{
				Passed = passed;
				Error = error;
			}

			public bool Passed { get; }

			public string Error { get; }
		}

		/// <summary>
		/// An account's trading state: it can trade while its status allows trading and the
		/// terminal is not in read-only mode.
		/// </summary>
		private sealed class AccountTradingState
		{
			private readonly global::OrderTypes.TradingStatus status;

			public AccountTradingState(global::OrderTypes.TradingStatus status)
			{
				this.status = status;
			}

			public bool IsTradable()
			{
				return status == global::OrderTypes.TradingStatus.AllowedTrading && !com.TalnoNor.Trading.util.Utils.IsReadOnlyMode;
			}
		}
	}
}
