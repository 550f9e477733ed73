using System;
using System.Windows.Forms;

namespace Contracts
{
    /// <summary>
    /// Sizes a lookup in a top strip on each resize: it takes the strip's width from its left
    /// edge up to the next control (the whole width when none is given), no wider than the
    /// largest width and no narrower than the smallest.
    /// </summary>
    public static class LayoutHelper
    {
        public static void FitLookup(int width, Control lookup, Control next, int maxWidth, int minWidth)
        {
            if (lookup == null)
            {
                return;
            }
            int right = next != null ? next.Left : width;
            int available = right - lookup.Left;
            lookup.Width = Math.Max(minWidth, Math.Min(maxWidth, available));
        }
    }
}
