using System;

namespace Win32
{
    /// <summary>
    /// GDI calls under the chart's name for them (Assets.NativeGdi).
    /// </summary>
    public static class Gdi32
    {
    }
}
