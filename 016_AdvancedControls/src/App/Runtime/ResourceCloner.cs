/*
 * Extension methods that pass a brush or pen to the active theme, which returns it unchanged for
 * the main thread and a cached clone otherwise.
 */
using System.Drawing;

namespace App.Runtime
{
    public static class ResourceCloner
    {
        public static SolidBrush GetBrushForThread(this SolidBrush brush, ScaleMode thread)
        {
            return ThemeManager.Instance.ActiveTheme.GetBrushByCallingThread(brush, thread);
        }

        public static Pen GetPenForThread(this Pen pen, ScaleMode thread)
        {
            return ThemeManager.Instance.ActiveTheme.GetPenByCallingThread(pen, thread);
        }
    }
}
