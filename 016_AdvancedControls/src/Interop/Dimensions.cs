/*
 * Plain mutable pair of integer width and height fields.
 */
namespace Interop
{
    public struct Dimensions
    {
        public int Width;
        public int Height;
    }
}
