namespace Instruments2
{
    /// <summary>
    /// How the terminal-wide account filter picks its accounts (ActionGate.GetFilterMode): by account,
    /// by user group, every account, or by the login or e-mail the user picks in the filter box.
    /// </summary>
    public enum FilterMode
    {
        Account,
        Group,
        All,
        Manual
    }
}
