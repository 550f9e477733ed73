namespace Statements
{
    /// <summary>The columns of an account statement row, in the order the statement table shows them (Accounts.StatementItem).</summary>
    public enum StatementColumn
    {
        Account,
        Symbol,
        Date,
        OperationType,
        OperationId,
        Amount,
        OpenPrice,
        ClosePrice,
        Quantity,
        Currency,
        TradeOpeningDate,
        FxRate,
        PositionId,
        InstrumentTradableId,
        TradeId,
        OperationTypeId,
        Details
    }
}
