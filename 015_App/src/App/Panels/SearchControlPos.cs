namespace App.Panels
{
    /// <summary>Where a panel shows its find box: above its content or inside it.</summary>
    public enum SearchControlPos
    {
        OnTop,
        OnClient
    }
}
