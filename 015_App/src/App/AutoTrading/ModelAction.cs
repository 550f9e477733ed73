namespace App.AutoTrading
{
    /// <summary>What happened to an element of the strategies' model (a strategy): added, removed, changed, or to be read again.</summary>
    public enum ModelAction
    {
        Add,
        Remove,
        Update,
        Reload
    }
}
