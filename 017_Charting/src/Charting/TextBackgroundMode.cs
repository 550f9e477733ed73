namespace Charting
{
    /// <summary>
    /// How a chart label's text sits on its plate: drawTextOnBackground fills the rounded plate
    /// and writes the text over it.
    /// </summary>
    public enum TextBackgroundMode
    {
        drawTextOnBackground
    }
}
