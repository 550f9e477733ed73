/*
 * VisibilityMask 7 isolates the Public 1 and Private 2 bits.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum Permissions : uint
	{
		VisibilityMask = 7,
		Public = 1,
		Private = 2
	}
}
