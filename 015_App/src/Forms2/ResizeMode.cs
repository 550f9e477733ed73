using AdvancedControls;

namespace Forms2
{
    /// <summary>
    /// A window's resize kinds as an advanced form takes them (its ResizeMode: the edges the user may drag):
    /// CanMinimize, a window that can be minimized but not sized, drags no edge.
    /// </summary>
    public static class ResizeMode
    {
        public const ToolStripFlags CanMinimize = ToolStripFlags.None;
    }
}
