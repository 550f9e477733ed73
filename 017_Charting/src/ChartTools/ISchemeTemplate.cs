namespace ChartTools
{
    /// <summary>
    /// An object whose settings save as a scheme template (the drawing tools' common base names it; nothing calls through it).
    /// </summary>
    public interface ISchemeTemplate
    {
    }
}
