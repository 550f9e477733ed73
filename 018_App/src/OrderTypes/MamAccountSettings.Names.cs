namespace OrderTypes
{
    /// <summary>
    /// The accessor forms the MAM panels use for the member's account.
    /// </summary>
    public partial class MamAccountSettings
    {
        public com.TalnoNor.Trading.cache.Account GetAccount() { return LinkedAccount; }
        public com.TalnoNor.Trading.cache.Account GetAccountInfo() { return LinkedAccount; }
        public string GetAccountLogin() { return AccountLogin; }
    }
}
