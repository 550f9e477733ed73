/*
 * 16-bit flags with two bits, SpecialName 512 and RTSpecialName 1024.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum DisplayFlags : ushort
	{
		None = 0,
		SpecialName = 512,
		RTSpecialName = 1024
	}
}
