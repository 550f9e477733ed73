namespace Core2
{
    /// <summary>
    /// How a margin figure is asked for: Full for the order entry's info block, ServerCalc for the
    /// MAM manager's check of each member. Both take the requirement the server works out for the
    /// order (DataCache2.GetTotalMargin).
    /// </summary>
    public enum MarginCalcMode
    {
        Full,
        ServerCalc
    }
}
