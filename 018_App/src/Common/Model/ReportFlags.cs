/*
 * CodeTypeMask 3 selects IL, Native, OptIL or Runtime, and ManagedMask 4 selects Managed or
 * Unmanaged; the others are single bits.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum ReportFlags : ushort
	{
		CodeTypeMask = 3,
		IL = 0,
		Native = 1,
		OptIL = 2,
		Runtime = 3,
		ManagedMask = 4,
		Unmanaged = 4,
		Managed = 0,
		ForwardRef = 16,
		PreserveSig = 128,
		InternalCall = 4096,
		Synchronized = 32,
		NoOptimization = 64,
		NoInlining = 8
	}
}
