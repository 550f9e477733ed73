namespace Resources
{
    /// <summary>
    /// The mark of a visual trading tool: the buttons a tool offers under the mouse (drag, close, stop loss,
    /// take profit). Nothing is called through it.
    /// </summary>
    public interface IVisualTradingTool
    {
    }
}
