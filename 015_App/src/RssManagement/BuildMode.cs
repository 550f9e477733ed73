namespace RssManagement
{
    /// <summary>
    /// The script IDE's working mode (AppContext.Mode / BuildMode): editing scripts, back-testing one (Backtest is
    /// the same mode under the name the optimizer panel switches to after applying a result), optimizing, or the
    /// professional mode that also shows the optimizer's settings; Default is the mode an editor goes back to. The
    /// back-test settings keep the last mode as its number ("LastJalvarexMode").
    /// </summary>
    public enum BuildMode
    {
        Default,
        Editing,
        Backtesting,
        Backtest = Backtesting,
        Optimization,
        Pro
    }
}
