/*
 * Four-byte colour with no padding, fields in red, green, blue, alpha order.
 */
using System.Runtime.InteropServices;

namespace Interop
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PackedColor
    {
        public byte Red;

        public byte Green;

        public byte Blue;

        public byte Alpha;
    }
}
