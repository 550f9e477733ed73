/*
 * Uses the default sequential layout and shares its memory with the other structs inside
 * DataUnion.
 */
using System;

namespace Interop
{
	internal struct RawRecord
	{
		public int Id;

		public int Version;

		public int Flags;

		public RecordPayload Payload;

		public uint Size;

		public nint Handle;
	}
}
