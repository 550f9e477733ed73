/*
 * Mutable pair of integer X and Y offsets with public fields.
 */
namespace Interop
{
    public struct OffsetPair
    {
        public int OffsetX;
        public int OffsetY;
    }
}
