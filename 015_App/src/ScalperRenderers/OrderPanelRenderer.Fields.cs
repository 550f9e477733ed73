namespace ScalperRenderers
{
    /// <summary>
    /// The box the panel draws and forwards the mouse to (made in its constructor): the collapsible data-source box,
    /// whose expanded and collapsed rectangles are the panel's button block and its small button.
    /// </summary>
    internal partial class OrderPanelRenderer
    {
        private Charting.InfoPresenter placeOrderRenderer;
    }
}
