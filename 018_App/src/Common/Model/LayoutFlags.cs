/*
 * Unused is the 16-bit complement of the three named flag bits.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum LayoutFlags : ushort
	{
		None = 0,
		SpecialName = 512,
		RTSpecialName = 1024,
		HasDefault = 4096,
		Unused = 59903
	}
}
