/*
 * Mutable layout record: window handle, flags, bounds, then separate left, top, right and bottom
 * margins and paddings, plus spacing and gap.
 */
using System;
using System.Drawing;

namespace Interop
{
    public struct WindowLayout
    {
        public IntPtr Handle;

        public int Flags;

        public Rectangle Bounds;

        public int MarginLeft;

        public int MarginTop;

        public int MarginRight;

        public int MarginBottom;

        public int PaddingLeft;

        public int PaddingTop;

        public int PaddingRight;

        public int PaddingBottom;

        public int Spacing;

        public int Gap;
    }
}
