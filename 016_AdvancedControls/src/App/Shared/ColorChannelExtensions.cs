/*
 * Clamps an integer into the 0 to 255 range that a colour channel byte can hold.
 */
namespace App.Shared
{
    public static class ColorChannelExtensions
    {
        private const int MinChannelValue = 0x0;
        private const int MaxChannelValue = 0xFF;

        public static int ClampToByte(this int value)
        {
            return value.ClampToRange(MinChannelValue, MaxChannelValue);
        }
    }
}
