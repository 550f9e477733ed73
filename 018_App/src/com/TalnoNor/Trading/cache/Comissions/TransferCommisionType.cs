namespace com.TalnoNor.Trading.cache.Comissions
{
    /// <summary>
    /// How a plan charges a transfer between accounts (the plan message's COMMISSION_TYPE_FOR_TRANSFER level):
    /// nothing, a fixed fee, a percent of the amount, or both.
    /// </summary>
    public enum TransferCommisionType
    {
        TransferCommisionType_None = 0,
        TransferCommisionType_Fixed = 1,
        TransferCommisionType_Percentage = 2,
        TransferCommisionType_PercentageAndFixed = 3
    }
}
