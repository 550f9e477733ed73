namespace ChartTools
{
    /// <summary>
    /// A drawn chart object (the drawing tools' common base names it; nothing calls through it).
    /// </summary>
    public interface IDrawableObject
    {
    }
}
