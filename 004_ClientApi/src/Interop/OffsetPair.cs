/*
 * Sequential layout packs a four-byte Row and two two-byte shorts into eight bytes.
 */
using System.Runtime.InteropServices;

namespace Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public struct OffsetPair
	{
		public int Row;

		public short Column;

		public short Depth;
	}
}
