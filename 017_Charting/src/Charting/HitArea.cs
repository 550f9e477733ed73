namespace Charting
{
    /// <summary>
    /// Three hit areas, used only inside this assembly.
    /// </summary>
    internal enum HitArea 
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
    }
}
