namespace ChartTools
{
    /// <summary>
    /// A drawn object that takes the chart's mouse (the drawing tools' common base names it; nothing calls through it).
    /// </summary>
    public interface IDrawableMouse
    {
    }
}
