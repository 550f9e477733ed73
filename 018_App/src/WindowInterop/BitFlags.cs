/*
 * Two flag enumerations whose nonzero members each set one bit, meant to be combined with bitwise
 * OR; [Flags] from System makes ToString list the names that a combined value holds.
 */
using System;

namespace WindowInterop
{
	[Flags]
	public enum ModuleFlags : uint
	{
		None		= 0b00000000,
		/// <summary>
		/// Bit31 is 2147483648, which fits only because the underlying type is uint; each BitN
		/// member sets bit N alone.
		/// </summary>
		Bit31		= 0b10000000_00000000_00000000_00000000,
		Bit30		= 0b01000000_00000000_00000000_00000000,
		Bit29		= 0b00100000_00000000_00000000_00000000,
		Bit28		= 0b00010000_00000000_00000000_00000000,
		Bit27		= 0b00001000_00000000_00000000_00000000,
		Bit26		= 0b00000100_00000000_00000000_00000000,
		Bit25		= 0b00000010_00000000_00000000_00000000,
		Bit24		= 0b00000001_00000000_00000000_00000000,
		Bit23		= 0b00000000_10000000_00000000_00000000,
		Bit22		= 0b00000000_01000000_00000000_00000000,
		Bit21		= 0b00000000_00100000_00000000_00000000,
		Bit20		= 0b00000000_00010000_00000000_00000000,
		Bit19		= 0b00000000_00001000_00000000_00000000,
		Bit18		= 0b00000000_00000100_00000000_00000000,
		Bit17		= 0b00000000_00000010_00000000_00000000,
		Bit16		= 0b00000000_00000001_00000000_00000000,
		/// <summary>
		/// The aliases carry the same values as Bit17 and Bit16, so OR-ing an alias with its
		/// original adds no bit and ToString can show either name.
		/// </summary>
		Bit17Alias	= 0b00000000_00000010_00000000_00000000,
		Bit16Alias	= 0b00000000_00000001_00000000_00000000,
	}

	[Flags]
	public enum OptionFlags : int
	{
		/// <summary>
		/// Member numbers do not follow bit positions, so masks should be built from the names, for
		/// example Option1 | Option2 = 1 | 4 = 5.
		/// </summary>
		Option1		= 0b0000_0000_0000_0001,
		Option2		= 0b0000_0000_0000_0100,
		Option3		= 0b0000_0000_0000_1000,
		Option4		= 0b0000_0000_0001_0000,
		Option5		= 0b0000_0000_0010_0000,
		Option6		= 0b0000_0000_0100_0000,
		Option7		= 0b0000_0000_1000_0000,
		Option8		= 0b0000_0001_0000_0000,
		Option9		= 0b0000_0010_0000_0000,
		Option10	= 0b0000_0100_0000_0000,
		Option11	= 0b0001_0000_0000_0000,
		/// <summary>
		/// The NoOption members are 0, so OR-ing them into a value changes nothing.
		/// </summary>
		NoOption12	= 0b0000_0000_0000_0000,
		Option13	= 0b0010_0000_0000_0000,
		NoOption14	= 0b0000_0000_0000_0000,
		Option15	= 0b0100_0000_0000_0000,
		NoOption16	= 0b0000_0000_0000_0000,
		Option17	= 0b0001_0000_0000_0000_0000,
		Option18	= 0b0010_0000_0000_0000_0000,
		Option19	= 0b0100_0000_0000_0000_0000,
		Option20	= 0b1000_0000_0000_0000_0000,
		Option21	= 0b0001_0000_0000_0000_0000_0000,
		Option22	= 0b0100_0000_0000_0000_0000_0000,
		Option23	= 0b0010_0000_0000_0000_0000_0000_0000,
		Option24	= 0b1000_0000_0000_0000_0000_0000_0000,
	}

}
