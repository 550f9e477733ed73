/*
 * Overlays three structs at offset zero, so writing any one of them reinterprets the same bytes.
 */
using System.Runtime.InteropServices;

namespace Interop
{
	[StructLayout(LayoutKind.Explicit)]
	internal struct DataUnion
	{
		[FieldOffset(0)]
		public RawRecord Record;

		[FieldOffset(0)]
		public PackedStamp Stamp;

		[FieldOffset(0)]
		public OffsetPair Offsets;
	}
}
