namespace com.TalnoNor.Trading.cache {
    /// <summary>
    /// The figures of a balance that the account rows and the order entry read under other names.
    /// </summary>
    public partial class AssetBalance {
        /// <summary>
        /// The buying-power breakdown of the balance (row key to amount) the order entry's info block lists;
        /// no balance message of this server carries one, so it stays empty.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, double> BuyingPowerAvailableFundsItems { get; } = new System.Collections.Generic.Dictionary<string, double>();

        /// <summary>
        /// The daily loss limit relative to the day's opening balance; NaN while none is set.
        /// </summary>
        public double MaxRelativeDailyLossLimit = double.NaN;

        /// <summary>The amount that can be withdrawn from this balance of its account (WithdrawalAvaliable).</summary>
        public double GetWithdrawalAvailable() {
            return account != null ? (double)WithdrawalAvaliable(account) : 0.0;
        }
    }
}
