namespace Import
{
    /// <summary>
    /// The cells under the hashed names the import table's row (MarketDepth.ImportAccountOperationItem.getValue)
    /// reads them by, column by column in the same order as the import columns.
    /// </summary>
    public partial class AccountOperationItemData
    {
        public System.Guid __nc050d695934924cc5775528a() { return GetId(); }
        public string __n658a64658c17640dc4d8facf() { return GetAccount(); }
        public string __n02d17ee507ca301f3b7244d9() { return GetOperationLabelId(); }
        public string __nbedf1d2531c2ab5fad1a2a94() { return GetSumm(); }
        public string __n966db39eff97ef940d4d14a8() { return GetAccountOperationBasisRowId(); }
        public string __n8c8d47d70eb6791e2c63c30d() { return GetCounterAccount(); }
        public string __n75059911d6ca21cd7cf90112() { return GetCounterSumm(); }
        public string __n35d6317875a2ce0c21d03737() { return GetCreatedAt(); }
        public string __nc699c1f527326d7802997d88() { return GetSettlementDate(); }
        public string __n58ac8a8926b824f5abf0b73e() { return GetOrderRawId(); }
        public string __n38d97eeb355316cc5d09940b() { return GetTradeRowId(); }
        public string __n7c8c14ecd306aca6ff34593d() { return GetSettlementSystemRawId(); }
        public string __nde68818415ab3a753f4ad68a() { return GetSessionRowId(); }
        public string __n5031f40916e08731f81654fc() { return GetPositionRowId(); }
        public string __n3bc68bc07ac1796157f66aec() { return GetDetails(); }
    }
}
