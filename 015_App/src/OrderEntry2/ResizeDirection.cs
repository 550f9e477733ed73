using System;

namespace OrderEntry2
{
    /// <summary>
    /// The edges a borderless form is being resized by; a corner is two edges.
    /// </summary>
    [Flags]
    public enum ResizeDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }
}
