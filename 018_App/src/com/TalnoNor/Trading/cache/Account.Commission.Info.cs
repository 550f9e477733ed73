namespace com.TalnoNor.Trading.cache
{
    public partial class Account
    {
        /// <summary>The short commission info of the account's plan for the instrument (its item's ShortCommissionInfo); null for none.</summary>
        public string GetShortCommissionInfo(global::Trading.Orders.IInstrument instrument) => CommissionPlan?.GetCommissionItem(instrument)?.ShortCommissionInfo;
    }
}
