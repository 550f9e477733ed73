namespace Charting
{
    /// <summary>
    /// Per-window store of things renderers keep between paints.
    /// </summary>
    public class RenderCache
    {
    }
}
