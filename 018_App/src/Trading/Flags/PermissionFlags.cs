/*
 * Basic 7 is Read, Write and Execute; Standard 15 adds Delete; All is 31.
 */
using System;

namespace Trading.Flags
{
	[Flags]
	public enum PermissionFlags
	{
		None = 0,
		Read = 1,
		Write = 2,
		Execute = 4,
		Delete = 8,
		Manage = 16,
		Basic = 7,
		Extended = 30,
		Standard = 15,
		All = 31
	}
}
