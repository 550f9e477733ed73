namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// Where a trading check is asked from (the positions menu passes the default: the plain check). It carries
    /// nothing the checks read yet.
    /// </summary>
    public struct CheckContext
    {
    }
}
