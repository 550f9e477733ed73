/*
 * Six single-bit flags, from Setter 1 up to Fire 32.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum NotificationFlags : ushort
	{
		None = 0,
		Setter = 1,
		Getter = 2,
		Other = 4,
		AddOn = 8,
		RemoveOn = 16,
		Fire = 32
	}

}
