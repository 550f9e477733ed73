using System.Collections.Generic;

namespace TradeApi.Trading
{
    using Cache = com.TalnoNor.Trading.cache;
    using AccountStatus = OrderTypes.TradingStatus;

    /// <summary>
    ///Account class provide the functions and fields of the account
    /// </summary>
    public sealed class Account
    {
        /// <summary>
        /// The wrapped terminal account. Equality and hash code go by this reference, so two
        /// wrappers built over the same terminal account compare equal.
        /// </summary>
        private readonly Cache.Account account;

        /// <summary>
        /// Gets the Account ID
        /// </summary>
        public string Id => account.AccountId;

        /// <summary>
        /// Gets the Account representing name
        /// </summary>
        public string Name => account.AccountLogin;

        /// <summary>
        /// Gets the trade status of the account.
        /// </summary>
        public AccountStatus Status => account.AccountTradeStatus;

        /// <summary>
        /// Account details filter - all, balance, available funds, credit, used funds and profit/loss
        /// </summary>
        public Dictionary<string, string> GetAccountDetails(string assetName = null)
        {
            return Accounts.AccountRow.BuildAccountDetails(account, assetName);
        }

        /// <summary>
        /// Internal constructor which is used by the API to create Account
        /// </summary>
        internal Account(Cache.Account account)
        {
            this.account = account;
        }

        /// <summary>
        /// Property to get internal account object. To be used internally by the SDK code.
        /// </summary>
        internal Cache.Account InternalAccount => account;

        /// <summary>
        /// Overriden functions of the Account object. Gets the hash code
        /// </summary>
        /// <returns>Hash Code of the account</returns>
        public override int GetHashCode()
        {
            // The hash comes from the wrapped object, so wrappers that compare equal hash alike. A
            // null wrapped account hashes to 0.
            return account?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the account.
        /// </summary>
        /// <param name="obj">The object to compare with the account. </param>
        /// <returns><c>true</c> if object equals to account; otherwise.<c>false</c></returns>

        public override bool Equals(object obj)
        {
            // This defers to operator ==, so equality is identity of the wrapped account, not a
            // match on Id or Name.
            return obj is Account account && account == this;
        }

        /// <summary>
        /// Equals operator overloading. Compares two accounts for equality.
        /// </summary>
        /// <param name="acc1"></param>
        /// <param name="acc2"></param>
        /// <returns></returns>
        public static bool operator ==(Account acc1, Account acc2)
        {
            // The casts to object force a reference comparison and keep this operator from calling
            // itself. Both null is equal, and exactly one null is not equal.
            if (acc1 is object && acc2 is object)
                return (object)acc1.account == (object)acc2.account;
            else if (acc1 is null && acc2 is null)
                return true;

            return false;
        }

        /// <summary>
        /// Not-Equals operator is overloaded. Compares two accounts for inequality.
        /// </summary>
        /// <param name="acc1"></param>
        /// <param name="acc2"></param>
        /// <returns></returns>
        public static bool operator !=(Account acc1, Account acc2) => !(acc1 == acc2);

    }
}
