namespace AccountPerformanceUi
{
    /// <summary>How a performance table value is written: an amount (or a count), or a percentage.</summary>
    public enum CurrencyType
    {
        P_L,
        Percent
    }
}
