namespace PortfolioViews
{
    /// <summary>
    /// What the portfolio growth chart shows: the growth data (Display), a loading note (also while no
    /// account is set), or an updating note while a new range is asked for.
    /// </summary>
    public enum NoDataStates
    {
        Display,
        Loading,
        Updating
    }
}
