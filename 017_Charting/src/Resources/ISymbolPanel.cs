namespace Resources
{
    /// <summary>A panel that shows one symbol (the chart panel); a marker, no member is asked of it.</summary>
    public interface ISymbolPanel
    {
    }
}
