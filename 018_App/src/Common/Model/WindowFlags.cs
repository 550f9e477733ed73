/*
 * AccessMask 7 selects one access level from 0 to 6, and the other members are single bits. For
 * example, 49 is Private (1) with Static and InitOnly.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum WindowFlags : ushort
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
		InitOnly = 32,
		Literal = 64,
		NotSerialized = 128,
		SpecialName = 512,
		PInvokeImpl = 8192,
		RTSpecialName = 1024,
		HasFieldMarshal = 4096,
		HasDefault = 32768,
		HasFieldRva = 256
	}
}
