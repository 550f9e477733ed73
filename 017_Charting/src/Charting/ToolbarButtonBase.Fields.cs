using ToolbarRenderer = Charting.DrawingToolBar;

namespace Charting
{
    /// <summary>
    /// The toolbar an item stands on (set by Initialize); the items reach it as Toolbar.
    /// </summary>
    public abstract partial class ToolbarButtonBase
    {
        protected ToolbarRenderer renderer;
    }
}
