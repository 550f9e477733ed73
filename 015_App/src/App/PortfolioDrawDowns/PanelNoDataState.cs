namespace App.PortfolioDrawDowns
{
    /// <summary>
    /// What the drawdowns chart panel shows: the drawdowns (NORMAL), a loading note while they are asked for,
    /// or a note that no account is selected.
    /// </summary>
    public enum PanelNoDataState
    {
        NORMAL,
        LOADING,
        NO_SELECTED_ACCOUNT
    }
}
