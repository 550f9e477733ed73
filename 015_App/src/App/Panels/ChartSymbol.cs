namespace App.Panels
{
    /// <summary>Something that gives a symbol lookup the account to look up instruments for (a panel).</summary>
    public interface ChartSymbol
    {
        com.TalnoNor.Trading.cache.Account GetAccount();
    }
}
