/*
 * Rectangle given by its four edge coordinates rather than location and size.
 */
namespace Interop
{
    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
