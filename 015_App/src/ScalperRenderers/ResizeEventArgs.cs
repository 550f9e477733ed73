namespace ScalperRenderers
{
    using System;

    /// <summary>A column's requested new width, raised while its right edge is dragged.</summary>
    internal class ResizeEventArgs : EventArgs
    {
        public ResizeEventArgs(ColumnRenderer renderer, int newWidth)
        {
            Renderer = renderer;
            NewWidth = newWidth;
        }

        public ColumnRenderer Renderer { get; }

        public int NewWidth { get; }
    }
}
