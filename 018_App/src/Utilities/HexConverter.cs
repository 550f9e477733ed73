/*
 * Turns bytes into two-character hexadecimal text by looking up each nibble in a lower- or
 * upper-case digit table.
 */
using System.Linq;
using System.Text;

namespace Utilities
{
    public class HexConverter
    {
        static string[] LowerDigits = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "a", "b", "c", "d", "e", "f" };

        static string[] UpperDigits = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };

        private HexConverter()
        {
        }

        public static string ByteToHex(byte bt, bool capitalize)
        {
            // The high nibble is bt/16 and the low nibble is bt%16, so 171 gives 10 and 11 and
            // becomes "ab", or "AB" when capitalize is true.
            return capitalize ? UpperDigits[bt / 16] + UpperDigits[bt % 16] : LowerDigits[bt / 16] + LowerDigits[bt % 16];
        }

        public static string BytesToHex(byte[] array, bool capitalize)
        {
            // The output is exactly twice the input length, and an empty array gives an empty
            // string.
            StringBuilder stringBuilder = new StringBuilder(array.Length * 2);
            for (int i = 0; i < array.Length; i++)
            {
                stringBuilder.Append(ByteToHex(array[i], capitalize));
            }
            return stringBuilder.ToString();
        }
    }
}
