/*
 * 16-bit flags in which Unused holds every bit no other member uses.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum ColumnFlags : ushort
	{
		None = 0,
		In = 1,
		Out = 2,
		Lcid = 4,
		Retval = 8,
		Optional = 16,
		HasDefault = 4096,
		HasFieldMarshal = 8192,
		Unused = 53216
	}
}
