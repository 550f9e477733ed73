/*
 * AccessMask 7 selects one access level from 0 to 6, and VtableLayoutMask 256 selects ReuseSlot or
 * NewSlot; the others are single bits. For example, 86 is Public (6) with Static and Virtual.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum StyleFlags : ushort
	{
		AccessMask = 7,
		CompilerControlled = 0,
		Private = 1,
		FamilyAndAssembly = 2,
		Assembly = 3,
		Family = 4,
		FamilyOrAssembly = 5,
		Public = 6,
		Static = 16,
		Final = 32,
		Virtual = 64,
		HideBySig = 128,
		VtableLayoutMask = 256,
		ReuseSlot = 0,
		NewSlot = 256,
		CheckAccessOnOverride = 512,
		Abstract = 1024,
		SpecialName = 2048,
		PInvokeImpl = 8192,
		UnmanagedExport = 8,
		RTSpecialName = 4096,
		HasSecurity = 16384,
		RequireSecObject = 32768
	}
}
