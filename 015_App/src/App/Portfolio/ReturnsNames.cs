using Charting3;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Collections.Generic;
using System.Linq;
using Connections;

namespace App.Portfolio
{
    /// <summary>
    /// The returns panel's names for the statistics answers (the server's dated percent results), its
    /// requests' outcome, the chart's bars and its drop-down button's look.
    /// </summary>
    public static class ReturnsNames
    {
        extension(PercentResult result)
        {
            /// <summary>The day (or month) of the return.</summary>
            public System.DateTime Time => result.Date;

            /// <summary>The return in percent.</summary>
            public double Value => result.Percent;

            /// <summary>The compared line's return in percent (its Percent).</summary>
            public double AdditionalValue => result.Percent;
        }

        extension(BaseInterval bar)
        {
            /// <summary>The bar's time (its start, in ticks).</summary>
            public long Time => bar.LeftTicks;
        }

        extension(AdvancedButtonStyle)
        {
        }

        public static bool IsSuccess(this Connection.IBrokerResponseCase response)
        {
            return response != null && response.IsSuccessful();
        }

        /// <summary>The session's account with that id (its key, else its AccountId); null when none.</summary>
        public static com.TalnoNor.Trading.cache.Account GetAccount(this Dictionary<string, com.TalnoNor.Trading.cache.Account> accounts, string accountId)
        {
            if (accounts == null || accountId == null)
                return null;
            com.TalnoNor.Trading.cache.Account account;
            if (accounts.TryGetValue(accountId, out account))
                return account;
            return accounts.Values.FirstOrDefault(a => a != null && a.AccountId == accountId);
        }

        /// <summary>The account the request was sent for.</summary>
        public static string GetAccountId(this Connection.IBrokerResponseCase response)
        {
            return (response as TerminalMessage)?.AccountId;
        }
    }
}
