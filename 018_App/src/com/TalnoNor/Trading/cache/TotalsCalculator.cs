using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>The currency totals are shown in: in use or not, and its name(s).</summary>
    public class PriceTypeInfo
    {
        public bool IsActive;
        public string[] Names = new string[0];
    }

    /// <summary>Whether totals are shown in the accounts' own currency.</summary>
    public class TotalsSettings
    {
        public bool UseLegalEntityName;
    }

    /// <summary>
    /// The totals' currency as a book or a connection answers it: in use while the trade manager shows totals
    /// in the accounts' currency, named by the session's selected account's base currency.
    /// </summary>
    public interface TotalsCalculator
    {
        PriceTypeInfo GetSessionInfo();

        TotalsSettings GetSettings();
    }

    /// <summary>The answers the books and the connection give as TotalsCalculator.</summary>
    internal static class SessionTotals
    {
        internal static PriceTypeInfo Info()
        {
            bool inAccountCurrency = TradeApplication.Instance?.TradeManager?.IsFunctionAllowed(RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) ?? false;
            string currency = TradeApplication.Instance?.Session?.SelectedAccount?.Currency;
            bool active = inAccountCurrency && !string.IsNullOrEmpty(currency);
            return new PriceTypeInfo { IsActive = active, Names = active ? new[] { currency } : new string[0] };
        }

        internal static TotalsSettings Settings()
        {
            return new TotalsSettings { UseLegalEntityName = TradeApplication.Instance?.TradeManager?.IsFunctionAllowed(RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) ?? false };
        }
    }
}
