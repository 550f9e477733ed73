/*
 * Sequential layout: two ushorts, two uints, then Address, whose size and offset depend on process
 * bitness.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public struct PackedStamp
	{
		public ushort Major;

		public ushort Minor;

		public uint Low;

		public uint High;

		public nint Address;
	}
}
