namespace App.Rendering
{
    using System;
    using System.Drawing;

    /// <summary>
    /// A callback the render thread runs without holding a lock (after a frame is drawn).
    /// </summary>
    public delegate void NoLockAction();

    /// <summary>
    /// What the render thread calls for a surface: the owner's drawing code, and the callbacks run
    /// after each drawn frame (the first every time, the second once and then cleared).
    /// </summary>
    public partial class RenderSurface
    {
        /// <summary>Draws the owner's picture into the buffer's graphics.</summary>
        public Action<Graphics> onMyDraw;

        /// <summary>Runs after every frame (also once when the surface was disposed).</summary>
        public NoLockAction onRedrenderCompletedNoLock;

        /// <summary>Runs once after the next frame, then is cleared.</summary>
        public NoLockAction onRedrenderCompletedNotOnLockAction;
    }
}
