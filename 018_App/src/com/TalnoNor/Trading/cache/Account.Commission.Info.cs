namespace com.TalnoNor.Trading.cache
{
    public partial class Account
    {
        /// <summary>The short commission info of the account's plan for the instrument (its item's ShortCommissionInfo); null for none.</summary>
        public string GetShortCommissionInfo(global::Trading.Orders.IInstrument instrument) => CommissionPlan?.GetCommissionItem(instrument)?.ShortCommissionInfo;

        /// <summary>The account's free commission figure (the account rows' FreeCommission asset value of the default balance).</summary>
        public double FreeCommission => com.TalnoNor.Trading.util.Utils.GetAssetValue(Instruments2.AssetField.FreeCommission, this, assetBalanceDefault, null);
    }
}
