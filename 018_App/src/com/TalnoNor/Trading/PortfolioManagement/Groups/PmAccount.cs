/*
 * Stores an account's id and active flag for JSON, and looks up the live account in the
 * application's account store each time it is read.
 */
using com.TalnoNor.Trading.cache;
using Newtonsoft.Json;
using System;
using TradeHistory;

namespace com.TalnoNor.Trading.PortfolioManagement.Groups
{
    [Serializable]
    public class PmAccount
    {
        [JsonProperty("accountid")]
        public string AccountId { get; set; }

        [JsonIgnore]
        public Account Account
        {
            // Not cached, so only the id is serialized.
            get { return TradeApplication.Instance.TradeManager.AccountsStore.GetAccountById(AccountId); }
        }

        [JsonProperty("active")]
        public bool Active { get; set; } = true;

        private PmAccount() { }

        public static PmAccount Create(Account account)
        {
            return new PmAccount
            {
                AccountId = account.AccountId,
            };
        }

        internal void Update(PmAccount acc)
        {
            // Copies the flag only when both ids match; otherwise nothing changes.
            if (AccountId == acc.AccountId)
            {
                Active = acc.Active;
            }
        }
    }
}
